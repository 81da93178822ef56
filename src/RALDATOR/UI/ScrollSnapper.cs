/*
 * Snaps a ScrollRect's content to a grid of equally sized items. It converts between item indices
 * and the content's anchoredPosition using item size, spacing, padding and a pivot within the
 * viewport. UpdateSnapIndex works out a target position and either jumps there or leaves it for
 * Update to ease toward with SmoothDamp. When a drag ends, the content can snap to the nearest
 * index. Init turns off the ScrollRect's own elasticity and inertia so that only this component
 * settles the content. The start and complete events pass the index as a Vector2.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace RALDATOR.UI
{
	[RequireComponent(typeof(ScrollRect))]
	public class ScrollSnapper : MonoBehaviourWithInit, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		#region factor
		/// <summary>
		/// Sets where the snapped item sits in the viewport: x 0 is the left edge, y 1 is the top,
		/// and 0.5 centres the item in the viewport less its padding.
		/// </summary>
		[SerializeField] protected Vector2 _snapPivot = new Vector2(0, 1);
		[SerializeField] protected float _elasticity = 0.1f;
		[SerializeField] protected bool _snapNearestOnEndDrag = true;

		[SerializeField] protected Padding _padding = new Padding(0, 0, 0, 0);
		[SerializeField] protected Vector2 _spacing = new Vector2(0, 0);
		[SerializeField] protected Vector2 _itemSize = new Vector2(100, 100);
		[SerializeField] protected bool _enableIndexBorder;
		[SerializeField] protected Vector2 _minIndexRange = Vector2.zero;
		[SerializeField] protected Vector2 _maxIndexRange = Vector2.zero;

		[SerializeField] protected UnityEvent _onBeginDrag = new UnityEvent();
		[SerializeField] protected UnityEvent _onEndDrag = new UnityEvent();
		[SerializeField] protected UnityEventVector2 _onStartSnap = new UnityEventVector2();
		[SerializeField] protected UnityEventVector2 _onCompleteSnap = new UnityEventVector2();
		#endregion

		#region property
		public bool snapNearestOnEndDrag {
			get { return _snapNearestOnEndDrag; }
			set { _snapNearestOnEndDrag = value; }
		}
		public Padding padding {
			get { return _padding; }
			set { _padding = value; }
		}
		public Vector2 spacing {
			get { return _spacing; }
			set { _spacing = value; }
		}
		public Vector2 itemSize {
			get { return _itemSize; }
			set { _itemSize = value; }
		}
		public bool enableIndexBorder {
			set { _enableIndexBorder = value; }
		}
		public Vector2 minIndexRange {
			get { return _minIndexRange; }
			set { _minIndexRange = value; }
		}
		public Vector2 maxIndexRange {
			get { return _maxIndexRange; }
			set { _maxIndexRange = value; }
		}
		public UnityEvent onBeginDrag {
			get { return _onBeginDrag; }
		}
		public UnityEvent onEndDrag {
			get { return _onEndDrag; }
		}
		public UnityEventVector2 onStartSnap {
			get { return _onStartSnap; }
		}
		public UnityEventVector2 onCompleteSnap {
			get { return _onCompleteSnap; }
		}
		#endregion

		#region member
		protected bool _isDragging;
		/// <summary>
		/// Null when no animated snap is pending. Update does nothing until a target is set.
		/// </summary>
		protected Vector2? _targetPosition;
		protected ScrollRect _scrollRect;
		protected RectTransform _scrollViewPort;
		protected RectTransform _scrollContent;
		protected float _velocityX;
		protected float _velocityY;
		#endregion

		#region life cycle method
		protected override void Init()
		{
			_scrollRect = GetComponent<ScrollRect>();
			_scrollViewPort = _scrollRect.viewport;
			_scrollContent = _scrollRect.content;

			// Unrestricted movement with no inertia leaves all settling to Update's SmoothDamp
			// instead of the ScrollRect's own elastic and inertial motion.
			_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
			_scrollRect.inertia = false;
		}

		protected virtual void Update()
		{
			if (_targetPosition == null)
				return;
			
			var diff = _scrollContent.anchoredPosition - _targetPosition.Value;
			// The snap ends once the summed x and y distance is 0.1 units or less. While the user
			// is dragging, the target is kept but the content is not moved.
			if (System.Math.Abs(diff.x) + System.Math.Abs(diff.y) > 0.1f) {
				// 收斂到目標位置
				if (!_isDragging) {
					var smoothX = Mathf.SmoothDamp(_scrollContent.anchoredPosition.x, _targetPosition.Value.x, ref _velocityX, _elasticity);
					var smoothY = Mathf.SmoothDamp(_scrollContent.anchoredPosition.y, _targetPosition.Value.y, ref _velocityY, _elasticity);
					_scrollContent.anchoredPosition = new Vector2(smoothX, smoothY);
				}
			}
			else {
				// 直接跳到目標位置
				_scrollContent.anchoredPosition = _targetPosition.Value;
				_targetPosition = null;
				// Velocities are reset so the next snap starts from rest. The completion index is
				// read back from the final position, not taken from the requested index.
				_velocityX = 0;
				_velocityY = 0;
				_onCompleteSnap.Invoke(GetSnappingIndex());
			}
		}
		#endregion

		#region public method
		public virtual void UpdateSnapIndex(int indexX, int indexY, bool immediate = false)
		{
			InitIfNeeded();

			// With a zero-sized viewport, for example before layout has run, the computed
			// positions would be off. The snap therefore waits for the first frame in which the
			// viewport has a size.
			if (_scrollViewPort.rect.width == 0 || _scrollViewPort.rect.height == 0)
				this.UpdateAsObservable().First(_ => _scrollViewPort.rect.width > 0 && _scrollViewPort.rect.height > 0)
						  .Subscribe(_ => ExecUpdateSnapIndex(indexX, indexY, immediate))
						  .AddTo(this);
			else
				ExecUpdateSnapIndex(indexX, indexY, immediate);
		}
		public virtual Vector2 GetSnappingIndex()
		{
			var indexX = 0;
			if (_scrollRect.horizontal)
			{
				var posx = _scrollContent.anchoredPosition.x;
				// Reverses ExecUpdateSnapIndex: remove the pivot offset, divide by one item step
				// and round. For example, with item 100, spacing 10, viewport 320 and pivot x 0.5,
				// x -110 becomes -220, and 220/110 gives index 2.
				posx -= _snapPivot.x * (_scrollViewPort.rect.width - _itemSize.x - _padding.left - _padding.right);
				indexX = Mathf.RoundToInt(-posx / (_itemSize.x + _spacing.x));
			}

			var indexY = 0;
			if (_scrollRect.vertical)
			{
				var posy = _scrollContent.anchoredPosition.y;
				// Content y grows as later rows scroll into view, so y is not negated here, unlike
				// x.
				posy += (1 - _snapPivot.y) * (_scrollViewPort.rect.height - _itemSize.y - _padding.top - _padding.bottom);
				indexY = Mathf.RoundToInt(posy / (_itemSize.y + _spacing.y));
			}

			if (_enableIndexBorder)
			{
				indexX = Mathf.Clamp(indexX, (int)_minIndexRange.x, (int)_maxIndexRange.x);
				indexY = Mathf.Clamp(indexY, (int)_minIndexRange.y, (int)_maxIndexRange.y);
			}

			return new Vector2(indexX, indexY);
		}
		#endregion

		#region protected method
		protected virtual void ExecUpdateSnapIndex(int indexX, int indexY, bool immediate)
		{
			if (_enableIndexBorder)
			{
				indexX = Mathf.Clamp(indexX, (int)_minIndexRange.x, (int)_maxIndexRange.x);
				indexY = Mathf.Clamp(indexY, (int)_minIndexRange.y, (int)_maxIndexRange.y);
			}

			var posx = _scrollContent.anchoredPosition.x;
			if (_scrollRect.horizontal)
			{
				posx = (_itemSize.x + _spacing.x) * indexX;
				// For example, with item 100, spacing 10, viewport width 320, pivot x 0.5 and no
				// padding, index 2 gives 220 - 110 = 110. The target x is then -110.
				posx -= _snapPivot.x * (_scrollViewPort.rect.width - _itemSize.x - _padding.left - _padding.right);
			}

			var posy = _scrollContent.anchoredPosition.y;
			if (_scrollRect.vertical)
			{
				// Row offsets are negated so that, after the negation below, the content's y
				// increases and x decreases as the index grows.
				posy = -1 * (_itemSize.y + _spacing.y) * indexY;
				posy += (1 - _snapPivot.y) * (_scrollViewPort.rect.height - _itemSize.y - _padding.top - _padding.bottom);
			}

			// An immediate snap fires onCompleteSnap before onStartSnap. An animated snap only
			// fires start here, and Update fires completion later.
			if (immediate){
				_scrollContent.anchoredPosition = new Vector2(-posx, -posy);
				_targetPosition = null;
				_onCompleteSnap.Invoke(new Vector2(indexX, indexY));
			}
			else{
				_targetPosition = new Vector2(-posx, -posy);
			}
			_onStartSnap.Invoke (new Vector2 (indexX, indexY));
		}
		#endregion

		#region ScrollView.EventInterface
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			_isDragging = true;
			_onBeginDrag.Invoke();
		}
		public virtual void OnEndDrag(PointerEventData eventData)
		{
			_isDragging = false;

			if (_snapNearestOnEndDrag)
			{
				var current = GetSnappingIndex();
				// Snaps to the nearest index with animation, because immediate defaults to false.
				UpdateSnapIndex((int)current.x, (int)current.y);
			}
			_onEndDrag.Invoke();
		}
		public virtual void OnDrag(PointerEventData eventData)
		{}
		#endregion
	}
}
