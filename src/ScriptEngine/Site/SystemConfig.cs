namespace ScriptEngine.Site
{
	/// <summary>
	/// Site-wide system settings; a site sets Instance to its own subclass.
	/// </summary>
	public class SystemConfig
	{
		private static SystemConfig _Instance;
		public static SystemConfig Instance {
			get {
				// The default is made on first read only if no site has set one. Setting null
				// brings back a new default on the next read.
				if (_Instance == null) {
					_Instance = new SystemConfig();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}

		/// <summary>
		/// The defaults are Japanese, byte scripts, no Live2D, a sliding menu, a hidden menu button
		/// and no resource tags.
		/// </summary>
		public virtual Language Language { get { return Language.JAPANESE; } }
		public virtual ScriptFileFormat ScriptFileFormat { get { return ScriptFileFormat.BYTES; } }
		public virtual Live2DScriptFormat Live2DScriptFormat { get { return Live2DScriptFormat.NOT_USE; } }
		public virtual MenuPattern MenuPattern { get { return MenuPattern.SLIDE; } }
		public virtual bool IsMenuButtonAlwaysShown { get { return false; } }
		public virtual bool IsUseResourceTag { get { return false; } }
	}
}
