using UnityEngine;

namespace ScriptEngine
{
	/// <summary>
	/// A dialog of the story play scene: one live instance, reached through Singleton() (null
	/// when the scene is not loaded). It starts hidden; shown means its object is active.
	/// </summary>
	public abstract class NDialog<T> : MonoBehaviour where T : NDialog<T>
	{
		private static T _Instance;

		public static T Singleton() {
			return _Instance;
		}

		private void Awake() {
			_Instance = (T)this;
			gameObject.SetActive(false);
		}

		private void OnDestroy() {
			if (_Instance == this) {
				_Instance = null;
			}
		}

		public bool IsShown() {
			return gameObject.activeSelf;
		}

		public void Show() {
			gameObject.SetActive(true);
		}

		public void Hide() {
			gameObject.SetActive(false);
		}
	}
}
