/*
 * Each frame writes a 1-based page counter, so index 2 of 5 items shows 3/5. The close button
 * fades in only on the last page and fades out elsewhere, and its enabled state is set when each
 * fade completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RALDATOR.UI;
using DG.Tweening;

namespace Quaritro.Tutorial
{
	public class TutorialPopupListerView : CarouselItemLister<TutorialPopupCell, TutorialPopupData>
	{
		[SerializeField]
		private Text _lbCount;
		[SerializeField]
		private Button _closeButton;
		
		protected override void OnCreateCell(TutorialPopupCell cell)
		{
		}

		private void Update()
		{
			_lbCount.text = $"{ _carousel.currentIndex + 1}/{ _carousel.itemCount}";
			bool closeEnabled = (_carousel.currentIndex + 1) == _carousel.itemCount;
			_closeButton.GetComponent<CanvasGroup>().DOFade(closeEnabled ? 1 : 0, 0.2f).OnComplete(()=>
			{
				_closeButton.enabled = closeEnabled;
			});
		}
	}
}
