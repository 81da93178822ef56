/*
 * A carousel uses this contract to drive a page indicator: it pushes the item count and position
 * in, and scroll requests come back out as events.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RALDATOR.UI
{
	public abstract class CarouselIndicatorBase : MonoBehaviour
	{
		public abstract UnityEvent onScrollPrev { get; }
		public abstract UnityEvent onScrollNext { get; }
		public abstract UnityEventInt onScroll { get; }

		public abstract void SetItemCount(int itemCount);
		public abstract void Repaint(int index, bool loopScroll);
	}
}
