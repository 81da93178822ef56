using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ScriptEngine
{
	/// <summary>
	/// Reads a story written as XML. The root element holds sheet elements; every other element
	/// is a unit named by its kind (block, piece, text, image, sound, live2d, movie, ...; acts as
	/// act_fix, act_sound, ...), its attributes are the unit's keys and its child elements are
	/// its units:
	/// &lt;story&gt;&lt;sheet number="1"&gt;&lt;block label="s1.t1"&gt;
	///   &lt;image name="bg.png"&gt;&lt;act_fix far="BACKGROUND"/&gt;&lt;/image&gt;
	///   &lt;piece label="s1.t1.l1"&gt;&lt;text speaker="A" message="..." voice="v_01.mp3"/&gt;&lt;/piece&gt;
	/// &lt;/block&gt;&lt;/sheet&gt;&lt;/story&gt;
	/// </summary>
	public class Loader
	{
		private const string SRC_KEY = "src";

		private ResourceManager _Resources;
		private Config _Config;

		public Loader(ResourceManager resources, Config config) {
			_Resources = resources;
			_Config = config;
		}

		/// <summary>
		/// The story, or null when the bytes are not a readable XML story.
		/// </summary>
		public StoryBody Load(byte[] bytes) {
			XmlDocument doc = Read(bytes);
			if (doc == null) {
				return null;
			}
			StoryBody body = new StoryBody();
			foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
				XmlElement e = node as XmlElement;
				if (e != null && e.Name == Sheet.CLASS_NAME) {
					body.AddSheet(Sheet.Parse(ToHash(e)));
				}
			}
			return body;
		}

		/// <summary>
		/// The files the story uses, by kind: background, character (other images), bgm, se,
		/// voice, movie, other_image (choice images), other_sound (sounds with no channel),
		/// live2d (motion files), live2duri (model files) and src (every src attribute). Each
		/// list keeps the order of first use, without repeats.
		/// </summary>
		public Dictionary<string, List<string>> GetUseImageList(byte[] bytes) {
			Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
			XmlDocument doc = Read(bytes);
			if (doc == null) {
				return dict;
			}
			foreach (XmlAttribute a in doc.SelectNodes("//@" + SRC_KEY)) {
				Add(dict, SRC_KEY, a.Value);
			}
			StoryBody body = Load(bytes);
			foreach (Sheet sheet in body.Sheets) {
				Collect(dict, sheet);
			}
			return dict;
		}

		private void Collect(Dictionary<string, List<string>> dict, Unit unit) {
			if (unit is ArticleImage) {
				ArticleImage image = (ArticleImage)unit;
				ActFix fix = image.Search<ActFix>() as ActFix;
				bool background = image.CorrectFar == FarType.BACKGROUND || (fix != null && fix.Far == FarType.BACKGROUND);
				Add(dict, background ? "background" : "character", image.Name ?? image.Url);
			} else if (unit is ArticleSound) {
				ArticleSound sound = (ArticleSound)unit;
				ActSound act = sound.Search<ActSound>() as ActSound;
				string kind = "other_sound";
				if (act != null) {
					kind = act.Source == SoundSourceType.BGM ? "bgm" : act.Source == SoundSourceType.SE ? "se" : "voice";
				}
				Add(dict, kind, sound.Name ?? sound.Url);
			} else if (unit is ArticleText) {
				Add(dict, "voice", ((ArticleText)unit).Voice);
			} else if (unit is ArticleMovie) {
				Add(dict, "movie", ((ArticleMovie)unit).Name);
			} else if (unit is ArticleChoice) {
				Add(dict, "other_image", ((ArticleChoice)unit).Image);
			} else if (unit is ArticleLive2D) {
				ArticleLive2D live2d = (ArticleLive2D)unit;
				Add(dict, "live2duri", live2d.Uri);
				Add(dict, "live2d", live2d.BodyMotion);
				Add(dict, "live2d", live2d.FaceMotion);
			}
			foreach (Unit u in unit.Units) {
				Collect(dict, u);
			}
		}

		private static void Add(Dictionary<string, List<string>> dict, string kind, string name) {
			if (string.IsNullOrEmpty(name)) {
				return;
			}
			List<string> list;
			if (!dict.TryGetValue(kind, out list)) {
				list = new List<string>();
				dict.Add(kind, list);
			}
			if (!list.Contains(name)) {
				list.Add(name);
			}
		}

		private XmlDocument Read(byte[] bytes) {
			if (bytes == null) {
				return null;
			}
			try {
				XmlDocument doc = new XmlDocument();
				using (MemoryStream stream = new MemoryStream(bytes)) {
					doc.Load(stream);
				}
				return doc.DocumentElement == null ? null : doc;
			} catch (Exception e) {
				Log.Singleton().Error = "Loader.Read(): err=" + e.Message;
				return null;
			}
		}

		/// <summary>
		/// An element as a unit dictionary: its name under ARTICLE_KEY, its attributes, and its
		/// child elements under UNITS_KEY.
		/// </summary>
		private static Dictionary<string, object> ToHash(XmlElement e) {
			Dictionary<string, object> d = new Dictionary<string, object>();
			d[Unit.ARTICLE_KEY] = e.Name;
			foreach (XmlAttribute a in e.Attributes) {
				d[a.Name] = a.Value;
			}
			List<object> units = new List<object>();
			foreach (XmlNode node in e.ChildNodes) {
				XmlElement child = node as XmlElement;
				if (child != null) {
					units.Add(ToHash(child));
				}
			}
			d[Unit.UNITS_KEY] = units;
			return d;
		}
	}
}
