namespace ScriptEngine
{
	/// <summary>
	/// Where to go when the story ends.
	/// </summary>
	public class FinishSetting
	{
		public FinishDestination Destination {get; set;}
	}
}
