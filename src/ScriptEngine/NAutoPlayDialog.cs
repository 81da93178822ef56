namespace ScriptEngine
{
	/// <summary>
	/// The dialog shown when a page is fully shown, with the way the text goes on.
	/// </summary>
	public class NAutoPlayDialog : NDialog<NAutoPlayDialog>
	{
		public TextProgress Progress {get; private set;}

		public void Show(TextProgress progress) {
			Progress = progress;
			Show();
		}
	}
}
