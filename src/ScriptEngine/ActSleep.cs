using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// A wait of Span seconds.
	/// </summary>
	public class ActSleep : Act
	{
		private const string SPAN_KEY = "span";

		public float Span {get; set;}

		protected override string ClassName { get { return "act_sleep"; } }

		protected override Act Read(Dictionary<string, object> d) {
			return new ActSleep() {
				Span = FloatParse(d, SPAN_KEY)
			};
		}

		protected override void Write(Dictionary<string, object> d) {
			// Span is stored as a float number of seconds, so fractions survive.
			d[SPAN_KEY] = Span;
		}
	}
}
