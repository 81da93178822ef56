namespace ScriptEngine
{
	/// <summary>
	/// Play settings the site sends to the engine: which sounds and vibration are on.
	/// </summary>
	public class PlaySetting
	{
		public bool Bgm {get; set;}
		public bool Se {get; set;}
		public bool Voice {get; set;}
		public bool Vibration {get; set;}
	}
}
