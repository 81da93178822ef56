/*
 * Converts a player entry, which has no fields of its own and only optional child units, to and
 * from a dictionary tagged "player".
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptEngine
{
	public class ArticlePlayer : Article
	{
		private const string CLASS_NAME = "player";
		
		private static ArticlePlayer _Instance;
		public static ArticlePlayer Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticlePlayer();
				}
				return _Instance;
			}
		}
		
		public ArticlePlayer() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticlePlayer a = new ArticlePlayer();
			// Units are optional; without the key the player is returned with no children.
			if (d.ContainsKey(UNITS_KEY)) {
				a.RetrieveUnits(d[UNITS_KEY] as List<object>);
			}
			return a;
		}

		public override string ToTitle()
		{
			return "[player]";
		}

		public override Dictionary<string, object> ToHash()
		{
			// Holds only the tag and the units entry, since there are no other fields.
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
			};
			d.Add(UNITS_KEY, ToChildrenHash());

			return d;
		}
	}
}
