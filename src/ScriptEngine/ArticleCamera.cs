/*
 * Converts a camera entry, which has no fields of its own and only optional child units, to and
 * from a dictionary tagged "camera".
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptEngine
{
	public class ArticleCamera : Article
	{
		private const string CLASS_NAME = "camera";
		
		private static ArticleCamera _Instance;
		public static ArticleCamera Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleCamera();
				}
				return _Instance;
			}
		}
		
		public ArticleCamera() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticleCamera a = new ArticleCamera();
			// A missing units key leaves the camera without children instead of failing.
			if (d.ContainsKey(UNITS_KEY)) {
				a.RetrieveUnits(d[UNITS_KEY] as List<object>);
			}
			return a;
		}

		public override string ToTitle()
		{
			// The title is fixed because there is no field to show.
			return "[camera]";
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
			};
			d.Add(UNITS_KEY, ToChildrenHash());

			return d;
		}
	}
}
