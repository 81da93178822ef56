using System;
using System.Collections.Generic;
using System.Globalization;

namespace ScriptEngine
{
	/// <summary>
	/// One node of a story: an article (what is shown or played) or an act (how it is shown),
	/// with its child units. A node is read from and written to a dictionary whose ARTICLE_KEY
	/// entry names its kind and whose UNITS_KEY entry lists its children.
	/// </summary>
	public abstract class Unit
	{
		public const string ARTICLE_KEY = "article";
		public const string UNITS_KEY   = "units";
		protected const string GROUP_KEY = "group";

		public string Group {get; set;}

		private List<Unit> _Units = new List<Unit>();
		public List<Unit> Units {
			get { return _Units; }
		}

		/// <summary>
		/// The kinds a child dictionary can be read as; the first parser that does not return
		/// null wins.
		/// </summary>
		private static readonly List<Func<Dictionary<string, object>, Unit>> Parsers = new List<Func<Dictionary<string, object>, Unit>>() {
			d => ArticleBlock.Instance.Parse(d),
			d => ArticlePiece.Instance.Parse(d),
			d => ArticleText.Instance.Parse(d),
			d => ArticleImage.Instance.Parse(d),
			d => ArticleSound.Instance.Parse(d),
			d => ArticleLive2D.Instance.Parse(d),
			d => ArticleAnimation.Instance.Parse(d),
			d => ArticleMovie.Instance.Parse(d),
			d => ArticlePrefab.Instance.Parse(d),
			d => ArticleSelector.Instance.Parse(d),
			d => ArticleChoice.Instance.Parse(d),
			d => ArticleCamera.Instance.Parse(d),
			d => ArticlePlayer.Instance.Parse(d),
			d => ArticleAlarm.Instance.Parse(d),
			d => Act.ParseAct(d),
		};

		public abstract string ToTitle();

		public abstract Dictionary<string, object> ToHash();

		public void UnitsAdd(Unit unit) {
			if (unit != null) {
				_Units.Add(unit);
			}
		}

		/// <summary>
		/// The first unit of type T: this unit itself, else the first match depth-first among
		/// the children.
		/// </summary>
		public Unit Search<T>() where T : Unit {
			if (this is T) {
				return this;
			}
			foreach (Unit u in _Units) {
				Unit found = u.Search<T>();
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads each dictionary of the list as a child unit; entries of an unknown kind are
		/// skipped.
		/// </summary>
		public void RetrieveUnits(List<object> list) {
			if (list == null) {
				return;
			}
			foreach (object o in list) {
				Dictionary<string, object> d = o as Dictionary<string, object>;
				if (d == null) {
					continue;
				}
				foreach (Func<Dictionary<string, object>, Unit> parse in Parsers) {
					Unit u = parse(d);
					if (u != null) {
						if (u.Group == null) {
							u.Group = StringParse(d, GROUP_KEY);
						}
						_Units.Add(u);
						break;
					}
				}
			}
		}

		public void RetrieveUnits(Dictionary<string, object> d, string key) {
			if (d == null || !d.ContainsKey(key)) {
				return;
			}
			RetrieveUnits(d[key] as List<object>);
		}

		public List<object> ToChildrenHash() {
			List<object> list = new List<object>();
			foreach (Unit u in _Units) {
				Dictionary<string, object> h = u.ToHash();
				if (u.Group != null && !h.ContainsKey(GROUP_KEY)) {
					h[GROUP_KEY] = u.Group;
				}
				list.Add(h);
			}
			return list;
		}

		// VALUE PARSERS: a missing or unreadable value gives null, 0 or the enum's first member.
		public static string StringParse(Dictionary<string, object> d, string key) {
			if (d == null || !d.ContainsKey(key) || d[key] == null) {
				return null;
			}
			return Convert.ToString(d[key], CultureInfo.InvariantCulture);
		}

		public static int IntParse(Dictionary<string, object> d, string key) {
			string s = StringParse(d, key);
			int v;
			return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		public static float FloatParse(Dictionary<string, object> d, string key) {
			string s = StringParse(d, key);
			float v;
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
		}

		/// <summary>
		/// Accepts a member name (any case) or its number.
		/// </summary>
		public static T EnumParse<T>(Dictionary<string, object> d, string key) where T : struct {
			string s = StringParse(d, key);
			T v;
			if (!string.IsNullOrEmpty(s) && Enum.TryParse<T>(s, true, out v)) {
				return v;
			}
			return default(T);
		}
	}
}
