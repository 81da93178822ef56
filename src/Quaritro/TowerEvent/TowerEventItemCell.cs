/*
 * Shows an item icon and its owned count. DrawData stores the item id, and SetCountText can be
 * called again later to refresh the count for that id.
 */
using Quaritro.Fes;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.TowerEvent
{
	public class TowerEventItemCell : MonoBehaviour
	{
		[SerializeField]
		private Text _itemCountText;

		[SerializeField]
		private RawImage _itemIconImage;

		private int _itemId;

		public void DrawData(int itemId)
		{
			// Non-positive ids are reported and leave the cell unchanged.
			if (itemId <= 0)
			{
				ErrorReportApi.SendClientErrorReport("item data is null, so could not draw item.");
				return;
			}
			_itemId = itemId;
			SetCountText();
			TextureLoader.Item.LoadOrDownload(_itemId, delegate(Texture2D texture)
			{
				if (!(texture == null) && !(_itemIconImage == null))
				{
					_itemIconImage.texture = texture;
				}
			});
		}

		public void SetCountText()
		{
			// Inserts the current owned count from ItemManager into the externally loaded format
			// text.
			_itemCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_exchange_item_text_label"), ItemManager.CountOwnItems(_itemId));
		}
	}
}
