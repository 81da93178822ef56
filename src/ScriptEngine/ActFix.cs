using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// Fixed placement: the layer the article is drawn on, its anchor and its scale.
	/// </summary>
	public class ActFix : Act
	{
		private const string FAR_KEY    = "far";
		private const string ORIGIN_KEY = "origin";
		private const string WIDTH_SCALE_KEY  = "width_scale";
		private const string HEIGHT_SCALE_KEY = "height_scale";

		public FarType Far {get; set;}
		public AnchorType Origin {get; set;}
		public float WidthScale {get; set;}
		public float HeightScale {get; set;}

		protected override string ClassName { get { return "act_fix"; } }

		protected override Act Read(Dictionary<string, object> d) {
			return new ActFix() {
				Far = EnumParse<FarType>(d, FAR_KEY),
				Origin = EnumParse<AnchorType>(d, ORIGIN_KEY),
				WidthScale = FloatParse(d, WIDTH_SCALE_KEY),
				HeightScale = FloatParse(d, HEIGHT_SCALE_KEY),
			};
		}

		protected override void Write(Dictionary<string, object> d) {
			// Enums are stored by name and scales as plain floats. Renaming a FarType or
			// AnchorType member changes what gets written.
			d[FAR_KEY] = Far.ToString();
			d[ORIGIN_KEY] = Origin.ToString();
			d[WIDTH_SCALE_KEY] = WidthScale;
			d[HEIGHT_SCALE_KEY] = HeightScale;
		}
	}
}
