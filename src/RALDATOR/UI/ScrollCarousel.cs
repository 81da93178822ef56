/*
 * ScrollRect-based carousel on top of CarouselBase that moves by snapping a ScrollSnapper to item
 * indices. Snapper settings and drag hooks are installed before base.Init runs. Snap starts report
 * the index on the scroll axis to UpdateIndex, and ExecScrollTo sends the base's _currentIndex
 * back to the snapper on that same axis.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI
{
	public class ScrollCarousel : CarouselBase
	{
		[Header("Scroll Components")]
		[SerializeField]
		protected ScrollRect _scrollRect;
		[SerializeField]
		protected ScrollSnapper _scrollSnapper;

		protected override void Init()
		{
			_scrollSnapper.padding = Padding.zero;
			_scrollSnapper.spacing = Vector2.zero;
			_scrollSnapper.itemSize = _cellSize;
			_scrollSnapper.onStartSnap.AddListener((snappingIndexes) =>
			{
				switch (_scrollDirection)
				{
					case Direction.Horizontal:
						{
							UpdateIndex((int)snappingIndexes.x);
						} break;
					case Direction.Vertical:
						{
							UpdateIndex((int)snappingIndexes.y);
						} break;
				}
			});

			_scrollSnapper.onBeginDrag.AddListener(() =>
			{
				StopAutoScroll();
			});

			_scrollSnapper.onEndDrag.AddListener(() =>
			{
				// スクロール後、AutoScrollが始まったり、始まらなかったり
				RestartAutoScroll();
			});

			base.Init();
		}

		public override List<RectTransform> SetItemList(IEnumerable<RectTransform> itemList, int initialIndex = 0)
		{
			List<RectTransform> createdItemList = base.SetItemList(itemList, initialIndex);

			// 1度目に_itemCount <-> indicator.ItemCount間で個数が違っている可能性があるので、
			// _itemCountで
			bool userScroll = (_itemCount > 1 || _loopSoloItem);
			// User scrolling needs more than one item unless _loopSoloItem is set.
			_scrollRect.enabled = userScroll;

			if (!IsLoop())
			{
				// Without looping, the index border confines snapping to 0..itemCount-1 on the
				// scroll axis. For example, 4 horizontal items give a maxIndexRange of (3,0), and
				// an empty list gives 0.
				_scrollSnapper.enableIndexBorder = true;

				_scrollSnapper.minIndexRange = new Vector2(0, 0);
				int maxIndex = Mathf.Max(0, _itemCount - 1);
				switch (_scrollDirection)
				{
					case Direction.Horizontal:
					{
						_scrollSnapper.maxIndexRange = new Vector2(maxIndex, 0);
					} break;
					case Direction.Vertical:
					{
						_scrollSnapper.maxIndexRange = new Vector2(0, maxIndex);
					} break;
				}
			}
			else
			{
				// When looping, the border is turned off so the snapper is not confined to a
				// range.
				_scrollSnapper.enableIndexBorder = false;
			}

			return createdItemList;
		}

		protected override void ExecScrollTo(bool immediate)
		{
			switch (_scrollDirection)
			{
				case Direction.Horizontal:
				{
					_scrollSnapper.UpdateSnapIndex(_currentIndex, 0, immediate);
				}
				break;
				case Direction.Vertical:
				{
					_scrollSnapper.UpdateSnapIndex(0, _currentIndex, immediate);
				}
				break;
			}
		}
	}
}
