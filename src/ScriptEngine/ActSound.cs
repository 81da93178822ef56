using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// The channel (BGM, SE, VOICE) a sound plays on.
	/// </summary>
	public class ActSound : Act
	{
		private const string SOURCE_KEY = "source";

		public SoundSourceType Source {get; set;}

		protected override string ClassName { get { return "act_sound"; } }

		protected override Act Read(Dictionary<string, object> d) {
			return new ActSound() {
				Source = EnumParse<SoundSourceType>(d, SOURCE_KEY)
			};
		}

		protected override void Write(Dictionary<string, object> d) {
			d[SOURCE_KEY] = Source.ToString();
		}
	}
}
