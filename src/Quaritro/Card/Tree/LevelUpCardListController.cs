/*
 * Lists the player's cards for levelling up, sorted by level. Picking a card opens a level-up
 * popup whose change callback reruns the base list fetch and refresh. Each repaint first marks
 * cards already at their limit-break-adjusted maximum level as unselectable, then hands drawing to
 * the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using Quaritro.Model;
using Quaritro.Card.CardList;
using Quaritro.Card.Tree;
using DG.Tweening;

using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Card.Tree
{
    public class LevelUpCardListController : CardListController
    {
    	[SerializeField]
        CardDetailLevelUpPopup pfLevelUpPopup;

        void Awake()
        {
            base.Awake();
            // Set after the base Awake has run, so level order is the order this list starts with.
            _orderBy = Quaritro.CardList.OrderByType.Level;
        }

        protected override void OnSelectCard(CardSummaryDto detail, bool isEnableEvolve)
        {
            // レベルアップポップアップを表示
            CardDetailLevelUpPopup popup = UpperViewManager.CreateAndShow(pfLevelUpPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
            popup.Init(detail, OnCardDetailChanged);
        }

        /// <summary>
        /// レベルアップ素材の変化をリストに反映する
        /// </summary>
        /// <param name="uCard">U card.</param>
        void OnCardDetailChanged(CardSummaryDto uCard)
        {
            StartCoroutine(base.GetAndRefresh());
        }

        /// <summary>
        /// レベルMAXのカードを選択不能にしてからリストを再描画する
        /// </summary>
        protected override void RepaintItems(bool resetSelection)
        {
            // レベルアップのカードは、レベルMAXのカードはレベルアップできないため選択不能にする
            foreach (CardSummaryDto card in CardList)
            {
                var rarityInfo = MasterDataRepository.cardRare.FindOne(card.rarity);
                if (rarityInfo == null)
                {
                    ErrorReportApi.SendClientErrorReport("rarity data is empty, so could not calculate max level.");
                    // The card's IsSelectable is left as it was, so a missing rarity row does not
                    // stop the rest of the list from repainting.
                    continue;
                }
                // A card is selectable only while below the cap; e.g. with a cap of 50, level 49
                // stays selectable and level 50 does not.
                card.IsSelectable = (card.card_level < rarityInfo.GetMaxLevelConsideredLimitBreak(card.limit_break));
            }
            base.RepaintItems(resetSelection);
        }
    }
}
