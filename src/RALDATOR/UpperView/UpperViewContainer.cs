/*
 * Hosts views above the regular UI by moving each target GameObject under a per-layer canvas,
 * either an active one or an inactive one, and putting it back under its previous parent and
 * sibling index when it leaves. Show and Hide wrap AddToUpper and RemoveFromUpper with optional
 * show and hide coroutines, tracked per IUpperView, so a hide can stop a running show and a show
 * can cut short a running hide. A list of view records kept in layer order decides which views
 * stay active, where the tap blocker sits and whether the black mask is on. Sorting fixes for
 * moved objects are queued and applied in the next LateUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using RALDATOR.UI;

namespace RALDATOR.UpperView
{
	public class UpperViewContainer : MonoBehaviourWithInit
	{
		/// <summary>
		/// Resolved with LayerMask.NameToLayer in Init; the resulting indices are given to every
		/// transform moved onto a canvas of that kind.
		/// </summary>
		private const string INACTIVE_LAYER_NAME = "UI_Upper_Inactive";
		private const string ACTIVE_LAYER_NAME = "UI_Upper_Active";

		/// <summary>
		/// Record of one hosted view: its mode and layer, plus the parent and sibling index it had
		/// before being moved, which RemoveFromUpper uses to put it back.
		/// </summary>
		private class ViewInfo
		{
			public GameObject target;
			public UpperViewMode mode;
			public UpperViewLayer layer;
			public Transform prevParent;
			public int prevSiblingIndex;

			public ViewInfo(GameObject target, UpperViewMode mode, UpperViewLayer layer, Transform prevParent, int prevSiblingIndex)
			{
				this.target = target;
				this.mode = mode;
				this.layer = layer;
				this.prevParent = prevParent;
				this.prevSiblingIndex = prevSiblingIndex;
			}
		}

		[SerializeField]
		private GameObject _rootContainer;

		[SerializeField]
		private GameObject _inactiveUIContainer;

		[SerializeField]
		private GameObject _activeUIContainer;

		[SerializeField]
		private Canvas _inactiveCanvasPrototype;

		[SerializeField]
		private Canvas _activeCanvasPrototype;

		[SerializeField]
		private UIBehaviour _tapBlocker;

		private int _inactiveLayer;
		private int _activeLayer;

		[SerializeField]
		private GameObject _blackMask;

		/// <summary>
		/// _prevMaskOn says whether the last add or remove left a Popup in the list, so the mask is
		/// touched only on transitions; _delayOperation holds the pending next-frame mask hide so a
		/// new Popup can cancel it.
		/// </summary>
		private bool _prevMaskOn = false;
		private IDisposable _delayOperation;

		private Dictionary<UpperViewLayer, Canvas> _inactiveCanvasMap = new Dictionary<UpperViewLayer, Canvas>();
		private Dictionary<UpperViewLayer, Canvas> _activeCanvasMap = new Dictionary<UpperViewLayer, Canvas>();
		/// <summary>
		/// Kept in ascending layer order, with later additions after earlier ones on the same
		/// layer, so the last matching entry is the topmost view; every FindLast and FindLastIndex
		/// call relies on this.
		/// </summary>
		private List<ViewInfo> _upperViewInfoList = new List<ViewInfo>();

		/// <summary>
		/// A key is present only while its coroutine runs; each coroutine removes its own key when
		/// the animation ends, and IsAnimating and ExistsInUpper test these keys.
		/// </summary>
		private Dictionary<IUpperView, Coroutine> _showAnimationCoroutines = new Dictionary<IUpperView, Coroutine>();
		private Dictionary<IUpperView, Coroutine> _hideAnimationCoroutines = new Dictionary<IUpperView, Coroutine>();
		/// <summary>
		/// Sorting fixes queued by SetObjectToLayer, run and cleared in LateUpdate.
		/// </summary>
		private List<Action> _lateUpdateActions = new List<Action>();

		protected override void Init()
		{
			_rootContainer.SetActive(false);
			// Layer indices must be resolved before the loop, because CreateLayerCanvas stamps
			// them onto each new canvas.
			_inactiveLayer = LayerMask.NameToLayer(INACTIVE_LAYER_NAME);
			_activeLayer = LayerMask.NameToLayer(ACTIVE_LAYER_NAME);

			// Every enum value gets one active and one inactive canvas, so the dictionary lookups
			// in SetObjectToLayer and AddToUpper find an entry for any layer.
			foreach (UpperViewLayer layer in Enum.GetValues(typeof(UpperViewLayer)))
			{
				CreateLayerCanvas(layer, true);
				CreateLayerCanvas(layer, false);
			}

			_tapBlocker.gameObject.SetActive(false);
			// The blocker starts hidden as first child of the active container; the delayed reset
			// in RemoveFromUpper returns it to this same state.
			_tapBlocker.transform.SetParent(_activeUIContainer.transform, false);
			_tapBlocker.transform.SetAsFirstSibling();
			_tapBlocker.AddEventListener(EventTriggerType.PointerClick, _ =>
			{
				// A background tap reaches only the topmost modal view, and is ignored while that
				// view has a show or hide coroutine running.
				var modalInfo = _upperViewInfoList.FindLast(info => ViewModeIsModal(info.mode));
				if (modalInfo != null && modalInfo.target != null)
				{
					IModalView upperView = modalInfo.target.GetComponent<IModalView>();
					if (upperView != null && !IsAnimating(modalInfo.target))
					{
						upperView.OnTapBackground();
					}
				}
			});
		}

		private void CreateLayerCanvas(UpperViewLayer layer, bool active)
		{
			GameObject container = active ? _activeUIContainer : _inactiveUIContainer;
			var prototype = active ? _activeCanvasPrototype : _inactiveCanvasPrototype;
			int layerMask = active ? _activeLayer : _inactiveLayer;

			// The copy uses the layer's enum name as both object name and sorting layer name, and
			// starts inactive until it gets children.
			var canvas = Instantiate(prototype, container.transform);
			canvas.name = layer.ToString();
			canvas.sortingLayerName = layer.ToString();
			canvas.gameObject.layer = layerMask;

			var map = active ? _activeCanvasMap : _inactiveCanvasMap;
			map.Add(layer, canvas);

			canvas.gameObject.SetActive(false);
		}

		private bool IsAnimating(GameObject target)
		{
			var upperView = target.GetComponent<IUpperView>();
			if (upperView == null) return false;

			return _showAnimationCoroutines.ContainsKey(upperView) || _hideAnimationCoroutines.ContainsKey(upperView);
		}

		/// <summary>
		/// If the target is still hiding, that hide is stopped and the object removed at once so it
		/// can be added fresh instead of being rejected as already present. When AddToUpper returns
		/// false the method returns without invoking completeCallback; without an IUpperView or
		/// with withAnimation false the callback runs immediately.
		/// </summary>
		public void Show(GameObject target, UpperViewMode mode, UpperViewLayer layer, Action completeCallback, bool withAnimation = true)
		{
			IUpperView upperView = target.GetComponent<IUpperView>();

			if (upperView != null && _hideAnimationCoroutines.ContainsKey(upperView))
			{
				StopCoroutine(_hideAnimationCoroutines[upperView]);
				_hideAnimationCoroutines.Remove(upperView);

				RemoveFromUpper(target);
			}

			bool add = AddToUpper(target, mode, layer);
			if (!add) return;

			if (upperView != null && withAnimation)
			{
				var coroutine = StartCoroutine(PlayShowCoroutine(upperView, completeCallback));
                this._showAnimationCoroutines[upperView] = coroutine;
			}
			else
			{
				completeCallback?.Invoke();
			}
		}

		/// <summary>
		/// The dictionary entry is removed before the callback, so the callback already sees the
		/// view as not animating.
		/// </summary>
		private IEnumerator PlayShowCoroutine(IUpperView upperView, Action completeCallback)
		{
			yield return upperView.PlayShowAnimation();
			_showAnimationCoroutines.Remove(upperView);

			completeCallback?.Invoke();
		}

		/// <summary>
		/// Targets not hosted, and views already hiding, get a warning and an immediate callback. A
		/// running show is stopped first; with animation the removal waits until PlayHideAnimation
		/// finishes, otherwise it happens now.
		/// </summary>
		public void Hide(GameObject target, Action completeCallback, bool withAnimation = true)
		{
			if (!_upperViewInfoList.Exists(info => info.target == target))
			{
				Debug.LogWarning($"Object \"{target}\" not exists at Upper UI.");
				completeCallback?.Invoke();
				return;
			}

			IUpperView upperView = target.GetComponent<IUpperView>();
			if (upperView != null && _hideAnimationCoroutines.ContainsKey(upperView))
			{
				Debug.LogWarning($"Object \"{target}\" is already hiding.");
				completeCallback?.Invoke();
				return;
			}

			// 表示アニメーション中の場合は中断する
			if (upperView != null && _showAnimationCoroutines.ContainsKey(upperView))
			{
				StopCoroutine(_showAnimationCoroutines[upperView]);
				_showAnimationCoroutines.Remove(upperView);
			}

			if (upperView != null && withAnimation)
			{
				var coroutine = StartCoroutine(PlayHideCoroutine(upperView, target, completeCallback));
				this._hideAnimationCoroutines[upperView] = coroutine;
			}
			else
			{
				RemoveFromUpper(target);
				completeCallback?.Invoke();
			}
		}

		private IEnumerator PlayHideCoroutine(IUpperView upperView, GameObject target, Action completeCallback)
		{
			yield return upperView.PlayHideAnimation();
			_hideAnimationCoroutines.Remove(upperView);

			RemoveFromUpper(target);
			completeCallback?.Invoke();
		}

		/// <summary>
		/// Returns false for a null or already hosted target; otherwise records the view, picks its
		/// canvas, places the tap blocker for a new topmost modal, and refreshes the mask and
		/// canvas states.
		/// </summary>
		private bool AddToUpper(GameObject targetObj, UpperViewMode mode, UpperViewLayer layer)
		{
			if (targetObj == null)
			{
				Debug.LogError($"Target Object is null.");
				return false;
			}

			if (_upperViewInfoList.Exists(info => info.target == targetObj))
			{
				Debug.LogWarning($"Object \"{targetObj}\" is already added at Upper UI.");
				return false;
			}

			// 重複ライフレイヤーの排他制御
			if (ViewModeIsExclusive(mode))
			{
				// Every hosted view on the same or a lower layer that now sits on its active
				// canvas moves to its layer's inactive canvas. Example: with views on layer values
				// 1 and 3, a Popup on layer 2 demotes only the layer 1 view.
				foreach (var info in this._upperViewInfoList)
				{
					if (info.layer <= layer)
					{
						var map = this._activeCanvasMap;
						var canvas = map[info.layer];
						if (info.target.transform.parent == canvas.transform)
						{
							this.SetObjectToLayer(info.target, info.layer, false);
						}
					}
				}
			}

			// Init and the removal path hide the root whenever nothing is hosted, so each add
			// turns it back on.
			_rootContainer.SetActive(true);

			// Captured before SetObjectToLayer reparents the object, so these describe where it
			// came from.
			var parent = targetObj.transform.parent;
			int siblingIndex = targetObj.transform.GetSiblingIndex();
			var viewInfo = new ViewInfo(targetObj, mode, layer, parent, siblingIndex);

			// Inserting before the first entry of a higher layer keeps the list ordered, and the
			// new view lands after its equals. Example: layers [0, 0, 2] plus a layer 0 view gives
			// index 2 and [0, 0, 0, 2].
			int insertPosition = _upperViewInfoList.FindIndex(info => info.layer > layer);
			if (insertPosition != -1)
			{
				_upperViewInfoList.Insert(insertPosition, viewInfo);
			}
			else
			{
				_upperViewInfoList.Add(viewInfo);
			}

			// When no such Popup exists the view goes active, and a modal view with no modal view
			// above it gets the tap blocker moved next to it.
			var upperPopupViewInfo = _upperViewInfoList.FindLast(info => ViewModeIsExclusive(info.mode) && info.layer > layer);
			if (upperPopupViewInfo != null)
			{
				// Popupタイプが奥にあるときは非アクティブレイヤーへ移動する
				SetObjectToLayer(targetObj, layer, false);
			}
			else
			{
				SetObjectToLayer(targetObj, layer, true);
				if (ViewModeIsModal(mode))
				{
					var upperModalViewInfo = _upperViewInfoList.FindLast(info => ViewModeIsModal(info.mode) && info.layer > layer);
					if (upperModalViewInfo == null)
					{
						_tapBlocker.gameObject.SetActive(true);
						_tapBlocker.transform.MoveToBelowSibling(targetObj.transform);
					}
				}
			}
			targetObj.SetActive(true);

			// The mask state is computed from the complete mode list after the change.
			var modeList = this._upperViewInfoList.Select(info => info.mode).ToList();
			this.OnAddOrRemoveUpperView(modeList);

			UpdateCanvasActivation();

			return true;
		}

		/// <summary>
		/// Purging entries with destroyed targets first keeps the searches below from meeting a
		/// null target.
		/// </summary>
		private void RemoveFromUpper(GameObject targetObj)
		{
			if (targetObj == null)
			{
				Debug.LogError($"Target Object is null.");
				return;
			}

			_upperViewInfoList.RemoveAll(info => info.target == null);

			var viewInfo = _upperViewInfoList.Find(info => info.target == targetObj);
			if (viewInfo == null)
			{
				Debug.LogWarning($"Object \"{targetObj}\" is already removed from Upper UI.");
				return;
			}

			// Looked up before the removal, so the check below can tell whether the leaving view
			// was the topmost Popup.
			var upperPopupViewInfo = _upperViewInfoList.FindLast(info => ViewModeIsExclusive(info.mode));

			targetObj.SetActive(false);

			this._upperViewInfoList.RemoveAll(info => info.target == targetObj);

			// SetParent with false keeps the object's local position, rotation and scale while it
			// returns to its recorded index.
			targetObj.transform.SetParent(viewInfo.prevParent, false);
			targetObj.transform.SetSiblingIndex(viewInfo.prevSiblingIndex);

			// When the leaving view was the topmost Popup, entries are reactivated from the last
			// remaining Popup to the end of the list.
			if (ViewModeIsModal(viewInfo.mode) && viewInfo == upperPopupViewInfo)
			{
				// Popupが抜けた結果最後尾Popup以降を元に戻さなければならない
				int popupIndex = _upperViewInfoList.FindLastIndex(info => ViewModeIsExclusive(info.mode));
				// Max with 0 turns the -1 for no Popup left into a pass over the whole list.
				var nextTop = Mathf.Max(popupIndex, 0);
				int count = _upperViewInfoList.Count;
				for (int i = nextTop; i < count; i++)
				{
					SetObjectToLayer(_upperViewInfoList[i].target, _upperViewInfoList[i].layer, true);
				}
			}

			// If a modal view remains, the blocker moves next to the topmost one at once;
			// otherwise the hide waits two frames and is skipped if a modal view was added in
			// between.
			int modalIndex = this._upperViewInfoList.FindLastIndex(info => ViewModeIsModal(info.mode));
			if (modalIndex != -1)
			{
				var nextModalView = _upperViewInfoList[modalIndex];
				_tapBlocker.gameObject.SetActive(true);
				_tapBlocker.transform.MoveToBelowSibling(nextModalView.target.transform);
			}
			else
			{
				// 連続で画面を遷移したときに一度Blockerが非アクティブになるため、
				// 全ての操作を受けられなくなる状態を防ぐために2フレーム遅延させて非アクティブにする
				Observable
					.TimerFrame(2)
					.Where(_ => this._upperViewInfoList.FindLastIndex(info => ViewModeIsModal(info.mode)) == -1)
					.Subscribe(_ =>
					{
						// Same reset as in Init: hidden, first child of the active container.
						this._tapBlocker.gameObject.SetActive(false);
						this._tapBlocker.transform.SetParent(_activeUIContainer.transform, false);
						this._tapBlocker.transform.SetAsFirstSibling();

						// この時点でUpper UIが無いようなら、RootContainerを隠す
						if (this._upperViewInfoList.Count == 0)
						{
							this._rootContainer.SetActive(false);
						}
					})
					.AddTo(this);
			}

			var modeList = this._upperViewInfoList.Select(info => info.mode).ToList();
			this.OnAddOrRemoveUpperView(modeList);

			UpdateCanvasActivation();

			// この時点でUpper UIが無いようなら、RootContainerを隠す
			if (this._upperViewInfoList.Count == 0 && !this._tapBlocker.gameObject.activeSelf)
			{
				// While the blocker is still active during its two-frame delay, the delayed
				// callback hides the root instead.
				this._rootContainer.SetActive(false);
			}
		}

		/// <summary>
		/// Lazily evaluated over the list in layer order, skipping destroyed targets.
		/// </summary>
		public IEnumerable<GameObject> GetAllObjects()
		{
			return this._upperViewInfoList.Where(info => info.target != null).Select(info => info.target);
		}

		/// <summary>
		/// Yields the topmost modal view and every entry after it; with no modal view the index is
		/// -1 and all entries pass. Example: [A, M, B] with M modal yields M and B.
		/// </summary>
		public IEnumerable<GameObject> GetAllInteractableObjects(bool includeAnimatingObjects)
		{
			int modalIndex = this._upperViewInfoList.FindLastIndex(info => ViewModeIsModal(info.mode));

			IEnumerable<GameObject> targetList = this._upperViewInfoList
				.Where((info, index) => index >= modalIndex && info.target != null)
				.Select(info => info.target);

			if (!includeAnimatingObjects)
			{
				targetList = targetList.Where(target => !IsAnimating(target));
			}

			return targetList;
		}

		public GameObject GetCurrentModalObject()
		{
			var viewInfo = this._upperViewInfoList.FindLast(info => ViewModeIsModal(info.mode));
			return (viewInfo != null) ? viewInfo.target : null;
		}

		/// <summary>
		/// A view whose hide animation is running counts as gone, although its entry stays until
		/// the animation ends.
		/// </summary>
		public bool ExistsInUpper(GameObject target)
		{
			if (target == null) return false;

			var upperView = target.GetComponent<IUpperView>();
			if (upperView != null && _hideAnimationCoroutines.ContainsKey(upperView))
			{
				return false;
			}

			return this._upperViewInfoList.Exists(info => info.target == target);
		}

		/// <summary>
		/// Each pass removes and destroys the first entry on the layer, then searches again because
		/// RemoveFromUpper changes the list; the loop ends when no entry on that layer remains.
		/// </summary>
		public void DestroyLayerObjects(UpperViewLayer layer)
		{
			while (true)
			{
				this._upperViewInfoList.RemoveAll(info => info.target == null);
				var layerInfo = this._upperViewInfoList.Find(info => info.layer == layer);
				if (layerInfo == null) break;

				this.RemoveFromUpper(layerInfo.target);
				UnityEngine.Object.Destroy(layerInfo.target);
			}
		}

		/// <summary>
		/// Canvases with no children are switched off; this turns off any canvas that
		/// SetObjectToLayer switched on but that has since emptied.
		/// </summary>
		private void UpdateCanvasActivation()
		{
			foreach (Canvas canvas in _activeCanvasMap.Values)
			{
				canvas.gameObject.SetActive(canvas.transform.childCount > 0);
			}

			foreach (Canvas canvas in _inactiveCanvasMap.Values)
			{
				canvas.gameObject.SetActive(canvas.transform.childCount > 0);
			}
		}

		/// <summary>
		/// Moving to a different canvas reparents the object and queues a sorting fix; if it is
		/// already under that canvas it only becomes the last sibling.
		/// </summary>
		private void SetObjectToLayer(GameObject target, UpperViewLayer layer, bool active)
		{
			var dict = active ? _activeCanvasMap : _inactiveCanvasMap;
			Canvas parentCanvas = dict[layer];
			parentCanvas.gameObject.SetActive(true);

			if (target.transform.parent != parentCanvas.transform)
			{
				// SortingOrderの調整の開始
				var baseCanvas = parentCanvas;

				// The offset is the highest sortingOrder among renderers and canvases already
				// under the canvas, including itself, taken before the target joins;
				// DefaultIfEmpty makes an empty set give 0. Example: existing orders 3 and 10 give
				// 10, so a target canvas at order 2 ends at 12.
				int maxSortingOrder = Mathf.Max(
					baseCanvas.GetComponentsInChildren<Renderer>(true).Select(renderer => renderer.sortingOrder).DefaultIfEmpty().Max(),
					baseCanvas.GetComponentsInChildren<Canvas>(true).Select(canvas => canvas.sortingOrder).DefaultIfEmpty().Max()
				);

				target.transform.SetParent(parentCanvas.transform, false);

				// Adds the captured offset to the existing orders of the object's renderers and
				// canvases and sets the layer's sorting layer name; each nested canvas also gets
				// overrideSorting and a zero local position.
				this._lateUpdateActions.Add(() =>
				{
					var renderers = target.GetComponentsInChildren<Renderer>(true);
					foreach (var renderer in renderers)
					{
						renderer.sortingLayerName = layer.ToString();
						renderer.sortingOrder += maxSortingOrder;
					}

					var canvases = target.GetComponentsInChildren<Canvas>(true);
					foreach (var canvas in canvases)
					{
						canvas.overrideSorting = true;
						canvas.sortingLayerName = layer.ToString();
						canvas.sortingOrder += maxSortingOrder;
						canvas.transform.localPosition = Vector3.zero;
					}
				});

				// Every descendant, inactive ones included, takes the active or inactive layer
				// index.
				int viewLayer = active ? _activeLayer : _inactiveLayer;
				var xforms = target.GetComponentsInChildren<Transform>(true);
				foreach (var xform in xforms)
				{
					xform.gameObject.layer = viewLayer;
				}
			}
			else
			{
				target.transform.SetAsLastSibling();
			}
		}

		/// <summary>
		/// Runs the queued sorting fixes once each, in the order queued, then empties the queue.
		/// </summary>
		private void LateUpdate()
		{
			if (this._lateUpdateActions.Count > 0)
			{
				foreach (var action in this._lateUpdateActions)
				{
					action.Invoke();
				}

				this._lateUpdateActions.Clear();
			}
		}

		/// <summary>
		/// Every mode except Modeless counts as modal, which decides the tap blocker's position and
		/// limits GetAllInteractableObjects.
		/// </summary>
		private bool ViewModeIsModal(UpperViewMode mode)
		{
			return mode != UpperViewMode.Modeless;
		}

		/// <summary>
		/// Exclusive views demote lower views to inactive canvases and keep the black mask on.
		/// </summary>
		private bool ViewModeIsExclusive(UpperViewMode mode)
		{
			return mode == UpperViewMode.Popup;
		}

		/// <summary>
		/// The mask changes only on transitions: a Popup appearing shows it at once and cancels any
		/// pending hide, and the last Popup leaving hides it one frame later.
		/// </summary>
		private void OnAddOrRemoveUpperView(List<UpperViewMode> modeList)
		{
			bool isMaskOn =
				modeList != null
				&& modeList.Contains(UpperViewMode.Popup)
				;

			if (this._prevMaskOn && !isMaskOn)
			{
				// 1フレーム遅らないと黒背景が一瞬見えるので遅延させる
				this._delayOperation = Observable.NextFrame()
					.Subscribe(_ => {
						this._blackMask.SetActive(false);
					})
				;
			}
			else if (!this._prevMaskOn && isMaskOn)
			{
				if (this._delayOperation != null)
				{
					this._delayOperation.Dispose();
					this._delayOperation = null;
				}

				this._blackMask.SetActive(true);
			}

			this._prevMaskOn = isMaskOn;
		}
	}
}
