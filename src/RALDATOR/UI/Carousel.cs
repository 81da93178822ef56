/*
 * Scrolls by tweening the item container so the item at _currentIndex sits where the first item
 * started, with zero duration for immediate moves.
 */
using DG.Tweening;
using UnityEngine;

namespace RALDATOR.UI
{
	/// <summary>
	/// items add Init
	/// ---------------------
	/// _itemContainer
	///     - item0
	///     - item1
	///     - item2
	/// </summary>
	public class Carousel : CarouselBase
	{
		// 移動時間
		[Header("Move Settings")]
		[SerializeField] protected float _scrollDuration = 0.3f;
		[SerializeField] protected Ease _scrollEase = Ease.OutCubic;

		/// <summary>
		/// 移動して _currentIndex の位置に表示される。
		/// </summary>
		protected override void ExecScrollTo(bool immediate)
		{
			float duration = (immediate ? 0f : _scrollDuration);
			if (_scrollDirection == Direction.Horizontal) {
				// Example: a cell width of 300 and index 2 move the container 600 left of its
				// start. Vertical moves go up because AddItem lays items out downward.
				float moveValue = _initialContainerPosition.x - _currentIndex * _cellSize.x;

				_itemContainer.DOLocalMoveX(moveValue, duration).SetEase(_scrollEase);
			}
			else if (_scrollDirection == Direction.Vertical) {
				float moveValue = _initialContainerPosition.y + _currentIndex * _cellSize.y;
				
				_itemContainer.DOLocalMoveY(moveValue, duration).SetEase(_scrollEase);
			}
		}
	}
}
