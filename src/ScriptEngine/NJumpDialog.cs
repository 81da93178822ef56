namespace ScriptEngine
{
	/// <summary>
	/// The dialog for jumping within the story.
	/// </summary>
	public class NJumpDialog : NDialog<NJumpDialog>
	{
	}
}
