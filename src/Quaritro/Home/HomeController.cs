/*
 * Runs the home screen, from loading its data to the buttons that lead to other scenes.
 * OnEnterScene loads the common content data, then takes the HomeDto from the scene parameter or
 * fetches it from the home API, diverting to the login bonus scene when bonuses are pending. It
 * then queues and awaits image downloads and fills the banners, badges, labels, home character and
 * button listeners from that DTO. OnAppearScene either starts one tutorial coroutine chosen by the
 * tutorial step or opens a forced news popup. The title, news and startup paths all end in
 * OnPopupClose, which runs the daily beginner-mission message and the full-screen guide. Every
 * later handler reads the _homeDto that OnEnterScene stores, so that method must have reached its
 * setup first.
 */
using Quaritro.Common;
using Quaritro.Guide;
using Quaritro.Tutorial;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using Quaritro.Shop;
using Quaritro.CharaDetail;
using Quaritro.MissionList;

namespace Quaritro.Home
{
    /// <summary>
    /// ホーム画面の制御
    /// </summary>
    public class HomeController : SceneControllerBase
    {
        #region UI Component

        /// <summary>
        /// One instance of this prefab is created per newly earned title in
        /// ShowTitleGetPopupIfNeeded.
        /// </summary>
        [Header("Prefab")]
        [SerializeField] HomeTitleGetPopup pfHomeTitleGetPopup = null;
        /// <summary>
        /// Prefab for the small message view shown by PlayBeginnerMissionTutorialForDaily.
        /// </summary>
        [SerializeField] TutorialMessageMiniView tutorialMessageMini = null;

        [Header("Labels")]
        [SerializeField] Text ReceivableCountLabel;
        [SerializeField] Text CoinLabel;
        [SerializeField] Text GemLabel;
        [SerializeField] Text CharaName = null;
        [SerializeField] Text CharaComment = null;
        /// <summary>
        /// Text of the mission badge, set from mission.badge_count.
        /// </summary>
        [SerializeField] Text lbMission;

        [Header("Buttons")]
        [SerializeField] Button StoryButton;
        [SerializeField] Button GachaButton;
        [SerializeField] Button CardButton;
        [SerializeField] Button QuestButton;
        [SerializeField] Button MenuButton;
        [SerializeField] Button NewsButton;
        [SerializeField] Button ReceiveBoxButton;
        [SerializeField] Button MissionButton;
        [SerializeField] Button GemButton;
        [SerializeField] Button MilkHallButton;
        /// <summary>
        /// Opens the detail scene for the current home character's m_chara_id.
        /// </summary>
        [SerializeField] Button pbCharaDetail;
        /// <summary>
        /// Active only when the DTO carries revival_fes_button_info.
        /// </summary>
        [SerializeField] Common.RevivalEventButtonController _revivalEventButton = null;

        [Header("見回りボタンのふきだし")]
        [SerializeField] GameObject goQuestButtonBalloon = null;

        [Header("Objects")]
        [SerializeField] GameObject Parameters;
        [SerializeField] GameObject ReceivableCountBadge;
        [SerializeField] GameObject _newsBadge = null;


        [SerializeField] GameObject badgeMission;
        /// <summary>
        /// iconMission and iconBeginnerMission are toggled by mission.is_beginner, so exactly one
        /// of them is active.
        /// </summary>
        [SerializeField] GameObject iconMission;
        [SerializeField] GameObject iconBeginnerMission;
        /// <summary>
        /// On when hakoniwa_status.is_finish is true; off when the status is null.
        /// </summary>
        [SerializeField] GameObject _milkHallNoticeBadge = null;
        [SerializeField] GameObject _menuNoticeBadge = null;

        /// <summary>
        /// Each gauge's onRecover is replaced at the end of OnEnterScene so the gem label is
        /// re-read from ItemManager after a recovery.
        /// </summary>
        [SerializeField] List<UI.LpSpGaugeController> _staminaGaugeList; // 行動力ゲージ

        [Header("View")]
        [SerializeField]
        FlickBannerView BannerViewMain; //メインバナー

        [SerializeField]
        FlickBannerView BannerViewSub; //サブバナー

        [SerializeField]
        Text Dlap;

        [SerializeField]
        Button _charaTouchButton = null;

        /// <summary>
        /// Prefab for the popup shown when the home full-screen guide is at step 1.
        /// </summary>
        [SerializeField]
        ExplanImagePopup _explanFullScreenPopup = null;
        /// <summary>
        /// Registered for download in OnEnterScene when _guideStep is 1, so the image is ready
        /// before the popup in ShowFullScreenModeExplanPopup uses it.
        /// </summary>
        private const string EXPLAN_FULLSCREEN_IMAGE_PATH = "tutorial/body/tutorial_home_fullscreenmode_01.png";

        #endregion  UI Component

        /// <summary>　ユーザー情報　</summary>
        private HomeDto _homeDto;

        /// <summary>
        /// Copied from commonData.is_tutorial; when true, title popups are skipped and the forced
        /// news popup is not shown.
        /// </summary>
        private bool _isTutorial = false;
        /// <summary>
        /// Selects the coroutine in OnAppearScene and, in PlayQuestTutorial, whether the
        /// introductory messages are shown.
        /// </summary>
        private TutorialStep _tutorialStep;
        /// <summary>
        /// Read from the user's guide progress for HomeFullScreen; only the value 1 triggers the
        /// download and the explanation popup.
        /// </summary>
        private int _guideStep = 0;

        /// <summary>
        /// Each field holds the tutorial coroutine started for its step in OnAppearScene; at most
        /// one is started per appearance.
        /// </summary>
        private IEnumerator _questTutorial = null;
        private IEnumerator _cardTutorial = null;
        private IEnumerator _storyTutorial = null;
        private IEnumerator _missionTutorial = null;

        public override IEnumerator OnEnterScene()
        {
            Debug.Log("HomeController.OnEnterScene()");

            ItemManager.RequestMasterData();

            // コンテンツマスターが取れなければ
            bool isSuccess = false;
            // The callback reports whether the common data is available; on failure the coroutine
            // ends before base.OnEnterScene, leaving the screen uninitialised.
            yield return ContentsDataManager.Instance.GetCommonIfNull((suc) => isSuccess = suc);
            if (!isSuccess)
            {
                yield break; // スカる
            }

            // Runs only after the common data exists, because the steps below read commonData and
            // UserData.
            yield return base.OnEnterScene();

            // After the Top or LoginBonus scenes this parameter already is the DTO; from any other
            // scene it is replaced by the API result below.
            _homeDto = (HomeDto) SceneTransitionManager.currentSceneParam; // シーン遷移時に渡されたパラメータを取得しておく
            
            // トップ画面から呼ばれた時（起動時）はパラメータ内からhome_dtoを取ったりログインボーナスは見ない.
            if (SceneTransitionManager.prevScene != SceneType.Top && SceneTransitionManager.prevScene != SceneType.LoginBonus)
            {
                // ログインボーナス関連の受け取り等をしてきた場合はすでにパラメータ内にdtoがあるので飛ばす.
                bool succeeded = false;
                // APIリクエスト
                yield return new HomeApi().ConnectAndWait<HomeDto>((suc, dto) =>
                {
                    // Both values are written by the callback, so _homeDto reflects the API
                    // response even when it failed.
                    succeeded = suc;
                    _homeDto = dto;
                });

                // On failure nothing further is set up and no listeners are attached.
                if (!succeeded)
                {
                    // API失敗
                    yield break;
                }


                // ログインボーナス画面が出る必要があるかを調べる
                {
                    // Pending bonuses send the DTO on to the LoginBonus scene; coming back from
                    // that scene skips this whole block, so the redirect cannot repeat.
                    if (_homeDto != null && _homeDto.login_bonus_list != null && _homeDto.login_bonus_list.Count > 0)
                    {
                        SceneTransitionManager.GotoScene(SceneType.LoginBonus, _homeDto);

                        // この先の初期化処理は必要ないので止める.
                        yield break;
                    }
                }
            }

            // The tutorial and guide state is read here, before downloads are queued, because the
            // queued downloads depend on it.
            _isTutorial = ContentsDataManager.Instance.commonData.is_tutorial;
            _tutorialStep = ContentsDataManager.Instance.commonData.tutorial.Step;

            _guideStep = ContentsDataManager.Instance.UserData.GetGuideStep(GuideType.HomeFullScreen);

            Parameters.SetActive(true);

            if (_homeDto.information != null)
            {
                // Only entries with an image file name are registered; empty or null names are
                // skipped.
                foreach (var data in _homeDto.information.information_lists.events_list)
                {
                    // 画像ファイル名もないものはダウンロードの対象にしない
                    if (string.IsNullOrEmpty(data.image_file_name)) continue;

                    // インフォメーションボタンの画像を読み込み
                    TextureLoader.Default.RegisterDownloadInfo(data.image_file_name);
                }

                // Same rule as the events list, applied to operation notices.
                foreach (var data in _homeDto.information.information_lists.operation_list)
                {
                    // 画像ファイル名もないものはダウンロードの対象にしない
                    if (string.IsNullOrEmpty(data.image_file_name)) continue;

                    // インフォメーションボタンの画像を読み込み
                    TextureLoader.Default.RegisterDownloadInfo(data.image_file_name);
                }
            }

            // This tutorial character image is queued only for the two routine quest tutorial
            // steps.
            if (_tutorialStep == TutorialStep.RoutineSetting || _tutorialStep == TutorialStep.RoutinePlay)
            {
                TutorialUtility.RegisterDownloadTutorialChara(TutorialChara.nn00af);
            }

            // Queues the guide image so OnPopupClose can show it without loading.
            if (_guideStep == 1)
            {
                TextureLoader.Default.RegisterDownloadInfo(EXPLAN_FULLSCREEN_IMAGE_PATH);
            }

            // リソースの読み込み処理を待つ
            yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default);

            // DTOの情報に沿って広告バナーを生成
            if (_homeDto.banner_list != null && _homeDto.banner_list.Count > 0)
            {
                // 先頭をメイン、残りをサブに分ける
                List<FlickBannerDto> mainBanners = _homeDto.banner_list.Take(1).ToList();
                // With four banners the main view gets one and the sub view gets three; with one
                // banner the sub view gets an empty list. A null or empty banner_list leaves both
                // views untouched.
                List<FlickBannerDto> subBanners = _homeDto.banner_list.Skip(1).ToList();

                // リスト分けされたバナーを個別の配列としてバナービューに配置する
                BannerViewMain.SetItemList(mainBanners);
                BannerViewSub.SetItemList(subBanners);
            }

            // A missing status object counts as false, which hides the badge.
            _milkHallNoticeBadge.SetActive(_homeDto.hakoniwa_status != null ? _homeDto.hakoniwa_status.is_finish : false);
            _menuNoticeBadge.SetActive(_homeDto.menu_status != null ? _homeDto.menu_status.is_menu_notice : false);

            // A count of zero still writes "0" to the label, but the next line hides the badge
            // that contains it.
            ReceivableCountLabel.text = _homeDto.stock_receivable_count.ToString();
            ReceivableCountBadge.SetActive(_homeDto.stock_receivable_count > 0);

            ApplyNewsBadgeShow();

            // mission
            iconBeginnerMission.SetActive(_homeDto.mission.is_beginner);
            // Normal and beginner mission icons are mutually exclusive.
            iconMission.SetActive(!_homeDto.mission.is_beginner);
            lbMission.text = _homeDto.mission.badge_count.ToString();
            // The badge shows only when badge_count is positive.
            badgeMission.SetActive(_homeDto.mission.badge_count > 0);

            if (_homeDto.QuestButtonAdditionalLabel == null)
            {
                goQuestButtonBalloon.SetActive(false);
            }
            else
            {
                goQuestButtonBalloon.SetActive(true);
            }

            // ホームキャラの初期化
            HomeCharacter hc = HomeCharacter.Instance;
            // Awaited, so the currency labels and button listeners below are only set after the
            // home character is ready.
            yield return hc.Initialize(_homeDto.home_chara, null, _homeDto.chara_intimacy.intimacy.current, _homeDto.chara_intimacy.rest_intimacy_get_count);

            // Both currency amounts come from ItemManager rather than from the DTO, with comma
            // separators.
            CoinLabel.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.point_count);
            GemLabel.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.gem_count);

            // Listeners are attached only after all loading succeeds; an early yield break leaves
            // the buttons with no handlers.
            GachaButton.onClick.AddListener(OnGachaButtonClick);
            MenuButton.onClick.AddListener(OnMenuButtonClick);
            MissionButton.onClick.AddListener(OnMissionButtonClick);
            NewsButton.onClick.AddListener(OnNewsButtonClick);
            CardButton.onClick.AddListener(OnCardButtonClick);
            StoryButton.onClick.AddListener(OnStoryButtonClick);
            ReceiveBoxButton.onClick.AddListener(OnReceiveBoxButtonClick);
            QuestButton.onClick.AddListener(OnQuestButtonClick);
            GemButton.onClick.AddListener(OnGemButtonClick);
            pbCharaDetail.onClick.AddListener(OnPbCharaDetailClick);
            MilkHallButton.onClick.AddListener(OnMilkHallClick);

            // イベント進捗ボタン
            bool isExsitsButtonInfo = _homeDto.revival_fes_button_info != null;
            // The button is hidden when there is no info and shown with that info otherwise.
            _revivalEventButton.gameObject.SetActive(isExsitsButtonInfo);

            if (isExsitsButtonInfo)
            {
                // The info is also stored on playerData so other parts of the program can read it.
                ContentsDataManager.Instance.playerData.revival_fes_button_info = _homeDto.revival_fes_button_info;
                _revivalEventButton.SetInfo(_homeDto.revival_fes_button_info);
            }
            
            // navi_menu_banner_info is copied to playerData whenever playerData exists, even when
            // the DTO value is null.
            if (ContentsDataManager.Instance.playerData != null)
            {
                ContentsDataManager.Instance.playerData.navi_menu_banner_info = _homeDto.navi_menu_banner_info;
            }

            // 称号取得ポップアップ
            ShowTitleGetPopupIfNeeded();

            // ポップアップ表示
            StartCoroutine(CommonPopupManager.ShowPopupListAndWait(_homeDto.popup_list));

            // 称号やポップアップもなくインフォメーションポップアップも強制じゃない場合はオンクローズの処理を呼ぶ
            if (_homeDto.new_glory_list.Count == 0)
            {
                // OnPopupClose is started directly only when there are no new titles, the
                // information is not forced and popup_list is null or empty; otherwise the title
                // or news popups start it when they close.
                if (_homeDto.information == null || !_homeDto.information.is_force)
                {
                    if (_homeDto.popup_list == null || _homeDto.popup_list.Count == 0)
                    {
                        StartCoroutine(OnPopupClose());
                    }
                }
            }

            // Assigning onRecover replaces any earlier callback on each gauge rather than adding
            // another.
            _staminaGaugeList.ForEach(gauge =>
            {
                gauge.onRecover = () =>
                {
                    GemLabel.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.gem_count);
                };
            });
        }

        /**
        *	シーンが表示された時の処理
        */
        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();

            // In tutorial mode the forced news popup is never shown; the step alone decides what
            // runs.
            if (_isTutorial)
            {
                switch (_tutorialStep)
                {
                    // The gacha steps and any unlisted step start no coroutine on this screen.
                    case TutorialStep.FirstGacha:
                    case TutorialStep.FriendGacha:
                        break;
                    case TutorialStep.RoutinePlay:
                    case TutorialStep.RoutineSetting:
                        // The coroutine is kept in a field before starting so a reference to the
                        // running instance exists.
                        _questTutorial = PlayQuestTutorial();
                        StartCoroutine(_questTutorial);
                        break;
                    case TutorialStep.CardTree1:
                    case TutorialStep.CardTree2:
                        _cardTutorial = PlayCardTreeTutorial();
                        StartCoroutine(_cardTutorial);
                        break;
                    case TutorialStep.CharaStorySelect:
                    case TutorialStep.CharaStoryPlay:
                    case TutorialStep.PrologueStart_1_2_3:
                    case TutorialStep.PrologueStart_4_5:
                        _storyTutorial = PlayStoryTutorial();
                        StartCoroutine(_storyTutorial);
                        break;
                    case TutorialStep.BeginnerMission:
                        _missionTutorial = PlayBeginnerMissionTutorial();
                        StartCoroutine(_missionTutorial);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Either the event or the operation list must be non-empty for the forced news
                // popup to open.
                if (_homeDto.information != null && _homeDto.information.is_force
                    && _homeDto.information.information_lists != null
                    && ((_homeDto.information.information_lists.events_list != null && _homeDto.information.information_lists.events_list.Count > 0)
                    || (_homeDto.information.information_lists.operation_list != null && _homeDto.information.information_lists.operation_list.Count > 0)))
                {
                    // Opens only when information is forced and has at least one event or
                    // operation entry.
                    ShowNewsPopup();
                }
            }

            // Every coroutine started above runs on its own; this method does not wait for them.
            yield break;
        }

        /**
        *	シーンが非表示になった時の処理
        */
        public override IEnumerator OnDisappearScene()
        {
            yield return base.OnDisappearScene();

            if (_isTutorial)
            {
                // そのまま動かすと上に被っているオーバーレイの上に乗ってしまうので戻す.
                TutorialManager.HideArrow();
                TutorialManager.HideFocusAndOverlay(true);
                TutorialManager.LiftDownAllObject();
            }
        }

        /**
        *	シーンから退去する時の処理
        */
        public override IEnumerator OnExitScene()
        {
            yield return base.OnExitScene();

            // Ends and destroys tutorial objects only when a tutorial is still running, such as
            // when a tutorial button moved the player to another scene.
            if (TutorialManager.isRunning)
            {
                yield return TutorialManager.EndTutorialAndWait();
                TutorialManager.DestroyAll();
            }
        }

        /**
        *	クエストのチュートリアル演出
        */
        public IEnumerator PlayQuestTutorial()
        {
            // The overlay is shown first, and the half-second wait comes before any focus or
            // message appears.
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(0.5f);

            switch (_tutorialStep)
            {
                // Only RoutineSetting shows the three introductory messages; RoutinePlay goes
                // straight to the focus on the quest button.
                case TutorialStep.RoutineSetting:
                    yield return TutorialUtility.ShowMessageAndWait(
                        new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_quest_message1"), Vector2.zero, null, TutorialChara.nn00aa, false),
                        new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_quest_message2"), Vector2.zero, null, TutorialChara.nn00ac, false),
                        new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_quest_message3"), Vector2.zero, null, TutorialChara.nn00aa, false)
                    );
                    TutorialManager.HideMessage();
                    break;
                default:
                    break;
            }

            // The focus is a 320-unit circle centred at (520, -240); the arrow sits 150 units to
            // its left at (370, -240) and points right toward it.
            TutorialManager.ShowFocus(new Vector2(520f, -240f), new Vector2(320, 320), TutorialFocusShape.Circle, immediate: true);
            TutorialManager.ShowArrow(new Vector2(370f, -240), TutorialArrowDirection.Right);
            // Lifting the button above the overlay keeps it tappable while the rest of the screen
            // is covered.
            TutorialManager.LiftUpObject(QuestButton.gameObject);

            IsReadyTest = true;

            // The same click also reaches OnQuestButtonClick, added as a listener in OnEnterScene,
            // so this coroutine only waits and does not start the quest itself.
            yield return QuestButton.OnClickAsObservable().First().ToYieldInstruction();
        }

        /**
        *   カードツリーのチュートリアル演出
        */
        public IEnumerator PlayCardTreeTutorial()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(0.5f);

            Button _switchSceneButton = CardButton;

            // The focus circle is centred at (305, -281.5) and the arrow at (230, -290), 75 units
            // to the left and pointing right.
            TutorialManager.ShowFocus(new Vector2(305f, -281.5f), new Vector2(200f, 200), TutorialFocusShape.Circle, immediate: true);
            TutorialManager.ShowArrow(new Vector2(230f, -290), TutorialArrowDirection.Right);

            TutorialManager.LiftUpObject(_switchSceneButton.gameObject);

            IsReadyTest = true;

            // Navigation is done by the CardButton listener; this coroutine only waits for the
            // first click.
            yield return _switchSceneButton.OnClickAsObservable().First().ToYieldInstruction();
        }

        /**
        *   ストーリーのチュートリアル演出
        */
        public IEnumerator PlayStoryTutorial()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(0.5f);

            Button _switchSceneButton = StoryButton;

            // Same layout as the card tutorial, shifted to the story button: focus at x = -15 and
            // arrow at x = -90.
            TutorialManager.ShowFocus(new Vector2(-15f, -281.5f), new Vector2(200f, 200), TutorialFocusShape.Circle, immediate: true);
            TutorialManager.ShowArrow(new Vector2(-90f, -290), TutorialArrowDirection.Right);

            TutorialManager.LiftUpObject(_switchSceneButton.gameObject);

            IsReadyTest = true;

            yield return _switchSceneButton.OnClickAsObservable().First().ToYieldInstruction();
        }

        /**
        *	ミッションボタンを押した演出
        */
        public IEnumerator PlayBeginnerMissionTutorial()
        {
            // Unlike the quest, card and story tutorials, the focus and arrow placement is left to
            // TutorialUtility.WaitForButtonClick, which is given the button itself.
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(0.5f);

            // プレイヤーがボタンを押すまで待つ
            yield return Quaritro.Tutorial.TutorialUtility.WaitForButtonClick(MissionButton, TutorialFocusShape.Circle, TutorialArrowDirection.Right);
        }

        /// <summary>
        /// Shows one short message next to the raised mission button and then ends and destroys the
        /// tutorial itself, instead of waiting for a click.
        /// </summary>
        private IEnumerator PlayBeginnerMissionTutorialForDaily()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(0.5f);

            Button _switchSceneButton = MissionButton;
            Vector2 pos = TransformUtil.GetRelativePositionFromCanvas(_switchSceneButton.transform);

            TutorialManager.LiftUpObject(_switchSceneButton.gameObject);

            // キャラチュートリアルを開く
            var begginerMissionTutorial = UpperViewManager.CreateAndShow<TutorialMessageMiniView>(tutorialMessageMini, UpperViewMode.Modeless, UpperViewLayer.Tutorial);
            // The message text comes from external text; the 2f argument is passed through to the
            // mini view.
            yield return begginerMissionTutorial.ShowMessageAndWait(new TutorialMessageMiniInfo(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_begginer_mission_message"), new Vector2(529, -90), null, 2f));
            // The view is destroyed before the tutorial ends so no leftover view remains on the
            // tutorial layer.
            UpperViewManager.HideAndDestroy(begginerMissionTutorial.gameObject);

            // チュートリアルを終わる
            yield return TutorialManager.EndTutorialAndWait();
            TutorialManager.DestroyAll();
        }

        #region functions

        /// <summary>
        /// 全画面モード
        /// </summary>
        private void ShowFullScreenModeExplanPopup()
        {
            // The popup uses the image queued for download in OnEnterScene, with the shared
            // confirm title.
            var popup = UpperViewManager.CreateAndShow<ExplanImagePopup>(_explanFullScreenPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
            popup.Initialize(EXPLAN_FULLSCREEN_IMAGE_PATH, SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), null, string.Empty);
        }

        /// <summary>
        /// ポップアップ表示終了直後に呼ばれるコルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator OnPopupClose()
        {
            // The flag is cleared after the message plays, so a later OnPopupClose call in this
            // scene, for example after closing the news popup, does not replay it.
            if (_homeDto.mission.beginner_intro_flag)
            {
                // 入門ミッションのデイリー配布説明用のポップアップを表示
                yield return StartCoroutine(PlayBeginnerMissionTutorialForDaily());
                _homeDto.mission.beginner_intro_flag = false;
            }

            if (_guideStep == 1)
            {
                // ガイド判定
                // フルスクリーンモードの説明中
                ShowFullScreenModeExplanPopup();

                // Advancing the guide step is awaited, and it runs only after the popup has been
                // created.
                yield return ContentsDataManager.Instance.UserData.ProceedGuideStep(GuideType.HomeFullScreen);
            }
        }

        /// <summary>
        ///　インフォメーションボタンのバッジ表示・非表示設定
        /// </summary>
        private void ApplyNewsBadgeShow()
        {
            // The badge is shown only when information exists and at least one item counts as new.
            if (_homeDto.information != null && _homeDto.information.information_lists.GetInfomationNewCount() > 0)
            {
                _newsBadge.SetActive(true);
            }
            else
            {
                _newsBadge.SetActive(false);
            }
        }

        private void OnGachaButtonClick()
        {
            // The gacha, menu, card, story and present handlers each only switch scenes with a
            // background-change transition.
            SceneTransitionManager.GotoScene(SceneType.GachaTop, transition: TransitionType.BgChange);
        }

        private void OnMenuButtonClick()
        {
            SceneTransitionManager.GotoScene(SceneType.MenuTop, transition: TransitionType.BgChange);
        }

        private void OnMissionButtonClick()
        {
            // フラグ処理
            int isBeginner = _homeDto.mission.is_beginner ? 1 : 0;

            // The beginner flag is passed as 1 or 0 because the mission list parameter takes an
            // int.
            SceneTransitionManager.GotoScene(SceneType.MissionList, new MissionListSceneController.MissionListSceneParam(isBeginner), transition: TransitionType.BgChange);
        }

        private void OnNewsButtonClick()
        {
            ShowNewsPopup();
        }
        /// <summary>
        /// Nothing opens when information is null; on close the badge is re-evaluated, and
        /// OnPopupClose runs only if there are no new titles, since the title popups start it
        /// themselves.
        /// </summary>
        private void ShowNewsPopup()
        {
            if (_homeDto.information != null)
            {
                // The popup is loaded from a resource path as a modal view.
                GameObject panelGo = UpperViewManager.CreateAndShow("Prefabs/Home/Home_News", RALDATOR.UpperView.UpperViewMode.Modal);
                HomeNewsPopupController panel = panelGo.GetComponent<HomeNewsPopupController>();
                panel.Initialize(_homeDto.information.information_lists, () =>
                {
                    ApplyNewsBadgeShow();
                    if (_homeDto.new_glory_list.Count == 0)
                    {
                        StartCoroutine(OnPopupClose());
                    }
                });
            }
        }

        private void OnCardButtonClick()
        {
            SceneTransitionManager.GotoScene(SceneType.CharaMenu, transition: TransitionType.BgChange);
        }

        private void OnStoryButtonClick()
        {
            SceneTransitionManager.GotoScene(SceneType.StorySelect, transition: TransitionType.BgChange);
        }

        private void OnReceiveBoxButtonClick()
        {
            SceneTransitionManager.GotoScene(SceneType.PresentList, transition: TransitionType.BgChange);
        }


        private void OnQuestButtonClick()
        {
            // Quest start is run as a coroutine rather than as a direct scene change.
            StartCoroutine(QuestStartUtil.StartQuest());
        }

        private void OnGemButtonClick()
        {
            // Opens the shop scene set to show the gem purchase list.
            SceneTransitionManager.GotoScene(SceneType.ShopList,
                new ShopListSceneParams(ShopDisplayType.charge_gem),
                TransitionType.BgChange);
        }

        private void OnPbCharaDetailClick()
        {
            SceneTransitionManager.GotoScene(
                SceneType.CharaDetail,
                new CharaDetailSceneParams(_homeDto.home_chara.m_chara_id),
                TransitionType.BgChange
            );
        }

        private void OnMilkHallClick()
        {
            // This is the only handler here that uses a black fade instead of the
            // background-change transition.
            SceneTransitionManager.GotoScene(
                 SceneType.MilkHall, transition: TransitionType.FadeBlack);
        }

        private void ShowTitleGetPopupIfNeeded()
        {
            // With no new titles nothing is created, and OnPopupClose is started elsewhere.
            if (_homeDto.new_glory_list.Count == 0)
            {
                return;
            }

            // In tutorial mode titles are not shown.
            if (_isTutorial)
            {
                return;
            }

            // 取得した称号分生成して前に持ってくる
            int counter = 0;
            // The counter rises once per created popup and falls as each one closes, so
            // OnPopupClose starts only after the last one closes. With three titles it goes 3, 2,
            // 1, 0 and fires on the third close.
            _homeDto.new_glory_list.ForEach(m_glory_id =>
            {
                counter++;
                HomeTitleGetPopup popup = UpperViewManager.CreateAndShow(pfHomeTitleGetPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                popup.Init(m_glory_id, () =>
                {
                    counter--;
                    if (counter <= 0)
                    {
                        StartCoroutine(OnPopupClose());
                    }
                });
            });
        }
        #endregion
    }
}
