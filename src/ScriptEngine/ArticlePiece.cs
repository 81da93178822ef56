/*
 * Mirrors ArticleBlock under the tag "piece". It keeps the same Label and units handling but has
 * its own Parse, ToTitle and ToHash, so the tag it reads and writes differs.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
	public class ArticlePiece : ArticleBlock
	{
		/// <summary>
		/// Private and separate from ArticleBlock's constant, so each class checks its own tag.
		/// </summary>
		private const string CLASS_NAME = "piece";
		
		private static ArticlePiece _Instance;
		public static ArticlePiece Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticlePiece();
				}
				return _Instance;
			}
		}
		
		public ArticlePiece() {
		}
		
		/// <summary>
		/// A "block" dictionary returns null here because only the "piece" tag is accepted. The
		/// object built is an ArticlePiece.
		/// </summary>
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticlePiece a = new ArticlePiece();
			a.Label = Unit.StringParse(d, LABEL_KEY);
			a.RetrieveUnits(d, UNITS_KEY);
			return a;
		}

		public override string ToTitle()
		{
			return "[piece] " + Label;
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{LABEL_KEY, Label}
			};
			d.Add(UNITS_KEY, ToChildrenHash());
			
			return d;
		}
	}
}
