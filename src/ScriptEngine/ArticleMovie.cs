/*
 * Converts a movie entry, just a name, to and from a dictionary tagged "movie"; no child units are
 * read or written.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ScriptEngine
{
	public class ArticleMovie : Article
	{
		private const string CLASS_NAME  = "movie";
		private const string NAME_KEY    = "name";

		public string Name {get; set;}

		private static ArticleMovie _Instance;
		public static ArticleMovie Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleMovie();
				}
				return _Instance;
			}
		}
		
		public ArticleMovie() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticleMovie a = new ArticleMovie();
			// Any units key in the input is ignored, so the returned movie has no children.
			a.Name = Unit.StringParse(d, NAME_KEY);
			return a;
		}

		public override string ToTitle()
		{
			return "[movie] " + Name;
		}

		/// <summary>
		/// Holds only the tag and the name, so parsing this output gives back the same Name.
		/// </summary>
		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{NAME_KEY, Name},
			};
			return d;
		}

	}
}
