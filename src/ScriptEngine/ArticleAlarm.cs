/*
 * Maps an alarm entry between a string-keyed dictionary and an object with Service and Uri
 * strings: Parse builds a new instance from a dictionary tagged "alarm", ToHash writes the same
 * three keys back, and the static Instance is created lazily on first access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptEngine
{
	public class ArticleAlarm : Article
	{
		private const string CLASS_NAME  = "alarm";
		private const string SERVICEE_KEY = "service";
		private const string URI_KEY     = "uri";

		public string Service {get; set;}
		public string Uri {get; set;}

		private static ArticleAlarm _Instance;
		public static ArticleAlarm Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleAlarm();
				}
				return _Instance;
			}
		}
		
		public ArticleAlarm() {
		}
		
		/// <summary>
		/// Returns null unless the article key is present and its string form equals "alarm". No
		/// units key is read, so any children in the input are dropped.
		/// </summary>
		public override Article Parse(Dictionary<string, object> d) {
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			return new ArticleAlarm() {
				Service  = Unit.StringParse(d, SERVICEE_KEY),
				Uri = Unit.StringParse(d, URI_KEY)
			};
		}

		public override string ToTitle() {
			return "[alarm] " + Service;
		}

		/// <summary>
		/// The output has no units entry, so parsing it back yields an alarm with only Service and
		/// Uri.
		/// </summary>
		public override Dictionary<string, object> ToHash() {
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{SERVICEE_KEY, Service},
				{URI_KEY, Uri}
			};
			return d;
		}
	}
}
