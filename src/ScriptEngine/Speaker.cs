namespace ScriptEngine
{
	/// <summary>
	/// A character who speaks in the story.
	/// </summary>
	public class Speaker
	{
		public string Name {get; set;}
	}
}
