using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// A unit that says how its article is shown or played (layer, motion, sound channel,
	/// camera effect, waits). Its kind is written under ARTICLE_KEY with an "act_" prefix, so it
	/// never reads as an article.
	/// </summary>
	public abstract class Act : Unit
	{
		private static readonly List<Act> Kinds = new List<Act>() {
			new ActFix(),
			new ActMoveSequence(),
			new ActScaleSequence(),
			new ActTextBalloon(),
			new ActJump(),
			new ActSound(),
			new ActEffect(),
			new ActSleep(),
			new ActPlayerOrder(),
		};

		protected abstract string ClassName {get;}

		/// <summary>
		/// Reads the act's own values from a dictionary of its kind.
		/// </summary>
		protected abstract Act Read(Dictionary<string, object> d);

		protected abstract void Write(Dictionary<string, object> d);

		public static Act ParseAct(Dictionary<string, object> d) {
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY] == null) {
				return null;
			}
			string kind = d[ARTICLE_KEY].ToString();
			foreach (Act a in Kinds) {
				if (a.ClassName == kind) {
					Act act = a.Read(d);
					act.RetrieveUnits(d, UNITS_KEY);
					return act;
				}
			}
			return null;
		}

		public override string ToTitle() {
			return "[" + ClassName + "]";
		}

		public override Dictionary<string, object> ToHash() {
			Dictionary<string, object> d = new Dictionary<string, object>() {
				{ARTICLE_KEY, ClassName}
			};
			Write(d);
			if (Units.Count > 0) {
				d.Add(UNITS_KEY, ToChildrenHash());
			}
			return d;
		}
	}
}
