/*
 * Scene controller with a back button to SampleTop and a button that moves to the second
 * multi-scene sample with no transition effect. Awake places the bottom UI group 360 units below
 * its rest position and hides it. On appear the group slides up and fades in, and on disappear it
 * slides back down and fades out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RALDATOR.UpperView;
using CyviRen;

namespace CyviRen.Sample11
{
	public class Sample11Controller_1 : SceneControllerBase
	{
		#region Inspector Parameters

		[SerializeField]
		private Button _backButton;

		[SerializeField]
		private Button _nextSceneButton;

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

			_nextSceneButton.onClick.AddListener(
				() =>
				{
					SceneTransitionManager.GotoScene(SceneType.Sample11_MultiScene_2, transition: TransitionType.None);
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
			// Turned off first so the buttons cannot be pressed while the group animates out.
			_bottomUIGroup.blocksRaycasts = false;

			DOTween.Sequence()
				.Append(_bottomUIGroup.transform.DOLocalMoveY(-360f, 0.4f)
					.SetEase(Ease.OutCubic))
				.Insert(0.1f, _bottomUIGroup.DOFade(0f, 0.3f))
				.Play();

			// The 0.4 s wait matches both tweens: the move takes 0.4 s and the fade runs from 0.1
			// s to 0.4 s.
			yield return new WaitForSeconds(0.4f);
		}
	}
}
