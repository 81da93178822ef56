/*
 * Popup that shows a release condition message and closes through its cancel button.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Story.Card
{
	public class StoryOtherReleaseConditionPopup : PopupBase
	{
		[SerializeField]
		Button _cancelButton;

		[SerializeField]
		Text _message;

		void Awake()
		{
			// Cancel is the only close path; it hides and destroys the popup.
			_cancelButton.onClick.AddListener(() =>
			{
				HideAndDestroySelf();
			});
		}

		public void SetMessage(string message)
		{
			_message.text = message;
		}

		/// <summary>
		/// The back key runs the base handling and then the same cancel click, so it closes the
		/// popup the same way.
		/// </summary>
		public override void OnClickBackKey()
		{
			base.OnClickBackKey();
			if (_cancelButton != null)
			{
				_cancelButton.onClick.Invoke();
			}
		}
	}
}
