namespace ScriptEngine
{
	/// <summary>
	/// The story's menu dialog.
	/// </summary>
	public class NMenuDialog : NDialog<NMenuDialog>
	{
	}
}
