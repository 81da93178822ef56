/*
 * Runs the stage-select screen for one area, which arrives as the scene parameter. Awake picks the
 * starting stage and queues its background downloads, and OnEnterScene waits for those downloads
 * before wiring the carousel, tabs, buttons and battle toggle. Every change of selection writes
 * SelectStage and then calls Refresh, which redraws flags, title, buttons, background, bonus
 * icons, cost labels and balloon from that one field. Item-activation and exchange-shop popups
 * fetch the area list again and copy the new unlock state into the existing quest objects before
 * refreshing. Update counts down the area's remaining time, which is corrected for app pauses, and
 * tutorials start once the scene has appeared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using Quaritro.Common;
using Quaritro.MilkHall;
using Quaritro.Model;
using Quaritro.Shop.ShopExchangeItem;

namespace Quaritro.Quest.StageSelect
{
    public class QuestStageSelectController : SceneControllerBase
    {
        /// <summary>
        /// Inspector entry that pairs a limit type with an outline colour. CreateCostLabel looks
        /// entries up by type and reads the colour directly, so every limit type that can appear in
        /// a display item list needs an entry here.
        /// </summary>
        [System.Serializable]
        public class LimitItemLabelSetting
        {
            /// <summary>
            /// 制限タイプ
            /// </summary>
            public LimitType type;
            /// <summary>
            /// 枠の色
            /// </summary>
            public Color outlineColor;
        }

        [Header("Images")]
        [SerializeField] private RawImage Background;

        [Header("Texts")]
        [SerializeField] private Text StartButtonLabel;

        [Header("Buttons")]
        [SerializeField] private Button InfoButton;
        [SerializeField] private Button QuestButton;
        [SerializeField] private Button _inactiveQuestButton;
        [SerializeField] private Button InactiveBattleButton;

        [Header("Toggle")]
        [SerializeField] private Toggle BattleToggle;
        [SerializeField] private GameObject BattleToggleRoot;

        [Header("子コントローラ")]
        [SerializeField] private QuestStageSelectTabController TabController;
        [SerializeField] private QuestStageItemLister StageLister;
        [SerializeField] private AreaHeaderController AreaHeaderController;
        [SerializeField] private QuestStageCarousel Carousel;
        [SerializeField] private QuestStageController battlePlaceController;
        [SerializeField] private QuestStartButtonBalloonController _balloonController;
        [SerializeField] private UnlockEffectController _umlockEffect;
        [SerializeField] private ItemConsumeConfirmPopup _itemConsumeConfirmPopup;
        [SerializeField] private ShopExchangeItemCostWithDiscription _itemCostLabelProttype;
        [SerializeField] private GameObject _itemCostLabelRoot;
        [SerializeField] private List<LimitItemLabelSetting> _itemCostLabelSettings;
        [SerializeField] private GameObject _questAppealBonus;
        [SerializeField] private Transform _questAppealBonusGrid;
        [SerializeField] private BonusIconCell _questAppealBonusPrototype;

        [Header("Tutorial")]
        [SerializeField] private TutorialSpecificBalloon _pfBalloon;

        [SerializeField] private Transform _messageAmuletsGrid;
        /// <summary>
        /// The currently selected place, which is either a QuestPlace or the area's BattlePlace.
        /// Handlers set this field first and then call Refresh, which reads only this field to
        /// decide what to draw.
        /// </summary>
        IPlace SelectStage;
        /// <summary>
        /// The area's quests as IPlace, kept in the same order as Area.quest_list. The carousel
        /// index is read against this list, and Refresh scrolls by index in Area.quest_list, so the
        /// two orders must match.
        /// </summary>
        List<IPlace> questList;
        UAreaStage Area;
        /// <summary>
        /// Cost labels that are kept between refreshes and reused while the number of items stays
        /// the same.
        /// </summary>
        List<ShopExchangeItemCostWithDiscription> _itemCostLabels = new List<ShopExchangeItemCostWithDiscription>();

        /// <summary>
        /// Seconds left before the area closes. A value of -1 or 0 means no countdown runs, and
        /// once the countdown ends the value is clamped to 0 so the time-up alert appears only
        /// once.
        /// </summary>
        float? RemainingTime;
        /// <summary>
        /// realtimeSinceStartup captured when the app pauses, used to subtract the paused span when
        /// it resumes.
        /// </summary>
        float pausedTime;

        IEnumerator _questTutorial;

        /// <summary>
        /// Message portraits for the battle guide: index 0 is used for the first message and index
        /// 1 for the later ones. Awake registers them for download under the same guide-step
        /// condition the guide checks.
        /// </summary>
        readonly string[] _tutorialCharaImageNames = {
            "tutorial/chara/tutorial_chara_nn00af.png",
            "tutorial/chara/tutorial_chara_kk00aa.png"
        };

        void Awake()
        {
            // The scene parameter must be a UAreaStage. The cast fails for anything else.
            Area = (UAreaStage)SceneTransitionManager.currentSceneParam;
            RemainingTime = (float)(Area.remaining_seconds);
            for (int i = 0; i < Area.quest_list.Count; i++)
            {
                // Each quest gets a back-reference to its area. The background files are only
                // queued here; the actual download happens in OnEnterScene's StartDownloadAndWait.
                Area.quest_list[i].area = Area;
                TextureLoader.Default.RegisterDownloadInfo($"/bg/body/{Area.quest_list[i].MQuest.background_file_name}",
                                                           ResourceDownloader.QueueType.Default);
            }
            if (Area.BattlePlace != null)
            {
                Area.BattlePlace.area = Area;
                TextureLoader.Default.RegisterDownloadInfo($"/bg/body/{Area.BattlePlace.MBattle.background_file_name}",
                                                           ResourceDownloader.QueueType.Default);
                TextureLoader.CharaFull.RegisterDownloadInfo(16, ResourceDownloader.QueueType.Default);
            }

            // Starting selection, in priority order: a place with select_flag set, then the last
            // played place for this area stage (looked up in battle_list or quest_list by its
            // type), then the first quest. Example: no flag is set and the last played place is
            // battle 5, which is in battle_list, so battle 5 is selected.
            SelectStage = Area.Places.FirstOrDefault(p => p.select_flag);
            LastPlayedPlace place = LastPlayedPlace.Get(Area.m_area_stage_id);
            if (SelectStage == null && place != null)
            {
                if (place.PlaceType == PlaceType.Battle)
                {
                    if (Area.battle_list != null)
                        SelectStage = Area.battle_list.FirstOrDefault(b => b.m_battle_id == place.PlaceId);
                }
                else
                {
                    SelectStage = Area.quest_list.FirstOrDefault(q => q.m_quest_id == place.PlaceId);
                }
            }

            if (SelectStage == null)
                SelectStage = Area.quest_list.FirstOrDefault();

            if (ContentsDataManager.Instance.UserData.GetGuideStep(Guide.GuideType.FirstQuestAndBattle) == 1)
            {
                foreach (var path in _tutorialCharaImageNames)
                    TextureLoader.Default.RegisterDownloadInfo(path, ResourceDownloader.QueueType.Default);
            }

            // Shows the starting stage's background right away, before OnEnterScene builds the
            // rest of the screen.
            TextureLoader.Default.LoadOrDownload($"/bg/body/{SelectStage.bg_file_name}", Background);
        }

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            // Waits for every download queued in Awake, so the backgrounds and tutorial portraits
            // are available to later synchronous loads.
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);

            questList = Area.quest_list.Cast<IPlace>().ToList();
            StageLister.SetItemList(questList);

            // A flick selects the quest at the carousel's new index and moves the tab to match.
            // Refresh is not called directly here.
            Carousel.SetOnFlick(() =>
            {
                SelectStage = questList[Carousel.currentIndex];
                TabController.ChangeSelectTab(SelectStage);
            });

            AreaHeaderController.Initialize(Area,null);

            Common.NavigationController.Instance.SetBackButtonCallback(() =>
            {
                // Clears the background colour before going back to area select, passing the same
                // Area object along.
                Background.color = Color.clear;
                SceneTransitionManager.GotoScene(SceneType.QuestAreaSelect, Area);
            });

            QuestButton.onClick.AddListener(() =>
            {
                // For a battle, opens friend selection with a deck-select parameter that carries
                // the battle id and a cooperator id of 0. For a quest, opens deck selection with
                // the quest itself.
                if (SelectStage is BattlePlace)
                {
                    Quaritro.Battle.BattleDeckSelectSceneParam param = new Quaritro.Battle.BattleDeckSelectSceneParam()
                    {
                        selectStage = (BattlePlace)SelectStage,
                        postParam = new Quaritro.Battle.BattleInfoPostParameter()
                        {
                            m_battle_id = SelectStage.stage_id,
                            cooperator_id = 0
                        }
                    };
                    SceneTransitionManager.GotoScene(SceneType.BattleFriendSelect, param,TransitionType.BgChange);
                }
                else
                {
                    SceneTransitionManager.GotoScene(SceneType.QuestDeckSelect, SelectStage);
                }
                

            });

            InfoButton.onClick.AddListener(() =>
            {
                TabController.ChangeDisplayInfo();
            });

            // The tab callback is the quest-side path into Refresh: picking a tab replaces
            // SelectStage and then redraws.
            TabController.Initialize(SelectStage.stage_id, questList, stage => { SelectStage = stage; Refresh(); }, false);

            // The inactive battle button is shown only when the area has no battle place. Its
            // alert text depends on whether the area's battle master is an event battle.
            InactiveBattleButton.gameObject.SetActive(Area.BattlePlace == null);
            InactiveBattleButton.onClick.AddListener(() =>
            {
                if (Area.MAreaStage.MBattle.IsEventBattle)
                    AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_battle_release_popup_title"),
                                                  SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_event_battle_release_popup_caption"),
                                                  null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                else AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_battle_release_popup_title"),
                                                   SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_battle_release_popup_caption"),
                                                   null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
            });
            // The toggle exists only when a battle place exists.
            var isBattleAvailable = Area.BattlePlace != null;
            BattleToggle.gameObject.SetActive(isBattleAvailable);
            BattleToggle.targetGraphic.gameObject.SetActive(isBattleAvailable);
            if (isBattleAvailable)
            {
                BattleToggle.onValueChanged.AddListener(isOn =>
                {
                    // Only the switch to on is handled here. Returning to quests happens through
                    // the tabs or the carousel.
                    if (!isOn) return;

                    SelectStage = Area.BattlePlace;
                    // callIsOn is false because the toggle already holds true at this point, so
                    // Refresh should not write isOn back from inside the toggle's own handler.
                    Refresh(callIsOn: false);
                });

                // The amulet message grid is shown only when the battle place has an active
                // effect, using the battle's label text.
                if (Area.BattlePlace.is_active_effect)
                {
                    new MessageAmuletsObjectManager().
                        ShowAmuletsMessageObject(_messageAmuletsGrid, Area.BattlePlace.label_text , false);
                    _messageAmuletsGrid.gameObject.SetActive(true);
                }
                else
                {
                    _messageAmuletsGrid.gameObject.SetActive(false);
                }
            }

            // The first Refresh jumps the carousel straight to the starting quest instead of
            // animating the scroll.
            Refresh(immediateScroll: true);
        }

        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();

            // The quest tutorial and the battle guide are started independently. The guide
            // coroutine always starts but ends at once unless its own conditions hold.
            if (NeedsQuestTutorial())
            {
                _questTutorial = PlayQuestTutorial();
                StartCoroutine(_questTutorial);
            }

            StartCoroutine(CoShowBattleGuideIfNeeded());
        }

        public override IEnumerator OnDisappearScene()
        {
            // Tutorial visuals are taken down only when the quest-tutorial step still applies at
            // the moment the scene disappears.
            if (NeedsQuestTutorial())
            {
                TutorialManager.HideArrow();
                TutorialManager.HideFocusAndOverlay();

                TutorialManager.LiftDownAllObject();
            }
            yield break;
        }

        public override IEnumerator OnExitScene()
        {
            // Ends and destroys any running tutorial, whichever coroutine started it, before the
            // scene is left.
            if (TutorialManager.isRunning)
            {
                yield return TutorialManager.EndTutorialAndWait();
                TutorialManager.DestroyAll();
            }
        }

        void Update()
        {
            // Stops counting when the countdown is disabled (-1), already finished (0) or unset.
            if (RemainingTime == null || RemainingTime == -1f || RemainingTime == 0f) return;
            RemainingTime -= Time.deltaTime;
            if (RemainingTime != null && RemainingTime <= 0f)
            {
                // Clamping to 0 makes the guard above stop later frames. Example: 0.01 s left and
                // a frame of 0.016 s gives -0.006, which becomes 0, so the alert shows once.
                // Confirming the alert goes back to area select.
                RemainingTime = 0f;
                AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_timeup_popup_caption"), () => SceneTransitionManager.GotoScene(SceneType.QuestAreaSelect), UpperViewLayer.Alert, AlertManager.SizeType.Small);
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Time.deltaTime does not account for time spent suspended, so the paused span is
            // measured with realtimeSinceStartup and subtracted on resume. Example: paused at 100
            // s and resumed at 160 s, so 60 s is taken off. If that drives the value to 0 or
            // below, the next Update shows the time-up alert.
            if (RemainingTime == null || RemainingTime == -1f || RemainingTime == 0f) return;
            if (pauseStatus)
            {
                pausedTime = Time.realtimeSinceStartup; //現在時刻を保存
            }
            else
            {
                float time = Time.realtimeSinceStartup; //現在時刻を取得
                float ignoreTime = time - pausedTime;   //停止した時間を求める
                RemainingTime -= ignoreTime;
            }
        }

        void Refresh(bool immediateScroll = false, bool callIsOn = true)
        {
            // With no selection there is nothing to draw, so the app returns to the Boot scene.
            if (SelectStage == null)
            {
                SceneTransitionManager.GotoScene(SceneType.Boot);
                return;
            }

            // The select flags follow the current selection, and Awake reads select_flag first
            // when it chooses the starting stage.
            bool isBattle = SelectStage is BattlePlace;
            if (Area.BattlePlace != null)
                Area.BattlePlace.select_flag = isBattle;
            Area.quest_list.ForEach(q => q.select_flag = q == SelectStage);

            if (callIsOn)
            {
                BattleToggle.isOn = isBattle;
            }

            string battleTitle = Area.IsFes ? "routine_event_battle_title" : "routine_battle_title";
            Common.NavigationController.Instance.SetTitle(ExternalTextController.Instance.GetText(
                isBattle ? battleTitle : "routine_stage_select_title"));

            // In battle mode the quest list is hidden through its CanvasGroup, by making it
            // transparent and unclickable, rather than by deactivating it.
            StageLister.GetComponent<CanvasGroup>().alpha = isBattle ? 0 : 1;
            StageLister.GetComponent<CanvasGroup>().blocksRaycasts = !isBattle;
            if (isBattle)
            {
                battlePlaceController.StartDrawData((BattlePlace)SelectStage);
                // A battle always gets the active start button. Quests decide below based on
                // is_playable.
                QuestButton.gameObject.SetActive(true);
                _inactiveQuestButton.gameObject.SetActive(false);
            }

            // Festival areas use the event-battle wording for both the label and the title.
            string battleButtonLabel = Area.IsFes
                ? "routine_stage_select_go_to_event_battle"
                : "routine_stage_select_go_to_battle";
            StartButtonLabel.text = ExternalTextController.Instance.GetText(
                    isBattle ? battleButtonLabel : "routine_stage_select_go_to_quest");

            TextureLoader.Default.LoadOrDownload($"/bg/body/{SelectStage.bg_file_name}", Background);

            if (SelectStage is QuestPlace)
            {
                QuestPlace selectQuest = SelectStage as QuestPlace;
                // The index comes from Area.quest_list, which has the same order as questList, so
                // the carousel and the tabs stay aligned.
                Carousel.ScrollTo(Area.quest_list.IndexOf(selectQuest), immediateScroll);

                if (selectQuest.condition_info != null)
                {
                    foreach (var data in selectQuest.condition_info)
                    {
                        // Each unlock condition gets a tap action: an item-activation confirm when
                        // activate_popup_info is set, and an exchange shop when the group id is
                        // positive. Both can run for one condition.
                        data.callback = () =>
                        {
                            if (data.activate_popup_info != null)
                            {
                                StartCoroutine(ShowItemConsumePopup(data.activate_popup_info));
                            }
                            if (data.m_exchange_shop_group_id > 0)
                            {
                                ShowExchangeItemPopup(data.m_exchange_shop_group_id);
                            }
                        };
                    }
                }

                // Refresh runs on every selection change, so old listeners are removed first.
                // Without this, one tap would open one popup for each earlier refresh.
                _inactiveQuestButton.onClick.RemoveAllListeners();
                _inactiveQuestButton.onClick.AddListener(() =>
                {
                    CommonPopupManager.Show(new PopupBody() {
                        popup_type = PopupBody.PopupType.scroll,
                        title = SingletonBehaviour<ExternalTextController>.Instance.GetText("scroll_content_popup_title"),
                        contents = SingletonBehaviour<ExternalTextController>.Instance.GetText("scroll_content_popup_message"),
                        scroll_list = selectQuest.condition_info
                    } , null);
                });
                QuestButton.gameObject.SetActive(selectQuest.is_playable);
                _inactiveQuestButton.gameObject.SetActive(!selectQuest.is_playable);
                // A locked quest's button can be tapped only when there are conditions to list in
                // the scroll popup. Locked quests also play the waiting state of the unlock
                // effect.
                _inactiveQuestButton.interactable = (selectQuest.condition_info != null) && (selectQuest.condition_info.Count > 0);

                if (!selectQuest.is_playable)
                {
                    _umlockEffect.PlayStay();
                }
            }
            // The battle toggle row is hidden for weekly areas and for event areas with no
            // festival id. Example: an event area with m_fes_id 0 hides it, while one with
            // m_fes_id 3 shows it.
            BattleToggleRoot.SetActive(Area.MArea.area_category != AreaCategory.weekly &&
                                       !(Area.MArea.area_category == AreaCategory.events && Area.MArea.m_fes_id == 0));

            // The appeal bonus block appears only when the selected stage has a non-empty item id
            // list. The icons are rebuilt on every refresh.
            var isDisplayAppealBonus = !string.IsNullOrEmpty(SelectStage.appeal_m_item_id_list);
            _questAppealBonus.SetActive(isDisplayAppealBonus);
            if (isDisplayAppealBonus)
            {
                CreateAppealBonusIcon(SelectStage.appeal_m_item_id_list);
            }

            // A null list hides the cost row. An empty list also hides it, inside CreateCostLabel.
            if (SelectStage.display_item_list != null)
            {
                CreateCostLabel(SelectStage.display_item_list);
            }
            else
            {
                _itemCostLabelRoot.SetActive(false);
            }

            // The balloon appears when the stage has activate item info. Its callback supplies a
            // delay, after which the area list is fetched again and the screen is redrawn.
            bool canShowBalloon = SelectStage.activate_item_info != null;
            _balloonController.gameObject.SetActive(canShowBalloon);
            if (canShowBalloon)
            {
                _balloonController.SetInfo(SelectStage.activate_item_info, waitSeconds =>
                {
                    StartCoroutine(ConnectAreaListWaitAndRefresh(waitSeconds));
                });
            }
        }

        /// <summary>
        /// クエストタブチュートリアル
        /// </summary>
        IEnumerator PlayQuestTutorial()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();

            yield return new WaitForSeconds(0.5f);

            // The focus is the button's size padded by 40×20, and the arrow sits near its left
            // edge. Example: a 200×80 button gives a 240×100 focus with the arrow at x−102, y−14
            // from the button's centre. The coroutine ends at the first click on the quest button.
            var pos  = TransformUtil.GetRelativePositionFromCanvas(QuestButton.transform);
            var size = QuestButton.GetComponent<RectTransform>().sizeDelta;
            size.x  += 40f;
            size.y  += 20f;
            TutorialManager.ShowFocus(pos, size, TutorialFocusShape.Rectangle);
            TutorialManager.ShowArrow(pos + new Vector2(-size.x * 0.5f + 18f, -14f),
                                      TutorialArrowDirection.Right);
            TutorialManager.LiftUpObject(QuestButton.gameObject);

            IsReadyTest = true;
            yield return QuestButton.OnClickAsObservable().First().ToYieldInstruction();
        }

        /// <summary>
        /// 設定チュートリアルが来てるか
        /// </summary>
        /// <returns></returns>
        bool NeedsQuestTutorial()
        {
            return Quaritro.Tutorial.
                TutorialUtility.IsTutorial(Quaritro.Tutorial.TutorialStep.RoutineSetting);
        }

        /// <summary>
        /// 政府要請ミニガイド表示
        /// </summary>
        IEnumerator CoShowBattleGuideIfNeeded()
        {
            // Writes the current guide step to the log before any checks, so it is logged even
            // when no guide runs.
            Debug.LogWarning("政府要請ガイド");
            Debug.LogWarning("現ガイド番号: " + ContentsDataManager.Instance.UserData.GetGuideStep(Guide.GuideType.FirstQuestAndBattle));


            // The guide runs only when a battle place exists and the FirstQuestAndBattle guide
            // step is 1. That is the same step condition under which Awake queued the portrait
            // images that are loaded synchronously below.
            if (Area.BattlePlace == null) yield break;

            if (ContentsDataManager.Instance.UserData.GetGuideStep(Guide.GuideType.FirstQuestAndBattle) != 1)
                yield break;

            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();

            // Hides the characters on every QuestStageController in the scene while the guide is
            // shown.
            FindObjectsOfType<QuestStageController>().ToList().ForEach(cell => cell.IsCharaVisible = false);

            var pos = TransformUtil.GetRelativePositionFromCanvas(BattleToggle.transform);
            var size = BattleToggle.GetComponent<RectTransform>().sizeDelta;
            // The tap area is the toggle's unpadded rectangle, with its corner at the left and top
            // edges (y grows upward), while the focus is padded by 40 on each axis. Example: a
            // 120×60 toggle at (0,0) gives a tap rect at (−60, 30) sized 120×60 and a focus of
            // 160×100.
            var rect = new Rect(pos.x - size.x * 0.5f, pos.y + size.y * 0.5f, size.x, size.y);

            size += 40 * Vector2.one;
            TutorialManager.ShowFocus(pos, size, TutorialFocusShape.Rectangle);
            TutorialManager.SetTapEnabledRect(rect);

            var balloon = UpperViewManager.CreateAndShow<TutorialSpecificBalloon>(_pfBalloon,
                UpperViewMode.Modal, UpperViewLayer.Tutorial);
            balloon.SetText(ExternalTextController.Instance.GetText("battle_guide_0"));
            // The balloon stays for 2 s, then a 0.8 s gap follows before the first message.
            yield return new WaitForSeconds(2.0f);

            UpperViewManager.HideAndDestroy(balloon.gameObject);
            yield return new WaitForSeconds(0.8f);

            var charaTex = new List<Texture2D>();
            foreach (var path in _tutorialCharaImageNames)
            {
                charaTex.Add(TextureLoader.Default.Load(path));
            }

            TutorialManager.ShowMessage(new TutorialMessageInfo(ExternalTextController.Instance.GetText("battle_guide_1"),
                                                                Vector2.zero, null, charaTex[0], false));
            TutorialManager.ShowArrow(new Vector2(pos.x + 10, pos.y - 32), TutorialArrowDirection.Up);
            // Continues after the first value change of the battle toggle, which is the only
            // tappable area.
            yield return BattleToggle.onValueChanged.AsObservable().First().ToYieldInstruction();

            TutorialManager.HideFocus(false);
            TutorialManager.HideArrow();
            TutorialManager.LiftDownAllObject();

            yield return TutorialManager.ShowMessageAndWait(
                new TutorialMessageInfo(ExternalTextController.Instance.GetText("battle_guide_2"),
                                        Vector2.zero, null, charaTex[1], false));

            yield return TutorialManager.ShowMessageAndWait(
                new TutorialMessageInfo(ExternalTextController.Instance.GetText("battle_guide_3"),
                                        Vector2.zero, null, charaTex[1], false));
            yield return TutorialManager.HideMessageAndWait();

            //通常クエストにハイライト
            pos = TransformUtil.GetRelativePositionFromCanvas(QuestButton.transform);
            size = QuestButton.GetComponent<RectTransform>().sizeDelta;
            size.x += 40f;
            size.y += 20f;
            TutorialManager.ShowFocus(pos, size, TutorialFocusShape.Rectangle);
            TutorialManager.ShowArrow(new Vector2(pos.x + 10, pos.y + 40), TutorialArrowDirection.Down);
            TutorialManager.LiftUpObject(QuestButton.gameObject);

            // After highlighting the quest button, the guide again waits for the next value change
            // of the battle toggle before it ends.
            yield return BattleToggle.onValueChanged.AsObservable().First().ToYieldInstruction();
        }

        IPlace GetActivatedStage(ItemActivateDto dto)
        {
            // Only a quest selection can be replaced by an activation. When the response carries a
            // quest list, the local quests are updated in place and the newly opened quest is
            // returned by id. Otherwise the result is null and the selection stays as it is.
            if (SelectStage is QuestPlace)
            {
                QuestPlace quest = null;
                if (dto.quest_open.quest_list != null)
                {
                    RefreshQuestList(dto.quest_open.quest_list);
                    quest = questList.Cast<QuestPlace>().FirstOrDefault(
                        d => d.m_quest_id == dto.quest_open.m_quest_id);
                }
                return quest;
            }
            return null;
        }

        IEnumerator ShowItemConsumePopup(ActivatePopupInfo info)
        {
            // 確認ポップアップを表示
            bool isActivate = false;
            bool isClosed = false;
            var popup = Instantiate(_itemConsumeConfirmPopup);
            // The popup's callback records the answer and marks it closed. The coroutine waits for
            // both the show animation and that callback before hiding the popup.
            popup.SetData(info.m_item_id, info.cost_count,
                ExternalTextController.Instance.GetText("quest_activate_item_consume_discription"),
                ExternalTextController.Instance.GetText("quest_activate_item_consume_subdiscription"), isYes => {
                isActivate = isYes;
                isClosed = true;
            });
            yield return UpperViewManager.ShowAndWait(popup.gameObject, UpperViewMode.Popup, UpperViewLayer.Popup);
            yield return new WaitWhile(() => !isClosed);
            yield return UpperViewManager.HideAndWait(popup.gameObject);

            if (isActivate)
            {
                ItemActivateDto dto = null;
                // Waits until the activation helper hands back a result. The wait only ends once
                // dto is non-null.
                yield return StartCoroutine(ItemActivateHelper.ExecuteItemActivate(info,
                    result => dto = result));
                yield return new WaitWhile(() => dto == null);

                var stage = GetActivatedStage(dto);
                if (stage != null)
                {
                    // Selects the unlocked quest, pauses 0.5 s, plays the tab's unlock effect, and
                    // redraws only after the screen unlock effect finishes, so the redraw does not
                    // cut the animation short.
                    SelectStage = stage;
                    yield return new WaitForSeconds(0.5f);
                    var selectTab = TabController.GetSelectTab();
                    selectTab.PlayUnlockEffect();
                    _umlockEffect.PlayUnlock(() =>
                    {
                        Refresh();
                        TabController.RefreshTabAll(questList);
                    });
                }
            }
        }

        void ShowExchangeItemPopup(int shopId)
        {
            // Closing the exchange shop always fetches the area list again, because exchanges can
            // change unlock state and cost items.
            CommonPopupManager.Show(new PopupBody()
            {
                popup_type = PopupBody.PopupType.exchangeShop,
                content_id = shopId,
            }, () =>
            {
                StartCoroutine(ConnectAreaListAndRefresh());
            });
        }

        IEnumerator ConnectAreaListWaitAndRefresh(float seconds)
        {
            // Waits the number of seconds the balloon supplied, then does the same refetch as
            // after an exchange.
            yield return new WaitForSeconds(seconds);
            yield return ConnectAreaListAndRefresh();
        }

        IEnumerator ConnectAreaListAndRefresh()
        {
            var areaListDto = new AreaListDto();
            bool succeeded = false;
            yield return new AreaListApi().ConnectAndWait<AreaListDto>((suc, dto) => 
            {
                succeeded = suc;
                areaListDto = dto;
            });
            // If the request fails, the screen is left unchanged.
            if (!succeeded) yield break;
            // Finds this area stage in the new area list by id and copies its quest state into the
            // existing objects.
            var stage = areaListDto.AllStages.FirstOrDefault(d => d.m_area_stage_id == Area.m_area_stage_id);
            RefreshQuestList(stage.quest_list);
            if (SelectStage is QuestPlace)
            {
                QuestPlace selectQuest = SelectStage as QuestPlace;
                // Selects the quest again by id after the update. A battle selection is kept as it
                // is.
                QuestPlace changedQuest = questList.Cast<QuestPlace>().FirstOrDefault(d => d.m_quest_id == selectQuest.m_quest_id);
                SelectStage = changedQuest;
            }
            Refresh();
            TabController.RefreshTabAll(questList);
        }

        void RefreshQuestList(List<QuestPlace> questList_)
        {
            // Updates the existing quest objects instead of replacing them, so references held in
            // questList, Area.quest_list and the tabs stay valid. Only playability, activate info,
            // conditions and display items are copied, and each local quest id must be present in
            // the new list.
            foreach (var place in questList)
            {
                var quest = place as QuestPlace;
                QuestPlace changedQuest = questList_.FirstOrDefault(d => d.m_quest_id == quest.m_quest_id);
                quest.is_playable = changedQuest.is_playable;
                quest.activate_item_info = changedQuest.activate_item_info;
                quest.condition_info = changedQuest.condition_info;
                quest.display_item_list = changedQuest.display_item_list;
            }
        }

        void CreateAppealBonusIcon(string strAppealBonusMItemIdList)
        {
            // Parses a comma-separated id list. Example: "3,0,12" makes icons for items 3 and 12,
            // and 0 is skipped. Select is lazy, so int.Parse runs in the second loop, after the
            // old icons are destroyed, and every entry must be an integer.
            var IdList = strAppealBonusMItemIdList.Split(',').Select(int.Parse);
            foreach (Transform child in _questAppealBonusGrid)
            {
                // The prototype lives in the same grid, so it is kept while the other children are
                // destroyed, and it is hidden after the clones are made.
                if (child.gameObject == _questAppealBonusPrototype.gameObject) continue;
                Destroy(child.gameObject);
            }
            foreach (var id in IdList)
            {
                if (id == 0) continue;
                GiveBonus bonus = new GiveBonus()
                {
                    give_type = GiveType.item,
                    give_id = id
                };
                var iconCell = Instantiate(_questAppealBonusPrototype, _questAppealBonusGrid);
                iconCell.gameObject.SetActive(true);
                // IDだけわかればいいのでそれ以外は設定なし。
                StartCoroutine(iconCell.DrawData(bonus));
            }
            _questAppealBonusPrototype.gameObject.SetActive(false);
        }

        void CreateCostLabel(List<DisplayItemInfo> itemList)
        {
            bool isItemActive = itemList.Count > 0;
            _itemCostLabelRoot.SetActive(isItemActive);
            // プレファブの個数が違っていたら作り直す
            bool isCreate = _itemCostLabels.Count == itemList.Count ? false : true;
            if (isCreate)
            {
                foreach (var label in _itemCostLabels)
                {
                    Destroy(label.gameObject);
                }
                _itemCostLabels = new List<ShopExchangeItemCostWithDiscription>();
            }
            for (int i = 0; i < itemList.Count; i++)
            {
                ShopExchangeItemCostWithDiscription label = null;
                if (isCreate)
                {
                    label = Instantiate(_itemCostLabelProttype, _itemCostLabelRoot.transform);
                    label.gameObject.SetActive(true);
                    _itemCostLabels.Add(label);
                }
                else
                {
                    label = _itemCostLabels[i];
                }
                // The label text is the limit type's enum description, and the outline colour
                // comes from the inspector setting for that limit type.
                string description = itemList[i].limitType.GetEnumDescription();
                LimitItemLabelSetting limitSetting = _itemCostLabelSettings.FirstOrDefault(d => d.type == itemList[i].limitType);
                label.Initialize(itemList[i].m_item_id, description, limitSetting.outlineColor);
            }
        }
    }
}
