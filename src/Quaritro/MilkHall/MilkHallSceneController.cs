/*
 * Runs the milk hall scene. On entry it fetches the top data from the server, queues the map,
 * tutorial and sound downloads, and then draws the header and map through RepaintTop. The header
 * callbacks wired in Awake each start a coroutine that calls one server API, stores the response
 * in _topDto and repaints. RepaintTop reads _rankData, which is set only in OnEnterScene, together
 * with the shared _charaPositionDataHolder. The tutorial phase decides which tutorial coroutine
 * plays on appear and whether the map can be dragged. The talk list buttons open a popup chain
 * that saves the chosen character in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Linq;
using Quaritro.Card;
using Quaritro.Chara;
using Quaritro.Common;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.MilkHall
{
    public class MilkHallSceneController : SceneControllerBase
    {
        [SerializeField]
        private MapController _mapController;

        [SerializeField]
        private DragAndPinchContent _dragAndPinch;

        [SerializeField]
        private HeaderController _header;

        [SerializeField]
        private NavigationController _navigation;

        [SerializeField]
        private ResultRewardView _resultViewPrototype;

        [SerializeField]
        private MilkHallTutorialScenario _tutorialScenario;

        [SerializeField]
        private Button _talkListButtonTop;

        [SerializeField]
        private Button _talkListButtonDeck;

        [SerializeField]
        private MilkHallTalkListPopup _talkListPopup;

        [SerializeField]
        private CharaSelectPopup _charaSelectPopup;

        /// <summary>
        /// Latest server snapshot. The start, finish and shorten coroutines set it to null before
        /// their request and then store whatever the callback returns, so it is null while one of
        /// those requests is pending.
        /// </summary>
        private MilkHallTopDto _topDto;

        /// <summary>
        /// Character spot layout. It is created once in Awake and refilled by RepaintTop or
        /// ExecuteStartCall before the map reads it.
        /// </summary>
        private CharaPositionDataHolder _charaPositionDataHolder;

        /// <summary>
        /// Built once per scene entry from the hakoniwa id and the server's current date, then
        /// handed to the header on every repaint.
        /// </summary>
        private SelectMemberRankData _rankData;

        private ResultRewardView _showingResultView;

        /// <summary>
        /// Value sent as both count and item_count by RecoverCount.
        /// </summary>
        public static int RECOVER_COUNT_USE_ITEM_COUNT { get; private set; }

        protected void Awake() {
            base.Awake();
            try
            {
                // int.Parse throws on missing or non-numeric text, and the catch then logs and
                // falls back to 1. For example, the text "3" gives 3.
                RECOVER_COUNT_USE_ITEM_COUNT = int.Parse(SingletonBehaviour<ExternalTextController>.Instance.GetText("milk_hall_recover_count_use_item_count"));
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex.Message + "@" + ex.StackTrace);
                RECOVER_COUNT_USE_ITEM_COUNT = 1;
            }
            _charaPositionDataHolder = new CharaPositionDataHolder();
            // Each callback only starts a coroutine and returns, so the header does not wait for
            // the server call or the repaint.
            _header.onStartCall = delegate(DeckMemberData deckData)
            {
                StartCoroutine(ExecuteStartCall(deckData));
            };
            _header.onFinishTime = delegate
            {
                StartCoroutine(ExecuteFinishTime());
            };
            _header.onShortenTime = delegate(MilkHallCallSupportCostList costInfo, ItemDialogContentData ItemData)
            {
                StartCoroutine(ExecuteShortenTime(costInfo, ItemData));
            };
            _header.onRecoverCount = delegate
            {
                StartCoroutine(RecoverCount());
            };
            // Clearing the listeners added from code before adding one keeps a single popup per
            // click on each button.
            _talkListButtonTop.onClick.RemoveAllListeners();
            _talkListButtonTop.onClick.AddListener(() => { StartCoroutine(CoShowTalkListPopup()); });
            _talkListButtonDeck.onClick.RemoveAllListeners();
            _talkListButtonDeck.onClick.AddListener(() => { StartCoroutine(CoShowTalkListPopup()); });
        }

        public override IEnumerator OnEnterScene()
        {
            // Drag stays disabled until OnAppearScene runs its default branch, which is reached
            // only outside the listed tutorial phases.
            _dragAndPinch.interactable = false;
            bool succeeded = false;
            yield return new MilkHallTopApi().ConnectAndWait(delegate(bool suc, MilkHallTopDto dto)
            {
                succeeded = suc;
                _topDto = dto;
            });
            // On failure the coroutine stops here, so nothing is drawn, base.OnEnterScene is
            // skipped and drag stays off.
            if (!succeeded)
            {
                yield break;
            }
            // The common content data is fetched only while the tutorial is unfinished, and entry
            // stops if that fetch fails or leaves UserData null.
            if (_tutorialScenario.GetPhase() != MilkHallTutorialScenario.Phase.Done)
            {
                bool isSuccess = false;
                yield return SingletonBehaviour<ContentsDataManager>.Instance.GetCommonIfNull(delegate (bool suc)
                {
                    isSuccess = suc;
                });
                if (!isSuccess)
                {
                    yield break;
                }
                if (SingletonBehaviour<ContentsDataManager>.Instance.UserData == null)
                {
                    yield break;
                }
            }
            // Every asset is registered first and then fetched in one batch, so DrawImages runs
            // only after the batch finishes.
            _mapController.RegisterDownloadInfo(_topDto.hakoniwa.m_hakoniwa_id);
            if (_tutorialScenario.GetPhase() != MilkHallTutorialScenario.Phase.Done)
            {
                _tutorialScenario.RegisterDownloadImages();
            }
            TextureLoader.Default.RegisterDownloadInfo("milkhall/bg_milkhall_item_shortage.png", ResourceDownloader.QueueType.Default);
            AudioClipLoader.SE.RegisterDownloadInfo("se_501", ResourceDownloader.QueueType.Default);
            AudioClipLoader.SE.RegisterDownloadInfo("se_502", ResourceDownloader.QueueType.Default);
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default, null, ResourceDownloader.QueueType.Default);
            _mapController.DrawImages(_topDto.hakoniwa.m_hakoniwa_id);
            _rankData = new SelectMemberRankData(_topDto.hakoniwa.m_hakoniwa_id, _topDto.common.now_date);
            _navigation.SetPhase(NavigationController.Phase.Top);
            // Passing true lets RepaintTop place the characters on a reset map and show the
            // initial map.
            yield return RepaintTop(true);
            yield return base.OnEnterScene();
            Input.multiTouchEnabled = true;
        }

        public override IEnumerator OnAppearScene()
        {
            // Start and EditDeck share the start tutorial. Every other unlisted phase, Done
            // included, only re-enables drag.
            switch (_tutorialScenario.GetPhase())
            {
                case MilkHallTutorialScenario.Phase.Start:
                case MilkHallTutorialScenario.Phase.EditDeck:
                    yield return _tutorialScenario.PlayStartTutorial();
                    break;
                case MilkHallTutorialScenario.Phase.DoneCall:
                    yield return _tutorialScenario.PlayGetRewardTutorial();
                    break;
                case MilkHallTutorialScenario.Phase.ForceFinish:
                    yield return _tutorialScenario.PlayEndTutorial();
                    break;
                default:
                    _dragAndPinch.interactable = true;
                    break;
            }
        }

        public override IEnumerator OnDisappearScene()
        {
            // Leaving the scene ends any running tutorial and waits for it before the transition
            // continues.
            if (TutorialManager.isRunning)
            {
                yield return TutorialManager.EndTutorialAndWait();
            }
        }

        /// <summary>
        /// Updates the header, then fills the character layout. A pending bonus or an empty rank
        /// uses the default layout. Otherwise the holder reshuffles when needed, and the free-talk
        /// fallback runs only when it did not.
        /// </summary>
        private IEnumerator RepaintTop(bool resetMapPosition)
        {
            _header.SetData(_topDto, _topDto.common.now_date, _rankData);
            if (_topDto.bonus != null || string.IsNullOrEmpty(_topDto.hakoniwa.rank))
            {
                _charaPositionDataHolder.CreateDefaultData(_mapController.charaSpots);
            }
            else
            {
                DateTime currentDate = _topDto.common.now_date;
                DateTime shuffleTime = DateTime.Parse(_topDto.hakoniwa.shuffle_date);
                bool shuffled = false;
                _charaPositionDataHolder.ShufflePositionDataIfNeeded(_topDto.hakoniwa.m_hakoniwa_id, _mapController.charaSpots, currentDate, shuffleTime, out shuffled);
                // When the cached layout is missing or unreadable, positions are rebuilt from
                // current decks with free talk only.
                if (!shuffled)
                {
                    System.Collections.Generic.List<CardSummaryDto> allCards = CardManager.UCardList;
                    // Keeps only decks whose every member is non-null with a non-zero card number.
                    // It maps members to owned cards, drops unmatched ones and collects distinct
                    // character ids. Example: deck A holds cards 10 and 11, both of character 4,
                    // and deck B has an empty slot, so the result is [4].
                    int[] newCharaIds = _topDto.deck_list.Where(delegate (MilkHallDeckDto deck)
                    {
                        return deck.members.All((MilkHallCardDto card) => card != null && card.card_number != 0);
                    }).SelectMany((MilkHallDeckDto deck) => deck.members).Select((MilkHallCardDto member) => allCards.FirstOrDefault((CardSummaryDto card) => card.card_number == member.card_number)).Where((CardSummaryDto card) => card != null).Select((CardSummaryDto card) => card.MCard.MChara.m_chara_id)
                        .Distinct()
                        .ToArray();
                    UnityEngine.Debug.Log("キャラ配置を「固有会話・ペア会話なし」で抽選. New chara IDs : " + JsonMapper.ToJson(newCharaIds));
                    _charaPositionDataHolder.CreateNewPositionData_FreeTalkOnly(_topDto.hakoniwa.m_hakoniwa_id, newCharaIds, _mapController.charaSpots, shuffleTime);
                }
            }
            if (resetMapPosition)
            {
                MilkHallTutorialScenario.Phase phase = _tutorialScenario.GetPhase();
                _mapController.SetData(_charaPositionDataHolder, phase == MilkHallTutorialScenario.Phase.Done);
                // During the tutorial the map is forced to InnerMilkHall, and SetData receives
                // false.
                MapType initialMapType = ((phase == MilkHallTutorialScenario.Phase.Done) ? _mapController.GetInitialMapType() : MapType.InnerMilkHall);
                yield return _mapController.ShowMap(initialMapType, false, false);
            }
            // With a bonus, the modal result view is shown and its exit reloads the whole scene.
            // In that case the character resource download below is skipped.
            if (_topDto.bonus != null)
            {
                _showingResultView = UpperViewManager.CreateAndShow(_resultViewPrototype, UpperViewMode.Modal, UpperViewLayer.Popup, null, true);
                _showingResultView.Show(_topDto.bonus);
                _showingResultView.onExit = delegate
                {
                    SceneTransitionManager.GotoScene(SceneType.MilkHall, null, TransitionType.FadeBlack);
                };
            }
            else
            {
                _charaPositionDataHolder.RegisterDownloadInfo();
                yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default, null, ResourceDownloader.QueueType.Default);
            }
        }

        /// <summary>
        /// After a successful start call, it builds a new layout from the deck's character ids and
        /// the server's shuffle date, then repaints with a map reset. On failure nothing is
        /// repainted, and _topDto keeps whatever the callback passed.
        /// </summary>
        private IEnumerator ExecuteStartCall(DeckMemberData deckData) {
            _topDto = null;
            bool succeeded = false;
            yield return new MilkHallStartApi().ConnectAndWait(delegate(bool suc, MilkHallTopDto dto)
            {
                succeeded = suc;
                _topDto = dto;
            });
            if (succeeded)
            {
                int[] charas = deckData.GetDeckCharaIds();
                // DateTime.Parse throws FormatException on unreadable text, and that would end
                // this coroutine before the layout is built.
                DateTime shuffleDate = DateTime.Parse(_topDto.hakoniwa.shuffle_date);
                _charaPositionDataHolder.CreateNewPositionData(_topDto.hakoniwa.m_hakoniwa_id, charas, _mapController.charaSpots, shuffleDate);
                yield return RepaintTop(resetMapPosition: true);
                if (_tutorialScenario.GetPhase() != MilkHallTutorialScenario.Phase.Done)
                {
                    yield return _tutorialScenario.PlayGetRewardTutorial();
                }
            }
        }

        /// <summary>
        /// Triggered when the header reports that the call time has ended. It refetches the top
        /// data and repaints without moving the map.
        /// </summary>
        private IEnumerator ExecuteFinishTime()
        {
            _topDto = null;
            bool succeeded = false;
            yield return new MilkHallTopApi().ConnectAndWait(delegate(bool suc, MilkHallTopDto dto)
            {
                succeeded = suc;
                _topDto = dto;
            });
            if (succeeded)
            {
                yield return RepaintTop(false);
            }
        }

        private IEnumerator ExecuteShortenTime(MilkHallCallSupportCostList costInfo, ItemDialogContentData itemData)
        {
            // While the tutorial runs, the cost type is forced to gem before the parameters are
            // built.
            if (_tutorialScenario.GetPhase() != MilkHallTutorialScenario.Phase.Done)
            {
                costInfo.cost_type = MilkHallCallSupportCostType.gem;
            }
            MilkHallForceFinishApi api = new MilkHallForceFinishApi();
            // The cost count goes into count only for gem and into item_count only for item, and
            // the other field is 1. Example: gem with cost_count 5 sends count 5 and item_count 1.
            api.AddPostParameter(new
            {
                cost_type = costInfo.cost_type.ToString(),
                cost_id = costInfo.cost_id,
                count = ((costInfo.cost_type == MilkHallCallSupportCostType.gem) ? itemData.cost_count : 1),
                item_count = ((costInfo.cost_type == MilkHallCallSupportCostType.item) ? itemData.cost_count : 1)
            });
            _topDto = null;
            bool succeeded = false;
            yield return api.ConnectAndWait(delegate(bool suc, MilkHallTopDto dto) { succeeded = suc; _topDto = dto; });
            if (succeeded)
            {
                // Stores the new shuffle date, waits one frame, closes the header's item popup,
                // then repaints with a map reset.
                PlayerPrefs.SetString("milkhall_refresh_datetime", _topDto.hakoniwa.shuffle_date);
                yield return null;
                _header.HideAndDestroyItemUsePopup(null);
                yield return RepaintTop(true);
            }
        }

        /// <summary>
        /// Does nothing without top data. With no cost list it sends an error report and no
        /// request. Otherwise it pays with the first cost entry only, and on success it shows the
        /// deck edit panel before repainting without a map reset.
        /// </summary>
        private IEnumerator RecoverCount()
        {
            if (_topDto == null)
            {
                yield break;
            }
            if (_topDto.hakoniwa.hakoniwa_count == null || _topDto.hakoniwa.hakoniwa_count.cost_list == null || _topDto.hakoniwa.hakoniwa_count.cost_list.Count == 0)
            {
                ErrorReportApi.SendClientErrorReport("cost data is empty, so could not execute hakoniwa/recover_count.");
            }
            else
            {
                MilkHallRecoverCountApi api = new MilkHallRecoverCountApi();
                api.AddPostParameter(new
                {
                    count = RECOVER_COUNT_USE_ITEM_COUNT,
                    cost_type = _topDto.hakoniwa.hakoniwa_count.cost_list[0].cost_type.ToString(),
                    cost_id = _topDto.hakoniwa.hakoniwa_count.cost_list[0].cost_id,
                    item_count = RECOVER_COUNT_USE_ITEM_COUNT
                });
                bool succeeded = false;
                yield return api.ConnectAndWait(delegate(bool suc, MilkHallTopDto dto) { succeeded = suc; _topDto = dto; });
                if (succeeded)
                {
                    yield return _header.ShowDeckEditPanel();
                    yield return RepaintTop(false);
                }
            }
        }

        /// <summary>
        /// The character id comes from PlayerPrefs and defaults to 1. If the list request fails or
        /// returns no data, no popup appears. Choosing Select closes the list and opens the
        /// character picker. Picking an id saves it and starts this coroutine again, so the list is
        /// requested anew for that character.
        /// </summary>
        private IEnumerator CoShowTalkListPopup()
        {
            const string prefsKey = "milk_hall_talk_list_chara_id";
            int charaId = PlayerPrefs.HasKey(prefsKey) ? PlayerPrefs.GetInt(prefsKey) : 1;
            bool result = false;
            MilkHallTalkListDto dto = null;
            MilkHallTalkListApi api = new MilkHallTalkListApi();
            api.AddPostParameter(new { chara_id = charaId });
            yield return api.ConnectAndWait((bool r, MilkHallTalkListDto d) =>
            {
                result = r;
                dto = d;
            });
            if (result && dto != null)
            {
                MilkHallTalkListPopup talkListPopup = UpperViewManager.CreateAndShow(_talkListPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
                talkListPopup.onClose = () => UpperViewManager.HideAndDestroy(talkListPopup.gameObject, null, true);
                talkListPopup.onSelect = () => UpperViewManager.HideAndDestroy(talkListPopup.gameObject, () =>
                {
                    CharaSelectPopup charaSelectPopup = UpperViewManager.CreateAndShow(_charaSelectPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
                    charaSelectPopup.onClose = () => UpperViewManager.HideAndDestroy(charaSelectPopup.gameObject, null, true);
                    charaSelectPopup.onSelect = (int id) => {
                        PlayerPrefs.SetInt(prefsKey, id);
                        UpperViewManager.HideAndDestroy(charaSelectPopup.gameObject, () => StartCoroutine(CoShowTalkListPopup()), true);
                    };
                    // Map input is locked while the picker shows and unlocked when it hides.
                    charaSelectPopup.onShowAnimation = () => _mapController.LockInput();
                    charaSelectPopup.onHideAnimation = () => _mapController.UnlockInput();
                    // The picker starts on the same id that was used for the list request.
                    charaSelectPopup.Initialize(charaId, false);
                }, true);
                talkListPopup.Initialize(charaId, dto);
            }
        }
    }
}
