/*
 * Carousel over a recycling grid scroll. A ScrollSnapper settles on one item, an optional
 * indicator mirrors the position, and a one-shot UniRx timer advances the carousel after an idle
 * interval. In loop mode _currentIndex is the raw snap position and can run past the item count or
 * below zero, so currentIndex reduces it into range. Programmatic moves go through ScrollTo_inner,
 * which repaints, snaps and restarts the timer. Drags and flicks on item cells feed back through
 * the same methods.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

namespace RALDATOR.UI
{
    [System.Obsolete("ScrollCarouselとCarouselItemListerを使用してください.")]
	public abstract class RecycleScrollCarousel<ITEMCELL, ITEMDATA> : RecycleScrollItemLister<ITEMCELL, ITEMDATA>
		where ITEMCELL : ItemListerCell<ITEMDATA>
		where ITEMDATA : class
	{
		[SerializeField]
		protected ScrollSnapper _scrollSnapper;
		[SerializeField]
		protected CarouselIndicatorBase _indicator;

		protected int _currentIndex;
		protected int _itemCount;

		protected IDisposable _currentObservable = null;

		[Header("Scroll Settings")]
		[SerializeField]
		protected float _autoScrollInterval = 5.0f;
		[SerializeField]
		protected bool _loopScroll = true;

		[Header("User Action")]
		[SerializeField]
		protected bool _userScrollEnabled = true;
		[SerializeField]
		protected bool _userFlickEnabled = true;

		public int currentIndex
		{
			get { return MathEx.UnsignedMod(_currentIndex, _itemCount); }
		}

		public int itemCount
		{
			get { return _itemCount; }
		}

		protected override void Init()
		{
			base.Init();

			if (_indicator != null)
			{
				_indicator.onScrollPrev.AddListener(() => ScrollPrev(false));
				_indicator.onScrollNext.AddListener(() => ScrollNext(false));
				// Indicator taps use minimumMove, so the tapped index is placed in the current lap
				// rather than back in lap zero.
				_indicator.onScroll.AddListener((index) => ScrollTo_inner(index, false, true));
			}

			// When a snap starts after a drag, the index on the scroll axis becomes the current
			// index.
			_scrollSnapper.onStartSnap.AddListener((snappingIndexes) =>
			{
				switch (_recycleGridScroll.scrollDirection)
				{
					case RecycleGridScroll.Direction.Horizontal:
						{
							Repaint((int)snappingIndexes.x);
						} break;
					case RecycleGridScroll.Direction.Vertical:
						{
							Repaint((int)snappingIndexes.y);
						} break;
				}
			});

			// Dragging cancels any pending auto-scroll, and the end of the drag restarts it.
			_scrollSnapper.onBeginDrag.AddListener(() =>
			{
				if (_currentObservable != null)
				{
					_currentObservable.Dispose();
					_currentObservable = null;
				}
			});

			_scrollSnapper.onEndDrag.AddListener(() =>
			{
				// スクロール後、AutoScrollが始まったり、始まらなかったり
				RestartAutoScroll();
			});

			if (_userFlickEnabled)
			{
				// アイテムが生成されたらFlickInputを設置
				_recycleGridScroll.onCreateItem.AddListener(target =>
				{
					// Disable状態も取るためにtrueを設定する
					FlickInput[] flickInput = target.GetComponentsInChildren<FlickInput>(true);
					if (flickInput == null || flickInput.Length == 0 )
					{
						Debug.LogError("FlickInput not found in itemPrototype! Please add FlickInput component.");
						return;
					}

					foreach (FlickInput input in flickInput)
					{
						input.onFlick.AddListener(flickDirection =>
						{
							// A flick right or down moves back and a flick left or up moves
							// forward. Because forceLoop is false, the non-loop bounds still
							// apply.
							switch (_recycleGridScroll.scrollDirection)
							{
								case RecycleGridScroll.Direction.Horizontal:
									{
										if (flickDirection == FlickInput.Direction.Right)
											ScrollPrev(false);
										else if (flickDirection == FlickInput.Direction.Left)
											ScrollNext(false);
									}
									break;
								case RecycleGridScroll.Direction.Vertical:
									{
										if (flickDirection == FlickInput.Direction.Down)
											ScrollPrev(false);
										else if (flickDirection == FlickInput.Direction.Up)
											ScrollNext(false);
									}
									break;
							}
						});
					}
				});
			}
		}

		public override void SetItemList(List<ITEMDATA> dataList)
		{
			SetItemList(dataList, 0);
		}

		public void SetItemList(List<ITEMDATA> dataList, int initialIndex)
		{
			InitIfNeeded();

			base.SetItemList(dataList);

			_itemCount = dataList.Count;

			// _itemCountによって_recycleGridScroll.scrollTypeを変えてやらないと上手く動かない
			if (_loopScroll && _itemCount > 1)
			{
				_recycleGridScroll.scrollType = RecycleGridScroll.ScrollType.Loop;
			}
			else
			{
				_recycleGridScroll.scrollType = RecycleGridScroll.ScrollType.Limited;
			}

			if (_indicator != null)
			{
				_indicator.SetItemCount(_itemCount);
			}

			// Snaps straight to initialIndex. User scrolling is then allowed only with more than
			// one item.
			ScrollTo_inner(initialIndex, true, false);

			_recycleGridScroll.scrollRect.enabled = (_itemCount > 1 && _userScrollEnabled);
		}

		public virtual void ScrollNext(bool forceLoop, bool immediate = false)
		{
			if (!_loopScroll && !forceLoop && _currentIndex >= _itemCount - 1)
			{
				// ループしないと前を通さない
				return;
			}
			ScrollTo_inner(_currentIndex + 1, immediate, false);
		}

		public virtual void ScrollPrev(bool forceLoop, bool immediate = false)
		{
			if (!_loopScroll && !forceLoop && _currentIndex <= 0)
			{
				// ループしないと先を通さない
				return;
			}
			ScrollTo_inner(_currentIndex - 1, immediate, false);
		}

		public virtual void ScrollTo(int index, bool immediate = false)
		{
			ScrollTo_inner(index, immediate, true);
		}

        private void ScrollTo_inner(int index, bool immediate, bool minimumMove)
		{
			// 最小距離を移動させる
			if (minimumMove)
			{
				// Maps index into the lap that _currentIndex is in. With 5 items and _currentIndex
				// 12 (offset 2), target 0 becomes 10 and target 4 becomes 14.
				int offset = MathEx.UnsignedMod(_currentIndex, _itemCount);
				index = _currentIndex - offset + MathEx.UnsignedMod(index, _itemCount);
			}

            Repaint(index);

			switch (_recycleGridScroll.scrollDirection)
			{
				case RecycleGridScroll.Direction.Horizontal:
					{
						_scrollSnapper.UpdateSnapIndex(_currentIndex, 0, immediate);
					}
					break;
				case RecycleGridScroll.Direction.Vertical:
					{
						_scrollSnapper.UpdateSnapIndex(0, _currentIndex, immediate);
					}
					break;
			}

			RestartAutoScroll();
		}

        protected virtual void RestartAutoScroll() {
            if (_autoScrollInterval > 0)
			{
				// Disposing first keeps at most one pending timer. The callback's ScrollNext(true)
				// runs ScrollTo_inner, which calls this method again, so auto-scroll keeps
				// chaining until a drag cancels it. AddTo ties the subscription to this component.
				_currentObservable?.Dispose();
				_currentObservable = Observable.Timer(TimeSpan.FromSeconds(_autoScrollInterval)).Subscribe(_ =>
				{
					// forceLoop lets auto-scroll go past the last item even without looping. With
					// 3 items at index 2 it asks for index 3, which Repaint wraps to 0.
					ScrollNext(true);

				})
					.AddTo(this);
			}
		}

		protected virtual void Repaint(int index)
		{
			_currentIndex = index;

			// One or no item pins the index to 0. Without looping, the index is wrapped into
			// range; with looping, the raw value is kept so the snapper keeps moving forward.
			if (_itemCount <= 1)
			{
				_currentIndex = 0;
			}
			else if (!_loopScroll)
			{
				_currentIndex = MathEx.UnsignedMod(_currentIndex, _itemCount);
			}

			if (_indicator != null)
			{
				_indicator.Repaint(_currentIndex, _loopScroll);
			}
		}
	}
}
