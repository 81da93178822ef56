using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// The side the text balloon points to.
	/// </summary>
	public class ActTextBalloon : Act
	{
		private const string ORIENTATION_KEY = "orientation";

		public BalloonOrientationType Orientation {get; set;}

		/// <summary>
		/// The stored name is act_balloon, which does not follow the C# class name.
		/// </summary>
		protected override string ClassName { get { return "act_balloon"; } }

		protected override Act Read(Dictionary<string, object> d) {
			return new ActTextBalloon() {
				Orientation = EnumParse<BalloonOrientationType>(d, ORIENTATION_KEY)
			};
		}

		protected override void Write(Dictionary<string, object> d) {
			// The orientation is stored by enum name.
			d[ORIENTATION_KEY] = Orientation.ToString();
		}
	}
}
