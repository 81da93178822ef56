/*
 * Gives each component type T one shared instance. Instance returns the cached one, else finds one
 * in the scene, else builds a persistent GameObject holding T and calls InitIfNeeded on it. Awake
 * strips duplicate copies, and DestroyIfExists clears the cache so the next access searches or
 * creates again.
 */
using UnityEngine;

namespace RALDATOR
{
	public abstract class SingletonMonoBehaviour<T> : MonoBehaviourWithInit
		where T : MonoBehaviourWithInit {
		protected static T _instance;

		public static T Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<T> ();
					if (_instance == null) {
						_instance = CreateObject ();
						if (_instance != null) {
							_instance.InitIfNeeded ();
						}
					}
				}
				return _instance;
			}
		}

		public static T CreateIfNeeded() {
			return Instance;
		}

		public static bool Exists() {
			if (_instance != null) {
				return true;
			}
			// Caches any found scene object, so Exists can set the instance as a side effect.
			_instance = FindObjectOfType<T> ();
			return _instance != null;
		}

		public static void DestroyIfExists() {
			if (_instance == null) {
				_instance = FindObjectOfType<T> ();
			}
			if (_instance != null) {
				// Destroys the whole GameObject, not just the component.
				GameObject.Destroy (_instance.gameObject);
				_instance = null;
			}
		}

		private static T CreateObject() {
			var newGameObject = new GameObject ();
			var r = newGameObject.AddComponent<T> ();
			newGameObject.name = typeof(T).Name + "(Singleton)";
			GameObject.DontDestroyOnLoad (newGameObject);
			return r;
		}

		protected SingletonMonoBehaviour() :base()
		{ }

		protected sealed override void Awake () {
			// Any copy other than the one Instance resolves loses this component but keeps its
			// GameObject.
			if (this != Instance) {
				Debug.LogError (typeof(T) + " is duplicated. Deleted this component.");
                Destroy(this);
				return;
			}
			return;
		}

		protected override void Init() {}
	}

}
