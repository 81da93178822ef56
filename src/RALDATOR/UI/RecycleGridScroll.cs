/*
 * Shows a long grid of items in a ScrollRect by creating only enough copies of a prototype to fill
 * the viewport plus one extra line, then moving those copies as the content scrolls. Show sizes
 * the content, picks a movement type and places the pooled items starting at the current line.
 * Update watches the content position and moves whole lines from one end of the pool to the other.
 * Every placement goes through CalcChildPositionFromIndex and DrawItem, which records the object
 * for its index and raises onAppearItem so callers can fill in the data. An optional ScrollSnapper
 * on the same object receives the layout and the index limits.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RALDATOR.UI
{
	[RequireComponent(typeof(UnityEngine.UI.ScrollRect))]
	public class RecycleGridScroll : MonoBehaviourWithInit
    {
		#region Field
		//スクロールの方向
		public enum Direction{
			Horizontal,
			Vertical,
		}

		//アイテムの表示方式
		public enum ScrollType{
			Limited,	//引っ張れる場所を制限する
			Loop,		//永久にループ	
		}

		[SerializeField]
		protected RectTransform _itemPrototype; // 表示する対象のプレファブ

		[SerializeField]
		protected Padding _padding; //外枠との間隔   
		
		[SerializeField]
		protected Vector2 _spacing;   // 各ブロックの間隔      
		
		[SerializeField]
		protected Direction _scrollDirection	= Direction.Vertical;	//スクロールする方向     
		
		[SerializeField,Range(1, 99)] 
		protected int _itemCountPerLine	= 1;   // 1行/列あたりの数      
		
		[SerializeField]
		protected ScrollType _scrollType	= ScrollType.Limited;	//スクロールタイプ
		
		[SerializeField]
		protected bool _cancelDragIfFits		= true;   // listの全体が画面に収まっていたらドラッグしない

		[SerializeField]
		ItemObjectEvent _onCreateItem		= new ItemObjectEvent();	//ブロック生成時イベント           

		[SerializeField]
		ScrollEvent _onAppearItem			= new ScrollEvent();	//ブロック表示時イベント

		protected UnityEngine.UI.ScrollRect _scrollRect;
		protected ScrollSnapper _scrollSnapper;
		/// <summary>
		/// Number of data items. In Limited mode, indices outside [0, count) are hidden; in Loop
		/// mode, indices wrap by this count.
		/// </summary>
		protected int _showItemCount;									//表示する個数
		/// <summary>
		/// Offset along the scroll axis of the pool's first line, in multiples of itemSize. Update
		/// compares the current position against it to tell when a line boundary has been crossed.
		/// </summary>
		protected float _diffPreFramePosition;							//前フレームとの差分
		/// <summary>
		/// Line shown by the pool's first item; multiplying it by _itemCountPerLine gives that
		/// item's data index.
		/// </summary>
		protected int _currentItemLine;									//現在表示している列数
		protected float _prevScrollPosition;                          // 前回の位置
		protected RectTransform _contentRectTransform;
		/// <summary>
		/// The pool in display order: the first node holds the lowest index and the last node the
		/// highest.
		/// </summary>
		protected LinkedList<RectTransform> _itemList
						= new LinkedList<RectTransform>();				//アイテムリスト
		/// <summary>
		/// Entries are overwritten as objects are reused but never removed, so an index that has
		/// scrolled out of view can still map to an object that now shows another index.
		/// </summary>
		protected Dictionary<int, GameObject> _indexToObjectMap
						= new Dictionary<int, GameObject>();			//表示しているインデックスとゲームオブジェクトのマップ

		#region Getter/Setter
		public Direction scrollDirection		=> _scrollDirection;
		public int itemCountPerLine				=> _itemCountPerLine;
		public bool cancelDragIfFits			=> _cancelDragIfFits;
		public ItemObjectEvent onCreateItem		=> _onCreateItem;
		public ScrollEvent onAppearItem			=> _onAppearItem;
		public UnityEngine.UI.ScrollRect scrollRect {
			get {
				if (_scrollRect == null) {
					_scrollRect = GetComponent<UnityEngine.UI.ScrollRect>();
				}
				return _scrollRect;
			}
		}
		public ScrollType scrollType {
			get => _scrollType;
			set {
				_scrollType = value;
			}
		}
		public Dictionary<int, GameObject> IndexToObjectMap => _indexToObjectMap;
		protected RectTransform contentRectTransform {
			get {
				if (_contentRectTransform == null && scrollRect.content != null) {
					_contentRectTransform = scrollRect.content;
				}
				return _contentRectTransform;
			}
		}
		/// <summary>
		/// Extent of one line along the scroll axis, spacing included; for example, height 100 with
		/// spacing.y 10 gives 110. A zero or negative result becomes float.MaxValue, which keeps
		/// the divisions in CreateItems and the line-crossing loops in Update finite.
		/// </summary>
		protected virtual float itemSize {
			get {
				var ret = ((_scrollDirection == Direction.Vertical)
					? (_itemPrototype.rect.height + _spacing.y)
					: (_itemPrototype.rect.width + _spacing.x));
				return ret > 0 ? ret : float.MaxValue;
			}
		}
		#endregion
		#endregion
		#region Method
		#region Init
		/// <summary>
		/// The prototype is hidden so it never shows as an item; from here on only its rect and
		/// pivot are read. The snapper is given the same padding, spacing and item size as the
		/// grid.
		/// </summary>
		protected override void Init() {
			if (_itemPrototype.gameObject.transform.parent != null || _itemPrototype.gameObject.activeInHierarchy)
				_itemPrototype.gameObject.SetActive(false);
			
			_scrollSnapper	= GetComponent<ScrollSnapper>();
			if(_scrollSnapper != null){
				_scrollSnapper.padding		= _padding;
				_scrollSnapper.spacing		= _spacing;
				_scrollSnapper.itemSize		= new Vector2(_itemPrototype.rect.width, _itemPrototype.rect.height);
			}
		}
		#endregion Init
		#region Public
		/// <summary>
		/// Show can be called again with a new count. CreateItems only tops up the pool, and the
		/// items are redrawn from _currentItemLine without resetting the scroll position.
		/// </summary>
		public virtual void Show(int showItemCount) {
			InitIfNeeded();
			CreateItems();
			_showItemCount = showItemCount; //表示数を更新
		
			// 最大数とコンテンツのサイズを更新
			var fit = false;
			if(_scrollType == ScrollType.Limited){
				// Example: 10 items at 3 per line give 4 lines.
				var lineCount	= Mathf.Ceil((float)showItemCount / (float) _itemCountPerLine);
				var itemWidth	= _itemPrototype.rect.width  + _spacing.x;
				var itemHeight	= _itemPrototype.rect.height + _spacing.y;

				// Padding on both sides, minus one trailing spacing, since n items need only n−1
				// gaps. Example (vertical, width 100, spacing.x 10, 3 per line, padding 5+5): 10 −
				// 10 + 110×3 = 330.
				var allWidthSize	= _padding.left + _padding.right  - _spacing.x;
				var allHeightSize	= _padding.top  + _padding.bottom - _spacing.y;
				if(_scrollDirection == Direction.Vertical){
					allWidthSize	+= itemWidth * _itemCountPerLine;
					allHeightSize	+= itemHeight * lineCount;
				} else {
					allWidthSize	+= itemWidth  * lineCount;
					allHeightSize	+= itemHeight * _itemCountPerLine;
				}
				contentRectTransform.sizeDelta = new Vector2(allWidthSize, allHeightSize);

				//snap scrollが有効だったらサイズや移動制限をだしておく
				if(_scrollSnapper != null && _scrollSnapper.isActiveAndEnabled){
					scrollRect.movementType	= UnityEngine.UI.ScrollRect.MovementType.Unrestricted;
					_scrollSnapper.enableIndexBorder	= true;
					_scrollSnapper.minIndexRange		= new Vector2(0, 0);
					
					// Example: 10 items at 3 per line give maxRange 3, which is the index of the
					// last line.
					var maxRange = Mathf.CeilToInt((float)showItemCount / (float)_itemCountPerLine) - 1;
					if(_scrollDirection == Direction.Horizontal){
						_scrollSnapper.maxIndexRange = new Vector2(maxRange, 0);
					} else if(_scrollDirection == Direction.Vertical) {
						_scrollSnapper.maxIndexRange = new Vector2(0, maxRange);
					}
				} else {
					// Line count times itemSize: this leaves out the padding and counts one
					// trailing spacing, and it is compared with the viewport length.
					var originalSize	= itemSize * lineCount;
					var rectTransform	= scrollRect.GetComponent<RectTransform>();
					var limitSize		= (_scrollDirection == Direction.Vertical) ? 
						rectTransform.rect.height : rectTransform.rect.width;

					//空白がない場合はドラッグさせない
					if(_cancelDragIfFits && (originalSize <= limitSize)){
						// Clamped, together with fit, also makes Show end by calling
						// ResetPosition, which returns the list to its start.
						scrollRect.movementType	= UnityEngine.UI.ScrollRect.MovementType.Clamped;
						fit = true;
					} else {
						scrollRect.movementType	= UnityEngine.UI.ScrollRect.MovementType.Elastic;
					}
				}
			} else if(_scrollType == ScrollType.Loop){
				// Loop keeps the content size as it is and lets the content move without limit;
				// DrawItem wraps the indices instead.
				scrollRect.movementType	= UnityEngine.UI.ScrollRect.MovementType.Unrestricted;
				if(_scrollSnapper != null && _scrollSnapper.isActiveAndEnabled){
					_scrollSnapper.enableIndexBorder	= false;
				}
			}

			// 位置を更新
			_prevScrollPosition = (_scrollDirection == Direction.Vertical)
				? -contentRectTransform.anchoredPosition.y
				: contentRectTransform.anchoredPosition.x;
			// Pool items are laid out one after another from the first index of the current line.
			// Storing the current position just above keeps the next Update from treating this
			// redraw as a scroll.
			var itemIndex = _currentItemLine * _itemCountPerLine;
 
			foreach (var child in _itemList) {
				// 各Childの位置とindexからデータを取得して更新
				child.anchoredPosition = CalcChildPositionFromIndex(itemIndex);
				DrawItem(itemIndex, child.gameObject);
				itemIndex++;
			}
			if(fit) ResetPosition();
		}

		public virtual void ResetPosition(){
			StartCoroutine(CoResetPosition());
		}

		/// <summary>
		/// A normalizedPosition of (0, 1) is the left and top edge of the scroll range.
		/// </summary>
		private IEnumerator CoResetPosition(){
			//一応1フレーム開ける
			yield return null;
			//最初に戻す
			scrollRect.normalizedPosition = new Vector2(0, 1);
		}
		
		public virtual List<GameObject> GetItemList(){
			// Returns null rather than an empty list when the pool has no items.
			return (_itemList != null && _itemList.Count != 0)
				? _itemList.Select(t => t.gameObject).ToList() : null;
		}
		public virtual GameObject GetChildByIndex(int itemIndex){
			// Only indices that have been drawn at least once are found; any other index gives
			// null.
			return _indexToObjectMap.ContainsKey(itemIndex)
				? _indexToObjectMap[itemIndex] : null;
		}
		#endregion	//Public

		#region MonoBehaviour methods
		// Listの生成を行う
		protected virtual void CreateItems() {
			
			var rectTransform = scrollRect.GetComponent<RectTransform>();
			// スクロール方向のListの長さ
			var length = (_scrollDirection == Direction.Vertical) ? rectTransform.rect.height : rectTransform.rect.width;

			// listより一つ多めにコンテンツを作ってスクロール時に対応
			var count = Mathf.Ceil(length / itemSize) + 1;
			// Example: a viewport 500 high with itemSize 110 gives Ceil(4.55)+1 = 6 lines, which
			// at 3 per line makes 18 items.
			var maxCreateNum = _itemCountPerLine * count;
			
			// Starting from the current pool size means repeated calls only add the shortfall; the
			// pool never shrinks.
			for (var i = _itemList.Count; i < maxCreateNum; i++) {
				var item = Instantiate(_itemPrototype);
				item.SetParent(scrollRect.content.transform, false);
				item.anchoredPosition = CalcChildPositionFromIndex(i);
				_itemList.AddLast(item);
				// onCreateItem fires once per pooled object, before the object is hidden;
				// onAppearItem fires later, on every redraw.
				_onCreateItem.Invoke(item.gameObject);
				item.gameObject.SetActive(false);
			}
		}
		protected virtual void Update() {
			if (contentRectTransform == null) return;
			if (_itemList.Count == 0) return;


			// 現在の位置を取得しっ前回と同じならスルー
			var currentPosition = (_scrollDirection == Direction.Vertical) ?
						-contentRectTransform.anchoredPosition.y : contentRectTransform.anchoredPosition.x;
			if (Mathf.Abs(_prevScrollPosition - currentPosition) < 0.001f) return;

			// 方向を求める
			var isMoveForward = (_prevScrollPosition > currentPosition);
			_prevScrollPosition = currentPosition;
			if (isMoveForward) {

				// 分移動していたら
				var originalCount = _itemList.Count;
				// Each pass recycles one full line. Example with itemSize 110 and diff 0: at
				// position −230, −230 < −110 moves a line (diff −110); −120 < −110 moves a second
				// (diff −220); then −10 stops.
				while (currentPosition - _diffPreFramePosition < -itemSize * 1.0f) {
					for (var i = 0; i < _itemCountPerLine; i++) {
						var topItem = _itemList.First.Value;
						_itemList.RemoveFirst();
						_itemList.AddLast(topItem);
						
						// 新しい位置を算出して描画


						var indexToMove = originalCount + (_currentItemLine * _itemCountPerLine) + i;
						topItem.anchoredPosition = CalcChildPositionFromIndex(indexToMove);
						DrawItem(indexToMove, topItem.gameObject);

					}
					_diffPreFramePosition -= itemSize;
					_currentItemLine++;
				}
			} else {

				// Each pass moves a line from the end of the pool to the front, one line earlier.
				// Because the leading padding is added to the test, that line is drawn before the
				// position reaches it. DrawItem hides indices below zero in Limited mode and wraps
				// them in Loop mode.
				var size = (_scrollDirection == Direction.Vertical) ? _padding.top : _padding.left;
				while (currentPosition - _diffPreFramePosition + size > 0.0f) {
					_currentItemLine--;
					for (var i = 0; i < _itemCountPerLine; i++) {
						var bottomItem = _itemList.Last.Value;
						_itemList.RemoveLast();
						_itemList.AddFirst(bottomItem);
						// 新しい位置を算出して描画
						var indexToMove = _currentItemLine * _itemCountPerLine + i;
						bottomItem.anchoredPosition = CalcChildPositionFromIndex(indexToMove);
						DrawItem(indexToMove, bottomItem.gameObject);
					}
					_diffPreFramePosition += itemSize;
				}
			}
		}
		#endregion
		#region Elements
		// 子要素のアンカード位置を算出
		protected virtual Vector2 CalcChildPositionFromIndex(int itemIndex, bool topLeft = true) {
			
			// Offsetting by the pivot puts the item's top-left corner, not its pivot, on the grid
			// cell; with topLeft false, the pivot itself is placed there.
			float x = topLeft ? _itemPrototype.pivot.x * _itemPrototype.rect.width : 0;
			float y = topLeft ? (1.0f - _itemPrototype.pivot.y) * _itemPrototype.rect.height : 0;
			// Guards the division below against a per-line count of zero.
			var groupCount = Mathf.Max(_itemCountPerLine, 1);
			switch (_scrollDirection) {
				case Direction.Vertical:
					// The remainder picks the column and the quotient the row. Example: at 3 per
					// line, index 7 gives column 1 and row 2. Floor puts negative indices on rows
					// before row 0.
					x += (_itemPrototype.rect.width + _spacing.x) * MathEx.UnsignedMod(itemIndex, groupCount);
					y += (_itemPrototype.rect.height + _spacing.y) * Mathf.Floor(itemIndex / (float)groupCount);
					break;
				case Direction.Horizontal:
					x += (_itemPrototype.rect.width + _spacing.x) * Mathf.Floor(itemIndex / (float)groupCount);
					y += (_itemPrototype.rect.height + _spacing.y) * MathEx.UnsignedMod(itemIndex, groupCount);
					break;
			}
			// The y value is negated so that later rows sit below the first in the content's
			// anchored coordinates.
			return new Vector2(_padding.left + x, -1 * (_padding.top + y));
		}

		// データから該当する情報を取得して各アイテムの状態変更
		protected virtual void DrawItem(int itemIndex, GameObject item) {
			// The map is updated before visibility is decided, so indices that end up hidden are
			// recorded too.
			_indexToObjectMap[itemIndex] = item;
			if(_scrollType == ScrollType.Limited){
				if (itemIndex < 0 || itemIndex >= _showItemCount) {
					// 存在しないIndexは非表示
					item.SetActive(false);
				} else {           
					item.SetActive(true);
					item.name	= itemIndex.ToString();
					_onAppearItem.Invoke(itemIndex, item.gameObject);
				}
			} else if(_scrollType == ScrollType.Loop){
				item.SetActive(true);
				// Loop wraps the index into the data range, e.g. -1 with 10 items shows item 9;
				// with zero items MathEx.UnsignedMod gives 0.
				_onAppearItem.Invoke(MathEx.UnsignedMod(itemIndex, _showItemCount), item.gameObject);
			}
		}
		#endregion	//Elements
		#endregion  //Method

		#region Event
        /// <summary>
        /// Serializable subclasses so the events can be wired in the Inspector; ScrollEvent carries
        /// the data index and the pooled object.
        /// </summary>
        [System.Serializable]
        public class ScrollEvent : UnityEvent<int, GameObject> { }
        [System.Serializable]
        public class ItemObjectEvent : UnityEvent<GameObject> { }
		#endregion
    }
}
