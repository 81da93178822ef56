/*
 * Reads and writes a full-screen camera effect act, keeping its effect type under the "camera"
 * key.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// A camera effect (fade, flash, ...) over the whole screen.
	/// </summary>
	public class ActEffect : Act
	{
		private const string CAMERA_KEY = "camera";

		public CameraEffectType Camera {get; set;}

		protected override string ClassName { get { return "act_effect"; } }

		protected override Act Read(Dictionary<string, object> d) {
			return new ActEffect() {
				Camera = EnumParse<CameraEffectType>(d, CAMERA_KEY)
			};
		}

		protected override void Write(Dictionary<string, object> d) {
			// The effect is stored as the enum's name, the text that EnumParse reads back in Read.
			d[CAMERA_KEY] = Camera.ToString();
		}
	}
}
