namespace ScriptEngine
{
	/// <summary>
	/// The dialog listing the pages shown so far.
	/// </summary>
	public class NHistoryDialog : NDialog<NHistoryDialog>
	{
	}
}
