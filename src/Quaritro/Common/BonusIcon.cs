/*
 * Draws one bonus reward as an icon. DrawData first hides every display part and clears old card
 * thumbnails, then picks a branch by the bonus's give type. Most branches start an asynchronous
 * texture load; its callback assigns the texture, shows the image and sets _completedLoad, and
 * DrawData waits on that flag before the coroutine ends. The card branch instead instantiates a
 * thumbnail prefab and finishes at once. The item, story, glory and background branches also wire
 * the optional click action to the long-tap button.
 */
using System;
using System.Collections;
using Quaritro.Card;
using Quaritro.Model;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.Common
{
	public class BonusIcon : MonoBehaviour
	{
		[SerializeField] protected RawImage _rimgItemIcon;
		[SerializeField] protected Text	 _lbItemCount;
		[SerializeField] protected GameObject _cardThumbnail;
		[SerializeField] protected GameObject _cardThumbnailRoot;
		[SerializeField] protected GameObject _goItemIcon;
		[SerializeField] protected GameObject _goItemCount;
		[SerializeField] protected CardDetailController _pfCardDetailController;
		[SerializeField] protected GameObject _bgThumbnailRoot;
		[SerializeField] protected RawImage _bgThumbnailImage;
		[SerializeField] protected LongTapButton _longTapButton;

		/// <summary>
		/// Set only by texture-load callbacks and reset at the start of DrawData, so every non-card
		/// branch must end in a load that sets it.
		/// </summary>
		private bool _completedLoad;

		/// <summary>
		/// Scale passed in the card thumbnail's draw data; subclasses can change it.
		/// </summary>
		protected float _cardThumbnailSize = 0.8F;

		public IEnumerator DrawData (GiveBonus bonusData, bool needsItemCount = true, bool needsButtonAction = true, bool needsCardClick = false, UnityAction onItemClick = null)
		{
			_completedLoad = false;

			// Unity defers Destroy to the end of the frame, so old children still exist during
			// this call; hiding the root first keeps them out of view.
			if (_cardThumbnailRoot != null)
			{
				_cardThumbnailRoot.SetActive(false);

				foreach (Transform t in _cardThumbnailRoot.transform)
				{
					Destroy(t.gameObject);
				}
			}
			if (_bgThumbnailRoot != null)
			{
				_bgThumbnailRoot.SetActive(false);
			}

			if (_goItemCount != null)
			{
				_goItemCount.SetActive(false);
			}
			if (_goItemIcon != null)
			{
				_goItemIcon.gameObject.SetActive(false);
			}
			
			// The frame image behind the icon stays off unless a branch turns it back on, as the
			// item, glory and event-story branches do.
			if (_goItemIcon != null)
			{
				_goItemIcon.GetComponent<Image>().enabled = false;
			}
			if(_rimgItemIcon != null)
			{
				_rimgItemIcon.gameObject.SetActive(false);
			}

			switch (bonusData.give_type)
			{
			// Card thumbnails never set _completedLoad, so this branch ends the coroutine without
			// waiting.
			case GiveType.card:
				displayCardThumbnail(bonusData, needsButtonAction, needsCardClick);
				displayItemCount(bonusData.give_count, needsItemCount);
				yield break;
			case GiveType.item:
				displayItemIcon(bonusData);
				displayItemCount(bonusData.give_count, needsItemCount);
				SetClickEvent(onItemClick);
				break;
			case GiveType.story:
				displayStoryIcon(bonusData);
				SetClickEvent(onItemClick);
				break;
			// Illustration and movie bonuses show a fixed icon and get no click action.
			case GiveType.illust:
				displayIcon("common/Icon_Square_Illust.png");
				break;
			case GiveType.movie:
				displayIcon("common/Icon_Square_Movie.png");
				break;
			case GiveType.glory:
				_goItemIcon.GetComponent<Image>().enabled = true;
				displayIcon("common/Icon_Square_Glory.png");
				SetClickEvent(onItemClick);
				break;
			case GiveType.background:
				displayBackgroundIcon(bonusData);
				SetClickEvent(onItemClick);
				break;
			// Any give type not listed here throws.
			default:
				throw new ArgumentOutOfRangeException();
			}

			// Holds the coroutine until the chosen branch's texture callback has run.
			yield return new WaitUntil(() => _completedLoad);
		}

		protected virtual void displayItemIcon(GiveBonus bonusData)
		{
			_goItemIcon.SetActive(true);
			_goItemIcon.GetComponent<Image>().enabled = true;

			TextureLoader.Item.LoadOrDownload(bonusData.give_id, texture =>
			{
				_rimgItemIcon.texture = texture;
				_rimgItemIcon.gameObject.SetActive(true);
				_completedLoad = true;
			});
		}

		protected virtual void displayCardThumbnail(GiveBonus bonusData, bool needsButtonAction = true, bool needsCardClick = true)
		{
			var cardBasic = _cardThumbnailRoot.GetComponentInChildren<SmallThumbnailItemController>();
			// Each call adds a new thumbnail under the root; earlier ones were queued for
			// destruction in DrawData.
			var cardThumbnailObject = Instantiate(_cardThumbnail, _cardThumbnailRoot.transform);
			cardBasic = cardThumbnailObject.GetComponent<SmallThumbnailItemController>();
			_cardThumbnailRoot.SetActive(true);

			cardBasic.DrawData(new ThumbnailDrawData() {
				m_card_id = bonusData.give_id,
				scale = _cardThumbnailSize,
				default_image_type = DefaultThumbnailType.NoImage,
				display_limit_break_flag = false,
			}, CardStatusType.level, needsCardClick);
			// Tap and long tap both open the detail popup, but only when a detail prefab is
			// assigned.
			if (_pfCardDetailController != null)
			{
				cardBasic.onClick.AddSingleListener(() =>
				{
					ShowCardDetailPopup(bonusData.give_id);
				});
				cardBasic.onLongTap.AddSingleListener(() =>
	            {
	                ShowCardDetailPopup(bonusData.give_id);
	            });
			}
			// needsButtonAction turns the thumbnail's button component on or off.
			cardBasic.GetComponentInChildren<CommonButtonAction>().enabled = needsButtonAction;
		}

		protected virtual void displayStoryIcon(GiveBonus bonusData)
		{
			var iconUrl = "common/Icon_Square_Story.png";
			var series = bonusData.MSubStory.MSubStoryRoute.MSubStorySeries;
			// Event-series stories with a positive story number use a numbered icon; for example,
			// story_number 2 gives fes/common/Icon_Square_FesStory_2.png. All other stories keep
			// the generic story icon.
			if (series != null && series.series_type == SeriesType.events && bonusData.MSubStory.story_number > 0)
			{
				_goItemIcon.GetComponent<Image>().enabled = true;
				iconUrl = string.Format("fes/common/Icon_Square_FesStory_{0}.png", bonusData.MSubStory.story_number);
			}
			_goItemIcon.SetActive(true);
			TextureLoader.Default.LoadOrDownload(iconUrl, texture =>
			{
				_rimgItemIcon.texture = texture;
				_rimgItemIcon.gameObject.SetActive(true);
				_completedLoad = true;
			});
		}

		/// <summary>
		/// Uses the separate background root and image rather than the item icon parts.
		/// </summary>
		protected virtual void displayBackgroundIcon(GiveBonus bonusData)
		{
			TextureLoader.Default.LoadOrDownload(BackgroundImageManager.GetBackgroundThumbnailImagePath(bonusData.MBackground.background_file_name), texture =>
			{
				_bgThumbnailImage.texture = texture;
				_bgThumbnailRoot.SetActive(true);
				_completedLoad = true;
			});
		}

		protected void displayIcon(string path)
		{
			_goItemIcon.SetActive(true);
			TextureLoader.Default.LoadOrDownload(path, texture =>
			{
				_rimgItemIcon.texture = texture;
				_rimgItemIcon.gameObject.SetActive(true);
				_completedLoad = true;
			});
		}

		protected virtual void displayItemCount(int giveCount, bool needsItemCount)
		{
			if (_goItemCount == null)
			{
				return;
			}
			// A zero count always hides the count, whatever the caller asked, but the label text
			// is still set with the count as {0}.
			if (giveCount == 0)
			{
				needsItemCount = false;
			}
			_goItemCount.SetActive(needsItemCount);
			_lbItemCount.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_count"), giveCount);
		}

		/// <summary>
		/// The popup is initialized with a summary that carries only the card id.
		/// </summary>
		private void ShowCardDetailPopup(int cardId)
        {
            var card = new CardSummaryDto()
            {
                m_card_id = cardId,
            };
			var controller = UpperViewManager.CreateAndShow<CardDetailController>(_pfCardDetailController, UpperViewMode.Popup, UpperViewLayer.Popup);
        	controller.Initialize(card);
        }

		private void SetClickEvent(UnityAction onClick)
		{
			// Skipped when there is no button or no action, which leaves any existing listeners in
			// place.
			if (_longTapButton == null || onClick == null)
			{
				return;
			}
			_longTapButton.onClick.AddSingleListener(onClick);
			_longTapButton.onLongTap.AddSingleListener(onClick);
		}
	}
}
