namespace ScriptEngine
{
	/// <summary>
	/// A file the story uses: its name, its extension without the dot, and its bytes when they
	/// were read.
	/// </summary>
	public class Resource
	{
		public string Name {get; set;}
		public string Ext {get; set;}
		public byte[] Data {get; set;}
	}
}
