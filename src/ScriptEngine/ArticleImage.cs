/*
 * Converts an image entry to and from a dictionary tagged "image". The entry holds a url, a name,
 * a FarType value under the correct key, and child units. CloneShallow copies the three fields
 * into a new instance without the children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptEngine
{
	public class ArticleImage : Article
	{
		private const string CLASS_NAME   = "image";
		private const string URL_KEY      = "url";
		private const string NAME_KEY     = "name";
		private const string CORRECT_FAR_KEY   = "correct";

		public string Url {get; set;}
		public string Name {get; set;}
		public FarType CorrectFar {get; set;}

		private static ArticleImage _Instance;
		public static ArticleImage Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleImage();
				}
				return _Instance;
			}
		}
		
		public ArticleImage() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticleImage a = new ArticleImage();
			a.Url  = Unit.StringParse(d, URL_KEY);
			a.Name = Unit.StringParse(d, NAME_KEY);
			// EnumParse maps the correct key to FarType. ToHash stores the enum value itself,
			// boxed, not its name.
			a.CorrectFar = Unit.EnumParse<FarType>(d, CORRECT_FAR_KEY);
			// The units key is indexed without a ContainsKey check, so an image dictionary must
			// carry it; a missing key throws KeyNotFoundException inside Parse.
			a.RetrieveUnits(d[UNITS_KEY] as List<object>);

			return a;
		}

		public override string ToTitle()
		{
			return "[image] " + Name;
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{URL_KEY,  Url},
				{NAME_KEY, Name},
				{CORRECT_FAR_KEY, CorrectFar},
			};
			d.Add(UNITS_KEY, ToChildrenHash());

			return d;
		}

		/// <summary>
		/// Copies Url, Name and CorrectFar only, so the new object starts with no child units of
		/// its own.
		/// </summary>
		public ArticleImage CloneShallow() {
			return new ArticleImage() {
				Url   = Url,
				Name  = Name,
				CorrectFar = CorrectFar,
			};
		}
	}
}
