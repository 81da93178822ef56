/*
 * Shows one dropped item's icon and its count. LoadIcon must run first because it records the item
 * id that later updates are matched against. SetValueImmediate shows a count at once, while
 * SetValue animates to it.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Quest {
	public class QuestPlayDropCountLabel : MonoBehaviour {

		[SerializeField] CountAnimationText _dropAnimationText;
        [SerializeField] RawImage _dropItemImage;

		public int m_item_id
		{
			get;
			private set;
		}

		public int count
		{
			get;
			set;
		}
		
		public void LoadIcon(int itemId)
		{
			m_item_id = itemId;
			TextureLoader.Item.Load (m_item_id, _dropItemImage);
		}

		public void SetValueImmediate(int count_)
		{
			count = count_;
			_dropAnimationText.SetValueImmediate (count);
		}
			
		public void SetValue(int count_)
		{
			count = count_;
			_dropAnimationText.SetValue (count);
		}
    }
}
