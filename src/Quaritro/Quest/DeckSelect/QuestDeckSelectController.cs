/*
 * Drives the deck selection screen shown before a quest starts. Awake reads the QuestPlace passed
 * by the scene transition. OnEnterScene downloads resources and then calls Initialize, which
 * fetches quest info from the server through GetAndRefresh and fills the banner, cost, fever
 * gauge, deck carousel and support item slots from it. The fetch is repeated whenever support
 * items are exchanged, the card list changes or auto-organize edits a deck. Pressing the quest
 * button runs a chain of checks covering stamina, empty deck slots and the time limit, and can
 * show an item confirm popup before QuestStart moves to the quest scene. A tutorial path is
 * layered over the same scene callbacks whenever NeedsQuestTutorial is true.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Card.DeckEdit.QuestDeckEdit;
using Quaritro.Common;
using Quaritro.Model;
using Quaritro.Quest;
using Quaritro.Quest.Main;
using Quaritro.Tutorial;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;
using Debug = UnityEngine.Debug;
using Observable = UniRx.Observable;

namespace Quaritro.Quest.DeckSelect
{
    public class QuestDeckSelectController : SceneControllerBase
    {
        /// <summary>
        /// Assigned in Awake to the latest instance, so other objects can reach the current screen
        /// without holding a reference.
        /// </summary>
        public static QuestDeckSelectController Main { get; private set; }

        [Header("GameObjects")]
        [SerializeField]
        private GameObject TalkOff;
        [SerializeField]
        private GameObject TalkOn;
        [SerializeField]
        private GameObject MissionOff;
        [SerializeField]
        private GameObject MissionOn;
        [SerializeField]
        private GameObject MissionLabel;
        [SerializeField] private GameObject _itemIconRoot;

        [Header("Buttons")]
        [SerializeField]
        private Button QuestButton;
       
        [Header("Texts")]
        [SerializeField]
        private Text LpCost;
        [SerializeField]
        private RawImage LpImage;
        [SerializeField] private GameObject LpLabel;
        [SerializeField]
        private Text CardName;
        [SerializeField]
        private Text BonusCountLabel;

        [Header("Images")]
        [SerializeField]
        private RawImage CardImage;
        [SerializeField]
        private RawImage BonusIcon;
        [SerializeField]
        private RawImage Background;
      
        [Header("Prefabs")]
        [SerializeField]
        private GameObject _recoveryItemDialogPrefab;
        [SerializeField]
        private SmallThumbnailItemController _cardThumbPrefab;
        [SerializeField]
        private Transform _cardThumbRoot;

        [Header("子コントローラ")]
        [SerializeField]
        private QuestDeckListViewController ListController;
        [SerializeField]
        private QuestFeverGaugeController _feverGauge;
        [SerializeField] private SupportItemSlotGroupController _supportItemSlotGroup;
        [SerializeField]
        private ItemUseConfirmPopup _itemUseConfirmpopup;
        [SerializeField]
        private AreaHeaderController AreaHeaderController;
      
        /// <summary>
        /// Quest place taken from the scene parameter in Awake; nearly every method reads it, so
        /// the scene must be entered with a QuestPlace.
        /// </summary>
        private QuestPlace Stage;
        private QuestInfoDto _dto;
        
        /// <summary>デッキリスト</summary>
        private QuestDeckListDto DeckList;
        /// <summary>周回クリアまでの経過時間</summary>
        private float _elapsedTime = 0f;
        /// <summary>
        /// realtimeSinceStartup captured when the app pauses, later used to add the paused span to
        /// _elapsedTime.
        /// </summary>
        private float _pausedTime = 0f;
        /// <summary>
        /// Support item ids passed to the quest scene; it stays an empty list unless a set of
        /// support items is read on the quest button press.
        /// </summary>
        private List<int> _idList = new List<int>();
        /// <summary>
        /// True only when the last fetched dto carried support item info; controls both the slot
        /// group's visibility and whether item ids are read.
        /// </summary>
        private bool isAvailableSupportItem;
        private IEnumerator _questTutorial;
        private SmallThumbnailItemController _cardThumb;
        
        private void Awake()
        {
            Main = this;
            base.Awake();
            // The cast throws if the transition parameter is not a QuestPlace, so this scene has
            // to be opened with one.
            this.Stage = (QuestPlace) SceneTransitionManager.currentSceneParam;
            TextureLoader.Default.LoadOrDownload("/bg/body/" + this.Stage.MQuest.background_file_name, this.Background, null);
        }

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();
            // A positive fes id means the area belongs to a fes, so its master data is cached
            // before anything reads it.
            if (Stage.area.MArea.m_fes_id > 0)
            {
                ContentsDataManager.Instance.CacheMFesDataIfNull(Stage.area.MArea.MFes, Stage.area.is_revival);
            }
            if (NeedsQuestTutorial())
            {
                TutorialUtility.RegisterDownloadTutorialChara(new[] {TutorialChara.nn00af});
                // In the tutorial, deck 1 is filled with a recommended deck built from an empty
                // starting card list.
                yield return CardListUtil.CoSetRecommendedQuestDeck(1, new List<CardSummaryDto>(), null);
            }
            // Downloads are awaited before the card art is loaded, so the full-length card image
            // and its face layout use resources that are already present.
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
            TextureLoader.CardFull.Load(new CardFullLoadInfo(Stage.MQuest.m_card_id, Stage.MQuest.display_limit_break_flag, CardFullImageType.full_length), this.CardImage);
            CardFullLayoutUtil.SetLayoutUIRoot(Stage.MQuest.m_card_id, Stage.MQuest.display_limit_break_flag, this.CardImage.transform, CardFullLayoutUtil.LayoutType.Face, CardFullLayoutUtil.FaceScaleType.Adjust);

            yield return Initialize();
        }
        
        /// <summary>
        /// isCreateObject is false when refreshing after a support item exchange; this skips
        /// DisplayTalkData and DisplayMissionData, which clone new icons on every call and would
        /// otherwise add duplicates.
        /// </summary>
        private IEnumerator Initialize(bool isCreateObject = true)
        {
            yield return GetAndRefresh();
            // A failed fetch leaves _dto null, so the screen stays without buttons or data.
            if (_dto == null) yield break;
            
            SetButtonEvent();
            if (isCreateObject)
            {
                DisplayTalkData();  
                DisplayMissionData();
            }

            if (_dto.quest_info != null)
            {
                var questInfo = _dto.quest_info;
                if (questInfo.fever_wave_rest > 0)
                {
                    _feverGauge.PlayGaugeEffect();
                    // Remaining fever waves map onto a 0–1 gauge by dividing by 5; for example, 3
                    // remaining waves gives 0.6.
                    _feverGauge.SetValueActiveGauge(questInfo.fever_wave_rest / (float)5);
                }
                else
                {
                    _feverGauge.SetValueGaugeImmediate(questInfo.fever_value);
                }
            }

            AreaHeaderController.Initialize(_dto.quest_info.display_cost_list);

            isAvailableSupportItem = _dto.support_item_info != null;
            _supportItemSlotGroup.gameObject.SetActive(isAvailableSupportItem);
            if (isAvailableSupportItem)
            {
                _supportItemSlotGroup.CreateSelectableSlot(_dto.support_item_info);
                // Exchanging a support item refetches everything through Initialize(false), which
                // rebuilds the slots from the new dto.
                _supportItemSlotGroup.onExchangeCallback = () => StartCoroutine(Initialize(false));
            }
        }

        private IEnumerator GetAndRefresh()
        {
            bool succeeded = false;
            // The callback fills _dto and DeckList only on success; on failure they keep their
            // previous values and the method stops below.
            yield return new QuestInfoApi(Stage.m_quest_id).ConnectAndWait<QuestInfoDto>((suc, dto) =>
            {
                succeeded = suc;
                if (!suc) return;
                _dto = dto;
                var deckList = dto.deck_info;
                foreach (var deckDto in deckList.deck_list)
                {
                    // Every deck gets the shared intimacy list from the deck info.
                    deckDto.CharaIntimacyList = deckList.chara_intimacy_list;
                }
                DeckList = deckList;
            });
            if (!succeeded) yield break;

            DeckList.deck_list.ForEach(d =>
            {
                // Empty slots are null entries, so they are filtered out before each card is
                // tagged with the quest display category.
                d.card_list.Where(c => c != null).ToList().ForEach(c => c.DisplayDeckCategory = "quest");
            });

            // バナー情報
            switch (Stage.complete_bonus.give_type)
            {
                case GiveType.card:
                    _itemIconRoot.SetActive(false);
                    _cardThumbRoot.gameObject.SetActive(true);
                    // The card thumbnail is created once and reused by later refreshes.
                    if (_cardThumb == null)
                    {
                        _cardThumb = Instantiate(_cardThumbPrefab, _cardThumbRoot);
                    }

                    var dto = new CardSummaryDto { m_card_id = Stage.complete_bonus.give_id };
                    var data = new ThumbnailDrawData(dto, 0.8f, DefaultThumbnailType.NotSet);
                    _cardThumb.DrawData(data, CardStatusType.none);
                    break;
                case GiveType.item:
                    _itemIconRoot.SetActive(true);
                    _cardThumbRoot.gameObject.SetActive(false);
                    TextureLoader.Item.LoadOrDownload(Stage.complete_bonus.give_id, (UnityEngine.Texture2D texture) =>
                    {
                        BonusIcon.texture = texture;
                    });
                    break;
            }

            // LP消費量
            LpCost.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_deck_select_lp_cost"), Stage.stamina_cost);

            // A stamina item id above zero means the quest is paid with an item rather than LP, so
            // the item icon replaces the LP label.
            var isStaminaItem = Stage.stamina_m_item_id > 0;
            LpLabel.SetActive(!isStaminaItem);
            LpImage.gameObject.SetActive(isStaminaItem);
            if (isStaminaItem)
            {
                TextureLoader.Item.LoadOrDownload(Stage.stamina_m_item_id, (UnityEngine.Texture2D texture) =>
                {
                    if (LpImage.texture == null) return;
                    LpImage.texture = texture;
                });
            }

            // ボーナスの獲得数
            BonusCountLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_deck_select_bonus_count"), Stage.complete_bonus.give_count);

            CardName.text = Stage.chara_name;

            DeckList.deck_list.ForEach(d =>
            {
                // Exactly the deck whose number matches the default quest deck number is flagged
                // as main; deck numbers are compared as strings.
                d.MainFlag = d.deck_number == DeckList.default_quest_deck_number;
            });
            ListController.SetItemList(DeckList.deck_list);
            // 前回使用したデッキがなければデフォルトのデッキを表示する
            if (Stage.area.LastUseDeckNumber == 0)
            {
                // LastUseDeckNumber 0 means no deck was used before, so the carousel opens on the
                // default deck instead.
                ListController.carousel.ScrollTo(DeckList.deck_list.FindIndex(deck => deck.deck_number == DeckList.default_quest_deck_number), true);
            }
            else
            {
                ListController.carousel.ScrollTo(DeckList.deck_list.FindIndex(deck => deck.deck_number == Stage.area.LastUseDeckNumber.ToString()), true);
            }
            
            // Registers a listener bound to this gameObject that reruns GetAndRefresh whenever the
            // card list changes.
            ContentsDataManager.Instance.AddOnCardListChangedListener(gameObject, ()=>StartCoroutine(GetAndRefresh()));
        }

        /// <summary>
        /// シーン開始演出の再生
        /// </summary>
        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();
            
            if (NeedsQuestTutorial())
            {
                // The running tutorial coroutine is stored in _questTutorial.
                _questTutorial = PlayQuestTutorial();
                StartCoroutine(_questTutorial);
            }
        }
        
        public override IEnumerator OnDisappearScene()
        {
            if (NeedsQuestTutorial())
            {
                // Tutorial arrow, focus and lifted objects are cleared when the scene disappears;
                // the tutorial itself is ended in OnExitScene.
                TutorialManager.HideArrow();
                TutorialManager.HideFocusAndOverlay(true);
                TutorialManager.LiftDownAllObject();
            }
            yield break;
        }
        
        public override IEnumerator OnExitScene()
        {
            if (NeedsQuestTutorial())
            {
                yield return TutorialManager.EndTutorialAndWait();
                TutorialManager.DestroyAll();
            }
        }
        
        private void Update()
        {
            // Counts the time spent on this screen; the quest button compares it against the
            // area's remaining seconds.
            _elapsedTime += UnityEngine.Time.deltaTime;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                _pausedTime = UnityEngine.Time.realtimeSinceStartup;
            }
            else
            {
                var current = UnityEngine.Time.realtimeSinceStartup;
                // Adds the wall-clock length of a pause to the elapsed time; for example, pausing
                // at 100s and resuming at 160s adds 60 seconds.
                var diff = current - _pausedTime;
                _elapsedTime += diff;
            }
        }
        
        public IEnumerator PlayQuestTutorial()
        {
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();
            yield return new WaitForSeconds(0.5f);

            yield return TutorialUtility.ShowMessageAndWait(new[]
            {
                new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_quest_message4"), Vector2.zero, null, TutorialChara.nn00af, false)
            });
            TutorialManager.HideMessage();

            var pos = TransformUtil.GetRelativePositionFromCanvas(QuestButton.transform);
            var size = QuestButton.GetComponent<RectTransform>().sizeDelta;
           
            // The focus rectangle is padded by 40×20 around the quest button, and the arrow sits
            // half a button width to its left and 16 units lower, pointing right.
            TutorialManager.ShowFocus(pos, size + new Vector2(40, 20), TutorialFocusShape.Rectangle, false);
            TutorialManager.ShowArrow(pos + new Vector2(-size.x * 0.5f, -16), TutorialArrowDirection.Right);
            TutorialManager.LiftUpObject(QuestButton.gameObject, false, true);
            
            IsReadyTest = true;
            // The coroutine finishes on the first quest button click.
            yield return Observable.First(QuestButton.OnClickAsObservable()).ToYieldInstruction();
        }

        #region ボタンイベント

        private void SetButtonEvent()
        {
            // 戻るボタン
            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.QuestStageSelect, Stage.area, TransitionType.BgChange);
            });

            // Existing listeners are removed first because Initialize can run more than once,
            // which would otherwise stack click handlers.
            QuestButton.onClick.RemoveAllListeners();
            QuestButton.onClick.AddListener(() => StartCoroutine(CoOnQuestButtonClick()));
        }

        private void DisplayTalkData()
        {
            // Clones talk_max icons next to the templates; the first talk of them are "on". For
            // example, talk 2 and talk_max 5 gives 2 on and 3 off. The templates are then hidden.
            for (int i = 0; i < Stage.talk_max; i++)
            {
                if (i < Stage.talk)
                {
                    Instantiate(TalkOn, TalkOn.transform.parent);
                }
                else
                {
                    Instantiate(TalkOff, TalkOff.transform.parent);
                }
            }

            TalkOff.SetActive(false);
            TalkOn.SetActive(false);
        }

        private void DisplayMissionData()
        {
            // Builds three mission rows, with mission numbers starting at 1 as checked in
            // cleared_mission, and shifts each row 57.5 units lower than the previous one; for
            // example, row index 2 is moved 115 units down. Each label shows the condition
            // description of MQuestMissions at that index.
            for (int i = 0; i < 3; i++)
            {
                var isCleared = Stage.cleared_mission.Contains(i + 1);
                var origin = isCleared ? MissionOn : MissionOff;
                var created = Instantiate(origin, origin.transform.parent);
                created.SetActive(true);
                var rt = created.GetComponent<RectTransform>();
                rt.localPosition = rt.localPosition - new Vector3(0, 57.5f * i);

                var created2 = Instantiate(MissionLabel, MissionLabel.transform.parent);
                var rt2 = created2.GetComponent<RectTransform>();
                rt2.localPosition = rt2.localPosition - new Vector3(0, 57.5f * i);
                created2.GetComponent<Text>().text = Stage.MQuestMissions[i].MQuestMissionCondition.description;
            }

            MissionOff.SetActive(false);
            MissionLabel.SetActive(false);
            MissionOn.SetActive(false);
        }

        /// <summary>
        ///  クエストチュートリアル中かどうか判定する
        /// </summary>
        private bool NeedsQuestTutorial()
        {
            return TutorialUtility.IsTutorial(TutorialStep.RoutineSetting);
        }

        /// <summary>
        /// Runs the checks in order, stopping at the first one that fails: LP when no stamina item
        /// is used, then the stamina item count, then empty slots in the deck centered in the
        /// carousel, then the time limit. Support item confirmation comes last.
        /// </summary>
        private IEnumerator CoOnQuestButtonClick()
        {
            // LPチェック
            if (Stage.stamina_m_item_id == 0 && ContentsDataManager.Instance.playerData.lp.current < Stage.stamina_cost)
            {
                var recoveryItemDialog = UpperViewManager.CreateAndShow(_recoveryItemDialogPrefab, UpperViewMode.Modal);
                var dialog = recoveryItemDialog.GetComponent<RecoveryItemDialog>();
                dialog.Initialize(RecoveryItemDialog.Mode.LP, ItemManager.UItemList);
                yield break;
            }

            if (Stage.stamina_m_item_id > 0 && ItemManager.CountOwnItems(new[] {Stage.stamina_m_item_id}) < Stage.stamina_cost)
            {
                CommonPopupManager.Show(_dto.quest_info.less_stamina_popup, null);
                yield break;
            }

            // 未編成枠がないかチェック
            if (DeckList.deck_list[ListController.carousel.currentIndex].card_list.Contains(null))
            {
                AlertManager.ShowConfirmAlert(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("alert_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_deck_select_alert"),
                    null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                yield break;
            }

            // 制限時間チェック
            if (Stage.area.remaining_seconds != -1 && Stage.area.remaining_seconds - _elapsedTime <= 0)
            {
                AlertManager.ShowConfirmAlert(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_timeup_popup_caption"),
                    () =>
                    {
                        SceneTransitionManager.GotoScene(SceneType.QuestAreaSelect, null);
                    },
                    UpperViewLayer.Alert, AlertManager.SizeType.Small);
                yield break;
            }

            if (isAvailableSupportItem)
            {
                _idList = _supportItemSlotGroup.GetSetItemIdList();
            }

            if (_idList.Count > 0)
            {
                // 補助アイテム選択ポップアップ
                var popup = UpperViewManager.CreateAndShow(_itemUseConfirmpopup, UpperViewMode.Popup);

                // The quest only starts after the popup's confirm callback runs; without selected
                // items it starts immediately.
                popup.Initialize(_idList, SingletonBehaviour<ExternalTextController>.Instance.GetText("use_questitem_confirm_label"),
                    () => StartCoroutine(QuestStart()));
            }
            else
            {
                StartCoroutine(QuestStart());
            }
        }

        private IEnumerator QuestStart()
        {
            // The deck number is parsed from the carousel's centered deck, so deck numbers must be
            // numeric strings.
            var deckNumber = int.Parse(ListController.GetCenteredData().deck_number);

            LastPlayedPlace.Set(Stage.area.m_area_stage_id, PlaceType.Quest, Stage.m_quest_id);
            LastPlayedArea.Set(Stage.area.MArea.area_category);

            LoadingViewManager.Show(LoadingType.Default);
            // The loading view stays up while the character's quest-play voice coroutine runs, and
            // the scene changes only afterwards.
            yield return Stage.MQuest.MCard.MChara.CoPlayVoice(CategoryType.quest_play);
            LoadingViewManager.Hide(LoadingType.Default);
            
            QuestPlaySceneParam sceneParam = new QuestPlaySceneParam()
            {
                questPlace = Stage,
                deckNumber = deckNumber,
                supportItemList = _idList
            };
            SceneTransitionManager.GotoScene(SceneType.QuestMain, sceneParam, TransitionType.FadeBlack);
        }

        /// <summary>
        /// 自動編成ボタンクリックコールバック
        /// </summary>
        public IEnumerator CoOrganizeAuto(int deckNumber)
        {
            var isEdited = false;
            // Fills the deck from a recommended set, starting from that deck's current cards, and
            // reports through the callback whether anything changed.
            yield return CardListUtil.CoSetRecommendedQuestDeck(deckNumber, DeckList.deck_list.FirstOrDefault(x => x.deck_number == deckNumber.ToString()).card_list, edited =>
            {
                isEdited = edited;
            });

            if (isEdited)
            {
                yield return GetAndRefresh();
                // After refetching, scrolls to index deckNumber - 1, for example deck 2 to index
                // 1, since the refresh has already moved the carousel.
                ListController.carousel.ScrollTo(deckNumber - 1, true);
            }
        }

        // カードのフリック操作
        public void OnFlick(FlickInput.Direction direction)
        {
            // A left flick moves to the next deck and a right flick to the previous; other
            // directions do nothing.
            switch (direction)
            {
                case FlickInput.Direction.Left:
                    ListController.carousel.ScrollNext(true);
                    break;
                case FlickInput.Direction.Right:
                    ListController.carousel.ScrollPrev(true);
                    break;
            }
        }
        #endregion
    }
}
