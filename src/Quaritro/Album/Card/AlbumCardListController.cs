/*
 * Builds the album screen listing one character's cards, including ones the player has not
 * acquired. OnEnterScene loads the character's album data, from the cached detail DTO or by
 * calling the album API, and merges in master cards the album lacks. It then wires the tap, back,
 * filter, sort and ascending/descending controls, and each of these ends by calling RepaintItems.
 * RepaintItems rebuilds DisplayCardList from _cardList on every call: it filters by category,
 * optionally keeps only owned cards, sorts, optionally reverses, blanks unacquired cards and hands
 * thumbnails to the lister. Sort is passed to the sort popup as its callback and feeds the chosen
 * conditions back into the same repaint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.CharaDetail;
using Quaritro.Common;
using Quaritro.Card;
using Quaritro.CardList;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Album.Card
{
    public class AlbumCardListController : SceneControllerBase
    {
        [SerializeField] private SortConditionsPopup _sortConditionsPopup;
        [SerializeField] private CardListSelectorView _cardLister;
        [SerializeField] private CardDetailController _detailController;
        
        [Header("Button")]
        [SerializeField] private Button _filterButton;
        [SerializeField] private Button _sortButton;
        [SerializeField] private Button _ascDescButton;

        [Header("Label")]
        [SerializeField] private Text _cardCount;
        [SerializeField] private Text lbSortButton;
        
        [Header("Image")]
        [SerializeField] private Image AscImage;
        [SerializeField] private Image DescImage;
        [SerializeField] private Image _filterActiveImage;

        /// <summary>
        /// Album data for the current character. It comes either from ContentsDataManager's
        /// CharaDetailDto or from a fresh AlbumListApi response.
        /// </summary>
        private AlbumListDto Dto;
        /// <summary>
        /// The same list object held by Dto, so cards appended in OnEnterScene also change the
        /// shared DTO.
        /// </summary>
        protected List<AlbumCardData> _cardList;
        /// <summary>
        /// Rebuilt on every repaint and replaced by the sort calls, so it never keeps a reference
        /// that outlives one RepaintItems pass.
        /// </summary>
        protected List<AlbumCardData> DisplayCardList = new List<AlbumCardData>();

        private CardSortType CurrentSort;
        /// <summary>
        /// Placeholder defaults. OnEnterScene overwrites both values with CardListUtil's defaults
        /// before the first repaint.
        /// </summary>
        private OrderByType _orderBy = OrderByType.Rarity;
        private WhereType _where = WhereType.All;
        private bool _isFiltered;

        /// <summary>
        /// Written into every card's add_params so that no bonus parameters are shown in the album.
        /// </summary>
        private readonly string _add_param_zero = "0,0,0";
        

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            // Runs before any early exit, so the sort conditions are initialised even when the
            // scene aborts.
            CardListUtil.SelectDefaultSortConditions(out _orderBy, out _where);

            // A missing parameter shows an error alert whose confirm button returns to the
            // character list. The coroutine then stops with nothing else wired.
            var param = (AlbumCardSceneParams)SceneTransitionManager.currentSceneParam;
            if (param == null)
            {
                AlertManager.ShowConfirmAlert(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"), 
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("不正なIDです"),
                    () => SceneTransitionManager.GotoScene(SceneType.CharaList), 
                    UpperViewLayer.Alert, 
                    AlertManager.SizeType.Small);
                yield break;
            }
            var charaId = param.m_chara_id;
            Dto = (AlbumListDto) SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto;
            // The API is called only when no cached DTO exists. If the call fails or returns null,
            // the scene stays unpopulated.
            if (Dto == null)
            {
                var api = new AlbumListApi(charaId);
                var succeeded = false;
                yield return api.ConnectAndWait<AlbumListDto>((suc, dto) =>
                {
                    succeeded = suc;
                    Dto = dto;
                });
                if (!succeeded || Dto == null)
                {
                    yield break;
                }
            }

            _cardList = Dto.album.chara_album.card;
            NavigationController.Instance.SetCharaName(Dto.MCharaDetail.FullName);
            
            
            var cardDao = new CardDataGetByCharaIdDao();
            cardDao.AddParameter(charaId);
            var mCards = cardDao.Read<MCard>();
            // Master cards absent from the album data are appended as NotAcquired. This way the
            // list covers every card of the character, not just the ones the server reported.
            foreach (var mCard in mCards)
            {
                //最後にサーバから通信を行った時点での差分があるかを確認
                if (!_cardList.Exists(c => c.m_card_id == mCard.m_card_id))
                {
                    var add = new AlbumCardData
                    {
                        m_card_id = mCard.m_card_id, displayType = AlbumCardData.DisplayType.NotAcquired
                    };
                    //AlbumDto側に更新した差分を反映
                    _cardList.Add(add);
                }
            }
            
            // Applied after the merge so that newly appended cards get the zero parameters too.
            _cardList.ForEach(c => c.add_params = _add_param_zero);

            // Existing listeners are cleared before adding, so re-entering the scene does not
            // stack duplicate handlers on the lister.
            _cardLister.onTapItem.RemoveAllListeners();
            _cardLister.onTapItem.AddListener((cell, card) =>
                {
                    // Blank cells, such as slots for unacquired cards, ignore taps.
                    if (card.is_empty)
                    {
                        return;
                    }

                    // Limit-break display is turned on only when the displayable count is
                    // positive. For example, a count of 2 shows as limit break 2, while 0 hides
                    // it.
                    var s = new CardSummaryDto
                    {
                        m_card_id = card.m_card_id,
                        limit_break = card.displayable_limit_break_count,
                        display_limit_break_flag = 0 < card.displayable_limit_break_count
                    };
                    var controller = UpperViewManager.CreateAndShow(_detailController, UpperViewMode.Popup);

                    controller.Initialize(s, true, null, false);
                });

            _cardLister.onLongTapItem.RemoveAllListeners();
            // A long tap reuses the tap handler, so both gestures open the same detail popup.
            _cardLister.onLongTapItem.AddListener(_cardLister.onTapItem.Invoke);
            
            // Counts cards not marked NotAcquired against the full merged list. For example, 7
            // acquired out of 12 shows "7/12".
            _cardCount.text = _cardList.Count(c => c.displayType != AlbumCardData.DisplayType.NotAcquired) + "/" + _cardList.Count;
            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                 SceneTransitionManager.GotoBackScene(SceneType.CharaDetail, new CharaDetailSceneParams(charaId), TransitionType.FadeBlack);
            });

            _filterButton.onClick.AddListener(() =>
            {
                // The filter state is derived from the indicator image rather than stored
                // separately. Toggling flips the image, and _isFiltered mirrors it.
                _isFiltered = !_filterActiveImage.gameObject.activeSelf;
                _filterActiveImage.gameObject.SetActive(_isFiltered);
                RepaintItems();
            });
            
            _sortButton.onClick.AddListener(() =>
            {
                var controller = UpperViewManager.CreateAndShow(_sortConditionsPopup, UpperViewMode.Popup);
                // The popup starts from the current conditions and calls Sort with the user's
                // choice.
                controller.Initialize(_orderBy, _where, Sort);
            });
            
            _ascDescButton.onClick.AddListener(() =>
            {
                // Asc is flipped first, and Desc is then set to the opposite of Asc's new state.
                // RepaintItems reads the sort direction from AscImage alone.
                AscImage.gameObject.SetActive(!AscImage.IsActive());
                DescImage.gameObject.SetActive(!AscImage.IsActive());
                RepaintItems();
            });
            
            RepaintItems();
        }

        /// <summary>
        /// Callback for the sort popup. It stores both conditions and repaints at once.
        /// </summary>
        public void Sort(OrderByType orderBy, WhereType where)
        {
            Debug.Log(string.Format(
                "OrderBy:{0} Where:{1}", orderBy, where
            ));

            _orderBy = orderBy;
            _where = where;
            RepaintItems();
        }

        private void RepaintItems()
        {
            // Without cards there is nothing to draw, and the lister keeps whatever it last
            // showed.
            if (_cardList == null || _cardList.Count == 0)
            {
                return;
            }
            
            DisplayCardList.Clear();
            switch (_where)
            {
                // Each category maps to one filter. The three type filters select red, green or
                // blue cards, and the three chapter filters match the card's character group name
                // against a fixed literal.
                case WhereType.All:
                    DisplayCardList.AddRange(_cardList.Select(c => c));
                    break;
                case WhereType.Power:
                    DisplayCardList.AddRange(_cardList.Where(c => c.card_type == CardType.red).Select(c => c));
                    break;                
                case WhereType.Tech:
                    DisplayCardList.AddRange(_cardList.Where(c => c.card_type == CardType.green).Select(c => c));
                    break;                
                case WhereType.Speed:
                    DisplayCardList.AddRange(_cardList.Where(c => c.card_type == CardType.blue).Select(c => c));
                    break;                
                case WhereType.Akatsuki:
                    DisplayCardList.AddRange(_cardList.Where(c => c.MCharaDetail.group_name == "暁の章").Select(c => c));
                    break;                
                case WhereType.Kure:
                    DisplayCardList.AddRange(_cardList.Where(c => c.MCharaDetail.group_name == "暮の章").Select(c => c));
                    break;
                case WhereType.Yoi:
                    DisplayCardList.AddRange(_cardList.Where(c => c.MCharaDetail.group_name == "宵の章").Select(c => c));
                    break;
                default:
                    throw new Exception("Invalid WhereType: " + _where);
            }
            
            if (_isFiltered)
            {
                // Applied after the category filter, so both filters combine. For example, Power
                // with the owned-only filter keeps only owned red cards.
                DisplayCardList = DisplayCardList.Where(v => v.owned_flag).ToList();
            }
            
            switch (_orderBy)
            {
                // Every ordering ends with m_card_id as the final tie-breaker, so the result does
                // not depend on the input order.
                case OrderByType.Rarity:
                    DisplayCardList = DisplayCardList.OrderBy(c => c.original_rarity).ThenBy(c => c.card_type).ThenBy(c => c.m_card_id).ToList();
                    break;
                case OrderByType.Level:
                    DisplayCardList = DisplayCardList.OrderBy(c => c.card_level).ThenBy(c => c.original_rarity).ThenBy(c => c.card_type).ThenBy(c => c.m_card_id).ToList();
                    break;
                case OrderByType.GetDateTime:
                    DisplayCardList = DisplayCardList.OrderBy(c => c.card_number).ThenBy(c => c.m_card_id).ToList();
                    break;
                case OrderByType.TotalAttributes:
                    DisplayCardList = DisplayCardList.OrderBy(c => c.total_attributes).ThenBy(c => c.m_card_id).ToList();
                    break;
                case OrderByType.LimitBreakCount:
                    DisplayCardList = DisplayCardList.OrderBy(c => c.limit_break).ThenBy(c => c.original_rarity).ThenBy(c => c.card_type).ThenBy(c => c.m_card_id).ToList();
                    break;
                case OrderByType.Power:
                    DisplayCardList = DisplayCardList.OrderBy(c => c.power).ThenBy(c => c.m_card_id).ToList();
                    break;
                case OrderByType.Tech:
                    DisplayCardList = DisplayCardList.OrderBy(c => c.technique).ThenBy(c => c.m_card_id).ToList();
                    break;
                case OrderByType.Speed:
                    DisplayCardList = DisplayCardList.OrderBy(c => c.speed).ThenBy(c => c.m_card_id).ToList();
                    break;
                case OrderByType.CardTreeAchievementRate:
                    // Sorts by the share of opened tree nodes. For example, an opened list "3,7,9"
                    // on a tree with 12 nodes gives 3/12 = 0.25, and an empty list gives 0.
                    DisplayCardList = DisplayCardList.OrderBy(c =>
                    {
                        var total = c.MCard.MCardTree.MCardTreePatternNodes.Count;
                        var count = string.IsNullOrEmpty(c.opened_node_id_list) ? 0 : c.opened_node_id_list.Split(',').Length;
                        return (float)count / total;
                    }).ThenBy(c => c.original_rarity)
                        .ThenBy(c => c.card_type)
                        .ThenBy(c => c.m_card_id).ToList();
                    break;
                case OrderByType.Character:
                    DisplayCardList = DisplayCardList.OrderBy(c => c.character_id).ThenBy(c => c.m_card_id).ToList();
                    break;
                default:
                    throw new Exception("Invalid OrderByType: " + _orderBy);
            }

            // Reversal flips the tie-breakers as well. In descending mode, equal primary keys come
            // out with the higher m_card_id first.
            if (!AscImage.IsActive())
            {
                DisplayCardList.Reverse();
            }

            // Iterates over a copy because entries are replaced in DisplayCardList during the
            // loop. IndexOf on the live list finds each card's current slot.
            DisplayCardList.ToList().ForEach(c =>
            {
                switch (c.displayType)
                {
                    case AlbumCardData.DisplayType.NotAcquired:
                        // Unacquired cards become null slots, so they keep their sorted position
                        // but show no card data.
                        DisplayCardList[DisplayCardList.IndexOf(c)] = null;
                        break;
                    case AlbumCardData.DisplayType.Encountered:
                        DisplayCardList[DisplayCardList.IndexOf(c)].IsSelectable = false;
                        break;
                    case AlbumCardData.DisplayType.InPossession:
                        DisplayCardList[DisplayCardList.IndexOf(c)].IsSelectable = true;
                        break;
                }
            });
            
            // The sort button label shows the description of the current ordering.
            lbSortButton.text = EnumUtil.GetDescription(_orderBy);
            _cardLister.SetItemList(DisplayCardList.ConvertAll(c =>
            {
                // Null slots skip the limit-break flag and the owned-based selectability, but
                // still produce a thumbnail entry.
                if (c != null)
                {
                    // This sets the flag on the shared card object itself, so the flag is
                    // recalculated on every repaint.
                    c.display_limit_break_flag = c.limit_break > 0;
                }

                var data = new ThumbnailDrawData(c, 0.9f, DefaultThumbnailType.Unknown, false,
                    true);
                if (c != null)
                {
                    data.is_selectable = c.owned_flag;
                }
                // Tap is forced on for every thumbnail, so the tap handler runs even for entries
                // that are not selectable.
                data.is_force_enable_tap = true;
                return data;
            }));
        }
    }
}
