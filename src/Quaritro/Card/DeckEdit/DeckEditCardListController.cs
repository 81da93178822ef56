/*
 * A popup that lists cards for deck editing and lets the player filter, sort, flip the order, and
 * pick or inspect a card. Initialize must run first: it stores the source list, chooses default
 * sort conditions from the colour, and wires every button. It then draws the list once.
 * RepaintItems rebuilds the displayed list from CardList and the current conditions whenever a
 * condition changes or the card data is refreshed. A listener on ContentsDataManager, tied to this
 * object, triggers that refresh.
 */
using System.Collections;
using System.Collections.Generic;
using Quaritro.CardList;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Card.DeckEdit
{
    /// <summary>
    /// デッキ編集のカードリストの制御を行う
    /// </summary>
    public class DeckEditCardListController : PopupBase
    {
        #region Prefab

        [Header("Prefab")]
        [SerializeField]
        private SortConditionsPopup pfSortConditionsPopup = default;

        #endregion

        #region 子コントローラ

        [Header("子コントローラ")]
        [SerializeField]
        private CardDetailController DetailController = default;

        #endregion

        #region フィールド
        /// <summary>
        /// 元のカードリスト
        /// </summary>
        private List<CardSummaryDto> CardList;
        /// <summary>
        /// 表示中のカードリスト
        /// </summary>
        private List<CardSummaryDto> DisplayCardList = new List<CardSummaryDto>();
        /// <summary>
        /// 現在の並び順
        /// </summary>
        private OrderByType _orderBy = OrderByType.Rarity;
        /// <summary>
        /// 現在の絞り込み
        /// </summary>
        private WhereType _where = WhereType.All;
        /// <summary>
        /// メインのカードを変更する場合は押下時点のカラー値がある
        /// </summary>
        protected CardType? _color;

        /// <summary>
        /// Fired each time the show animation finishes, so callers can act once the popup is fully
        /// open.
        /// </summary>
        private UnityEvent _onOpenedPopup = new UnityEvent();

        #endregion

        #region UI

        [Header("Selector")]
        [SerializeField]
        protected DeckEditSelectorView Selector = default;

        [Header("Button")]
        [SerializeField]
        private Button CloseButton = default;
        [SerializeField]
        private Button AscDescButton = default;
        [SerializeField]
        private Button pbSort = default;

        [Header("Image")]
        [SerializeField]
        private Image AscImage = default;
        [SerializeField]
        private Image DescImage = default;

        [Header("Label")]
        [SerializeField]
        private Text lbSortButton = default;
        [SerializeField]
        private Text _cardListEmptyText = null;

        #endregion

        #region プロパティ
        public UnityEvent onOpenedPopup => _onOpenedPopup;
        #endregion

        #region 開閉

        public override IEnumerator PlayShowAnimation()
        {
            yield return base.PlayShowAnimation();
            _onOpenedPopup.Invoke();
        }
        #endregion

        #region 初期化

        public void Initialize(List<CardSummaryDto> cardList,
            UnityAction<BigThumbnailItemController, ThumbnailDrawData> selectCallback,
            bool isAutoClose = true, CardType? color = null)
        {
            // A null list becomes an empty one, so filtering and the empty label still work.
            CardList = cardList != null ? cardList : new List<CardSummaryDto>();
            _color = color;

            // ソート条件の初期値を決める
            CardListUtil.SelectDefaultSortConditions(out _orderBy, out _where, _color);

            // Close button
            CloseButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf();
            });

            // ソート条件ボタン
            pbSort.onClick.RemoveAllListeners();
            pbSort.onClick.AddListener(() =>
            {
                var popup = UpperViewManager.CreateAndShow(pfSortConditionsPopup);
                // Changing the sort or filter redraws without resetting the selection, unlike the
                // order toggle.
                popup.Initialize(_orderBy, _where, (orderBy, where) =>
                {
                    Debug.Log($"OrderBy:{orderBy} Where:{where}");
                    _orderBy = orderBy;
                    _where = where;
                    RepaintItems(false);
                });
            });

            // 昇順/降順スイッチ
            AscDescButton.onClick.AddListener(() =>
            {
                // The two images are flipped together, and AscImage's active state is the only
                // record of the current order that RepaintItems reads.
                AscImage.gameObject.SetActive(!AscImage.IsActive());
                DescImage.gameObject.SetActive(!DescImage.IsActive());
                RepaintItems(true);
            });

            Selector.onTapItem.RemoveAllListeners();
            // カードタップ
            Selector.onTapItem.AddListener((cell, cardData) =>
            {
                // 選択可能
                if (cardData.is_selectable == true)
                {
                    selectCallback.Invoke(cell, cardData);

                    if (isAutoClose)
                    {
                        // Auto-close runs after the selection callback, so the callback still sees
                        // the popup alive.
                        UpperViewManager.HideAndDestroy(gameObject);
                    }
                }
            });

            Selector.onLongTapItem.RemoveAllListeners();
            // 長押し
            Selector.onLongTapItem.AddListener((cell, cardData) =>
            {
                // A long press fetches full details from the server and shows the detail view only
                // on the response. CardList is passed to that view along with the detail.
                new CardDetailApi(cardData.card_number).Connect<CardDetailDto>((suc, dto) =>
                {
                    UpperViewManager.CreateAndShow(DetailController).Initialize(dto.card_detail, false, null, false, CardList, dto.is_enable_evolve);
                });
            });

            gameObject.SetActive(true);
            RepaintItems(true);
            Selector.ResetPosition();

            // The listener is registered against this gameObject, so its lifetime is tied to this
            // popup.
            SingletonBehaviour<ContentsDataManager>.Instance.AddOnCardListChangedListener(gameObject, () =>
            {
                StartCoroutine(GetAndRefresh());
            });
        }

        private IEnumerator GetAndRefresh()
        {
            // The stored CardList is handed to the API update helper. The repaint then reads
            // CardList again.
            yield return CardListUtil.UpdateCardListFromApi(CardList);

            // When UCardSpecifyParam exists, the repaint waits for its sync to finish, so bonus
            // values are current before drawing.
            if (UCardSpecifyParam.Exists())
            {
                yield return new WaitWhile(() => UCardSpecifyParam.Instance.inSync);
            }

            RepaintItems(true);
            Selector.ResetPosition();
        }

        #endregion

        /// <summary>
        /// _where, _orderByに従ってカードリストをサーチして表示する
        /// </summary>
        private void RepaintItems(bool resetSelection)
        {
            // The sort direction passed is whether AscImage is not active.
            DisplayCardList = CardListUtil.FilterAndSort(CardList, _where, _orderBy, !AscImage.IsActive(), false, _color);
            if (lbSortButton != null)
            {
                lbSortButton.text = EnumUtil.GetDescription(_orderBy);
            }
            if (_cardListEmptyText != null)
            {
                _cardListEmptyText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("default_empty_label");
                // The empty label is shown only when filtering leaves no cards.
                _cardListEmptyText.gameObject.SetActive(DisplayCardList == null || DisplayCardList.Count == 0);
            }
            if (resetSelection)
            {
                // Every thumbnail is drawn at scale 0.8 with the same five true flags. Its
                // selectability comes from the card's IsSelectable.
                Selector.SetItemListWithSelection(
                    DisplayCardList.ConvertAll(c => new ThumbnailDrawData(c, 0.8f, DefaultThumbnailType.NoImage, 
                    new bool[] { true, true, true, true, true }) { is_selectable = c.IsSelectable }), null);
            }
            else
            {
                Selector.SetItemList(
                    DisplayCardList.ConvertAll(c => new ThumbnailDrawData(c, 0.8f, DefaultThumbnailType.NoImage,
                    new bool[] { true, true, true, true, true }) { is_selectable = c.IsSelectable }));
            }

        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (CloseButton != null)
            {
                // Back goes through the close button, so it runs the same HideAndDestroySelf as a
                // tap on that button.
                CloseButton.onClick.Invoke();
            }
        }
    }
}
