using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ScriptEngine
{
	/// <summary>
	/// A change over time given as a list of step values, written as "v0,v1,...".
	/// </summary>
	public abstract class ActSequence : Act
	{
		private const string STEPS_KEY = "steps";

		private List<float> _Steps = new List<float>();
		public List<float> Steps {
			get { return _Steps; }
		}

		public float Average() {
			return _Steps.Count == 0 ? 0f : _Steps.Average();
		}

		/// <summary>
		/// The value the fixed placement gives as the first step.
		/// </summary>
		protected abstract float StartOf(ActFix fix);

		/// <summary>
		/// Starts the sequence from the fixed placement. Returns this sequence when it then
		/// changes anything, or null when every step is the same value (nothing moves).
		/// </summary>
		public Act AssignFix(ActFix fix) {
			_Steps.Insert(0, StartOf(fix));
			return _Steps.Distinct().Count() > 1 ? this : null;
		}

		protected void ReadSteps(Dictionary<string, object> d) {
			string s = StringParse(d, STEPS_KEY);
			if (string.IsNullOrEmpty(s)) {
				return;
			}
			foreach (string v in s.Split(',')) {
				float f;
				if (float.TryParse(v.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f)) {
					_Steps.Add(f);
				}
			}
		}

		protected override void Write(Dictionary<string, object> d) {
			d[STEPS_KEY] = string.Join(",", _Steps.Select(f => f.ToString(CultureInfo.InvariantCulture)));
		}
	}
}
