/*
 * Converts a choice entry to and from a dictionary tagged "choice". The entry holds text, image,
 * particle, point, target sheet, next sheet and target label. Parse also rejects entries that have
 * no text, and ToHash writes every field back under its key. Choices carry no child units.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptEngine
{
	public class ArticleChoice : Article
	{
		private const string CLASS_NAME  = "choice";
		private const string TEXT_KEY    = "text";
		private const string IMAGE_KEY   = "image";
		private const string PARTICLE_KEY = "particle";
		private const string POINT_KEY = "point";
		private const string SHEET_KEY   = "to_sheet";
		private const string NEXT_SHEET_KEY = "to_next_sheet";
		private const string LABEL_KEY   = "to_label";
		
		public string Text {get; set;}
		public string Image {get; set;}
		public string Particle {get; set;}
		public int Point {get; set;}
		public int ToSheet {get; set;}
		public int ToNextSheet {get; set;}
		public string ToLabel {get; set;}
		private static ArticleChoice _Instance;
		public static ArticleChoice Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleChoice();
				}
				return _Instance;
			}
		}
		
		public ArticleChoice() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			// Text is the one required field: a choice tag with no text key yields null. The other
			// keys may be absent and are handed as they are to Unit's parsers.
			if (!d.ContainsKey(TEXT_KEY)) {
				return null;
			}
		
			return new ArticleChoice() {
				Text  = Unit.StringParse(d, TEXT_KEY),
				Image = Unit.StringParse(d, IMAGE_KEY),
				Particle = Unit.StringParse(d, PARTICLE_KEY),
				Point = Unit.IntParse(d, POINT_KEY),
				ToSheet   = Unit.IntParse(d, SHEET_KEY),
				ToLabel   = Unit.StringParse(d, LABEL_KEY),  
				ToNextSheet = Unit.IntParse(d, NEXT_SHEET_KEY)
			};
		}

		public override string ToTitle()
		{
			return "[choice] " + Text;
		}

		public override Dictionary<string, object> ToHash()
		{
			// Built with Add, so each key appears exactly once. Null strings are stored as null
			// values instead of being left out, unlike ArticleLive2D.
			Dictionary<string, object> d = new Dictionary<string, object>();
			d.Add(ARTICLE_KEY, CLASS_NAME);
			d.Add(TEXT_KEY, Text);
			d.Add(IMAGE_KEY, Image);
			d.Add(PARTICLE_KEY, Particle);
			d.Add(POINT_KEY, Point);
			d.Add(SHEET_KEY, ToSheet);
			d.Add(LABEL_KEY, ToLabel); 
			d.Add(NEXT_SHEET_KEY, ToNextSheet);
			return d;
		}
	}
}
