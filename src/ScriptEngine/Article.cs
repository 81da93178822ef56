using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// A unit that is shown or played: text, image, sound, Live2D, or a block grouping them.
	/// Each kind keeps a prototype Instance whose Parse reads a dictionary of its own kind and
	/// returns null for any other.
	/// </summary>
	public abstract class Article : Unit
	{
		public abstract Article Parse(Dictionary<string, object> d);
	}
}
