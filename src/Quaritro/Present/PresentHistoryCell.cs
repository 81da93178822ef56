/*
 * Fills one row of the received-presents history list from a PresentListDto. It writes the count,
 * description and dates, then shows either a card thumbnail or an item icon depending on
 * give_type. The row can be redrawn with new data, so the thumbnail is created once and then
 * reused, and the view not in use is hidden.
 */
using System;
using System.Collections;
using Quaritro.Card;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;


namespace Quaritro.Present
{
    public class PresentHistoryCell: ItemListerCell<PresentListDto>
    {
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
        private Text DayText;
        [SerializeField]
        private Text GetDateText;

        [Header("CardThumb")]
        [SerializeField]
        private GameObject goCardThumb;
        
        /// <summary>
        /// Runs all its work in one step and then ends. The item texture may still be loading when
        /// the coroutine finishes. A give_type other than card or item leaves the icon and
        /// thumbnail as the last draw left them.
        /// </summary>
        protected override IEnumerator DrawData(PresentListDto data)
        {
            ItemCountText.text = string.Format("×{0}", data.give_count);
            ItemDescriptionText.text = data.description;

            // DateTime.Parse throws if receive_date is null or cannot be parsed, so history rows
            // must always carry it.
            var since = DateTime.Parse(data.receive_date);
            DayText.text = since.ToString("MM/dd HH:mm");

            // start_date may be absent in history rows; the label is then cleared.
            if (data.start_date != null)
            {
                var startDate = DateTime.Parse(data.start_date);
                GetDateText.text = string.Format("獲得日時{0}", startDate.ToString("MM/dd HH:mm"));
            }
            else
            {
                GetDateText.text = string.Empty;
            }
            // Passing true also finds an inactive thumbnail, so a row drawn before as an item
            // reuses the thumbnail it created earlier instead of adding a second one.
            var thumb = GetComponentInChildren<SmallThumbnailItemController>(true);
            switch (data.give_type)
            {
                case GiveType.card:
                    goItemIcon.SetActive(false);
                    
                    if (thumb == null)
                    {
                        var go = Instantiate(goCardThumb, transform);
                        thumb = go.GetComponent<SmallThumbnailItemController>();
                        // The new thumbnail keeps its prefab position, shifted by -440 on x and -2
                        // on y relative to this row.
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
                    
                    // The card name and the character name are joined with no separator, and
                    // chara_name is empty when no card is found.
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
                    // The texture arrives through the callback, possibly after this coroutine has
                    // ended.
                    TextureLoader.Item.LoadOrDownload(data.give_id, action);
                    ItemNameText.text = data.item.item_name;
                    break;
            }
            yield break;
        }
    }
}
