namespace ScriptEngine
{
	/// <summary>
	/// How the text goes on: by hand, automatically forward or back, or skipping.
	/// </summary>
	public class TextProgress
	{
		public TextSpeed Speed {get; set;}

		public TextProgress(TextSpeed speed) {
			Speed = speed;
		}

		public bool IsSkip() {
			return Speed == TextSpeed.SKIP;
		}

		/// <summary>
		/// The auto speeds are AUTO_LOW to AUTO_HIGH.
		/// </summary>
		public bool IsAutoForward() {
			return TextSpeed.AUTO_LOW <= Speed && Speed <= TextSpeed.AUTO_HIGH;
		}

		public bool IsAutoBackward() {
			return Speed == TextSpeed.AUTO_BACK;
		}
	}
}
