/*
 * Lets a ScrollRect sit inside another scrolling view by handing drags along an axis it does not
 * scroll to the parent drag handlers. OnBeginDrag decides the route once from the first movement
 * delta and stores it in _routeToParent. OnDrag and OnEndDrag reuse that route, so a whole gesture
 * goes to a single receiver.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RALDATOR.UI
{
	public class NestedScrollRect : ScrollRect
    {
		/// <summary>
		/// True for the current gesture when its drags belong to the parent; cleared when the drag
		/// ends.
		/// </summary>
		bool _routeToParent = false;

		public override void OnInitializePotentialDrag(PointerEventData eventData)
        {
			// The parent is always given the potential-drag notice as well, since it may end up
			// receiving the drag.
			EventSystemUtil.CallParentEventSystem<IInitializePotentialDragHandler>(transform,
				parent => parent.OnInitializePotentialDrag(eventData));
			base.OnInitializePotentialDrag(eventData);
		}
        public override void OnBeginDrag(PointerEventData eventData)
        {
			//スクロールバーの設定を見、現在のドラッグ方向が親のドラッグする方向であるか取得
			if(!this.horizontal && Math.Abs(eventData.delta.x) > Math.Abs(eventData.delta.y)){
				_routeToParent = true;
			} else if(!this.vertical && Math.Abs(eventData.delta.x) < Math.Abs(eventData.delta.y)){
				_routeToParent = true;
			} else {
				_routeToParent = false;
			}
			//親がドラッグする方向だったら親にやらせる
			if(_routeToParent){
				EventSystemUtil.CallParentEventSystem<IBeginDragHandler>(transform,
					parent => parent.OnBeginDrag(eventData));
			} else {
				base.OnBeginDrag(eventData);
			}
        }
        public override void OnDrag(PointerEventData eventData)
        {
			if(_routeToParent){
				EventSystemUtil.CallParentEventSystem<IDragHandler>(transform,
					parent => parent.OnDrag(eventData));
			} else {
				base.OnDrag(eventData);
			}
        }
        public override void OnEndDrag(PointerEventData eventData)
        {
			if(_routeToParent){
				EventSystemUtil.CallParentEventSystem<IEndDragHandler>(transform,
					parent => parent.OnEndDrag(eventData));
			} else {
				base.OnEndDrag(eventData);
			}
			// Reset so the next gesture decides its route afresh.
			_routeToParent = false;
        }
    }
}
