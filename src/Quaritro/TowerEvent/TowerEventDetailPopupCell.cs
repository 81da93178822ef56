/*
 * Fills one row of the tower event ranking popup from a player record: name, rank, comment,
 * cleared floor, crown and self markers, one image per glory slot, and a single leader card
 * thumbnail. Textures arrive through asynchronous loader callbacks, so each callback writes to its
 * slot only if the texture exists and the target image still exists. The caller's click action is
 * attached to both tap and long tap on the thumbnail.
 */
using System.Collections.Generic;
using Quaritro.Card;
using Quaritro.Fes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.TowerEvent
{
	public class TowerEventDetailPopupCell : MonoBehaviour
	{
		[SerializeField]
		private Text _userNameText;

		[SerializeField]
		private Text _userRankText;

		[SerializeField]
		private Text _statusDescriptionText;

		[SerializeField]
		private Text _floorNumberText;

		[SerializeField]
		private GameObject _upperCrownObject;

		[SerializeField]
		private GameObject _lowerCrownObject;

		[SerializeField]
		private GameObject _selfMardObject;

		[SerializeField]
		private List<RawImage> _gloryImageList;

		[SerializeField]
		private Transform _cardThumbnailGrid;

		[SerializeField]
		private SmallThumbnailItemController _cardThumbnailPrototype;

		public void DrawData(TowerEventPlayerData playerData, UnityAction onClick)
		{
			// The record and its leader card are both required; otherwise an error report is sent
			// and the row keeps whatever it showed before.
			if (playerData == null || playerData.leader_card == null)
			{
				ErrorReportApi.SendClientErrorReport("necessary data is null, so could not draw scroll.");
				return;
			}
			_userNameText.text = playerData.nickname;
			_userRankText.text = playerData.rank.ToString();
			_statusDescriptionText.text = playerData.list_comment;
			// A zero or negative clear_level shows the external no-clear-level label instead of a
			// number; for example, 12 shows "12" and 0 shows the label.
			_floorNumberText.text = ((0 < playerData.clear_level) ? playerData.clear_level.ToString() : SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_ranking_no_clear_level_label"));
			_upperCrownObject.SetActive(playerData.isCrownTypeTop);
			_lowerCrownObject.SetActive(playerData.isCrownTypeNormal);
			_selfMardObject.SetActive(playerData.isDisplayTypeSelf);
			for (int i = 0; i < _gloryImageList.Count; i++)
			{
				// Copied on each iteration because every closure shares the for-loop variable;
				// without the copy, callbacks that run after the loop would all see the final
				// value of i.
				int index = i;
				if (i < playerData.set_glory_list.Count)
				{
					TextureLoader.Title.LoadOrDownload(playerData.set_glory_list[i], delegate(Texture2D texture)
					{
						// Unity's == null is also true for destroyed objects, so a load that
						// finishes after the row is gone is ignored.
						if (!(texture == null) && !(_gloryImageList[index] == null))
						{
							_gloryImageList[index].texture = texture;
						}
					});
				}
				else
				{
					// Slots beyond the player's glory list get a fixed default texture, so no slot
					// keeps an image from an earlier draw.
					TextureLoader.Default.LoadOrDownload("/title/thumb/title_thumb_0.png", delegate(Texture2D texture)
					{
						if (!(texture == null) && !(_gloryImageList[index] == null))
						{
							_gloryImageList[index].texture = texture;
						}
					});
				}
			}
			foreach (Transform item in _cardThumbnailGrid)
			{
				// Old thumbnails are removed before the new one is added; Unity defers the
				// destruction to the end of the frame.
				Object.Destroy(item.gameObject);
			}
			SmallThumbnailItemController smallThumbnailItemController = Object.Instantiate(_cardThumbnailPrototype, _cardThumbnailGrid);
			smallThumbnailItemController.gameObject.SetActive(value: true);
			smallThumbnailItemController.DrawData(new ThumbnailDrawData(playerData.leader_card, 0.85f, DefaultThumbnailType.NoImage, false), CardStatusType.none, isInteractable: true);
			// Tap and long tap share one wrapper, and the null check allows a null onClick.
			UnityAction call = delegate
			{
				onClick?.Invoke();
			};
			smallThumbnailItemController.onClick.RemoveAllListeners();
			smallThumbnailItemController.onClick.AddListener(call);
			smallThumbnailItemController.onLongTap.RemoveAllListeners();
			smallThumbnailItemController.onLongTap.AddListener(call);
		}
	}
}
