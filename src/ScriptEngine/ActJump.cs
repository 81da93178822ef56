using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// A jump in the story; END ends it.
	/// </summary>
	public class ActJump : Act
	{
		private const string SWITCH_KEY = "switch";

		public SwitchType Switch {get; set;}

		protected override string ClassName { get { return "act_jump"; } }

		protected override Act Read(Dictionary<string, object> d) {
			return new ActJump() {
				Switch = EnumParse<SwitchType>(d, SWITCH_KEY)
			};
		}

		protected override void Write(Dictionary<string, object> d) {
			// The switch is stored by enum name, so renaming a SwitchType member changes the
			// stored scripts.
			d[SWITCH_KEY] = Switch.ToString();
		}
	}
}
