using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// One sheet of a story: its number and its blocks.
	/// </summary>
	public class Sheet : Unit
	{
		public const string CLASS_NAME = "sheet";
		private const string NUMBER_KEY = "number";

		public int Number {get; set;}

		public static Sheet Parse(Dictionary<string, object> d) {
			Sheet s = new Sheet();
			s.Number = IntParse(d, NUMBER_KEY);
			s.RetrieveUnits(d, UNITS_KEY);
			return s;
		}

		public override string ToTitle() {
			// Sheet 3 gives "[sheet] 3".
			return "[sheet] " + Number;
		}

		/// <summary>
		/// Parse does not read ARTICLE_KEY, but this writes it as "sheet" ahead of the number and
		/// children.
		/// </summary>
		public override Dictionary<string, object> ToHash() {
			Dictionary<string, object> d = new Dictionary<string, object>() {
				{ARTICLE_KEY, CLASS_NAME},
				{NUMBER_KEY, Number}
			};
			d.Add(UNITS_KEY, ToChildrenHash());
			return d;
		}
	}
}
