using UnityEngine;

namespace ScriptEngine.Site
{
	/// <summary>
	/// Site text box settings; a site sets Instance to its own subclass. The base values are
	/// plain defaults (white text, no sizes).
	/// </summary>
	public class TextBoxConfig
	{
		private static TextBoxConfig _Instance;
		public static TextBoxConfig Instance {
			get {
				if (_Instance == null) {
					_Instance = new TextBoxConfig();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}

		public virtual Color TextColor { get { return Color.white; } }
		public virtual Color NameColor { get { return Color.white; } }
		public virtual int FontSize { get { return 0; } }
		public virtual int FontBigSize { get { return 0; } }
		public virtual int NameFontSize { get { return 0; } }
		public virtual float DefaultTextboxAlpha { get { return 1f; } }

		/// <summary>
		/// Auto-play wait per page, in tenths of a second.
		/// </summary>
		public virtual float WaitAutoNormal { get { return 0f; } }
		public virtual float WaitBack { get { return 0f; } }
		public virtual int LineTextCount { get { return 0; } }
		public virtual int TextWidth { get { return 0; } }
		public virtual int TextHeight { get { return 0; } }
		public virtual int LineTextCountBigSize { get { return 0; } }
		public virtual int TextWidthBigSize { get { return 0; } }
		public virtual int TextHeightBigSize { get { return 0; } }
	}
}
