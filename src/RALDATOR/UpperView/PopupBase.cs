/*
 * Popup that plays one of three show and hide animations chosen in the inspector. It switches
 * input off through its CanvasGroup until a show finishes and as soon as a hide starts. Show and
 * hide are coroutines, so a caller can wait on them. HideSelf and HideAndDestroySelf hand the
 * popup to UpperViewManager, and the back-key handler does nothing unless a subclass overrides it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using RALDATOR.UI;

namespace RALDATOR.UpperView
{
	/// <summary>
	/// ポップアップ用のスクリプト
	/// ポップアップのオープン・クローズをサポート
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class PopupBase : MonoBehaviour, IUpperView, IBackKeyHandler
	{
		public enum AnimationType
		{
			None,
			/// <summary>
			/// 拡大＆縮小アニメーション
			/// </summary>
			ExpandAndShrink,

			/// <summary>
			/// 下から表示する
			/// </summary>
			SlideFromBottom,
		};

		[SerializeField]
		private AnimationType _animationType = AnimationType.ExpandAndShrink;

		private CanvasGroup _canvasGroup;

		private bool _isShowFinished = false;

		public CanvasGroup canvasGroup
		{
			get
			{
				// Fetched once and then cached, and RequireComponent keeps the component present.
				if (_canvasGroup == null)
				{
					_canvasGroup = GetComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}

		public virtual IEnumerator PlayShowAnimation()
		{
			switch (_animationType)
			{
				case AnimationType.None:
					canvasGroup.alpha = 1f;
					canvasGroup.blocksRaycasts = true;
					yield break;

				case AnimationType.ExpandAndShrink:
					{
						transform.localScale = new Vector3(0.3f, 0.3f, 1f);
						canvasGroup.alpha = 0f;
						canvasGroup.blocksRaycasts = false;

						// The start scale, alpha and raycast state are applied, then one frame
						// passes before the tween begins from them.
						yield return null;

						yield return DOTween.Sequence()
							.Append(transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack))
							.Join(canvasGroup.DOFade(1f, 0.4f))
							.Play()
							.WaitForCompletion();


						canvasGroup.blocksRaycasts = true;
					}
					break;

				case AnimationType.SlideFromBottom:
					{
						// Starts 720 units below its rest position and slides to zero over 0.2 s;
						// the wait below matches that length instead of waiting on the tween.
						transform.localPosition = new Vector3(0f, -720f, 0f);
						canvasGroup.alpha = 1f;
						canvasGroup.blocksRaycasts = false;

						yield return null;

						transform.DOLocalMove(Vector3.zero, 0.2f)
							.SetEase(Ease.OutCubic);

						yield return new WaitForSeconds(0.2f);

						canvasGroup.blocksRaycasts = true;
					}
					break;
			}

			_isShowFinished = true;
		}

		public virtual IEnumerator PlayHideAnimation()
		{
			switch (_animationType)
			{
				case AnimationType.None:
					canvasGroup.alpha = 0f;
					canvasGroup.blocksRaycasts = false;
					break;

				case AnimationType.ExpandAndShrink:
					{
						transform.localScale = Vector3.one;
						canvasGroup.blocksRaycasts = false;

						yield return DOTween.Sequence()
							.Append(transform.DOScale(new Vector3(0.0f, 0.0f, 1f), 0.35f).SetEase(Ease.InBack))
							.Join(canvasGroup.DOFade(0f, 0.35f))
							.InsertCallback(0.3f, () =>
							{
								// The object is deactivated at 0.3 s, 0.05 s before the scale and
								// fade end.
								gameObject.SetActive(false);
							})
							.Play()
							.WaitForCompletion();
					}
					break;

				case AnimationType.SlideFromBottom:
					{
						transform.localPosition = Vector3.zero;
						canvasGroup.blocksRaycasts = false;

						transform.DOLocalMove(new Vector3(0f, -720f, 0f), 0.2f)
							.SetEase(Ease.InCubic);

						yield return new WaitForSeconds(0.2f);
					}
					break;
			}
		}

		protected void HideSelf(System.Action completeCallback = null)
		{
			UpperViewManager.Hide(gameObject, completeCallback);
		}

		protected void HideAndDestroySelf(System.Action completeCallback = null)
		{
			UpperViewManager.HideAndDestroy(gameObject, completeCallback);
		}

		/// <summary>
		/// Empty by default, so the back key has no effect on a popup unless a subclass overrides
		/// this.
		/// </summary>
		public virtual void OnClickBackKey()
		{

		}
	}
}
