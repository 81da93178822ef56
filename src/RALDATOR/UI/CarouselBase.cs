/*
 * Lays a list of RectTransforms end to end inside a container, one cell apart, and scrolls by
 * having the subclass move the container to _currentIndex. Init records the container's start
 * position and loads _initialItems. Every scroll then runs through ScrollTo_inner, which updates
 * the index and indicator, moves the container and restarts the auto-scroll timer. When looping,
 * _currentIndex is never reduced, and Update moves items that drift more than half a strip away to
 * the other end, so the row appears endless. Flicks on items, indicator events and the timer all
 * feed ScrollNext, ScrollPrev or ScrollTo_inner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace RALDATOR.UI
{
	/// <summary>
	/// バリエーションにまとめるのが面倒。コードの確認にはなるかな
	/// </summary>
	public abstract class CarouselBase : MonoBehaviourWithInit
	{
		public enum Direction
		{
			Horizontal,
			Vertical,
		}
		
		[SerializeField] protected RectTransform _itemContainer;
		[SerializeField] protected CarouselIndicatorBase _indicator;
		[SerializeField] protected RectTransform[] _initialItems;
		[SerializeField] protected Vector2 _cellSize;
		[SerializeField] protected Direction _scrollDirection;
		
		// 当たり判定まわりを修正するまでの策
		[SerializeField] protected bool _userFlickEnabled = true;

		[Header("Scroll Settings")]
		// アイテムを自動的に移動させる時間間隔　0以下でOFFとする
		[SerializeField] protected float _autoScrollInterval = 0f;
		// _itemCountが1の時でも、アイテムをスライドさせるかどうかを指定。
		// Indicatorつけてる場合はIndicatorが見えるかどうかと一致した方が使いやすい。ので、ここで指定
		[SerializeField] protected bool _loopSoloItem = false; 

		[Header("Loop Settings")]
		// アイテムのスライドをループさせるか
		[SerializeField] protected bool _loopScroll = true;
        // _itemCountが、Unityで表示したい数より少なかったら行き止まりが見える。
        [SerializeField] protected int _minShowItemCount = 1;

		/// <summary>
		/// The timer reads this only when it restarts, so a new value applies from the next scroll.
		/// </summary>
		public float autoScrollInterval { set{_autoScrollInterval = value;} }
		/// <summary>
		/// 表示している(移動後の)アイテムのリスト
		/// </summary>
		public virtual List<RectTransform> items { 
			get { 
				return new List<RectTransform>(_items); 
			} 
		}
		/// <summary>
		/// 現在表示しているアイテムのインデックス
		/// </summary>
		public virtual int currentIndex { get { return MathEx.UnsignedMod(_currentIndex, _itemCount); }}
		/// <summary>
		/// アイテムの個数
		/// </summary>
		public virtual int itemCount { get { return _itemCount; }}

		/// <summary>
		/// 表示しているアイテム
		/// </summary>
		protected List<RectTransform> _items = new List<RectTransform>();
		/// <summary>
		/// Raw scroll position in cells. While looping it can go below 0 or past the item count,
		/// and currentIndex reduces it for callers.
		/// </summary>
		protected int _currentIndex = 0;
		/// <summary>
		/// Counts the items passed in, not the clones added for _minShowItemCount, so it can be
		/// smaller than _items.Count.
		/// </summary>
		protected int _itemCount = 0;
		/// <summary>
		/// Container position before any scroll; ExecScrollTo and Update measure offsets from it.
		/// </summary>
		protected Vector3 _initialContainerPosition; 
		/// <summary>
		/// Current auto-scroll timer subscription, or null when none is pending.
		/// </summary>
		protected IDisposable _currentObservable;


		protected override void Init()
		{
			if (_indicator != null) {
				_indicator.onScrollPrev.AddListener(() => { ScrollPrev(false); });
				_indicator.onScrollNext.AddListener(() => { ScrollNext(false); });
				_indicator.onScroll.AddListener((int index) => { ScrollTo_inner(index, false, true); });
			}
			// Taken before SetItemList runs its first scroll, which moves the container.
			_initialContainerPosition = _itemContainer.localPosition;
			SetItemList(_initialItems, 0);
		}

		/// <summary>
		/// アイテムを設定する
		/// 該当メソッドを実行すると、それまでに設定していたアイテムは破棄され、
		/// 指定したアイテムがこのクラスの管理対象となります。
		/// </summary>
		/// <param name="initialIndex">表示する先頭のアイテムのインデックス</param>
		public virtual List<RectTransform> SetItemList(IEnumerable<RectTransform> itemList, int initialIndex = 0)
		{
			InitIfNeeded();
			// 現在アイテムを削除
			foreach (var item in _items) {
				if (item != null && item.gameObject != null) {
					// Existing items are destroyed, so the carousel owns every item handed to it,
					// and callers cannot keep using them after the next SetItemList.
					GameObject.Destroy(item.gameObject);
				}
			}
			_items.Clear();
			
			// 新しいアイテムを追加
			if (itemList != null) {
				foreach (var item in itemList) {
					if (item != null) {
						AddItem(item);
					}
				}
			}
			
			// 状態整理
			_itemCount = _items.Count;
			
			// OutOfRange対策として、アイテムが足りない時はData.Countそのままクローンを追加する
			if (_itemCount > 0 && IsLoop() && _minShowItemCount > _itemCount) {
				// Whole copies of the list are added on each pass, so the count can overshoot: 2
				// items with a minimum of 5 end with 6.
				while (_items.Count < _minShowItemCount) {
					foreach (var item in itemList) {
						var clone = GameObject.Instantiate<RectTransform>(item, item.parent);
						AddItem(clone);
					}
				}
			}
			
			if (_indicator != null) {
				// The indicator sees only the original count, so clones don't show as extra pages.
				_indicator.SetItemCount(_itemCount);
			}
			// Runs immediately and without minimumMove, so initialIndex is used as the raw index.
			ScrollTo_inner(initialIndex, true, false);
			return new List<RectTransform>(_items);
		}
		
		/// <summary>
		/// アイテムを追加する
		/// </summary>
		protected virtual void AddItem(RectTransform item)
		{
			_items.Add(item);

			if (_userFlickEnabled) {
				SetFlickEvent(item);
			}
			
			item.SetParent(_itemContainer, false);
			// Items sit one cell apart from the container origin, shifted by the pivot so each
			// cell's top-left corner is on the grid. Example: with cell 300×200 and pivot 0.5, the
			// third item in a horizontal layout goes to (750, −100).
			float posX = (_scrollDirection == Direction.Horizontal ? (_items.Count - 1) * _cellSize.x : 0f);
			float posY = (_scrollDirection == Direction.Vertical ? -1 * (_items.Count - 1) * _cellSize.y : 0f);
			posX += item.pivot.x * _cellSize.x;
			posY -= (1f - item.pivot.y) * _cellSize.y;
			item.localPosition = new Vector2(posX, posY);
		}

		protected virtual void SetFlickEvent(RectTransform target)
		{
			// Inactive children are searched too, and each FlickInput found gets a listener.
			var flickInput = target.GetComponentsInChildren<FlickInput>(true);
			if (flickInput == null || flickInput.Length == 0)
			{
				Debug.LogError("FlickInput not found in item! Please add FlickInput component.");
				return;
			}

			foreach (var input in flickInput)
			{
				input.onFlick.AddListener((FlickInput.Direction flickDirection) =>
				{
					// A flick toward the start (right or down) shows the previous item; a flick
					// toward the end (left or up) shows the next.
					if (_scrollDirection == Direction.Horizontal)
					{
						if (flickDirection == FlickInput.Direction.Right)
						{
							ScrollPrev(false);
						}
						else if (flickDirection == FlickInput.Direction.Left)
						{
							ScrollNext(false);
						}
					}
					else if (_scrollDirection == Direction.Vertical)
					{
						if (flickDirection == FlickInput.Direction.Down)
						{
							ScrollPrev(false);
						}
						else if (flickDirection == FlickInput.Direction.Up)
						{
							ScrollNext(false);
						}
					}
				});
			}
		}
		
		/// <summary>
		/// 次のアイテムまでスクロールする
		/// </summary>
		/// <param name="forceLoop">ループ設定が無効でも強制的にLoopさせる</param>
		/// <param name="immediate">即スクロールしてスクロールアニメーションさせない</param>
		public virtual void ScrollNext(bool forceLoop, bool immediate = false)
		{
			// currentIndex (0, _itemCount-1)
			if (!IsLoop() && !forceLoop && _currentIndex >= _itemCount - 1) {
				return;
			}
			// forceLoop lets a non-looping carousel step past the last item; UpdateIndex then
			// reduces the index with MathEx.UnsignedMod over the item count.
			ScrollTo_inner(_currentIndex + 1, immediate, false);
		}
		
		/// <summary>
		/// 前のアイテムまでスクロールする
		/// </summary>
		/// <param name="forceLoop">ループ設定が無効でも強制的にLoopさせる</param>
		/// <param name="immediate">即スクロールしてスクロールアニメーションさせない</param>
		public virtual void ScrollPrev(bool forceLoop, bool immediate = false)
		{
			if (!IsLoop() && !forceLoop && _currentIndex <= 0) {
				return;
			}
			ScrollTo_inner(_currentIndex - 1, immediate, false);
		}
		
		/// <summary>
		/// 指定したインデックスのアイテムまでスクロールする
		/// ループ時は現在の周回内で、指定したインデックスのアイテムが表示される位置までスクロールする
		/// </summary>
		public virtual void ScrollTo(int index, bool immediate = false)
		{
			ScrollTo_inner(index, immediate, true);
		}
		
		/// <summary>
		/// Init初期化実施後にスクロールさせることを保証しなければならないのでprotectedで作成
		/// </summary>
		/// <param name="index"></param>
		/// <param name="immediate"></param>
		/// <param name="minimumMove"></param>
		protected virtual void ScrollTo_inner(int index, bool immediate, bool minimumMove)
		{
			InitIfNeeded();
			
			if (minimumMove) {
				// ループ時でもちゃんと目的のインデックスに移動するように
				int currentItemIndex = MathEx.UnsignedMod(_currentIndex, _itemCount);
				// Keeps the current lap and swaps only the position within it. Example with 3
				// items: from raw index 7 (item 1), target 2 gives 8 and target 0 gives 6, so the
				// move stays inside the lap.
				index = _currentIndex - currentItemIndex + MathEx.UnsignedMod(index, _itemCount);
			}
		
			UpdateIndex(index);
			ExecScrollTo(immediate);
			// Every scroll resets the auto-scroll countdown, including the scroll fired by the
			// timer itself.
			RestartAutoScroll();
		}
		
		protected virtual void Update()
		{
			// Only needed in loop mode; without looping, the items stay where AddItem put them.
			if (!IsLoop()) return;
			
			if (_scrollDirection == Direction.Horizontal) {
				float boundaries = _items.Count * _cellSize.x;
				foreach (var item in _items) {
					// p is the item's cell start, measured from the container's start position
					// after the current scroll. Example: 4 cells of 100 make a 400 strip; at index
					// 3 the container is 300 left, so item 0 has p = −300, below −200, and moves
					// 400 right to sit after item 3.
					float p = item.localPosition.x + _itemContainer.localPosition.x - _initialContainerPosition.x - item.pivot.x * _cellSize.x;
					if (p < -0.5f * boundaries) {
						item.transform.localPosition += new Vector3(boundaries, 0f, 0f);
					}
					else if (p > 0.5f * boundaries) {
						item.transform.localPosition -= new Vector3(boundaries, 0f, 0f);
					}
				}
			}
			else if (_scrollDirection == Direction.Vertical) {
				float boundaries = _items.Count * _cellSize.y;
				foreach (var item in _items) {
					// Same check along y: the pivot term brings p back to the cell's top edge, and
					// the container's upward travel counts as positive.
					float p = item.localPosition.y + _itemContainer.localPosition.y - _initialContainerPosition.y + (1f - item.pivot.y) * _cellSize.y;
					if (p < -0.5f * boundaries) {
						item.transform.localPosition += new Vector3(0f, boundaries, 0f);
					}
					else if (p > 0.5f * boundaries) {
						item.transform.localPosition -= new Vector3(0f, boundaries, 0f);
					}
				}
			}
		}
		
		/// <summary>
		/// 自動的なアイテムの移動を停止する
		/// </summary>
		protected virtual void StopAutoScroll()
		{
			if (_currentObservable != null) {
				// Disposing cancels the pending timer; the next scroll starts a new one.
				_currentObservable.Dispose();
				_currentObservable = null;
			}
		}
		
		/// <summary>
		/// 自動的なアイテムの移動を開始する
		/// </summary>
		protected virtual void RestartAutoScroll()
		{
			// Uses _items.Count, so a single item padded with clones still auto-scrolls.
			if (_autoScrollInterval > 0f && _items.Count > 1) {
				if (_currentObservable != null) {
					_currentObservable.Dispose();
				}
				// A one-shot timer. The ScrollNext it fires restarts it through ScrollTo_inner, so
				// scrolling repeats every interval. forceLoop makes a non-looping carousel wrap to
				// the first item, and AddTo ties the subscription to this component's lifetime.
				_currentObservable = Observable.Timer(TimeSpan.FromSeconds(_autoScrollInterval)).Subscribe(_ => {
					ScrollNext(true);
				}).AddTo(this);
			}
		}
		
		protected virtual void UpdateIndex(int index)
		{
			_currentIndex = index;
			if (!IsLoop()) {
				// Only non-looping carousels keep the index within the item count; looping ones
				// keep the raw value that the container offset depends on.
				_currentIndex = MathEx.UnsignedMod(_currentIndex, _items.Count);
			}
			if (_indicator != null) {
				// The indicator gets the raw index plus the loop flag.
				_indicator.Repaint(_currentIndex, IsLoop());
			}
		}
		
		/// <summary>
		/// 現在のスクロールでアイテムのスライドをループさせるか
		/// </summary>
		protected virtual bool IsLoop()
		{
			// A single item counts as non-looping unless _loopSoloItem is set; otherwise
			// _loopScroll decides, including when there are no items.
			if (_itemCount == 1 && !_loopSoloItem) {
				return false;
			}
			return _loopScroll;
		}

		protected abstract void ExecScrollTo(bool immediate);
	}
}
