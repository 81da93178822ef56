/*
 * One row in the ticket cost list. It shows the item's icon and name, the count a draw needs, and
 * the counts before and after using it. Its use button is enabled only when enough is owned and
 * jumps to the gacha play scene for that row's gacha.
 */
using System.Collections;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;

namespace Quaritro.Card.Gacha
{
    public class TicketCostListerCell : ItemListerCell<GachaItemUsePopupData>
    {
        [SerializeField]
        private RawImage _itemImage;

        [SerializeField]
        private Text _itemNameLabel;

        [SerializeField]
        private Button _useButton;

        [SerializeField]
        private RawImage _useButtonItemImage;

        [SerializeField]
        private Text _useButtonCountLabel;

        [SerializeField]
        private Text _beforeItemCountLabel;

        [SerializeField]
        private Text _afterItemCountLabel;

        protected override IEnumerator DrawData(GachaItemUsePopupData costItemData)
        {
            // The texture arrives asynchronously, so the handler checks the images again in case
            // the cell was destroyed while loading.
            TextureLoader.Item.LoadOrDownload(costItemData.item_id, texture =>
            {
                if (texture == null || _itemImage == null || _useButtonItemImage == null)
                    return;

                _itemImage.texture = texture;
                _useButtonItemImage.texture = texture;
            });

            // The item's name comes from master data keyed by the row's item id.
            MItemData itemData = MasterDataRepository.item.FindOne(costItemData.item_id);
            _itemNameLabel.text = itemData.item_name;
            _useButtonCountLabel.text = costItemData.need_item_count.ToString();
            _beforeItemCountLabel.text = costItemData.own_item_count.ToString();

            int afterItemCount = costItemData.own_item_count - costItemData.need_item_count;
            // The displayed remainder never goes below zero: with 2 owned and 5 needed it shows 0,
            // and the button below is disabled.
            if (afterItemCount < 0)
            {
                afterItemCount = 0;
            }
            _afterItemCountLabel.text = afterItemCount.ToString();
            _useButton.interactable = costItemData.own_item_count >= costItemData.need_item_count;
            _useButton.onClick.AddSingleListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.GachaPlay, costItemData.gacha_id);
            });

            // Everything is assigned synchronously, so the coroutine finishes at once without
            // waiting for the icon.
            yield break;
        }
    }
}
