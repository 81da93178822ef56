/*
 * Converts a sound entry, a url and a name plus optional child units, to and from a dictionary
 * tagged "sound".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ScriptEngine
{
	public class ArticleSound : Article
	{
		private const string CLASS_NAME  = "sound";
		private const string URL_KEY     = "url";
		private const string NAME_KEY    = "name";

		public string Url {get; set;}
		public string Name {get; set;}
		public bool IsLoop {get; set;}

		private static ArticleSound _Instance;
		public static ArticleSound Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleSound();
				}
				return _Instance;
			}
		}
		
		public ArticleSound() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticleSound a = new ArticleSound();
			a.Url  = Unit.StringParse(d, URL_KEY);
			a.Name = Unit.StringParse(d, NAME_KEY);
			// Units are optional; a missing key leaves the sound without children.
			if (d.ContainsKey(UNITS_KEY)) {
				a.RetrieveUnits(d[UNITS_KEY] as List<object>);
			}
			return a;
		}

		public override string ToTitle()
		{
			// The title shows the name, not the url.
			return "[sound] " + Name;
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{URL_KEY,  Url},
				{NAME_KEY, Name},
			};
			d.Add(UNITS_KEY, ToChildrenHash());
			
			return d;
		}
	}
}
