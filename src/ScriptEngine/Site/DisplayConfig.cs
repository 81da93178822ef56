using UnityEngine;

namespace ScriptEngine.Site
{
	/// <summary>
	/// Site display settings; a site sets Instance to its own subclass.
	/// </summary>
	public class DisplayConfig
	{
		public enum OrientationType {
			HORIZONTAL,
			VERTICAL
		}

		private static DisplayConfig _Instance;
		public static DisplayConfig Instance {
			get {
				if (_Instance == null) {
					_Instance = new DisplayConfig();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}

		public virtual OrientationType Orientation { get { return OrientationType.HORIZONTAL; } }
		public virtual Config.DisplayFitCode DisplayFit { get { return Config.DisplayFitCode.WIDTH; } }

		/// <summary>
		/// The design resolution; 0 by 0 unless the site gives one.
		/// </summary>
		public virtual Rect BasicSize { get { return new Rect(0, 0, 0, 0); } }
	}
}
