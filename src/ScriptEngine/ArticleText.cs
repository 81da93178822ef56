/*
 * Converts a text entry to and from a dictionary tagged "text". The entry holds a speaker, a
 * message, a voice, a voice time, one option string and child units. CloneShallow copies the five
 * fields into a new instance without the children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptEngine
{
	public class ArticleText : Article
	{
		private const string CLASS_NAME  = "text";
		private const string SPEAKER_KEY = "speaker";
		private const string MESSAGE_KEY = "message";
		private const string VOICE_KEY   = "voice";
		private const string VOICE_TIME  = "v_time";
		private const string OPTION_01   = "option_01";

		public string Speaker {get; set;}
		public string Message {get; set;}
		public string Voice {get; set;}
		public float VoiceTime {get; set;}
		public string Option01 {get; set;}

		private static ArticleText _Instance;
		public static ArticleText Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleText();
				}
				return _Instance;
			}
		}
		
		public ArticleText() {
		}
		
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticleText a = new ArticleText();
			a.Speaker = Unit.StringParse(d, SPEAKER_KEY);
			a.Message = Unit.StringParse(d, MESSAGE_KEY);
			a.Voice   = Unit.StringParse(d, VOICE_KEY);
			// The voice time is read with FloatParse and written back as a float, so ToHash emits
			// a number, not a string.
			a.VoiceTime = Unit.FloatParse(d, VOICE_TIME);
			a.Option01 = Unit.StringParse(d, OPTION_01);
			// The units key is required: it is indexed without a check, so a text dictionary
			// lacking it throws KeyNotFoundException.
			a.RetrieveUnits(d[UNITS_KEY] as List<object>);
			
			return a;
		}

		public override string ToTitle()
		{
			// The title shows the message, not the speaker.
			return "[text] " + Message;
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{SPEAKER_KEY, Speaker},
				{MESSAGE_KEY, Message},
				{VOICE_KEY, Voice},
				{VOICE_TIME, VoiceTime},
				{OPTION_01, Option01}
			};
			d.Add(UNITS_KEY, ToChildrenHash());
			
			return d;
		}

		/// <summary>
		/// Children are not copied, so the clone holds only the five scalar fields.
		/// </summary>
		public ArticleText CloneShallow() {
			return new ArticleText() {
				Speaker    = Speaker,
				Message    = Message,
				Voice      = Voice,
				VoiceTime  = VoiceTime,
				Option01   = Option01,
			};
		}
	}
}
