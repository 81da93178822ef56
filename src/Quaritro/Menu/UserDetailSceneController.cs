/*
 * Runs the user detail screen. On entry it fetches user/detail and fills in rank, experience
 * gauge, names, friend code and birthday. It then downloads and shows the two title images and the
 * leader card. OnEnterScene registers the back navigation and the edit, copy and favorite buttons
 * only after a successful fetch. Name edits go through a popup whose close callback writes the new
 * names to the labels and to the cached fields that the next popup opens with.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;
using Quaritro.Model;
using Quaritro.NameSetting;
using Quaritro.Common;
using Quaritro.Card;
using System.Linq;

namespace Quaritro.Menu
{
    public class UserDetailSceneController : SceneControllerBase
    {
        [Header("Buttons")]
        [SerializeField]
        private Button _editUserNameButton;
        [SerializeField]
        private Button _editHeroineNameButton;
        [SerializeField]
        private Button _copyUserIdButton;
        [SerializeField]
        private Button _changeFavoriteButton;

        [Header("Slider")]
        [SerializeField]
        private Slider _rankUpGage;

        [Header("Labels")]
        [SerializeField]
        private Text _rank;
        [SerializeField]
        private Text _userName;
        [SerializeField]
        private Text _heroineName;
        [SerializeField]
        private Text _userId;
        [SerializeField]
        private Text _birthday;

        [Header("Images")]
        [SerializeField]
        private RawImage _mainTitleImg;
        [SerializeField]
        private RawImage _subTitleImg;
        [SerializeField]
        private CardImageController _cardImage;

        /// <summary>
        /// These cached names seed every name popup and are kept current by CloseCallback.
        /// </summary>
        private string UserName;
        private string FirstName;
        private string LastName;

        private UserDetailDto _dto;
        private CardSummaryDto cardDetail;

        private Texture _cardTexture;

        [SerializeField]
        private GameObject _nameRegistPopupPrefab;
        /// <summary>
        /// Nothing here sets this to true, so false is always passed to the name popup.
        /// </summary>
        private bool _isFirstSetting = false;

        private List<MGlory> _titles = new List<MGlory>();

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            bool isConnectionSuccess = false;
            // CoGetAndShow reports its result before drawing anything. When it fails, scene entry
            // stops and no button handlers are attached.
            yield return CoGetAndShow((isSuccess_) => isConnectionSuccess = isSuccess_);
            if (!isConnectionSuccess)
            {
                yield break;
            }

            // Back Button
            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                SceneTransitionManager.BackScene();
            });

            this._editUserNameButton.onClick.AddListener(() =>
            {
                ShowNameRegistPopup(FirstName, LastName, UserName, _isFirstSetting);
            });

            this._editHeroineNameButton.onClick.AddListener(() =>
            {
                ShowNameRegistPopup(FirstName, LastName , UserName, _isFirstSetting);
            });

            // Only this button is cleared before adding, so a single copy handler runs. The other
            // buttons only add.
            this._copyUserIdButton.onClick.RemoveAllListeners();
            this._copyUserIdButton.onClick.AddListener(() =>
            {
                UniClipboard.SetText(this._userId.text);
                // Copies the friend code text as shown. The confirm alert's callback does nothing.
                AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),SingletonBehaviour<ExternalTextController>.Instance.GetText("copy_user_id"), () => { return; });
            });

            this._changeFavoriteButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.FavoriteDeckEdit);
            });

        }

        private IEnumerator CoGetAndShow(System.Action<bool> resultCallback_)
        {
            bool succeeded = false;
            // The lambda stores the success flag and the DTO. Both are read only after the request
            // has finished.
            yield return new UserDetailApi().ConnectAndWait<UserDetailDto>((suc,dto) => {
                succeeded = suc;
                _dto = dto;
            });
            if (resultCallback_ != null)
            {
                resultCallback_(succeeded);
            }
            // When the fetch fails, the caller has already been told false and nothing is drawn.
            // Past this point the gauge is current_exp / need_exp, or full when need_exp is 0 or
            // less; for example, 30 of 120 gives 0.25.
            if (!succeeded)
            {
                yield break;
            }

            // ランク
            _rank.text = "RANK<color=#be1374>" + _dto.user_detail.rank.ToString() + "</color>";

            // ランクアップゲージ
            _rankUpGage.value = (_dto.player.need_exp <= 0) ? 1 : ((float)_dto.player.current_exp / (float)_dto.player.need_exp);

            // ユーザーネーム（推しの愛称）
            _userName.text = this._dto.user_detail.nickname;

            // ヒロイン名（名前）
            _heroineName.text = this._dto.user_detail.last_name + " " + this._dto.user_detail.first_name;

            // フレンドコード
            _userId.text = this._dto.user_detail.friend_code.ToString();

            // 誕生日
            if (_dto.user_detail.birthday == "0000-00-00")
            {
                // The all-zero value means no birthday is set and gets a fixed label. Any other
                // value is split on '-', and only the second and third parts are shown, as month
                // and day, exactly as written including leading zeros.
                _birthday.text = "未設定";
            }
            else
            {
                //String型を分割して新しい文字型を作る
                string[] s = _dto.user_detail.birthday.Split('-');
                //月を代入
                _birthday.text = s[1] + "月" + s[2] + "日";
            }

            // Cached so the edit buttons open the popup with the loaded names.
            this.FirstName = _dto.user_detail.first_name;
            this.LastName = _dto.user_detail.last_name;
            this.UserName = _dto.user_detail.nickname;

            // Looks up the equipped main and sub titles among all glory master rows. A title with
            // no matching row falls back to id 0.
            _titles = new MGloryGetDao().Read<MGlory>().ToList<MGlory>();
            var mainTitle = _titles.FirstOrDefault(t => t.m_glory_id == _dto.user_detail.set_glory_list[0]);
            var subTitle = _titles.FirstOrDefault(t => t.m_glory_id == _dto.user_detail.set_glory_list[1]);
            // Both downloads are queued first and awaited in one batch. The textures are loaded
            // only after the wait, when the files are present.
            TextureLoader.Title.RegisterDownloadInfo((mainTitle == null) ? 0 : mainTitle.m_glory_id, RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default);
            TextureLoader.Title.RegisterDownloadInfo((subTitle == null) ? 0 : subTitle.m_glory_id, RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default);
            yield return RALDATOR.ResourceLoader.ResourceDownloader.StartDownloadAndWait(false, RALDATOR.ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default);
            TextureLoader.Title.Load((mainTitle == null) ? 0 : mainTitle.m_glory_id, _mainTitleImg);
            TextureLoader.Title.Load((subTitle == null) ? 0 : subTitle.m_glory_id, _subTitleImg);

            var favorite_card = this._dto.user_detail.leader_card;
            // Every card image is downloaded before the full image is shown.
            yield return this._cardImage.DownloadAllImage(favorite_card);
            this._cardImage.ShowFullImage();
        }

        private void ShowNameRegistPopup(string FirstName, string LastName, string UserName,bool isFirstSetting)
        {
            // The popup receives the cached names, and CloseCallback is registered to take back
            // the edited ones.
            var nameRegistPopup = RALDATOR.UpperView.UpperViewManager.CreateAndShow(this._nameRegistPopupPrefab);
            var nameRegistPopupController = nameRegistPopup.GetComponent<NameRegistPopupController>();
            nameRegistPopupController.Initialize(FirstName, LastName, UserName, isFirstSetting);
            nameRegistPopupController.SetCloseCallback(CloseCallback);
        }

        private void CloseCallback(bool isYes ,string nickname, string lastname, string firstname)
        {
            // isYes is not read. The labels and cached names always take the passed values.
            _userName.text = nickname;
            _heroineName.text = lastname + " " + firstname;
            this.FirstName = firstname;
            this.LastName = lastname;
            this.UserName = nickname;
        }
    }
}
