/*
 * Shows the single present returned by a receive, as either a card thumbnail or an item image with
 * its count. On close it runs the caller's callback, waits for PresentListController.Main to
 * refetch the list, and then destroys itself. SetData must be called before closing, because the
 * close path calls the stored callback.
 */
using System;
using System.Collections;
using Quaritro.Card;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;


namespace Quaritro.Present
{
    public class ReceivePopup : PopupBase
    {
        [Header("Buttons")]
        [SerializeField]
        private Button CloseButton;

        [Header("Labels")]
        [SerializeField]
        private Text ItemNameText;
        [SerializeField]
        private Text ItemCountText;

        [Header("Images")]
        [SerializeField]
        private RawImage ItemImage;
        [SerializeField]
        private GameObject ItemFrame;
        
        [Header("CardThumb")]
        [SerializeField]
        private SmallThumbnailItemController _cardThumbPrefab;
        [SerializeField]
        private Transform _cardThumbRoot;

        private Action onClose;

        private void Awake()
        {
            // Registered once in Awake, so both the close button and the back key go through
            // CoClose.
            CloseButton.onClick.AddListener(() => StartCoroutine(CoClose()));
        }

        public void SetData(PresentReceivePopupData data, Action onClose)
        {
            this.onClose = onClose;
            // Only the first entry is shown. The list must not be empty, or indexing it throws;
            // ReceiveItems opens this popup only when exactly one present was received.
            var present = data.received_list[0];
            switch (present.give_type)
            {
                case GiveType.card:
                    _cardThumbRoot.gameObject.SetActive(true);
                    ItemFrame.SetActive(false);
                    // A new thumbnail is created on each SetData call under _cardThumbRoot.
                    var cardThumb = Instantiate(_cardThumbPrefab, _cardThumbRoot);
                    var card = new CardSummaryDto() { m_card_id = present.give_id };
                    var drawData = new ThumbnailDrawData(card, 0.8f, DefaultThumbnailType.NoImage);
                    
                    cardThumb.DrawData(drawData, CardStatusType.none);
                    ItemNameText.text = present.card.card_name;
                    break;
                case GiveType.item:
                    _cardThumbRoot.gameObject.SetActive(false);
                    ItemFrame.SetActive(true);
                    TextureLoader.Item.LoadOrDownload(present.give_id, texture => { ItemImage.texture = texture; });
                    ItemNameText.text = present.item.item_name;
                    break;
            }
            ItemCountText.text = string.Format("×{0}", data.received_list[0].give_count);
            // Sets the frame again to the same value the switch chose: hidden for cards, shown
            // otherwise, including for types the switch does not handle.
            ItemFrame.SetActive(!(data.received_list[0].give_type == GiveType.card));
        }
        
        /// <summary>
        /// The callback runs first, so any partial-receipt alert shows right away. The popup stays
        /// until the list refresh completes, and only then destroys itself.
        /// </summary>
        private IEnumerator CoClose()
        {
            onClose();
            yield return PresentListController.Main.CoGetAndRefresh();
            HideAndDestroySelf();
        }
        
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            
            if (CloseButton != null)
            {
                // Invokes the click handlers, so the back key takes the same refresh-then-destroy
                // path as the close button.
                CloseButton.onClick.Invoke();
            }
        }
    }
}
