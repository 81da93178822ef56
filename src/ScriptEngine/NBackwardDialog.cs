namespace ScriptEngine
{
	/// <summary>
	/// The dialog for going back in the story.
	/// </summary>
	public class NBackwardDialog : NDialog<NBackwardDialog>
	{
		public void Show(bool show) {
			if (show) {
				Show();
			} else {
				Hide();
			}
		}
	}
}
