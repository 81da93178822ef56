/*
 * Drives the character detail scene. On entry it can show a first-time dress-up tutorial, then
 * loads one character's detail data, fills the profile and bond (Kizuna) widgets, spawns the SD
 * model and wires the navigation buttons. GetAndRefresh is the central path: scene entry calls it
 * with 0, and the list popup and the left and right arrows call it with an explicit id. The loaded
 * dto is kept in _charaDetailDto and in ContentsDataManager, so returning from the album or
 * dress-up scenes can redisplay it without a request. Refresh and ApplyStatusHomeCharaButton read
 * _charaDetailDto and must only run once it is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Album;
using Quaritro.Album.Card;
using Quaritro.Album.Illust;
using Quaritro.Album.Voice;
using Quaritro.Chara;
using Quaritro.CharaDressUp;
using Quaritro.Common;
using Quaritro.Guide;
using Quaritro.Home;
using Quaritro.Model;
using Quaritro.Tutorial;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.CharaDetail {
    public class CharaDetailController : SceneControllerBase {
        [SerializeField] private TutorialPopup pfTutorialPopup;

        [SerializeField] private KizunaRankReleaseConditionPopup pfKizunaRankReleaseConditionPopup;

        [SerializeField] private Transform sdCharaSlot;
        [SerializeField] private GameObject goIconHomeChara;
        [SerializeField] private Slider slKizunaExp;
        [SerializeField] private Button pbCharaList;
        [SerializeField] private Button pbSetHomeChara;
        [SerializeField] private Button pbUnsetHomeChara;
        [SerializeField] private Button pbRewards;
        [SerializeField] private Button pbChangeClothes;
        [SerializeField] private Button pbIllustAlbum;
        [SerializeField] private Button pbVoice;
        [SerializeField] private Button pbCardAlbum;

        [SerializeField] private Button arrowLeft;
        [SerializeField] private Button arrowRight;

        [SerializeField] private Text lbFullNameMenu;
        [SerializeField] private Text lbFullNameKanaMenu;

        [SerializeField] private Text lbKizunaLevel;
        [SerializeField] private Text lbKizunaExp;
        [SerializeField] private Text lbKizunaExpMax;
        [SerializeField] private Text lbKizunaNextExp;

        [SerializeField] private Text lbFullNameProfile;
        [SerializeField] private Text lbFullNameKanaProfile;
        [SerializeField] private Text lbCV;
        [SerializeField] private Text lbDesc;
        [SerializeField] private Text lbRace;
        [SerializeField] private Text lbAge;
        [SerializeField] private Text lbBirthday;
        [SerializeField] private Text lbHeight;
        [SerializeField] private Text lbWeight;
        [SerializeField] private Text lbJob;
        [SerializeField] private Text lbLike;
        [SerializeField] private Text lbDislike;
        [SerializeField] private Text lbChapter;

        [SerializeField] private GameObject _charaCommentPopupPrefab;
        /// <summary>
        /// Needs at least three buttons, because indexes 0, 1 and 2 pair with intro_chara_id_01,
        /// _02 and _03 of the character detail.
        /// </summary>
        [SerializeField] private Button[] _commentButtons;

        [SerializeField] private CharaSelectPopup _charaSelectPopup;

        /// <summary>
        /// Id of the character being shown. The initial value stays only if no scene parameter or
        /// explicit id replaces it before the first fetch.
        /// </summary>
        private int _charaId = 11;
        private string _costume_file_name;
        /// <summary>
        /// Null while a fetch is in progress and after a failed one. After a fetch it refers to the
        /// same object stored in ContentsDataManager.
        /// </summary>
        private CharaDetailDto _charaDetailDto;
        /// <summary>
        /// The spawned SD model. It is destroyed and replaced on every GetAndRefresh that gets past
        /// its fetch.
        /// </summary>
        private CharaSDController _sdChara;

        /// <summary>
        /// Order matters here. The tutorial popup comes before the first fetch, and all listeners
        /// below are registered only after that fetch has produced a dto. If it fails, the method
        /// returns early and leaves the back button, list and arrows without listeners.
        /// </summary>
        public override IEnumerator OnEnterScene() {
            yield return base.OnEnterScene();

            if (SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.FirstCharaDressUp) == 9) {
                // popuptutorial画像に先行ダウンロードが行われるまで少し時間がかかるので、ここで事前ダウンロードを行う
                TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_Chara_Detail_1.png");
                yield return ResourceDownloader.StartDownloadAndWait();
            }

            yield return this.ShowTutorialPopupIfNeeded();
            yield return GetAndRefresh();

            // 異常時のfallback
            if (_charaDetailDto == null) {
                yield break;
            }

            // 戻るボタンのリスナを設定
            NavigationController.Instance.SetBackButtonCallback(() => {
                SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
            });

            // Opens the character list with the current id. A selection closes the popup first and
            // reloads only after the hide has finished. Closing without a selection just destroys
            // the popup.
            pbCharaList.onClick.AddListener(() => {
                var popupController = UpperViewManager.CreateAndShow(_charaSelectPopup);
                popupController.onClose = () => {
                    UpperViewManager.HideAndDestroy(popupController.gameObject);
                };
                popupController.onSelect = (id) => {
                    UpperViewManager.HideAndDestroy(popupController.gameObject, () => {
                        StartCoroutine(GetAndRefresh(id));
                    });
                };
                popupController.Initialize(_charaId);
            });

            // キャラ切り替え
            var charaIdList = MasterDataRepository.chara.FindAll()
                .Where(x => x.chara_type == "main")
                .Select(x => x.m_chara_id)
                .OrderBy(id => id);
            // The query is deferred and sorted ascending, so first and last are the smallest and
            // largest main-character ids. Both are 0 when there are no main characters.
            var firstCharaId = charaIdList.FirstOrDefault();
            var lastCharaId = charaIdList.LastOrDefault();

            // ←キャラボタン
            arrowLeft.onClick.AddListener(() => {
                // Subtracts one from the current id, and wraps from the first id to the last. For
                // example, with main ids 1 to 12, pressing left on 1 loads 12 and pressing left on
                // 5 loads 4. The step does not consult the id list itself.
                var charaId = _charaId - 1;
                if (_charaId == firstCharaId) {
                    charaId = lastCharaId;
                }
                StartCoroutine(GetAndRefresh(charaId));
            });

            // →キャラボタン
            arrowRight.onClick.AddListener(() => {
                // Mirror of the left arrow: with ids 1 to 12, pressing right on 12 wraps to 1, and
                // otherwise it loads _charaId + 1.
                var charaId = _charaId + 1;
                if (_charaId == lastCharaId) {
                    charaId = firstCharaId;
                }
                StartCoroutine(GetAndRefresh(charaId));
            });

            // When the slot was not assigned in the inspector, it is looked up by scene object
            // name.
            if (sdCharaSlot == null) {
                var sdCharaSlotGo = GameObject.Find("SdCharaSlot");
                sdCharaSlot = sdCharaSlotGo.transform;
            }
        }

        /// <summary>
        /// Runs only at guide step 9. It advances the guide step before showing the popup, and the
        /// coroutine ends as soon as the popup is shown, so the caller's fetch proceeds while the
        /// popup is still open.
        /// </summary>
        private IEnumerator ShowTutorialPopupIfNeeded() {
            if (SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.FirstCharaDressUp) != 9) {
                yield break;
            }

            yield return SingletonBehaviour<ContentsDataManager>.Instance.UserData.ProceedGuideStep(GuideType.FirstCharaDressUp);

            // 初期衣装チュートリアルポップアップ
            var popup = UpperViewManager.CreateAndShow(pfTutorialPopup);
            // A single-page popup whose image name matches the file pre-downloaded in
            // OnEnterScene.
            var popupDataList = new List<TutorialPopupData>() {
                new TutorialPopupData("Img_Tutorial_Popup_Chara_Detail_1.png")
            };
            popup.tutorialPopupListerView.SetItemList(popupDataList);
            popup.onTapCloseButton.AddListener(() => {
                UpperViewManager.HideAndDestroy(popup.gameObject);
            });
        }

        /// <summary>
        /// ホームキャラ設定
        /// </summary>
        private IEnumerator SetHomeChara(int charaId) {
            // Sends the given id to chara/home_set. The unset button passes 0 here.
            var api = new CharaHomeSetApi();
            api.AddPostParameter(new { m_chara_id = charaId });

            var succeeded = false;
            yield return api.ConnectAndWait<CharaHomeSetDto>((suc, dto) => {
                succeeded = suc;
            });
            // On failure the cached status and the buttons are left as they were.
            if (!succeeded) {
                yield break;
            }

            // Because this object is also the one held by ContentsDataManager, the change carries
            // over when the cached dto is reused after returning from another scene.
            this._charaDetailDto.home_status.home_m_chara_id = charaId;
            ApplyStatusHomeCharaButton();
        }

        /// <summary>
        /// HomeCharaボタンの状態を現在のデータに応じて反映する
        /// </summary>
        private void ApplyStatusHomeCharaButton() {
            // Exactly one of the two buttons is visible. Set shows when the displayed character is
            // not the home character, and Unset shows when it is.
            this.pbSetHomeChara.gameObject.SetActive(this._charaDetailDto.m_chara_id != this._charaDetailDto.home_status.home_m_chara_id);
            // Listeners are cleared first because this runs on every Refresh and after every home
            // change. Without clearing, a single click would start one request per earlier call.
            this.pbSetHomeChara.onClick.RemoveAllListeners();
            this.pbSetHomeChara.onClick.AddListener(() => {
                // Reads _charaId at click time, so the request targets whichever character is
                // shown then.
                StartCoroutine(SetHomeChara(_charaId));
            });
            this.pbUnsetHomeChara.gameObject.SetActive(this._charaDetailDto.m_chara_id == this._charaDetailDto.home_status.home_m_chara_id);
            this.pbUnsetHomeChara.onClick.RemoveAllListeners();
            this.pbUnsetHomeChara.onClick.AddListener(() => {
                StartCoroutine(SetHomeChara(0));
            });
        }

        /// <summary>
        /// データ取得、画面更新を行います。
        /// </summary>
        /// <param name="charaId">Chara identifier.</param>
        private IEnumerator GetAndRefresh(int charaId = 0) {
            // A charaId of 0 means an initial load. The id comes from the scene parameters if
            // there are any, and otherwise _charaId keeps its value.
            var param = (CharaDetailSceneParams)SceneTransitionManager.currentSceneParam;
            if (charaId == 0 && param != null) {
                this._charaId = param.m_chara_id;
            }

            // Cleared after the repeated-selection check, so picking the character already shown
            // keeps the current dto.
            if (charaId > 0 && _charaId == charaId) {
                yield break;
            }
            // From here on _charaDetailDto stays null until either a cache hit or a fetch fills
            // it. OnEnterScene checks for that null.
            this._charaDetailDto = null;
            if (charaId > 0) {
                this._charaId = charaId;
            } else if (SceneTransitionManager.prevScene != null &&
                       (SceneTransitionManager.prevScene.Value == SceneType.AlbumVoice ||
                        SceneTransitionManager.prevScene.Value == SceneType.AlbumIllust ||
                        SceneTransitionManager.prevScene.Value == SceneType.AlbumCard ||
                        SceneTransitionManager.prevScene.Value == SceneType.CharaDressUp)) {
                // Coming back from the voice, illust, card or dress-up scene reuses the dto stored
                // by the last fetch instead of asking the server again.
                _charaDetailDto = SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto;
            }

            if (_charaDetailDto == null) {
                var sucessed = false;
                // The response type is assigned directly as the character detail, so AlbumListDto
                // serves here as a CharaDetailDto.
                yield return new AlbumListApi(this._charaId).ConnectAndWait<AlbumListDto>((suc, dto) => {
                    sucessed = suc;
                    _charaDetailDto = dto;
                });

                // A failed request stops before Refresh, so the widgets keep showing the previous
                // character.
                if (!sucessed) {
                    yield break;
                }

                // Stored so that the return trip from the album and dress-up scenes, handled
                // above, can skip the request.
                SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto = _charaDetailDto;
            }

            // Set before Refresh so that the dto's lazy MChara and MCharaDetail lookups resolve
            // for this id. Those lookups cache on first use and do not follow later changes to
            // m_chara_id.
            _charaDetailDto.m_chara_id = _charaId;
            this.Refresh();

            var homeCharacter = HomeCharacter.Instance;
            // The home character model is set up from the dto's home_chara before the SD model is
            // swapped.
            yield return homeCharacter.Initialize(_charaDetailDto.home_chara);

            _costume_file_name = _charaDetailDto.home_chara.MCostume.model_file_name;

            // SDキャラのロード
            if (_sdChara != null) {
                // The old model is destroyed so that only one SD model stands in the slot.
                Destroy(_sdChara.gameObject);
                _sdChara = null;
            }
            if (_sdChara == null) {
                // Loaded at 0.6 scale on x and y, then started in the standing idle pose with the
                // basic face.
                _sdChara = CharaSDLoader.Load(_charaId, sdCharaSlot, new Vector3(0.6f, 0.6f, 1.0f));
                // キャラ詳細の表示レイヤーに合わせる
                _sdChara.SetSortingLayer(UpperViewLayer.Popup);
                _sdChara.PlayAnimation(CharaSDController.PoseType.Stand, CharaSDController.BodyType.Idle, CharaSDController.FaceType.Basic);
            }
        }

        /// <summary>
        /// レイアウトを更新。
        /// </summary>
        private void Refresh() {
            // Bond level and experience come from chara_intimacy. The next-experience label shows
            // intimacy_exp.max.
            this.lbKizunaLevel.text = _charaDetailDto.chara_intimacy.intimacy.current.ToString();
            this.lbKizunaExp.text = _charaDetailDto.chara_intimacy.intimacy_exp.current.ToString();
            this.lbKizunaNextExp.text = _charaDetailDto.chara_intimacy.intimacy_exp.max.ToString();

            // progress is treated as a percentage: the slider runs from 0 to 100, and at exactly
            // 100 the Max label replaces the next-experience label. For example, progress 40 fills
            // 40 percent of the slider and keeps the next label visible.
            this.slKizunaExp.maxValue = 100;
            this.slKizunaExp.value = _charaDetailDto.chara_intimacy.intimacy_exp.progress;
            this.lbKizunaExpMax.gameObject.SetActive(_charaDetailDto.chara_intimacy.intimacy_exp.progress == 100);
            this.lbKizunaNextExp.gameObject.SetActive(_charaDetailDto.chara_intimacy.intimacy_exp.progress < 100);

            this.lbFullNameMenu.text = _charaDetailDto.MCharaDetail.FullName;
            this.lbFullNameKanaMenu.text = _charaDetailDto.MCharaDetail.FullNameKana;

            this.lbFullNameProfile.text = _charaDetailDto.MCharaDetail.FullName;
            this.lbFullNameKanaProfile.text = _charaDetailDto.MCharaDetail.FullNameKana;
            // Produces text such as "(CV: Name )", with a space before the closing bracket.
            this.lbCV.text = string.Format("(CV: {0} )", _charaDetailDto.MCharaDetail.chara_voice);
            this.lbDesc.text = _charaDetailDto.MCharaDetail.description;
            this.lbRace.text = _charaDetailDto.MCharaDetail.race;
            this.lbAge.text = _charaDetailDto.MCharaDetail.age;
            this.lbBirthday.text = _charaDetailDto.MCharaDetail.birthday;
            this.lbHeight.text = _charaDetailDto.MCharaDetail.height;
            this.lbWeight.text = _charaDetailDto.MCharaDetail.weight;
            this.lbJob.text = _charaDetailDto.MCharaDetail.job;
            this.lbLike.text = _charaDetailDto.MCharaDetail.favorite;
            this.lbDislike.text = _charaDetailDto.MCharaDetail.dislikes;
            this.lbChapter.text = _charaDetailDto.MCharaDetail.group_name;

            #region - Chara Comment -

            // Thumbnails load asynchronously and are applied when ready. A slot whose intro id is
            // 0 or less keeps its old texture, but SetShowCommentButton hides that button.
            if (this._charaDetailDto.MCharaDetail.intro_chara_id_01 > 0) {
                var info = new CharaLoadInfo(this._charaDetailDto.MCharaDetail.intro_chara_id_01, CharaImageType.thumb_square);
                TextureLoader.CharaThumb.LoadOrDownload(info, (Texture2D texture) => {
                    _commentButtons[0].GetComponent<RawImage>().texture = texture;
                });
            }

            if (this._charaDetailDto.MCharaDetail.intro_chara_id_02 > 0) {
                var info = new CharaLoadInfo(this._charaDetailDto.MCharaDetail.intro_chara_id_02, CharaImageType.thumb_square);
                TextureLoader.CharaThumb.LoadOrDownload(info, (Texture2D texture) => {
                    _commentButtons[1].GetComponent<RawImage>().texture = texture;
                });
            }

            if (this._charaDetailDto.MCharaDetail.intro_chara_id_03 > 0) {
                var info = new CharaLoadInfo(this._charaDetailDto.MCharaDetail.intro_chara_id_03, CharaImageType.thumb_square);
                TextureLoader.CharaThumb.LoadOrDownload(info, (Texture2D texture) => {
                    _commentButtons[2].GetComponent<RawImage>().texture = texture;
                });
            }

            // Buttons are shown before their listeners are attached. Each button opens a modal
            // comment popup for its slot index and hides all three buttons until
            // OnCloseCharaCommentPopup restores them.
            this.SetShowCommentButton(true);
            _commentButtons[0].onClick.AddSingleListener(() => {
                var go = UpperViewManager.CreateAndShow(this._charaCommentPopupPrefab, UpperViewMode.Modal);
                var ctrl = go.GetComponent<CharaCommentPopup>();
                ctrl.Initialize(this._charaDetailDto.MCharaDetail, 0, OnCloseCharaCommentPopup);
                this.SetShowCommentButton(false);
            });

            _commentButtons[1].onClick.AddSingleListener(() => {
                var go = UpperViewManager.CreateAndShow(this._charaCommentPopupPrefab, UpperViewMode.Modal);
                var ctrl = go.GetComponent<CharaCommentPopup>();
                ctrl.Initialize(this._charaDetailDto.MCharaDetail, 1, OnCloseCharaCommentPopup);
                this.SetShowCommentButton(false);
            });

            _commentButtons[2].onClick.AddSingleListener(() => {
                var go = UpperViewManager.CreateAndShow(this._charaCommentPopupPrefab, UpperViewMode.Modal);
                var ctrl = go.GetComponent<CharaCommentPopup>();
                ctrl.Initialize(this._charaDetailDto.MCharaDetail, 2, OnCloseCharaCommentPopup);
                this.SetShowCommentButton(false);
            });
            #endregion


            // Refresh hides the home icon whenever the icon is assigned.
            if (goIconHomeChara) {
                goIconHomeChara.SetActive(false);
            }

            this.ApplyStatusHomeCharaButton();

            // 報酬ポップアップ
            this.pbRewards.onClick.RemoveAllListeners();
            // The reward popup receives the character id and the current bond level.
            this.pbRewards.onClick.AddListener(() => {
                var popup = UpperViewManager.CreateAndShow(this.pfKizunaRankReleaseConditionPopup);
                popup.Init(_charaId, this._charaDetailDto.chara_intimacy.intimacy.current);
            });

            // 着せ替えシーンへ
            this.pbChangeClothes.onClick.RemoveAllListeners();
            this.pbChangeClothes.onClick.AddListener(() => {
                // This transition and the three below pass the dto's m_chara_id. Coming back from
                // any of these scenes, GetAndRefresh reuses the cached dto.
                SceneTransitionManager.GotoScene(SceneType.CharaDressUp, new CharaDressUpSceneParams(_charaDetailDto.m_chara_id, TabType.Costume), TransitionType.BgChange);
            });

            // ★ 画集ボタン
            this.pbIllustAlbum.onClick.RemoveAllListeners();
            this.pbIllustAlbum.onClick.AddListener(() => {
                SceneTransitionManager.GotoScene(SceneType.AlbumIllust, new AlbumIllustSceneParams {m_chara_id = _charaDetailDto.m_chara_id}, TransitionType.BgChange);
            });
            // ★ ボイスボタン
            this.pbVoice.onClick.RemoveAllListeners();
            this.pbVoice.onClick.AddListener(() => {
                SceneTransitionManager.GotoScene(SceneType.AlbumVoice, new AlbumVoiceSceneParams(_charaDetailDto.m_chara_id, false), TransitionType.BgChange);
            });
            // ★カードボタン
            this.pbCardAlbum.onClick.RemoveAllListeners();
            this.pbCardAlbum.onClick.AddListener(() => {
                SceneTransitionManager.GotoScene(SceneType.AlbumCard, new AlbumCardSceneParams {m_chara_id = _charaDetailDto.m_chara_id}, TransitionType.BgChange);
            });

        }

        /// <summary>
        /// Called by a comment popup when it closes. It restores only the buttons that have an
        /// intro character.
        /// </summary>
        private void OnCloseCharaCommentPopup() {
            this.SetShowCommentButton(true);
        }

        /// <summary>
        /// With show_ false all three buttons are hidden. With true, only buttons whose intro id is
        /// above 0 appear; for example, ids 5, 0 and 7 show buttons 0 and 2. A loaded dto is
        /// required.
        /// </summary>
        private void SetShowCommentButton(bool show_) {
            var mCharaDetail = _charaDetailDto.MCharaDetail;

            this._commentButtons[0].gameObject.SetActive(show_ ? (mCharaDetail.intro_chara_id_01 > 0) : false);
            this._commentButtons[1].gameObject.SetActive(show_ ? (mCharaDetail.intro_chara_id_02 > 0) : false);
            this._commentButtons[2].gameObject.SetActive(show_ ? (mCharaDetail.intro_chara_id_03 > 0) : false);
        }
    }
}
