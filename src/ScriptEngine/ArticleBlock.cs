/*
 * Converts a labelled block, a label plus child units, to and from a dictionary tagged "block".
 * ArticlePiece derives from it and reuses LABEL_KEY and Label.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
	public class ArticleBlock : Article
	{
		private const string CLASS_NAME = "block";
		protected const string LABEL_KEY = "label";
		
		public string Label {get; set;}
		
		private static ArticleBlock _Instance;
		public static ArticleBlock Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleBlock();
				}
				return _Instance;
			}
		}
		
		public ArticleBlock() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
		
			ArticleBlock a = new ArticleBlock();
			a.Label = Unit.StringParse(d, LABEL_KEY);
			// Passes the whole dictionary and the key name to a RetrieveUnits overload instead of
			// extracting the list here.
			a.RetrieveUnits(d, UNITS_KEY);
			return a;
		}

		public override string ToTitle()
		{
			return "[block] " + Label;
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{LABEL_KEY, Label}
			};
			// The children are always written under the units key, next to the tag and the label.
			d.Add(UNITS_KEY, ToChildrenHash());
			
			return d;
		}
	}
}
