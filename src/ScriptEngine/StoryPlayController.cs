using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ScriptEngine
{
	/// <summary>
	/// The controller of the story play scene, which holds the story's dialogs. Awake calls
	/// OnAwake (site configs), Start calls OnStart with Config.Instance, which calls CustomStart;
	/// a tap on the scene goes to Engine2Site.OnPressAnywhere when the site set it, else to
	/// OnPressAnywhere.
	/// </summary>
	public abstract class StoryPlayController : MonoBehaviour, Site.IController, IPointerClickHandler
	{
		[SerializeField]
		private NAutoPlayDialog _AutoPlayDialog;
		[SerializeField]
		private NBackwardDialog _BackwardDialog;
		[SerializeField]
		private NOptionDialog _OptionDialog;
		[SerializeField]
		private NHistoryDialog _HistoryDialog;
		[SerializeField]
		private NJumpDialog _JumpDialog;
		[SerializeField]
		private NMenuDialog _MenuDialog;

		private void Awake() {
			OnAwake();
		}

		private void Start() {
			OnStart(Config.Instance);
		}

		private void Update() {
			StoryHandler.Singleton().Update(Time.deltaTime);
		}

		public virtual void OnAwake() {
		}

		public void OnStart(Config c) {
			CustomStart(c);
		}

		protected virtual void CustomStart(Config c) {
		}

		/// <summary>
		/// Goes on with the story; false when no story is playing.
		/// </summary>
		protected bool OnPressAnywhere() {
			StoryHandler handler = StoryHandler.Singleton();
			if (!handler.IsPlaying) {
				return false;
			}
			handler.OnPressAnywhere();
			return true;
		}

		public void OnPointerClick(PointerEventData eventData) {
			Func<bool> onPress = StoryHandler.Singleton().Engine2Site.OnPressAnywhere;
			if (onPress != null) {
				onPress();
			} else {
				OnPressAnywhere();
			}
		}
	}
}
