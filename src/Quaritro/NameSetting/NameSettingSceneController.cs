/*
 * Drives the name-setting scene. After forcibly refreshing common data, it initializes the store
 * plugin. During the RegistName tutorial step it asks whether to start new or transfer data. A new
 * game opens the name registration popup, and a successful registration leads to
 * GotoTutorialGacha, which downloads master data and external text before moving to the gacha
 * scene. A transfer opens the transfer input popup, whose result re-enters the same choice.
 * Outside that tutorial step, the scene fetches the resource update list, downloads everything and
 * returns to Top. _resourceUpdateDto is shared state written by both list requests and read by the
 * download steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Video;
using SolteDor;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using Quaritro.Common;
using Quaritro.Menu.DataTransfer;
using Quaritro.Tutorial;

namespace Quaritro.NameSetting
{
    /// <summary>
    /// 名前設定シーンのコントローラ
    /// </summary>
	public class NameSettingSceneController : SceneControllerBase
    {
        private const string RESOUCES_DOWNDLOAD_POPUP = "Prefabs/Top/Start_Download";

        [SerializeField] private NameConfirmPopup ConfirmPopup;

        private IList<string> NgWordList;

        [SerializeField] private NameRegistPopupController _nameRegistPopupPrefab;
        [SerializeField] private DataTransferInputPopup _transferPopupPrefab;

        private bool _isNewGame = false;

        private ResourceUpdateDto _resourceUpdateDto = null;
        private VideoPlayer videoPlayer;

        private AlertPopup _startPopup = null;

        private NameRegistPopupController _registerPopup;

        // フルネーム（姓名）
        private string FirstName = "双葉";
        private string LastName = "早乙女";

        // ニックネーム
        private string UserName = string.Empty;

        /// <summary>
        /// Always true in this class, so the registration popup opens in first-setting mode, where
        /// the nickname is required and cancel stays hidden.
        /// </summary>
        private bool _isFirstSetting = true;

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            // コモン情報を取ってくる（HOMEと同様）
            bool isSuccess = false;
            // If the refresh fails or no user data exists afterwards, the coroutine ends and the
            // scene stays as it is.
            yield return ContentsDataManager.Instance.UpdateCommonForciblyIfNotNull((suc) =>
            {
                isSuccess = suc;
            });

            if (!isSuccess)
                yield break;

            if (ContentsDataManager.Instance.UserData == null)
                yield break;

            // ストア接続開始
            LoadingViewManager.Show(LoadingType.Default);
            // The loading view brackets only the init call; it is shown and hidden in the same
            // frame.
            SolteDor.PurchasePlugin.CallPluginInitPurchase(true);
            LoadingViewManager.Hide(LoadingType.Default);

            // Only in this tutorial step is the first-run flow used: push notifications are
            // enabled in preferences and the new-or-transfer prompt is shown while the initial
            // list is requested.
            if (TutorialUtility.IsTutorial(TutorialStep.RegistName))
            {
                PlayerPrefs.SetInt("PushNotificationActive", 1);
                //　引き継ぎ判定
                _startPopup = AlertManager.ShowYesNoAlert(
                    ExternalTextController.Instance.GetText("confirm_popup_title"),
                    ExternalTextController.Instance.GetText("fisrt_transfer_confirm_message"),
                    ExternalTextController.Instance.GetText("fisrt_transfer_confirm_no"),
                    ExternalTextController.Instance.GetText("fisrt_transfer_confirm_yes"),
                        (isNewGame_) =>
                        {
                            OnFinishTransferPopup(isNewGame_);
                        }, UpperViewLayer.Alert, AlertManager.SizeType.Medium, false);
                // The popup callback can fire before this finishes, leaving _resourceUpdateDto
                // null; GotoTutorialGacha requests the list again in that case.
                yield return RequestInitDownloadList();
            }
            else
            {
                //　ダウンロード処理
                yield return RequestDownloadList();
                // The list was just fetched, so the API request is skipped and the download uses
                // that result.
                yield return DownloadResouces(true);
            }

            yield break;
        }

        private void OnFinishTransferPopup(bool isNewGame_)
        {
            // Saved so GotoTutorialGacha can decide whether to play the opening movie.
            _isNewGame = isNewGame_;

            if (_isNewGame)
            {
                //　ニックネーム入力画面へ
                this.ShowNameRegistPopup(FirstName, LastName, UserName, _isFirstSetting);
                NameRegistPopupController nameRegistPopup = new NameRegistPopupController();
                // This new instance is only used to set the static close callback, which the popup
                // shown just above will invoke after a successful registration.
                nameRegistPopup.SetCloseCallback((isYes, a, b, c) =>
                {
                    if (isYes)
                    {
                        StartCoroutine(this.GotoTutorialGacha());
                    }
                });
            }
            else
            {
                //　データ引き継ぎ画面へ
                DataTransferInputPopup popup = UpperViewManager.CreateAndShow<DataTransferInputPopup>(_transferPopupPrefab, UpperViewMode.Popup, UpperViewLayer.Popup);
                // The transfer popup reports its result through the same method, so a false result
                // reopens the transfer popup and a true one opens name registration.
                popup._transferCallback = (isTransfer) => OnFinishTransferPopup(isTransfer);
            }
        }

        /// <summary>
        /// チュートリアル初回ガチャに遷移
        /// </summary>
        /// <returns></returns>
        private IEnumerator GotoTutorialGacha()
        {
            bool isSuccess = false;
            // Fetches common data only when it is not already present, and stops if that fails.
            yield return ContentsDataManager.Instance.GetCommonIfNull((suc) =>
            {
                isSuccess = suc;
            });

            if (!isSuccess)
                yield break;


            // Requested again only when the list has not arrived yet. If it is still missing, the
            // flow stops without a scene change.
            if (_resourceUpdateDto == null)
            {
                yield return RequestInitDownloadList();
            }

            if (_resourceUpdateDto == null)
                yield break;

            // The master token names the SQLite file, stored as data/sqlite/<token> under the
            // persistent data path. The folder is created first if it does not exist.
            var masterToken = _resourceUpdateDto.client_master_token;
            if (!string.IsNullOrEmpty(masterToken))
            {
                string dlMasterFileName = masterToken;
                string dlMasterFilepath = VCPlugin.GetPersistentDataPath() + "/data/sqlite";
                string localPath = dlMasterFilepath + "/" + dlMasterFileName;
                string downloadUrl = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT + "/";
                string dlMasterUrl = ResourcePathResolver.GetDownloadURL("appli/data/sqlite/{0}", masterToken);

                if (!Directory.Exists(dlMasterFilepath))
                {
                    Directory.CreateDirectory(dlMasterFilepath);
                }

                //　マスターはダウンロードメソッドが違うので、直接ダウンロードキューに格納
                ResourceDownloader.RegisterDownloadInfo(dlMasterUrl, localPath, false);
            }


            // External text is queued only when its file is missing locally, so an existing copy
            // is not downloaded again here.
            if (!System.IO.File.Exists(ExternalTextController.Instance.DOWNLOAD_JSON_PATH))
            {
                var externalTextUrl = ResourcePathResolver.GetDownloadURL("/appli/data/external_text/external_text.txt", string.Empty);
                ResourceDownloader.RegisterDownloadInfo(externalTextUrl, ExternalTextController.Instance.DOWNLOAD_JSON_PATH, false);
            }


            // Both queued downloads must finish before ReloadJson, so the reloaded text comes from
            // the new file.
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);

            ExternalTextController.Instance.ReloadJson();

            // The token is stored only when the server sent one.
            if (!string.IsNullOrEmpty(masterToken))
                PlayerPrefs.SetString("master_token", masterToken);

            if (_isNewGame)
            {
                // Plays only for a new game, before the transition to the gacha scene.
                Handheld.PlayFullScreenMovie("movie_opening_01.mp4", Color.black, FullScreenMovieControlMode.Hidden);
            }
            SceneTransitionManager.GotoScene(SceneType.GachaPlay, 2);
        }

        /// <summary>
        /// リソースをまとめてダウンロード
        /// </summary>
        private IEnumerator DownloadResouces(bool isApiAccessSkip = false)
        {
            // When isApiAccessSkip is true, the list from an earlier request is used. The
            // transition to Top happens whether or not a list was available.
            if (!isApiAccessSkip)
            {
                yield return RequestDownloadList();
            }

            //　リソースリストが取得できたらダウンロード
            if (_resourceUpdateDto != null)
            {
                var fsrd = new FullScreenResourceDownloader();
                yield return StartCoroutine(fsrd.Execute(_resourceUpdateDto, true));
            }

            //　ダウンロード完了後
            SceneTransitionManager.GotoScene(SceneType.Top, null, TransitionType.BgChange);

            yield break;
        }

        /// <summary>
        /// リソースをまとめてダウンロード
        /// </summary>
        private IEnumerator DownloadResoucesForiOS(bool isApiAccessSkip = false)
        {
            if (!isApiAccessSkip)
            {
                yield return RequestDownloadList();
            }

            //　リソースリストが取得できたらダウンロード
            if (_resourceUpdateDto != null)
            {
                var fsrd = new FullScreenResourceDownloader();
                // Same as DownloadResouces but passes false to the downloader and makes no scene
                // transition afterwards.
                yield return StartCoroutine(fsrd.Execute(_resourceUpdateDto, false));
            }
            
            yield break;
        }


        /// <summary>
        /// ニックネーム登録画面の表示
        /// </summary>
        private void ShowNameRegistPopup(string FirstName, string LastName, string UserName, bool isFirstSetting)
        {
            _registerPopup = UpperViewManager.CreateAndShow<NameRegistPopupController>(_nameRegistPopupPrefab, UpperViewMode.Popup, UpperViewLayer.Popup);
            _registerPopup.Initialize(FirstName, LastName, UserName, isFirstSetting);
        }


        /// <summary>
        /// リソース更新リストを取得
        /// </summary>
        /// <returns></returns>
        private IEnumerator RequestDownloadList()
        {
            // Cleared first so that a failed request leaves null and later checks do not act on a
            // stale list.
            _resourceUpdateDto = null;
            bool succeeded = true;

            // The stored resource version and last flush date are sent so the server can work out
            // what changed.
            var confirmResource = PlayerPrefs.GetInt("resource_version");
            var confirmFlush = PlayerPrefs.GetString("last_flush_date");

            // The result is written to both this controller and ContentsDataManager, even when the
            // request failed.
            yield return new ResourceUpdateApi(confirmResource, confirmFlush).ConnectAndWait<ResourceUpdateDto>((suc, dto) =>
            {
                _resourceUpdateDto = dto;
                ContentsDataManager.Instance.resourceData = dto;
                succeeded = suc;
            });

            if (!succeeded)
                yield break;
        }

        /// <summary>
        /// 初回リソースリストを取得
        /// </summary>
        /// <returns></returns>
        private IEnumerator RequestInitDownloadList()
        {
            // Same as RequestDownloadList but uses the initial-resource endpoint, which takes no
            // parameters.
            _resourceUpdateDto = null;
            bool succeeded = true;

            yield return new ResourceInitApi().ConnectAndWait<ResourceUpdateDto>((suc, dto) =>
            {
                _resourceUpdateDto = dto;
                ContentsDataManager.Instance.resourceData = dto;
                succeeded = suc;
            });

            if (!succeeded)
                yield break;
        }
    }
}
