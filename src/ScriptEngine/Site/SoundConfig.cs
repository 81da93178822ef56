namespace ScriptEngine.Site
{
	/// <summary>
	/// Site sound settings; a site sets Instance to its own subclass.
	/// </summary>
	public class SoundConfig
	{
		private static SoundConfig _Instance;
		public static SoundConfig Instance {
			get {
				if (_Instance == null) {
					_Instance = new SoundConfig();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}

		public virtual float DefaultBgmVolume { get { return 1f; } }
		public virtual float DefaultSeVolume { get { return 1f; } }
		public virtual float DefaultVoiceVolume { get { return 1f; } }
	}
}
