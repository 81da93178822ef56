/*
 * Extends the animation entry to a live2d model. Parse reads a uri, a texture, face and body
 * motions and three parts modes from a dictionary tagged "live2d". ToHash writes back only the
 * fields that are non-null, and IsEquals compares all seven strings. Time from the base type is
 * not read, written or compared here, so a parsed live2d entry keeps the default of zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ScriptEngine
{
	public class ArticleLive2D : ArticleAnimation
	{
		private const string CLASS_NAME  = "live2d";
		private const string TEXTURE_KEY = "texture";
		private const string FACE_MOTION_KEY = "face_motion";
		private const string BODY_MOTION_KEY = "body_motion";
		private const string PARTS_BODY_MODE ="body_mode";
		private const string PARTS_STATE_MODE ="state_mode";
		private const string PARTS_TRANCE_MODE ="trance_mode";

		public string Texture {get; set;}
		public string FaceMotion {get; set;}
		public string BodyMotion {get; set;}

		public string PartsBodyMode {get; set;}
		public string PartsStateMode {get; set;}
		public string PartsTranceMode {get; set;}

		private static ArticleLive2D _Instance;
		public static ArticleLive2D Instance {
			get {
				if (_Instance ==null) {
					_Instance = new ArticleLive2D();
				}
				return _Instance;
			}
		}
		
		public ArticleLive2D() {
		}
		
		/// <summary>
		/// Overrides the animation Parse, so a dictionary tagged "animation" returns null here. A
		/// "live2d" dictionary returns null from the base version.
		/// </summary>
		public override Article Parse(Dictionary<string, object> d)
		{
			if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString()!=CLASS_NAME) {
				return null;
			}
			
			ArticleLive2D a = new ArticleLive2D();
			a.Uri  = Unit.StringParse(d, URI_KEY);
			a.Texture  = Unit.StringParse(d, TEXTURE_KEY);
			a.FaceMotion  = Unit.StringParse(d, FACE_MOTION_KEY);
			a.BodyMotion  = Unit.StringParse(d, BODY_MOTION_KEY);
			a.PartsBodyMode  = Unit.StringParse(d, PARTS_BODY_MODE);
			a.PartsStateMode  = Unit.StringParse(d, PARTS_STATE_MODE);
			a.PartsTranceMode  = Unit.StringParse(d, PARTS_TRANCE_MODE);
			if (d.ContainsKey(UNITS_KEY)) {
					a.RetrieveUnits(d[UNITS_KEY] as List<object>);
			}
			return a;
		}

		public override string ToTitle()
		{
			return "[live2d] " + Uri;
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{ARTICLE_KEY, CLASS_NAME},
				{URI_KEY, Uri},
			};
			// Optional fields are written only when non-null, so absent keys stay absent over a
			// round trip. For example, with only Uri and Texture set, the result holds the
			// article, uri, texture and units keys.
			if (Texture != null) {
				d[TEXTURE_KEY] = Texture;
			}
			if (FaceMotion != null) {
				d[FACE_MOTION_KEY] = FaceMotion;
			}
			if (BodyMotion != null) {
				d[BODY_MOTION_KEY] = BodyMotion;
			}
			if (PartsBodyMode != null) {
				d[PARTS_BODY_MODE] = PartsBodyMode;
			}
			if (PartsStateMode != null) {
				d[PARTS_STATE_MODE] = PartsStateMode;
			}
			if (PartsTranceMode != null) {
				d[PARTS_TRANCE_MODE] = PartsTranceMode;
			}

			d.Add(UNITS_KEY, ToChildrenHash());
			
			return d;
		}
		
		/// <summary>
		/// Ignores Time and the child units. Two models match when all seven strings are equal by
		/// value, and a null field matches only another null.
		/// </summary>
		public override bool IsEquals(ArticleLive2D a) {
			return Uri == a.Uri && Texture == a.Texture && FaceMotion == a.FaceMotion
			&& BodyMotion == a.BodyMotion
			&& PartsBodyMode == a.PartsBodyMode
			&& PartsStateMode == a.PartsStateMode
			&& PartsTranceMode == a.PartsTranceMode;
		}

	}
}
