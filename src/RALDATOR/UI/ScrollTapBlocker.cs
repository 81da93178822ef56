/*
 * Puts a GraphicCollider over the whole ScrollRectEx viewport as its last child. It is a raycast
 * target only between the scroll's start and end events, so during a scroll, raycasts land on it
 * and not on the items beneath.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace RALDATOR.UI
{
	[RequireComponent(typeof(ScrollRectEx))]
	public class ScrollTapBlocker : MonoBehaviour
	{
		private void Start()
		{
			var scrollRectEx = GetComponent<ScrollRectEx>();
			var go = new GameObject("TapBlocker", typeof(RectTransform), typeof(GraphicCollider));
			go.transform.SetParent(scrollRectEx.viewport.transform, false);
			go.transform.SetAsLastSibling();
			var rect = go.GetComponent<RectTransform>();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.sizeDelta = Vector2.zero;
			rect.anchoredPosition = Vector2.zero;
			var tapBlocker = go.GetComponent<GraphicCollider>();
			tapBlocker.raycastTarget = false;

			scrollRectEx.onStartScroll.AddListener(() => {
				tapBlocker.raycastTarget = true;
			});

			scrollRectEx.onEndScroll.AddListener(() => {
				tapBlocker.raycastTarget = false;
			});
		}
	}
}
