namespace ScriptEngine
{
	/// <summary>
	/// The story's option (settings) dialog.
	/// </summary>
	public class NOptionDialog : NDialog<NOptionDialog>
	{
	}
}
