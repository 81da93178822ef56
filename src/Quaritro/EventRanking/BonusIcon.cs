/*
 * Draws one reward entry as either a card thumbnail or an item-style icon, chosen by the bonus's
 * give type. The card path reuses a thumbnail controller already under this object or instantiates
 * the thumbnail prefab, draws it and finishes at once. All other known types hide the card
 * thumbnail, show the item icon and start an async texture load. The coroutine then waits until
 * that load's callback sets the shared completion flag, so a caller that yields on DrawData
 * resumes only once the texture is assigned.
 */
using System;
using System.Collections;
using Quaritro.Card;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.EventRanking
{
    public class BonusIcon : MonoBehaviour
    {
        [SerializeField] private RawImage _rimgItemIcon;
        [SerializeField] private Text _lbItemCount;

        /// <summary>
        /// Prefab instantiated under this transform the first time a card bonus is drawn and no
        /// thumbnail controller exists among the children yet.
        /// </summary>
        [SerializeField] private GameObject _cardThumbnail;
        [SerializeField] private GameObject _goItemIcon;
        [SerializeField] private GameObject _goItemCount;

        /// <summary>
        /// needsItemCount only matters for the item case; every other case either hides the count
        /// object or never shows the item icon.
        /// </summary>
        public IEnumerator DrawData(GiveBonus bonusData, bool needsItemCount = true)
        {
            // Set to true by a texture load callback; the final WaitUntil polls it, so each
            // non-card case must set it.
            var completedLoad = false;
            // Looked up before the switch so any case can hide a thumbnail left over from an
            // earlier draw of this same object.
            var thumbnailController = GetComponentInChildren<SmallThumbnailItemController>();
            switch (bonusData.give_type)
            {
                case GiveType.card:
                    _goItemIcon.SetActive(false);
                    if (thumbnailController == null)
                    {
                        var card = Instantiate(_cardThumbnail, transform);
                        thumbnailController = card.GetComponent<SmallThumbnailItemController>();
                    }

                    thumbnailController.gameObject.SetActive(true);
                    thumbnailController.DrawData(new ThumbnailDrawData
                    {
                        m_card_id = bonusData.give_id,
                        scale = 0.8f,
                        default_image_type = DefaultThumbnailType.NoImage,
                        display_limit_break_flag = false,
                    }, CardStatusType.level);
                    // Returns before the WaitUntil, since drawing the thumbnail sets no completion
                    // flag.
                    yield break;
                
                case GiveType.item:
                    if (thumbnailController != null)
                    {
                        thumbnailController.gameObject.SetActive(false);
                    }

                    _goItemIcon.SetActive(true);
                    _goItemCount.SetActive(needsItemCount);
                    // The text comes from an external format template keyed by name, with
                    // give_count passed as its single argument.
                    _lbItemCount.text = string.Format(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText(
                            "routine_deck_select_bonus_count"), bonusData.give_count);
                    TextureLoader.Item.LoadOrDownload(bonusData.give_id, texture =>
                    {
                        _rimgItemIcon.texture = texture;
                        completedLoad = true;
                    });
                    break;
                
                case GiveType.story:
                    if (thumbnailController != null) thumbnailController.gameObject.SetActive(false);
                    _goItemIcon.SetActive(true);
                    _goItemCount.SetActive(false);
                    // The story, illust and movie cases disable the Image component on the item
                    // icon object, while glory enables it; the item case leaves it unchanged.
                    _goItemIcon.GetComponent<Image>().enabled = false;
                    TextureLoader.Default.LoadOrDownload("common/Icon_Square_Story.png", texture => {
                        _rimgItemIcon.texture = texture;
                        completedLoad = true;
                    });
                    break;
                
                case GiveType.illust:
                    if (thumbnailController != null) thumbnailController.gameObject.SetActive(false);
                    _goItemIcon.SetActive(true);
                    _goItemCount.SetActive(false);
                    _goItemIcon.GetComponent<Image>().enabled = false;
                    TextureLoader.Default.LoadOrDownload("common/Icon_Square_Illust.png", texture => {
                        _rimgItemIcon.texture = texture;
                        completedLoad = true;
                    });
                    break;
                
                case GiveType.movie:
                    if (thumbnailController != null) thumbnailController.gameObject.SetActive(false);
                    _goItemIcon.SetActive(true);
                    _goItemCount.SetActive(false);
                    _goItemIcon.GetComponent<Image>().enabled = false;
                    TextureLoader.Default.LoadOrDownload("common/Icon_Square_Movie.png", texture => {
                        _rimgItemIcon.texture = texture;
                        completedLoad = true;
                    });
                    break;
                
                case GiveType.glory:
                    if (thumbnailController != null) thumbnailController.gameObject.SetActive(false);
                    _goItemIcon.SetActive(true);
                    _goItemCount.SetActive(false);
                    _goItemIcon.GetComponent<Image>().enabled = true;
                    TextureLoader.Default.LoadOrDownload("common/Icon_Square_Glory.png", texture => {
                        _rimgItemIcon.texture = texture;
                        completedLoad = true;
                    });
                    break;
                
                default:
                    // Any give type without a case fails here, before any load starts.
                    throw new ArgumentOutOfRangeException();
            }

            // Resumes on the first frame after the load callback has assigned the texture.
            yield return new WaitUntil(() => completedLoad);
        }
    }
}
