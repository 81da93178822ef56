/*
 * Converts a prefab entry, a uri plus optional child units, to and from a dictionary tagged
 * "prefab".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ScriptEngine
{
	public class ArticlePrefab : Article
	{
		private const string CLASS_NAME  = "prefab";
		/// <summary>
		/// Private to this class. It has the same text as the animation uri key, but the two are
		/// separate constants.
		/// </summary>
		private const string URI_KEY     = "uri";

		public string Uri {get; set;}

		private static ArticlePrefab _Instance;
		public static ArticlePrefab Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticlePrefab();
				}
				return _Instance;
			}
		}
		
		public ArticlePrefab() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticlePrefab a = new ArticlePrefab();
			a.Uri = Unit.StringParse(d, URI_KEY);
			// Units are optional here. When the value is present but not a List<object>, the as
			// cast passes null to RetrieveUnits.
			if (d.ContainsKey(UNITS_KEY)) {
				a.RetrieveUnits(d[UNITS_KEY] as List<object>);
			}
			return a;
		}

		public override string ToTitle()
		{
			return "[prefab] " + Uri;
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{URI_KEY, Uri},
			};
			d.Add(UNITS_KEY, ToChildrenHash());
			
			return d;
		}
	}
}
