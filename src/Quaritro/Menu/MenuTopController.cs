/*
 * Drives the menu scene: on entry it fetches menu status, then sets the back button and badges and
 * attaches a handler to each menu button. Most buttons switch scene through
 * SceneTransitionManager. Others open the options or related-sites popups, the help and support
 * web views, or yes/no alerts for returning to the title or clearing the cache. Clearing the cache
 * deletes everything at the top level of the persistent data path and two PlayerPrefs keys, waits
 * for the user to acknowledge, and moves to NameSetting.
 */
using Quaritro.Common;
using Quaritro.MilkHall;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.IO;
using SolteDor;
using RALDATOR.UpperView;

namespace Quaritro.Menu
{
    public class MenuTopController : SceneControllerBase
    {
        /// <summary>
        /// Relative page paths given to WebviewPopupManager.Show for the help and support buttons.
        /// </summary>
        public const string HELP_PATH = "/webview/page/help";
        public const string SUPPORT_PATH = "/webview/page/support";


        [Header("Buttons")]
        [SerializeField]
        private Button ShopButton;

        [SerializeField]
        private Button UserInfoButton;

        [SerializeField]
        private Button CharaButton;

        [SerializeField]
        private Button OptionButton;

        [SerializeField]
        private Button RelationButton;

        [SerializeField]
        private Button ItemButton;

        [SerializeField]
        private Button FriendButton;

        [SerializeField]
        private Button HelpButton;

        [SerializeField]
        private Button SupportButton;

        [SerializeField]
        private Button TitleBackButton;

        [SerializeField]
        private Button RankButton;

        [SerializeField]
        private Button MovieButton;

        [SerializeField]
        private Button DataTransferButton;

        [SerializeField]
        private Button ChacheButton;       

        /// <summary>
        /// Notice badges toggled from the menu/list response in OnEnterScene.
        /// </summary>
        [Header("Objects")]
        [SerializeField]
        private GameObject badgeTitleNotice;

        [SerializeField]
        private GameObject badgeFriendNotice;       

        /// <summary>
        /// Prefab instantiated as a modal popup by the option button.
        /// </summary>
        [SerializeField]
        private GameObject _optionPopupPrefab;

        /// <summary>
        /// Only forwards to the base Awake.
        /// </summary>
        private void Awake()
        {
            base.Awake();
        }

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            MenuListDto _dto = null;
            var succeeded = false;
            // ConnectAndWait lets the coroutine wait for the response; the callback just copies
            // the result into locals that are read afterwards.
            yield return new MenuListApi().ConnectAndWait<MenuListDto>((bool suc, MenuListDto dto) =>
            {
                succeeded = suc;
                _dto = dto;
            });
            // On failure the coroutine stops here, so the back button callback, the badges and all
            // button listeners are left unset for this entry.
            if (!succeeded) yield break;

            // The navigation back button leads to Home with a black fade.
            Common.NavigationController.Instance.SetBackButtonCallback(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.FadeBlack);
            });


            // Each badge is active exactly when its flag in menu_status is true.
            badgeTitleNotice.SetActive(_dto.menu_status.is_glory_notice);
            badgeFriendNotice.SetActive(_dto.menu_status.is_friend_notice);


            ShopButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.ShopList);
            });


            UserInfoButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.UserDetail);
            });

            CharaButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.CharaList);
            });
            OptionButton.onClick.AddListener(() =>
            {
                // Options come from the serialized prefab shown modally; the returned popup is not
                // used further.
                var popup = UpperViewManager.CreateAndShow(_optionPopupPrefab, UpperViewMode.Modal, UpperViewLayer.Popup);
            });

            RelationButton.onClick.AddListener(() =>
            {
                // Related sites are loaded by resource path in popup mode and initialized with
                // null.
                var popup = UpperViewManager.CreateAndShow("Prefabs/Menu/Menu_RelatedSites", UpperViewMode.Popup, UpperViewLayer.Popup);
                var RelatedSitesPopup = popup.GetComponent<RelatedSitesPopupController>();
                RelatedSitesPopup.Initialize(null);
            });

            ItemButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.ItemList);
            });

            FriendButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.FriendList);
            });

            HelpButton.onClick.AddListener(() =>
            {
                WebviewPopupManager.Show(HELP_PATH, SingletonBehaviour<ExternalTextController>.Instance.GetText("how_to_play"));
            });

            SupportButton.onClick.AddListener(() =>
            {
                WebviewPopupManager.Show(SUPPORT_PATH, SingletonBehaviour<ExternalTextController>.Instance.GetText("contact_as"));
            });

            // Returns to Top only when the user answers yes; no local data is cleared on this
            // path.
            TitleBackButton.onClick.AddListener(() =>
            {
                AlertManager.ShowYesNoAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("return_title_confirm_message"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                    (bool isYes) =>
                    {
                        if (isYes)
                        {
                            SceneTransitionManager.GotoScene(SceneType.Top, null, TransitionType.FadeBlack);
                        }
                    });

            });

            RankButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.TitleList);
            });

            MovieButton.onClick.AddListener(() =>
           {
               SceneTransitionManager.GotoScene(SceneType.AlbumMovie);
           });

            DataTransferButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.DataTransfer);
            });

            // Cache clearing runs as a coroutine on this controller after a yes answer.
            ChacheButton.onClick.AddListener(() =>
           {
               AlertManager.ShowYesNoAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                       SingletonBehaviour<ExternalTextController>.Instance.GetText("chache_clear_confirm_message"),
                       SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                       SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                       (bool isYes) =>
                       {
                           if (isYes)
                           {
                               StartCoroutine(ClearChache());
                           }
                       });

           });
        }

        /// <summary>
        /// キャッシュ削除してトップ画面に戻る
        /// </summary>
        private IEnumerator ClearChache()
        {    
            // リソースファイル削除
            DeleteFiles();

            // Deletion happens before this alert; the scene change waits until the user dismisses
            // it.
            yield return AlertManager.ShowConfirmAlertAndWait(SingletonBehaviour<ExternalTextController>.Instance.GetText("complete_popup_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("chache_cleared_confirm_message_to_title"));
            
            // Goes to NameSetting, not Top, using the background-change transition.
            SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.BgChange);

        }

        /// <summary>
        /// Static, so it can run without a menu scene instance. It removes only top-level entries
        /// of the persistent data path, each through VCLocalFileAccess.Delete, and logs the ones
        /// for which Delete returns true.
        /// </summary>
        public static void DeleteFiles()
        {
            string[] files = Directory.GetFiles(VCPlugin.GetPersistentDataPath());
            foreach (string file in files)
            {
                if (VCLocalFileAccess.Delete(file))
                {
                    Debug.Log("これ削除した→" + file);
                }
            }

            // Directories are listed with TopDirectoryOnly; whether their contents go with them
            // depends on VCLocalFileAccess.Delete.
            string[] directories = Directory.GetDirectories(VCPlugin.GetPersistentDataPath(), "*", SearchOption.TopDirectoryOnly);
            foreach (string directory in directories)
            {
                if (VCLocalFileAccess.Delete(directory))
                {
                    Debug.Log("これ削除した→" + directory);
                }
            }

            // master_token and resource_version are removed from PlayerPrefs, and Save writes the
            // change to disk at once.
            PlayerPrefs.DeleteKey("master_token");
            PlayerPrefs.DeleteKey("resource_version");
            PlayerPrefs.Save();
        }
      
        }
}
