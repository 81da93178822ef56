/*
 * Fades a CanvasGroup in when a ScrollRectEx drag starts and out once both dragging and scrolling
 * have ended. Each activity is tracked with its own flag, so whichever one ends last triggers the
 * fade-out.
 */
using RALDATOR.UI;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

namespace CyviRen.Sample9
{
	/// <summary>
	/// スクロールやドラッグの開始・終了時に、自身のCanvasGroupをフェードする
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class ShowDuringScroll : MonoBehaviour
	{
		[SerializeField] private ScrollRectEx _scrollRect;
		
		[SerializeField] private float _fadeDuration = 0.2f;

		private CanvasGroup _canvasGroup;
		private bool _dragging;
		private bool _scrolling;

		private void Awake()
		{
			_canvasGroup = GetComponent<CanvasGroup>();
			// The group starts fully transparent and only becomes visible when a drag starts.
			_canvasGroup.alpha = 0f;
			_canvasGroup.interactable = false;
			_dragging = false;
			_scrolling = false;

			// ScrollRectのイベントにフックしています
			_scrollRect.onStartDrag.AddListener(() =>
			{
				_dragging = true;
				// Only the start of a drag fades the group in; the start of a scroll just sets the
				// flag.
				_canvasGroup.DOFade(1, _fadeDuration);
			});
			_scrollRect.onStartScroll.AddListener(() =>
			{
				_scrolling = true;
			});
			_scrollRect.onEndDrag.AddListener(() =>
			{
				_dragging = false;

				// 惰性スクロール中に終了した場合は、ここでフェードアウトしない
				if (!_scrolling) _canvasGroup.DOFade(0, _fadeDuration);
			});
			_scrollRect.onEndScroll.AddListener(() =>
			{
				_scrolling = false;

				// ドラッグによる操作中に終了した場合は、ここでフェードアウトしない
				if (!_dragging) _canvasGroup.DOFade(0, _fadeDuration);
			});
		}
	}
}
