/*
 * Counterpart of the first multi-scene controller, whose extra button returns to the previous
 * scene with no transition effect. Awake hides the bottom UI group 360 units below its rest
 * position. It slides up and fades in on appear, and slides 320 units down and fades out on
 * disappear.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RALDATOR.UpperView;
using CyviRen;

namespace CyviRen.Sample11
{
	public class Sample11Controller_2 : SceneControllerBase
	{
		#region Inspector Parameters

		[SerializeField]
		private Button _backButton;

		[SerializeField]
		private Button _prevSceneButton;

		[SerializeField]
		private CanvasGroup _bottomUIGroup;

		#endregion

		private void Awake()
		{
			_backButton.onClick.AddListener(
				() =>
				{
					SceneTransitionManager.GotoScene(SceneType.SampleTop);
				});

			_prevSceneButton.onClick.AddListener(
				() =>
				{
					SceneTransitionManager.BackScene(transitionType: TransitionType.None);
				});

			_bottomUIGroup.transform.localPosition = new Vector3(0f, -360f, 0f);
			_bottomUIGroup.alpha = 0f;
		}

		public override System.Collections.IEnumerator OnAppearScene()
		{
			DOTween.Sequence()
				.Append(_bottomUIGroup.transform.DOLocalMoveY(0f, 0.4f)
					.SetEase(Ease.OutCubic))
				.Join(_bottomUIGroup.DOFade(1f, 0.3f))
				.Play();

			yield break;
		}

		public override System.Collections.IEnumerator OnDisappearScene()
		{
			_bottomUIGroup.blocksRaycasts = false;

			DOTween.Sequence()
				.Append(_bottomUIGroup.transform.DOLocalMoveY(-320f, 0.4f)
					.SetEase(Ease.OutCubic))
				.Insert(0.1f, _bottomUIGroup.DOFade(0f, 0.3f))
				.Play();

			// The 0.5 s wait outlasts the whole sequence, whose move ends at 0.4 s and whose fade
			// runs from 0.1 s to 0.4 s.
			yield return new WaitForSeconds(0.5f);
		}
	}
}
