namespace ScriptEngine.Site
{
	/// <summary>
	/// Site effect settings; a site sets Instance to its own subclass.
	/// </summary>
	public class EffectConfig
	{
		private static EffectConfig _Instance;
		public static EffectConfig Instance {
			get {
				if (_Instance == null) {
					_Instance = new EffectConfig();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}

		public virtual float Live2DScale { get { return 1f; } }
		public virtual float Live2DVerticalBias { get { return 0f; } }

		/// <summary>
		/// Lip-sync size when no size is set for the model or motion; the same as
		/// CharacterModel's own default.
		/// </summary>
		public virtual float Live2DLipsync { get { return 70f; } }

		/// <summary>
		/// Length of a screen fade, in seconds.
		/// </summary>
		public virtual float FadeSpan { get { return 1f; } }
	}
}
