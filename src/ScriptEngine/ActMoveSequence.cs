using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// Movement: offsets from the fixed position, starting at 0.
	/// </summary>
	public class ActMoveSequence : ActSequence
	{
		protected override string ClassName { get { return "act_move"; } }

		protected override float StartOf(ActFix fix) {
			return 0f;
		}

		protected override Act Read(Dictionary<string, object> d) {
			ActMoveSequence a = new ActMoveSequence();
			a.ReadSteps(d);
			return a;
		}
	}
}
