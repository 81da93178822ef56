/*
 * Drives the battle deck editing screen and its data types. On scene entry the controller fetches
 * the player's battle decks from the "deck/list" endpoint. Squads are grouped into deck sets by
 * deck number, and three tabs pick which set is shown. The set controller draws the chosen set's
 * squads and stat total. Its auto-edit fills the squads from the owned cards, ranked by the tab's
 * stat, and posts them to "deck/organize"; on failure it puts the old lists back, and on success
 * it raises the card-list-changed event, which makes the screen fetch and redraw again. A separate
 * picker swaps one card and hands the choice back through a callback.
 */
using Quaritro.Battle;
using Quaritro.Common;
using Quaritro.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Card.DeckEdit.BattleDeckEdit
{

    /// <summary>
    /// Card picker for swapping a single card. It shows the current card, a preview of the chosen
    /// replacement, and an OK button that hands the replacement to the caller and closes this view.
    /// </summary>
    public class BattleDeckEditCardListController : DeckEditCardListController
    {
        [Header("子コントローラ")]
        [SerializeField]
        private ReplaceCardInfoController _beforeCard = null;
        [SerializeField]
        private ReplaceCardInfoController _afterCard = null;
        [SerializeField]
        private Button _okButton = null;

        /// <summary>
        /// Set by Initialize and shown as the comparison card; afterCard stays null until the user
        /// picks a card.
        /// </summary>
        private ThumbnailDrawData beforeCard;
        private ThumbnailDrawData afterCard;
        private CardType deckType;

        /// <summary>
        /// Base selection events go to OnCardSelect instead of selectCallback, so the caller only
        /// hears about a choice when OK is pressed. Selection is capped at one card.
        /// ShowsSelectedBadge is static, so it is switched back on in OnDestroy.
        /// </summary>
        public void Initialize(List<CardSummaryDto> cardList, UnityAction<ThumbnailDrawData> selectCallback, ThumbnailDrawData beforeCard, CardType deckType, bool isLeader)
        {
            base.Initialize(cardList, OnCardSelect, false, deckType);
            this.beforeCard = beforeCard;
            this.deckType = deckType;
            Selector.maxSelectableCount = 1;
            BigThumbnailItemController.ShowsSelectedBadge = false;

            _beforeCard.Initialize(beforeCard, deckType, null);
            // Empty placeholder shown until a card is picked. For a leader slot it is tinted with
            // the deck's type; otherwise force_color is left null.
            _afterCard.Initialize(new ThumbnailDrawData()
            {
                is_empty = true,
                scale = 0.8f,
                force_color = isLeader ? deckType : (CardType?)null
            }, deckType, beforeCard);

            // OK stays disabled until OnCardSelect has built afterCard, so the callback never
            // receives null from this path.
            _okButton.interactable = false;
            // Clearing first keeps repeated Initialize calls from stacking several callbacks on
            // one button.
            _okButton.onClick.RemoveAllListeners();
            _okButton.onClick.AddListener(() =>
            {
                selectCallback(afterCard);
                UpperViewManager.HideAndDestroy(gameObject);
            });
        }

        void OnCardSelect(BigThumbnailItemController controller, ThumbnailDrawData card)
        {
            // Builds new draw data from the selected card at the same 0.8 scale as the
            // placeholder, passing a fixed set of display flags as given.
            afterCard = new ThumbnailDrawData((CardSummaryDto)card, 0.8f, DefaultThumbnailType.NoImage, new bool[] { false, true, true, false, false, false, false, false, true });
            afterCard.is_status_display = false;
            afterCard.is_in_deck = null;
            _afterCard.Initialize(afterCard, deckType, beforeCard);
            _okButton.interactable = true;
        }

        /// <summary>
        /// The badge flag is static and shared by every BigThumbnailItemController, so it is
        /// restored when this picker goes away.
        /// </summary>
        private void OnDestroy()
        {
            BigThumbnailItemController.ShowsSelectedBadge = true;
        }
    }

    /// <summary> 戦闘デッキ編集コントローラ  </summary>
    public class BattleDeckEditController : SceneControllerBase
    {
        [Header("Prefab")]
        [SerializeField]
        private BattleDeckSelectSkillConfirmPopup pfLinkSkillConfirmPopup = null;

        [Header("子コントローラ")]
        [SerializeField]
        private BattleDeckEditTabController TabController = null;
        [SerializeField]
        private BattleDeckSetController DeckSetController = null;

        /// <summary>
        /// Parameters passed in by the scene transition; a missing or wrong-typed parameter falls
        /// back to a default instance with TabIndex 0.
        /// </summary>
        public class SceneParams
        {
            /// <summary> 表示タブのインデックス </summary>
            public int TabIndex { get; set; }
        }
        private SceneParams _sceneParams;

        /// <summary>
        /// Last successful deck-list response; it is replaced on every refetch and stays null until
        /// the first one succeeds.
        /// </summary>
        private BattleDeckListDto Dto;
        private List<CardSummaryDto> CardList;
        private int tabIndex = 0;

        /// <summary>
        /// Points to the most recently entered instance and is set before anything else in
        /// OnEnterScene.
        /// </summary>
        public static BattleDeckEditController Main { get; private set; }

        /// <summary> シーンに遷移した時の処理 </summary>
        public override IEnumerator OnEnterScene()
        {
            Main = this;
            yield return base.OnEnterScene();

            // The "as" cast yields null for any other parameter type, so the ?? fallback also
            // covers the wrong-type case.
            _sceneParams = SceneTransitionManager.currentSceneParam as SceneParams ?? new SceneParams();
            tabIndex = _sceneParams.TabIndex;

            // デッキ編集された時点で残っているはずのデータを扱いたいため
            // 通信処理とタブラベル表示処理以外を通信完了時に行う
            yield return GetAndRefresh();
        }

        /// <summary>
        /// Fetches the deck list and, only if that succeeds, wires the tabs, the back button and
        /// the card-change listener. On failure it exits quietly and leaves the previous Dto and UI
        /// untouched. The card-change listener starts this same coroutine again, so each successful
        /// deck edit ends with a full refetch.
        /// </summary>
        IEnumerator GetAndRefresh()
        {
            // デッキ情報取得
            var succeeded = false;
            // ConnectAndWait yields until the response arrives; the callback copies the result out
            // of the lambda because a coroutine cannot return a value.
            yield return new BattleDeckListApi().ConnectAndWait<BattleDeckListDto>((suc, dto) =>
            {
                succeeded = suc;
                Dto = dto;
            });
            if (!succeeded) { yield break; }

            // Refresh writes display fields onto the elements of the list held here.
            CardList = CardManager.UCardList;

            // 以下の処理は取得してきたデータで更新

            TabController.Initialize(newTabIndex =>
            {
                tabIndex = newTabIndex;
                Refresh();
            });

            // Turning every toggle off and the target on changes its value, so that tab's listener
            // fires and calls Refresh; this is what draws the first view.
            TabController.SelectTab(tabIndex);

            // 戻るボタン
            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                // Goes back through history when there is one; otherwise it goes to the deck menu
                // so the button always leads somewhere.
                if (SceneTransitionManager.CanBackScene())
                {
                    SceneTransitionManager.BackScene();
                }
                else
                {
                    SceneTransitionManager.GotoScene(SceneType.DeckMenu);
                }
            });

            // Registered with this gameObject as the owner.
            ContentsDataManager.Instance.AddOnCardListChangedListener(gameObject, () =>
            {
                StartCoroutine(GetAndRefresh());
            });
        }

        /// <summary>
        /// Stamps every card with the battle category and a 1-based deck number (tab 0 gives deck
        /// 1). Then it rebuilds the set view for the current tab from the cached Dto.
        /// </summary>
        void Refresh()
        {
            CardList.ForEach(c => 
            {
                c.DisplayDeckCategory = DeckCategory.battle.ToString();
                c.DisplayDeckNumber = tabIndex + 1;
            });
            DeckSetController.Initialize(Dto, CardList, tabIndex);
        }

        /// <summary>
        /// Opens the link-skill popup for one squad of a deck, using the current Dto.
        /// </summary>
        public void ShowLinkSkills(int deckNumber, MainSub mainSub)
        {
            var popup = UpperViewManager.CreateAndShow(pfLinkSkillConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
            popup.Init(Dto, deckNumber, mainSub);
        }

        /// <summary>
        /// Returns 0 before any data has loaded. deckNumber is 1-based, as GetLinkSkillIds expects.
        /// </summary>
        public int CountLinkSkills(int deckNumber, MainSub mainSub)
        {
            if (Dto == null || Dto.battle_deck_info_list == null) { return (0); }
            return Dto.battle_deck_info_list.GetLinkSkillIds(deckNumber, mainSub).Count;
        }
    }

    /// <summary>
    /// Builds the three deck tabs from one template toggle and reports which tab has been turned
    /// on.
    /// </summary>
    public class BattleDeckEditTabController : MonoBehaviour
    {
        /// <summary>
        /// Label order gives the tab index: 0, 1 and 2, which is also the deck set index.
        /// </summary>
        private List<string> TabLabelTextList = new List<string>()
        {
            "力",
            "技",
            "速",
        };

        [SerializeField]
        private GameObject TabObject;

        private List<Toggle> toggles = new List<Toggle>();

        /// <summary>
        /// Clones the template once per label under the same parent and moves each clone down by
        /// 110 units per index. The template is hidden once the clones exist. Each clone needs at
        /// least two Text children: the first is shown while the tab is off and the second while it
        /// is on. Only tab 0 starts on.
        /// </summary>
        public void Initialize(Action<int> onTabSelectionChanged)
        {
            for (int i = 0; i < TabLabelTextList.Count; i++)
            {
                var isInit = i == 0;

                GameObject tabObject = Instantiate(TabObject, TabObject.transform.parent);
                var labelList = tabObject.GetComponentsInChildren<Text>(true);
                foreach (var label in labelList)
                {
                    label.text = TabLabelTextList[i];
                }
                labelList[0].gameObject.SetActive(!isInit);
                labelList[1].gameObject.SetActive(isInit);
                var toggle = tabObject.GetComponent<Toggle>();
                toggles.Add(toggle);
                toggle.isOn = isInit;
                // Copying the loop variable gives each listener its own index instead of the final
                // value of i.
                int deckSetIndex = i;
                toggle.onValueChanged.AddListener(isOn =>
                {
                    labelList[0].gameObject.SetActive(!isOn);
                    labelList[1].gameObject.SetActive(isOn);
                    // Only the tab being turned on reports, so one switch calls the callback once
                    // and not again for the tab being turned off.
                    if (isOn)
                    {
                        onTabSelectionChanged(deckSetIndex);
                    }
                });

                RectTransform rtf = tabObject.GetComponent<RectTransform>();
                rtf.localPosition += new Vector3(0, -110f * i);
            }
            TabObject.SetActive(false);
        }

        /// <summary>
        /// tabIndex must be in 0..2 and Initialize must have run first, otherwise the indexer
        /// throws.
        /// </summary>
        public void SelectTab(int tabIndex)
        {
            toggles.ForEach(t => t.isOn = false);
            toggles[tabIndex].isOn = true;
        }
    }

    /// <summary>
    /// Request for the player's decks, limited to the battle category.
    /// </summary>
    public class BattleDeckListApi : AbstractApi
    {
        public override string ApiName { get { return "deck/list"; } }

        public override Dictionary<string, object> PostParameter
        {
            get
            {
                // Starts from the base parameters and adds the deck category on top.
                Dictionary<string, object> dictionary = base.PostParameter;
                dictionary["deck_category"] = DeckCategory.battle.ToString();
                return dictionary;
            }
        }
    }

    /// <summary>
    /// Server response holding every battle squad, along with per-deck link-skill data.
    /// </summary>
    public class BattleDeckListDto : BaseDto
    {
        /// <summary> デッキリスト </summary>
        public List<BattleDeckDto> deck_list { get; set; }
        /// <summary> バトルデッキリスト </summary>
        List<BattleDeckSetDto> _deck_set_list;

        /// <summary>
        /// Built lazily and cached on the first read, so changes to deck_list after that are not
        /// seen. GroupBy keeps the order in which deck numbers first appear, and callers index this
        /// list by tab, so the server's deck order decides which set each tab shows. If deck_list
        /// is empty the loop never runs and the result is null.
        /// </summary>
        public List<BattleDeckSetDto> deck_set_list
        {
            get
            {
                if (_deck_set_list != null) { return _deck_set_list; }
                foreach (var deckGroup in deck_list.GroupBy(d => d.deck_number))
                {
                    var set = new List<BattleDeckDto>();
                    foreach (var d in deckGroup)
                    {
                        set.Add(d);
                    }
                    if (_deck_set_list == null) { _deck_set_list = new List<BattleDeckSetDto>(); }
                    _deck_set_list.Add(new BattleDeckSetDto() { deck_list = set });
                }
                return _deck_set_list;

            }
        }
        /// <summary> 戦闘デッキ情報リスト </summary>
        public BattleDeckInfoList battle_deck_info_list { get; set; }

        /// <summary>
        /// deck_skill_id_list is indexed as [deck number minus 1][squad index][skill].
        /// </summary>
        public class BattleDeckInfoList
        {
            /// <summary> 各リンクスキルのスキルIDリスト </summary>
            public List<List<List<int>>> deck_skill_id_list;

            /// <summary> デッキ番号と部隊から発動可能なリンクスキルのスキルIDを取得 </summary>
            public List<int> GetLinkSkillIds(int deck_number, MainSub main_sub)
            {
                // For example, deck_number 2 with a main_sub whose value is 1 reads
                // deck_skill_id_list[1][1]. A null inner list gives a new empty list, but a
                // missing outer index throws.
                return deck_skill_id_list[deck_number - 1][(int)main_sub] ?? new List<int>();
            }
        }
    }

    /// <summary>
    /// One deck's squads, in the order the server listed them.
    /// </summary>
    public class BattleDeckSetDto
    {
        /// <summary> デッキリスト </summary>
        public List<BattleDeckDto> deck_list { get; set; }

        /// <summary> 編成しているカードの合計パラメータを取得 </summary>
        public int GetTotalParameter(int tabIndex)
        {
            // Tab 0 sums power, tab 1 technique and tab 2 speed over all squads; any other index
            // gives 0.
            switch (tabIndex)
            {
                case 0:
                    return deck_list.Sum(deck => { return deck.SumCardsPower(); });
                case 1:
                    return deck_list.Sum(deck => { return deck.SumCardsTechnique(); });
                case 2:
                    return deck_list.Sum(deck => { return deck.SumCardsSpeed(); });
                default:
                    return 0;
            }
        }

        /// <summary> 編成しているカードの合計パラメータを取得 </summary>
        public int GetTotalParameter(CardType cardType)
        {
            // Same sums chosen by card type: red is power, green is technique and blue is speed.
            // Other types give 0.
            switch (cardType)
            {
                case CardType.red:
                    return deck_list.Sum(deck => { return deck.SumCardsPower(); });
                case CardType.green:
                    return deck_list.Sum(deck => { return deck.SumCardsTechnique(); });
                case CardType.blue:
                    return deck_list.Sum(deck => { return deck.SumCardsSpeed(); });
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Only a complete three-squad set is judged; it is true when at least one squad has an
        /// empty first slot.
        /// </summary>
        public bool ContainsLeaderUnsetSquad
        {
            get
            {
                if (deck_list == null || deck_list.Count != 3) { return false; }
                return deck_list.Any(squad => !squad.IsLeaderSet);
            }
        }

        /// <summary>
        /// The MainSub value is used directly as the squad index. A set that does not have exactly
        /// three squads, or an index out of range, counts as not set.
        /// </summary>
        public bool IsSquadSet(MainSub mainSub)
        {
            var idx = (int)mainSub;

            if (deck_list == null || deck_list.Count != 3) { return false; }
            if (idx < 0 || deck_list.Count <= idx) { return false; }

            return deck_list[idx].IsSet;
        }

        /// <summary> このデッキセットにカードが編成されているか? </summary>
        public bool Contains(CardSummaryDto card)
        {
            // Matching is by card_number, so only that exact owned copy counts, not another copy
            // of the same card.
            if (deck_list == null || deck_list.Count == 0) { return false; }
            return deck_list.Any(squad => squad != null && squad.card_list.Any(c => c != null && c.card_number == card.card_number));
        }

        /// <summary>
        /// True if the card is the first-slot card of any squad.
        /// </summary>
        public bool IsSquadLeader(CardSummaryDto card)
        {
            if (deck_list == null || deck_list.Count == 0) { return false; }
            return deck_list.Any(squad => squad.IsSquadLeader(card));
        }
    }

    /// <summary>
    /// One squad: five slots, where slot 0 holds the leader and empty slots are null.
    /// </summary>
    public class BattleDeckDto
    {
        // カード編成数
        private const int CARD_LIST_SIZE = 5;

        /// <summary> デッキのカテゴリ </summary>
        public DeckCategory deck_category { get; set; }
        /// <summary> デッキの番号 </summary>
        public int deck_number { get; set; }
        /// <summary> 分隊 </summary>
        public MainSub main_sub { get; set; }
        /// <summary> デッキ内のカードリスト </summary>
        public List<CardSummaryDto> card_list { get; set; }

        /// <summary> デッキデータに異常があるか? </summary>
        public bool IsDataError
        {
            get
            {
                // Anything other than exactly five slots, including a missing list, counts as
                // broken data.
                return card_list == null || card_list.Count != CARD_LIST_SIZE;
            }
        }

        /// <summary> デッキは編成されているか? </summary>
        public bool IsSet
        {
            get
            {
                // エラーがあるのなら、未編成扱いにする
                //（隊長カードを出しておくと端末動作時に崩れて見えてしまう為）
                if (IsDataError) { return false; }
                // A squad counts as set only when all five slots are filled.
                return card_list.All(c => c != null);
            }
        }

        public bool IsLeaderSet
        {
            get
            {
                // The leader is whatever sits in slot 0.
                if (card_list == null || card_list.Count == 0) { return false; }
                return card_list[0] != null;
            }
        }

        public int SumCardsPower()
        {
            // Empty slots count as 0 toward the sum.
            return card_list.Sum(card => { return card == null ? 0 : card.power; });
        }

        public int SumCardsTechnique()
        {
            return card_list.Sum(card => { return card == null ? 0 : card.technique; });
        }

        public int SumCardsSpeed()
        {
            return card_list.Sum(card => { return card == null ? 0 : card.speed; });
        }

        /// <summary>
        /// Same tab-to-stat mapping as the deck set version, applied to one squad.
        /// </summary>
        public int GetTotalParameter(int tabIndex)
        {
            switch (tabIndex)
            {
                case 0:
                    return SumCardsPower();
                case 1:
                    return SumCardsTechnique();
                case 2:
                    return SumCardsSpeed();
                default:
                    return 0;
            }
        }

        public int GetTotalParameter(CardType cardType)
        {
            switch (cardType)
            {
                case CardType.red:
                    return SumCardsPower();
                case CardType.green:
                    return SumCardsTechnique();
                case CardType.blue:
                    return SumCardsSpeed();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Compares the leader slot by card_number, so only that exact copy counts as the leader.
        /// </summary>
        public bool IsSquadLeader(CardSummaryDto card)
        {
            if (card == null) { return false; }
            if (card_list == null || card_list.Count == 0) { return false; }
            if (card_list[0] == null) { return false; }
            return card.card_number == card_list[0].card_number;
        }

        public bool Contains(CardSummaryDto card)
        {
            if (card == null) { return false; }
            if (card_list == null || card_list.Count == 0) { return false; }
            return card_list.Any(c => c != null && c.card_number == card.card_number);
        }

        /// <summary>
        /// Compares m_card_id, so a different copy of the same card also counts as a match.
        /// </summary>
        public bool ContainsSameType(CardSummaryDto card)
        {
            if (card == null) { return false; }
            if (card_list == null || card_list.Count == 0) { return false; }
            return card_list.Any(c => c != null && c.m_card_id == card.m_card_id);
        }
    }

    /// <summary>
    /// Posts a new layout for a battle deck; the parameters are filled in by the caller.
    /// </summary>
    public class BattleDeckMemberChangeApi : AbstractApi
    {
        public override string ApiName { get { return "deck/organize"; } }
    }

    /// <summary>
    /// Shows one deck set's squads and stat total, and runs the auto-edit for that set.
    /// </summary>
    public class BattleDeckSetController : MonoBehaviour
    {
        [SerializeField]
        private GameObject DeckObject = null;

        [Header("Text")]
        [SerializeField]
        private Text TotalValueText = null;
        [SerializeField]
        private Text TotalLabel = null;

        [Header("Button")]
        [SerializeField]
        private Button AutoDeckEditButton = null;


        [Header("GameObject")]
        [SerializeField]
        private List<GameObject> TypeIcon = null;

        /// <summary>
        /// Indexed by tab to build the total label, in the same order as the tab controller.
        /// </summary>
        private List<string> TabLabelTextList = new List<string>()
            {
                "力",
                "技",
                "速",
            };

        private List<BattleDeckController> DeckControllerList;

        private BattleDeckListDto DeckListDto;
        private BattleDeckSetDto DeckSetData;
        private List<CardSummaryDto> CardList;
        private int TabIndex;

        /// <summary>
        /// The first call clones one squad view per squad from the DeckObject template. Later calls
        /// reuse those views and skip null squads. The cached Dto and card list are kept for the
        /// auto-edit.
        /// </summary>
        public void Initialize(BattleDeckListDto deckListDto, List<CardSummaryDto> cardList, int tabIndex)
        {
            DeckListDto = deckListDto;
            CardList = cardList;
            TabIndex = tabIndex;
            DeckSetData = deckListDto.deck_set_list[TabIndex];

            //生成
            if (DeckControllerList == null)
            {
                DeckControllerList = new List<BattleDeckController>();
                for (int i = 0; i < DeckSetData.deck_list.Count; i++)
                {
                    GameObject obj = Instantiate(DeckObject, DeckObject.transform.parent);
                    var deckController = obj.GetComponent<BattleDeckController>();
                    deckController.Initialize(DeckSetData, CardList, i, TabIndex, 0);
                    DeckControllerList.Add(deckController);
                }
            }
            //更新
            else
            {
                for (int i = 0; i < DeckSetData.deck_list.Count; i++)
                {
                    if (DeckSetData.deck_list[i] == null) { continue; }
                    DeckControllerList[i].Initialize(DeckSetData, CardList, i, TabIndex, 0);
                }
            }

            // N0 adds group separators without decimals, so 12345 shows as "12,345" under a
            // culture that uses commas.
            TotalValueText.text = string.Format("{0:N0}", DeckSetData.GetTotalParameter(TabIndex));
            TotalLabel.text = string.Format("{0}総合値:", TabLabelTextList[tabIndex]);
            // One icon per tab; only the icon for the current tab is shown.
            for (int i = 0; i < TypeIcon.Count; i++)
            {
                TypeIcon[i].SetActive(i == tabIndex);
            }

            // The template is hidden only after cloning, so the clones start out active.
            DeckObject.SetActive(false);

            // Listeners are cleared first because Initialize runs again on every tab switch and
            // refetch.
            AutoDeckEditButton.onClick.RemoveAllListeners();
            AutoDeckEditButton.onClick.AddListener(() =>
            {
                StartCoroutine(OnAutoDeckButton());
            });
        }

        /// <summary>
        /// Collects every non-zero link-skill ID for this deck, indexed by TabIndex because tab
        /// index equals deck number minus 1. If there are any, the user must confirm before the
        /// deck is rebuilt; cancelling changes nothing.
        /// </summary>
        IEnumerator OnAutoDeckButton()
        {
            List<int> skillIdList = new List<int>();

            //リンク固定のスキルID
            if (DeckListDto.battle_deck_info_list.deck_skill_id_list != null && DeckListDto.battle_deck_info_list.deck_skill_id_list[TabIndex] != null)
            {
                foreach (var linkSkillIdList in DeckListDto.battle_deck_info_list.deck_skill_id_list[TabIndex])
                {
                    if (linkSkillIdList == null || linkSkillIdList.Count == 0) { continue; }

                    foreach (var _skillId in linkSkillIdList)
                    {
                        if (_skillId == 0) { continue; }
                        skillIdList.Add(_skillId);
                    }
                }
            }

            if (0 < skillIdList.Count)
            {
                //確認ポップアップ
                bool agreed = false;
                yield return new SkillActivatedConfirmPopupManager().ShowAndWait(skillIdList, new List<int>(), a => agreed = a);
                if (!agreed) { yield break; }
            }

            EditDeckAutomatically();
        }

        /// <summary>
        /// Rebuilds all three squads from a working copy of the owned cards. Cards used in one
        /// squad are removed, so they cannot appear in later squads. saved keeps the old list
        /// objects for rollback; they stay untouched because every squad gets a brand-new list
        /// below.
        /// </summary>
        private void EditDeckAutomatically()
        {
            List<CardSummaryDto> cardListForReplace = new List<CardSummaryDto>();
            cardListForReplace.AddRange(CardList);
            bool isChanged = false;
            var saved = DeckSetData.deck_list.Select(d => d.card_list).ToList();

            //デッキ編成
            for (int p = 0; p < 3; p++)
            {
                //元のデッキをコピー
                List<CardSummaryDto> originalDeckList = new List<CardSummaryDto>();
                // Snapshot of this squad's old slots, used to tell whether the result differs.
                originalDeckList.AddRange(DeckSetData.deck_list[p].card_list);

                //自動オートセット
                DeckSetData.deck_list[p].card_list = new List<CardSummaryDto>(5) { null, null, null, null, null };

                //並び替え
                switch (TabIndex)
                {
                    case 0:
                        cardListForReplace.Sort(new PowerSort());
                        break;
                    case 1:
                        cardListForReplace.Sort(new TechSort());
                        break;
                    case 2:
                        cardListForReplace.Sort(new SpeedSort());
                        break;
                    default:
                        break;
                }

                for (int i = 0; i < 5; i++)
                {
                    //重複を除外
                    int k = 1;
                    while (cardListForReplace.Count > 0 && DeckSetData.deck_list[p].card_list.Exists(c => c != null && c.m_card_id == cardListForReplace[0].m_card_id))
                    {
                        if (k >= cardListForReplace.Count)
                        {
                            cardListForReplace.Clear();
                            break;
                        }

                        var moveToTop = cardListForReplace[0];
                        cardListForReplace.RemoveAt(0);
                        cardListForReplace.Insert(k, moveToTop);
                        k++;
                    }

                    // 隊長には指定属性のカードを入れる
                    int findCardIndex = 0;
                    if (i == 0)
                    {
                        findCardIndex = cardListForReplace.FindIndex(c => (int)c.card_type - 1 == TabIndex);
                    }

                    //カードに抜けがある又は、カードが見つからない場合は、デッキ編を失敗させる
                    if (findCardIndex < 0) { cardListForReplace.Clear(); }
                    // The remaining slots need at least 5 - i cards, so a pool of 4 at slot 0
                    // empties this squad and every squad after it.
                    if (cardListForReplace.Count < 5 - i) { cardListForReplace.Clear(); }

                    //カードが無くなっていた場合は、空欄にする
                    if (cardListForReplace.Count == 0)
                    {
                        DeckSetData.deck_list[p].card_list[i] = null;
                        if (i < originalDeckList.Count && originalDeckList[i] != null) { isChanged = true; }
                        continue;
                    }

                    //オートセット
                    DeckSetData.deck_list[p].card_list[i] = cardListForReplace[findCardIndex];

                    //オートセットしたデッキが変更された場合、フラグを立てる
                    if (originalDeckList.Count <= i || originalDeckList[i] == null || (i < originalDeckList.Count && originalDeckList[i] != null && originalDeckList[i].card_number != DeckSetData.deck_list[p].card_list[i].card_number))
                    {
                        isChanged = true;
                    }

                    // Removes the placed card from the pool so no owned copy is used twice.
                    cardListForReplace.RemoveAt(findCardIndex);
                }
            }

            //デッキが変更されていない場合、自動デッキ編成のポップアップを表示
            if (!isChanged)
            {
                RALDATOR.UpperView.AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_select_already_auto_edited"), null);
                return;
            }



            //デッキ編成API
            ConnectDeckEditApi(saved);

            //隊長未設定の部隊が一部ある場合、かつチュートリアル実行中ではない場合
            if (DeckSetData != null && DeckSetData.ContainsLeaderUnsetSquad && !RALDATOR.UpperView.TutorialManager.isRunning)
            {
                //部隊が設定されており残り4枚から6枚以上の時
                if (CardList.Count >= 10 && !DeckSetData.IsSquadSet(MainSub.sub1))
                {
                    RALDATOR.UpperView.AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("alert_popup_title"), string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_select_not_enough_leaders"), SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_edit_deck_name_" + MainSub.sub1)), null);
                }
                else if (CardList.Count >= 15 && !DeckSetData.IsSquadSet(MainSub.sub2))
                {
                    RALDATOR.UpperView.AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("alert_popup_title"), string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_select_not_enough_leaders"), SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_edit_deck_name_" + MainSub.sub2)), null);
                }
            }
        }

        /// <summary>
        /// Sends each squad as five card_numbers, with 0 for an empty slot, which assumes every
        /// list has five entries. The deck number comes from the first squad because all squads in
        /// a set share one. On failure the old lists are put back; on success the card-list-changed
        /// event starts a refetch.
        /// </summary>
        void ConnectDeckEditApi(List<List<CardSummaryDto>> saved)
        {
            var members = new JsonArray<JsonArray<int>>();

            foreach (var s in DeckSetData.deck_list)
            {
                members.Add(new JsonArray<int>()
                                    {
                                        s.card_list[0] == null ? 0 : s.card_list[0].card_number,
                                        s.card_list[1] == null ? 0 : s.card_list[1].card_number,
                                        s.card_list[2] == null ? 0 : s.card_list[2].card_number,
                                        s.card_list[3] == null ? 0 : s.card_list[3].card_number,
                                        s.card_list[4] == null ? 0 : s.card_list[4].card_number,
                                    });
            }

            // The set is captured here so that a failed request restores the set it edited, even
            // if DeckSetData has been reassigned before the response.
            var deckSet = DeckSetData;
            new BattleDeckMemberChangeApi()
            {
                PostParameter =
                    {
                        [ParameterKey.deck_category.ToString()] = DeckCategory.battle.ToString(),
                        [ParameterKey.deck_number.ToString()] = DeckSetData.deck_list[0].deck_number,
                        [ParameterKey.members.ToString()] = members,
                    }
            }.Connect<BaseDto>((suc, resp) =>
            {
                if (!suc)
                {
                    // The old lists are restored only in the local data; nothing is redrawn here.
                    for (int i = 0; i < saved.Count; i++) { deckSet.deck_list[i].card_list = saved[i]; }
                    return;
                }
                ContentsDataManager.Instance.InvokeCardListChangedEvent();
            });
        }

        /// <summary>
        /// Member names are used, through ToString, as the post parameter keys.
        /// </summary>
        private enum ParameterKey
        {
            members,
            deck_category,
            deck_number
        }
    }
}
