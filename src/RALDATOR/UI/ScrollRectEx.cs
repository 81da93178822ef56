/*
 * Extends ScrollRect with events for the start and end of scrolling and of dragging. Scrolling is
 * detected each frame by comparing the velocity with _detectScrollSpeed, and the scroll events
 * fire only when that state flips. The drag events fire after the base ScrollRect has handled the
 * drag.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RALDATOR.UI
{
	public class ScrollRectEx : ScrollRect {
		#region Field
		bool _prevScrollingFlag = false;
		[SerializeField]
		protected float _detectScrollSpeed = 50f;
		[SerializeField]
		protected UnityEvent _onStartScroll = new UnityEvent();
		[SerializeField]
		protected UnityEvent _onEndScroll = new UnityEvent();
		[SerializeField]
		protected UnityEvent _onStartDrag = new UnityEvent();
		[SerializeField]
		protected UnityEvent _onEndDrag = new UnityEvent();

		#region Getter/Setter
		public UnityEvent onStartScroll => _onStartScroll;
		public UnityEvent onEndScroll => _onEndScroll;
		public UnityEvent onStartDrag => _onStartDrag;
		public UnityEvent onEndDrag => _onEndDrag;
		#endregion
		#endregion Field
		#region Method
		protected override void Start() {
			base.Start();
			_prevScrollingFlag = false;
		}
		protected virtual void Update() {
			var speed = Mathf.Max(Mathf.Abs(this.velocity.x), Mathf.Abs(this.velocity.y));
			var scrollingFlag = speed > _detectScrollSpeed;
			// Only changes of state raise events, so one long fling fires one start and one end.
			if(_prevScrollingFlag != scrollingFlag){
				_prevScrollingFlag = scrollingFlag;
				if(scrollingFlag){
					_onStartScroll.Invoke();
				} else {
					_onEndScroll.Invoke();
				}
			}
		}
		public override void OnBeginDrag(PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			// Invoked after the base handler, so listeners see the drag as already begun.
			_onStartDrag.Invoke();
		}
		public override void OnEndDrag(PointerEventData eventData)
		{
			base.OnEndDrag(eventData);
			_onEndDrag.Invoke();
		}

		#endregion 
	}
}
