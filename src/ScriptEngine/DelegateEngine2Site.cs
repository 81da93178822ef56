using System;

namespace ScriptEngine
{
	/// <summary>
	/// What the engine tells the site; the site sets the handlers it wants, and unset ones are
	/// skipped.
	/// </summary>
	public class DelegateEngine2Site
	{
		// the story has played to its end
		public ConfigHandler OnEndScript;
		// the story was skipped to its end
		public ConfigHandler OnSkipScript;
		// the resource managers are ready; the site adds its directories
		public ResourceManagerHandler OnPrepareAudioResources;
		// the story data has been loaded
		public ConfigHandler OnAfterLoadScript;
		// a page is fully shown and the next one can be asked for
		public TextProgressHandler OnShowForward;
		// shows or hides the backward dialog
		public ShowDialogHandler OnShowBackward;
		// the screen was tapped; returns whether the tap was used
		public Func<bool> OnPressAnywhere;
		// the story leaves for another scene
		public ConfigHandler OnGotoAnotherScene;
	}
}
