/*
 * Tutorial popup that forwards close-button taps to a serializable UnityEvent, and leaves the
 * back-key handler empty so the back key cannot close it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using RALDATOR.UpperView;

namespace Quaritro.Tutorial
{
	public class TutorialPopup : PopupBase
	{
		[SerializeField]
		private Button _closeButton = null;

		[SerializeField]
		private TutorialPopupListerView _tutorialPopupListerView = null;

		[SerializeField]
		private UnityEvent _onTapCloseButton = new UnityEvent();

		public TutorialPopupListerView tutorialPopupListerView
		{
			get { return _tutorialPopupListerView; }
		}

		public UnityEvent onTapCloseButton
		{
			get { return _onTapCloseButton; }
		}

		public Button closeButton
		{
			get { return _closeButton; }
		}

		private void Awake()
		{
			// Registered in Awake; handlers added to onTapCloseButton later still run, because the
			// event is read when each tap happens.
			closeButton.onClick.AddListener(()=>
			{
				onTapCloseButton.Invoke();
			});
		}

		public override void OnClickBackKey()
		{
			//バックキーを無効に
		}
	}
}
