using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// Scaling: scale factors, starting at the fixed placement's height scale.
	/// </summary>
	public class ActScaleSequence : ActSequence
	{
		protected override string ClassName { get { return "act_scale"; } }

		protected override float StartOf(ActFix fix) {
			return fix.HeightScale;
		}

		protected override Act Read(Dictionary<string, object> d) {
			ActScaleSequence a = new ActScaleSequence();
			a.ReadSteps(d);
			return a;
		}
	}
}
