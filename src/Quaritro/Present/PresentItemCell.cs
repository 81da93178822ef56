/*
 * Draws one pending-present row and binds its receive button. It writes the count, remaining time,
 * description and start date. It then shows a card thumbnail or an item icon by give_type, reusing
 * a thumbnail the row created earlier. The button sends this single present to the active
 * PresentListController.Main, which must already be set by a list refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritro.Card;
using Quaritro.Common;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Present
{
    public class PresentItemCell : ItemListerCell<PresentListDto>
    {
        [Header("Button")]
        [SerializeField]
        private Button ReceiveButton;

        [Header("Image")]
        [SerializeField]
        private GameObject goItemIcon;
        [SerializeField]
        private RawImage ItemImage;

        [Header("Text")]
        [SerializeField]
        private Text ItemNameText;
        [SerializeField]
        private Text ItemCountText;
        [SerializeField]
        private Text ItemDescriptionText;
        [SerializeField]
        private Text DeadlineText;
        [SerializeField]
        private Text GetDateText;

        [Header("子コントローラ")]
        [SerializeField]
        private ReceivePopup ReceivePop;
        [SerializeField]
        private CardDetailController _cardDetailPopup;

        [Header("CardThumb")]
        [SerializeField]
        private GameObject goCardThumb;

        private PresentReceiveApiDto ReceiveDto;

        protected override IEnumerator DrawData(PresentListDto data)
        {
            ItemCountText.text = string.Format("×{0}", data.give_count);
            // remaining_seconds is formatted by StringUtil.ConvertRemainTime into the deadline
            // label.
            DeadlineText.text = StringUtil.ConvertRemainTime(data.remaining_seconds);
            ItemDescriptionText.text = data.description;

            // Unlike the history row, start_date is parsed with no null check, so Parse throws if
            // a pending present lacks it.
            var startDate = System.DateTime.Parse(data.start_date);
            GetDateText.text = string.Format("獲得日時{0}", startDate.ToString("MM/dd HH:mm"));
            // Passing true includes inactive children, so the thumbnail created on an earlier draw
            // of this recycled row is found and reused.
            var thumb = GetComponentInChildren<SmallThumbnailItemController>(true);
            switch (data.give_type)
            {
                case GiveType.card:
                    goItemIcon.SetActive(false);

                    if (thumb == null)
                    {
                        var go = Instantiate(goCardThumb, transform);
                        thumb = go.GetComponent<SmallThumbnailItemController>();
                        // The thumbnail is placed at its prefab position shifted by -440 on x and
                        // -2 on y.
                        go.transform.localPosition += new Vector3(-440f, -2f);
                    }

                    thumb.gameObject.SetActive(true);
                    thumb.DrawData(new ThumbnailDrawData()
                    {
                        m_card_id = data.card.m_card_id,
                        scale = 0.8f,
                        default_image_type = DefaultThumbnailType.NoImage,
                        display_limit_break_flag = false
                    }, CardStatusType.none);

                    ItemNameText.text = string.Format("{0}{1}", data.card.card_name, data.chara_name);
                    break;
                case GiveType.item:
                    if (thumb != null)
                    {
                        thumb.gameObject.SetActive(false);
                    }
                    goItemIcon.SetActive(true);
                    Action<Texture2D> action = delegate (Texture2D texture)
                    {
                        ItemImage.texture = texture;
                    };
                    TextureLoader.Item.LoadOrDownload(data.give_id, action);
                    ItemNameText.text = data.item.item_name;
                    break;
            }
            // Rows are recycled, so the old listener bound to a previous present must be removed
            // first; otherwise one tap would also receive the earlier row's present.
            ReceiveButton.onClick.RemoveAllListeners();

            ReceiveButton.onClick.AddListener(delegate
            {
                // The new list holds only this present. ReceiveItems may remove it from that list
                // if receiving it would exceed the card limit.
                PresentListController.Main.ReceiveItems(new List<PresentListDto>() { data });
            });
            yield break;
        }
    }
}
