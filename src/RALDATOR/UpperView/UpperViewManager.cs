/*
 * Static entry point for views drawn in front of everything else, forwarding each call to one
 * shared container component reached through Container.Instance. The CreateAndShow overloads lead
 * into one another: a Resources path is loaded into a prefab, the prefab is cloned, and the clone
 * is passed to Show, after which the generic forms pick out a component. The AndWait variants turn
 * the container's completion callbacks into coroutines, and the destroy variants remove the object
 * once its hide completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RALDATOR.UpperView
{
	/// <summary>
	/// 最前面に表示される画面を管理するマネージャクラス
	/// </summary>
	public static class UpperViewManager
	{
		/// <summary>
		/// Empty subclass that only fixes the generic arguments: the container type and the factory
		/// that builds its GameObject from the UpperViewContainer prefab.
		/// </summary>
		private class Container : SingletonMonoBehaviourWithCreator<UpperViewContainer, UpperViewContainerFactory>
		{
		}

		private class UpperViewContainerFactory : IGameObjectFactory
		{
			public GameObject CreateGameObject()
			{
				GameObject prefab = (GameObject)Resources.Load("Prefabs/UpperViewContainer");
				return GameObject.Instantiate(prefab);
			}
		}

		#region Create & Show

		/// <summary>
		/// 指定したプレハブから生成して表示する
		/// </summary>
		/// <param name="prefabResourcesPath">プレハブのResourcesフォルダからのパス</param>
		/// <param name="mode">表示モード</param>
		/// <param name="completeCallback">表示完了時のコールバック</param>
		/// <param name="withAnimation">アニメをするかどうか(デフォルトはtrue)</param>
		/// <returns></returns>
		public static T CreateAndShow<T>(
			string prefabResourcesPath, UpperViewMode mode = UpperViewMode.Popup,
			UpperViewLayer layer = UpperViewLayer.Popup,
			System.Action completeCallback = null,
			bool withAnimation = true)
			where T : MonoBehaviour
		{
			GameObject createdObject = CreateAndShow(prefabResourcesPath, mode, layer, completeCallback, withAnimation);
			if (createdObject != null)
			{
				// A missing component logs an error and returns null, but the instantiated object
				// has already been shown and stays in place.
				T component = createdObject.GetComponent<T>();
				if (component == null)
				{
					Debug.LogError(string.Format("Component \"{0}\" not found in resource : {1}", typeof(T).Name, prefabResourcesPath));
					return null;
				}
				else
				{
					return component;
				}
			}
			else
			{
				return null;
			}
		}

		public static GameObject CreateAndShow(
			string prefabResourcesPath, UpperViewMode mode = UpperViewMode.Popup,
			UpperViewLayer layer = UpperViewLayer.Popup,
			System.Action completeCallback = null,
			bool withAnimation = true)
		{
			GameObject prototype = (GameObject)Resources.Load(prefabResourcesPath);
			// A bad path logs an error and returns null without creating anything, so the generic
			// path overload above also returns null.
			if (prototype == null)
			{
				Debug.LogError(string.Format("Resource not found : {0}", prefabResourcesPath));
				return null;
			}

			return CreateAndShow(prototype, mode, layer, completeCallback, withAnimation);
		}

		/// <summary>
		/// 指定したプレハブから生成して表示する
		/// </summary>
		/// <param name="prototypeComponent">プレハブ</param>
		/// <param name="mode">表示モード</param>
		/// <param name="completeCallback">表示完了時のコールバック</param>
		/// <param name="withAnimation">アニメをするかどうか(デフォルトはtrue)</param>
		/// <returns></returns>
		public static T CreateAndShow<T>(
			T prototypeComponent, UpperViewMode mode = UpperViewMode.Popup,
			UpperViewLayer layer = UpperViewLayer.Popup,
			System.Action completeCallback = null,
			bool withAnimation = true)
			where T : MonoBehaviour
		{
			GameObject createdObject = CreateAndShow(prototypeComponent.gameObject, mode, layer, completeCallback, withAnimation);
			// The clone comes from the component's own GameObject, so no Resources lookup is
			// involved here.
			return createdObject.GetComponent<T>();
		}

		public static GameObject CreateAndShow(
			GameObject prototype, UpperViewMode mode = UpperViewMode.Popup,
			UpperViewLayer layer = UpperViewLayer.Popup,
			System.Action completeCallback = null,
			bool withAnimation = true)
		{
			// Every call makes a new clone, so showing the same prefab twice gives two separate
			// objects.
			GameObject createdObject = GameObject.Instantiate(prototype);
			Show(createdObject, mode, layer, completeCallback, withAnimation);
			return createdObject;
		}

		public static void Show(
			GameObject target, UpperViewMode mode = UpperViewMode.Popup,
			UpperViewLayer layer = UpperViewLayer.Popup,
			System.Action completeCallback = null,
			bool withAnimation = true)
		{
			// Every create path ends here; the mode, layer, callback and animation flag are passed
			// on unchanged.
			Container.Instance.Show(target, mode, layer, completeCallback, withAnimation);
		}

		/// <summary>
		/// 表示アニメーションを再生して、終了まで待機
		/// </summary>
		public static IEnumerator ShowAndWait(GameObject target, UpperViewMode mode, UpperViewLayer layer = UpperViewLayer.Popup)
		{
			// The completion callback sets this captured flag, and WaitUntil checks it each frame,
			// so the coroutine ends once the show completes.
			bool done = false;

			Container.Instance.Show(
				target,
				mode,
				layer,
				() => { done = true; });

			yield return new WaitUntil(() => done);
		}

		#endregion

		#region Hide

		public static void Hide(GameObject target, System.Action completeCallback = null, bool withAnimation = true)
		{
			Container.Instance.Hide(target, completeCallback, withAnimation);
		}

		/// <summary>
		/// 非表示アニメーションを再生して、終了まで待機
		/// </summary>
		public static IEnumerator HideAndWait(GameObject target)
		{
			bool done = false;

			Container.Instance.Hide(
				target,
				() => { done = true; });

			yield return new WaitUntil(() => done);
		}

		public static void HideAndDestroy(GameObject target, System.Action completeCallback = null, bool withAnimation = true)
		{
			Container.Instance.Hide(
				target,
				() =>
				{
					// The caller's callback runs first, while the target still exists, and Destroy
					// is applied after it.
					if (completeCallback != null) completeCallback();
					GameObject.Destroy(target);
				},
				withAnimation);
		}

		/// <summary>
		/// 非表示アニメーションを再生して、終了まで待機
		/// </summary>
		public static IEnumerator HideAndDestroyAndWait(GameObject target)
		{
			bool done = false;

			// Destroys the target once its hide completes; unlike HideAndDestroy, this takes no
			// caller callback.
			Container.Instance.Hide(
				target,
				() => { done = true; GameObject.Destroy(target); });

			yield return new WaitUntil(() => done);
		}

		#endregion

		#region Destroy

		public static void DestroyLayerObjects(UpperViewLayer layer)
		{
			Container.Instance.DestroyLayerObjects(layer);
		}

		public static void DestroyAllObjects()
		{
			// Calls DestroyLayerObjects for each value declared in UpperViewLayer, so a newly
			// added layer is included without changing this loop.
			foreach (UpperViewLayer layer in System.Enum.GetValues(typeof(UpperViewLayer)))
			{
				DestroyLayerObjects(layer);
			}
		}

		#endregion

		public static IEnumerable<GameObject> GetAllObjects()
		{
			return Container.Instance.GetAllObjects();
		}

		public static IEnumerable<GameObject> GetAllInteractableObjects(bool includeAnimatingObjects)
		{
			return Container.Instance.GetAllInteractableObjects(includeAnimatingObjects);
		}

		public static GameObject GetCurrentModalObject()
		{
			return Container.Instance.GetCurrentModalObject();
		}

		/// <summary>
		/// 指定オブジェクトが生成済みの場合はtrueを返す
		/// </summary>
		/// <returns><c>true</c>, if object exists, <c>false</c> otherwise.</returns>
		/// <param name="target">Target.</param>
		public static bool ExistsInUpper(GameObject target)
		{
            return Container.Instance.ExistsInUpper(target);
		}
	}
}
