/*
 * Converts an animation entry to and from a dictionary tagged "animation"; the entry holds a uri,
 * a float time and optional child units. ArticleLive2D derives from it, reuses URI_KEY and
 * overrides Parse, ToHash and IsEquals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ScriptEngine
{
	public class ArticleAnimation : Article
	{
		private const string CLASS_NAME  = "animation";
		/// <summary>
		/// Protected so the derived live2d type can write its uri under the same key.
		/// </summary>
		protected const string URI_KEY      = "uri";
		protected const string TIME_KEY     = "time";
	
		public string Uri {get; set;}
		public float Time {get; set;}

		private static ArticleAnimation _Instance;
		public static ArticleAnimation Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleAnimation();
				}
				return _Instance;
			}
		}
		
		public ArticleAnimation() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticleAnimation a = new ArticleAnimation();
			a.Uri  = Unit.StringParse(d, URI_KEY);
			a.Time = Unit.FloatParse(d, TIME_KEY);
			// Units are optional here. When the key is absent RetrieveUnits is not called, and
			// when the value is not a List<object> the as cast passes null.
			if (d.ContainsKey(UNITS_KEY)) {
				a.RetrieveUnits(d[UNITS_KEY] as List<object>);
			}
			return a;
		}

		public override string ToTitle()
		{
			return "[animation] " + Uri;
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{URI_KEY, Uri},
				{TIME_KEY, Time}
			};
			d.Add(UNITS_KEY, ToChildrenHash());
			
			return d;
		}

		/// <summary>
		/// Compares only Uri and Time. The ArticleLive2D parameter inherits both fields, and
		/// ArticleLive2D overrides this method to compare its own fields instead. A null argument
		/// throws NullReferenceException.
		/// </summary>
		public virtual bool IsEquals(ArticleLive2D a) {
			return Uri == a.Uri && Time == a.Time;
		}

	}
}
