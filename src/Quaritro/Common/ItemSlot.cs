/*
 * Drives one item slot. Initialize resets the slot to empty, fills the placeholder images with the
 * base item's icon and wires the plus button. The Set methods then show a chosen item or clear it.
 * SetItem is the shared step that swaps the icon, plus marker, placeholder and outline material
 * depending on whether the id is above 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Common
{
	public class ItemSlot : MonoBehaviour
	{
		[SerializeField]
		private GameObject _setTextObj;
		[SerializeField]
		private Image _iconBase;
		[SerializeField]
		private GameObject _itemIconBaseRoot;
		[SerializeField]
		private RawImage[] _itemIconBase;
		[SerializeField]
		private RawImage _itemIcon;
		[SerializeField]
		private Button _plusButton;
		[SerializeField]
		private GameObject _plusIcon;
		[SerializeField]
		private Animator _animator;
		[SerializeField]
		private Image _iconEffectBase;
		[SerializeField]
		private GraphicColorTransition _graphicTransiton;

		[SerializeField]
		private Material _matOutlineUnset;
		[SerializeField]
		private Material _matOutlineSet;

		[SerializeField]
		private Material _uberItemSlotEffect;

		public int setItemId { get; private set; }

		public System.Action onClick
		{
			private get; set;
		}

		public int countSum { get; private set; }

		public void Initialize(int baseItemId, int countSum = 0, System.Action onClick = null)
		{
			SetItem();
			foreach (var iconBase in _itemIconBase)
			{
				TextureLoader.Item.LoadOrDownload(baseItemId, iconBase);
			}
			// Removing listeners first keeps repeated Initialize calls from stacking handlers.
			_plusButton.onClick.RemoveAllListeners();
			_plusButton.onClick.AddListener(() =>
			{
				onClick?.Invoke();
			});

			bool isSet = countSum > 0;
			if (!isSet)
			{
				// element値に0がセットされていた場合はグレー化する
				_graphicTransiton.SetColorImmediate();
			}
			// Without a callback the button is disabled, so the slot only displays.
			_plusButton.interactable = (onClick != null);
		}

		public void SetItemSelectable(int itemId)
		{
			SetItem(itemId);
			var isSet = itemId > 0;
			_setTextObj.SetActive(isSet);
		}

		public void SetItemSelected(int itemId, bool isEffect)
		{
			SetItem(itemId);
			_setTextObj.SetActive(false);

			if (isEffect)
			{
				PlayEffect();
			}
		}

        private void SetItem(int itemId = 0)
        {
			setItemId = itemId;
			var isSet = itemId > 0;

			if (isSet)
			{
				// The icon appears only once the texture arrives. The null check covers a slot
				// destroyed before the load finishes, since Unity reports destroyed objects as
				// null.
				TextureLoader.Item.LoadOrDownload(itemId, _itemIcon, () =>
				{
					if (_itemIcon != null)
						_itemIcon.gameObject.SetActive(true);
				});
			}
			else
			{
				_itemIcon.gameObject.SetActive(false);
			}

			_plusIcon.SetActive(!isSet);
			_itemIconBaseRoot.SetActive(!isSet);

			_iconBase.material = isSet ? _matOutlineSet : _matOutlineUnset;
        }

		void PlayEffect()
		{
			// Instantiate gives this slot its own material instance, so the animation does not
			// alter the shared asset.
			_iconEffectBase.material = Instantiate(_uberItemSlotEffect);
			_animator.enabled = true;
		}
	}
}
