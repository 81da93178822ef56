/*
 * Keeps one loading view per loading type under one persistent container object, counting nested
 * show and hide requests so that overlapping callers share a single view. Show builds the
 * container, the per-type controller component and its prefab on first use, then forwards to the
 * controller. Hide forwards only when a controller exists. The controller hands the view to
 * UpperViewManager on the first show and removes it two frames after the count reaches zero, so a
 * show in between cancels the removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALDATOR.UI;

namespace RALDATOR.UpperView
{
	public static class LoadingViewManager
	{
		/// <summary>
		/// Controllers are components on the container, so DestroyAll clears this map together with
		/// the container.
		/// </summary>
		static Dictionary<LoadingType, OneLoadingViewController> controllers = new Dictionary<LoadingType, OneLoadingViewController>();
		static GameObject container;

		// Parent
		static void InitIfNeeded()
		{
			if (container != null)
			{
				return;
			}
			container = new GameObject();
			container.name = "LoadingViewContainer";
			// Keeps the container, and every controller on it, alive across scene loads.
			UnityEngine.Object.DontDestroyOnLoad(container);
		}

		public static void Show(LoadingType type = LoadingType.Default)
		{
			InitIfNeeded();
			if (!controllers.ContainsKey(type))
			{
				var controller = container.AddComponent<OneLoadingViewController>();
				var loadingObject = CreateObject(type);
				loadingObject.transform.SetParent(container.transform, false);
				controller.Init(loadingObject, GetUpperViewMode(type));
				controllers[type] = controller;
			}
			controllers[type].Show();
		}

		public static void Hide(LoadingType type = LoadingType.Default)
		{
			InitIfNeeded();
			if (controllers.ContainsKey(type))
			{
				controllers[type].Hide();
			}
		}

		public static void DestroyAll()
		{
			foreach (var controller in controllers.Values)
			{
				// A view still registered in the upper layer is removed through UpperViewManager;
				// otherwise the object is destroyed directly.
				if (UpperViewManager.ExistsInUpper(controller.loadingObject))
				{
					UpperViewManager.HideAndDestroy(controller.loadingObject, null, false);
				}
				else
				{
					GameObjectUtil.SafeDestroyObject(controller.loadingObject);
				}
			}
			controllers.Clear();
			GameObjectUtil.SafeDestroyObject(container);
			// Nulling the reference makes InitIfNeeded build a fresh container on the next Show.
			container = null;
		}

		// Child
		class OneLoadingViewController : MonoBehaviour
		{
			UpperViewMode upperViewMode;
			/// <summary>
			/// Outstanding Show calls minus Hide calls; for example Show, Show, Hide leaves 1, so
			/// the view stays up.
			/// </summary>
			int showLoadingCount;
			Coroutine waitHideCoroutine;

			public GameObject loadingObject { get; private set; }

			public void Init(GameObject loadingObject, UpperViewMode upperViewMode)
			{
				this.loadingObject = loadingObject;
				this.upperViewMode = upperViewMode;
				showLoadingCount = 0;
				waitHideCoroutine = null;
				loadingObject.SetActive(false);
			}

			public void Show()
			{
				showLoadingCount++;
				// A Show while a hide is pending cancels it, so the view is not removed under the
				// new caller.
				if (waitHideCoroutine != null)
				{
					StopCoroutine(waitHideCoroutine);
					waitHideCoroutine = null;
				}

				if (!UpperViewManager.ExistsInUpper(loadingObject))
				{
					UpperViewManager.Show(loadingObject, upperViewMode, UpperViewLayer.Loading);
				}
			}

			public void Hide()
			{
				// Clamped at zero so that extra Hide calls cannot make the count negative and
				// swallow a later Show.
				showLoadingCount = Mathf.Max(0, showLoadingCount - 1);
				if (showLoadingCount == 0)
				{
					if (waitHideCoroutine == null)
					{
						waitHideCoroutine = StartCoroutine(WaitAndHideSimpleLoadingView());
					}
				}
			}

			IEnumerator WaitAndHideSimpleLoadingView()
			{
				// showを止める猶予としてフレーム待機
				yield return null;
				yield return null;

				if (UpperViewManager.ExistsInUpper(loadingObject))
				{
					UpperViewManager.Hide(loadingObject);
				}

				waitHideCoroutine = null;
			}

		} // OneLoadingViewController


		static GameObject CreateObject(LoadingType type)
		{
			string path = null;
			switch (type)
			{
				case LoadingType.Default:
					path = "Prefabs/DefaultLoadingView";
					break;
				default:
					break;
			}
			if (path == null)
			{
				return null;
			}
			return GameObjectUtil.InstantiateFromResources(path);
		}

		static UpperViewMode GetUpperViewMode(LoadingType type)
		{
			// Every type currently maps to Modal.
			return UpperViewMode.Modal;
		}
	}
}
