/*
 * Shows one exchange shop group as a banner with an optional end date. Tapping it opens the common
 * exchange-shop popup for that group. When the popup's callback runs, the cell calls
 * onExchangeItem so its owner can refresh.
 */
using System;
using System.Collections;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.Shop.ShopExchangeItem
{
    public class ShopExchangePopCell : ItemListerCell<ShopExchangeItemDto>
    {
        [SerializeField] Button _bannerButton;
        [SerializeField] RawImage _bannerImage;
        [SerializeField] Text _endDateLabel;

        public Action onExchangeItem { private get; set; }

        protected override IEnumerator DrawData(ShopExchangeItemDto shopGroupData)
        {
            // Groups with no end date get an empty label instead of a hidden one.
            _endDateLabel.text = shopGroupData.limit_end_date.HasValue ? StringUtil.FormatEndDate(shopGroupData.limit_end_date.Value, ExternalTextController.Instance.GetText("shop_poplist_limit_label"), ExternalTextController.Instance.GetText("highlight_color_pink")) : string.Empty;

            TextureLoader.Default.LoadOrDownload(shopGroupData.banner_file_name,
            (Texture2D texture) =>
            {
                // A failed load leaves whatever texture the image already had.
                if (texture != null)
                {
                    _bannerImage.texture = texture;
                }
            });

            // The banner opens the popup by m_exchange_shop_group_id, which ShowExchangeItemPopup
            // passes as content_id.
            _bannerButton.onClick.AddSingleListener(() =>
                {
                    ShowExchangeItemPopup(shopGroupData.m_exchange_shop_group_id);
                }
            );

            // The coroutine ends at once, without waiting for the banner texture.
            yield break;
        }

        void ShowExchangeItemPopup(int shopId)
        {
            CommonPopupManager.Show(new Model.PopupBody
            {
                popup_type = Model.PopupBody.PopupType.exchangeShop,
                content_id = shopId,
            }, () =>
            {
                // The callback is optional, since the owner may not set it.
                if (onExchangeItem != null)
                {
                    onExchangeItem();
                }
            });
        }
    }
}
