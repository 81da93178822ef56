using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Story.Card
{
	/// <summary>
	/// Tab button whose Active flag drives its look.
	/// </summary>
	public class CharacterListTab : MonoBehaviour
	{
		[SerializeField]
		Button _button;

		[SerializeField]
		Text _label;

		[SerializeField]
		Sprite _positiveSprite;

		[SerializeField]
		Sprite _naturalSprite;

		bool _active;
		public bool Active {
			get {
				return _active;
			}
			// Setting the flag swaps the button sprite and the label color together; the getter
			// only returns the stored flag.
			set {
				_active = value;
				_button.image.sprite = _active ? _positiveSprite : _naturalSprite;
				_label.color = _active ? Color.white : SiteConfig.TextMainColor;
			}
		}

		/// <summary>
		/// Adds the callback without removing earlier ones, so each call stacks another handler.
		/// </summary>
		public void AddListener(UnityAction callback)
		{
			_button.onClick.AddListener(callback);
		}
	}
}
