/*
 * Converts a selector entry to and from a dictionary tagged "selector". The entry holds a style, a
 * begin label, a prefab name and child units. GetChoice reads those children by position as
 * ArticleChoice entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ScriptEngine
{
	public class ArticleSelector : Article
	{
		private const string CLASS_NAME = "selector";
		private const string STYLE_KEY  = "style";
		private const string BEGIN_KEY  = "begin";
		private const string PREFAB_KEY  = "prefab";

		public SelectorStyleType Style {get; set;}

		public string BeginLabel {get; set;}

		public string Prefab {get; set;}

		private static ArticleSelector _Instance;
		public static ArticleSelector Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleSelector();
				}
				return _Instance;
			}
		}
		
		public ArticleSelector() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticleSelector a = new ArticleSelector();
			a.Style   = Unit.EnumParse<SelectorStyleType>(d, STYLE_KEY);
			a.BeginLabel   = Unit.StringParse(d, BEGIN_KEY);
			a.Prefab   = Unit.StringParse(d, PREFAB_KEY);

			// Like the image kind, this indexes the units key directly, so a selector dictionary
			// without it throws KeyNotFoundException.
			a.RetrieveUnits(d[UNITS_KEY] as List<object>);
			
			return a;
		}

		public override string ToTitle()
		{
			return "[selector]";
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			d.Add(ARTICLE_KEY, CLASS_NAME);
			// Style is stored as the boxed enum value that EnumParse produced.
			d.Add(STYLE_KEY,   Style);
			d.Add(BEGIN_KEY,   BeginLabel);
			d.Add(PREFAB_KEY,   Prefab);

			d.Add(UNITS_KEY, ToChildrenHash());
			
			return d;
		}

		/// <summary>
		/// Returns null for an index outside 0..Units.Count-1, for example 3 or -1 with three
		/// units. It also returns null for a child that is not an ArticleChoice, since as yields
		/// null.
		/// </summary>
		public  ArticleChoice GetChoice(int index) {
			if (index < 0 || Units.Count <= index) {
				return null;
			}
			return Units[index] as ArticleChoice;
		}
	}
}
