/*
 * Loads a Live2D character for the home screen from a Param of file paths. It plays the character
 * through a HomeCharacterModel component added to its own GameObject. Play with null tears
 * everything down. Otherwise LoadModel keeps the loaded model while the .json Uri is unchanged,
 * and rebuilds it through MakeModelJson when the Uri differs; MakeModelJson reads config, model,
 * textures, physics and the idle motion, then calls Init. A given body motion starts at once, and
 * Update waits in the PlayMotion sub-state until it finishes. Body and state part groups are
 * switched by number against the previously applied Param.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Quaritro.Home
{
	public class HomeLive2DPlayer : MonoBehaviour
	{
		public class Param
		{
			public Param() { }
			/// <summary>路径/// </summary>
			public string Uri { get; set; }
			/// <summary>纹理/// </summary>
			public string Texture { get; set; }
			/// <summary>面部表情/// </summary>
			public string FaceMotion { get; set; }
			/// <summary>身体表情/// </summary>
			public string BodyMotion { get; set; }
			/// <summary>闲置/// </summary>
			public string IdleMotion { get; set; }

			public string PartsBodyMode { get; set; }
			public string PartsStateMode { get; set; }
		}

		/// <summary>
		/// Only the PlayMotion state does work in Update; the others only mark progress.
		/// </summary>
		private enum ESubTask
		{
			ESubTaskNone = 0,
			ESubTaskInitModel = 1,
			ESubTaskPlayMotion = 2,
			ESubTaskUpdate = 3,
			ESubTaskNum,
		}
		private ESubTask eSubTask;

		private HomeCharacterModel _Model;
		private int currentId;
		private Vector3 modelPos = Vector3.zero;
		private Vector3 modelScale = Vector3.one;
		private int idleMotionIdx;
		private int currentMotionId;
		private Param _CurrentAnimation;
		private const string IDLE_MOTION = "00_idle.mtn";

		public float CanvasHeight
		{
			get
			{
				return _Model.CanvasHeight;
			}
		}

		public float CanvasWidth
		{
			get
			{
				return _Model.CanvasWidth;
			}
		}
		public bool isIdoling
		{
			get
			{
				return _Model.GetIsIdoling();
			}
		}
		/// <summary>
		/// Taken from the character config at the end of a successful MakeModelJson.
		/// </summary>
		public Rect Layout { get; private set; }

		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
			switch (eSubTask)
			{
				case ESubTask.ESubTaskNone:
					break;
				case ESubTask.ESubTaskInitModel:
					break;
				case ESubTask.ESubTaskPlayMotion:
					SubTaskPlayMotion();
					break;
				case ESubTask.ESubTaskUpdate:
					break;
				default:
					break;
			}
		}

		void LoadModel(Param animation)
		{
			if (animation == null)return;
			if (_Model == null)
			{
				// Created once and reused across loads.
				_Model = gameObject.AddComponent<HomeCharacterModel>();
			}

            if (_CurrentAnimation != null && _CurrentAnimation.Uri != animation.Uri)
            {
                // A new Uri drops the old model, and the cleared _CurrentAnimation makes the part
                // modes below apply from scratch.
                _Model.DestroyModel();
                _CurrentAnimation = null;
            }

            if (_CurrentAnimation == null || _CurrentAnimation.Uri != animation.Uri)
            {
                // On failure no motion or parts are applied and _CurrentAnimation keeps its value.
                if (!MakeModelJson(animation))
                {
                    return;
                }
            }

			var motionFile = animation.BodyMotion;
			if (!string.IsNullOrEmpty(motionFile))
			{

				// A per-motion lip sync size overrides the per-model value set in MakeModelJson;
				// otherwise the global default applies.
				if (global::ScriptEngine.Config.Instance.Live2DLipsyncSizes != null &&
					global::ScriptEngine.Config.Instance.Live2DLipsyncSizes.ContainsKey(motionFile))
				{
					float lipsyncsize = global::ScriptEngine.Config.Instance.Live2DLipsyncSizes[motionFile];
					_Model.LipsyncSize = lipsyncsize;
				}
				else
				{
					_Model.LipsyncSize = global::ScriptEngine.Site.EffectConfig.Instance.Live2DLipsync;
				}
				var motion = SolteDor.VCLocalFileAccess.Read(motionFile);
				// The returned queue id is watched by SubTaskPlayMotion.
				currentMotionId = _Model.AddPlayMotion(motion);
				eSubTask = ESubTask.ESubTaskPlayMotion;
			}
				
			if (_CurrentAnimation == null)
			{
                // On the first load the previous mode is empty, and for body an empty mode maps to
                // number 01.
                SetPartsBodyMode(animation.PartsBodyMode, string.Empty);
                SetPartsStateMode(animation.PartsStateMode, string.Empty);
			}
			else {
				// Only groups whose mode changed are touched; the old number is hidden before the
				// new one is shown.
				if (_CurrentAnimation.PartsBodyMode != animation.PartsBodyMode)
				{
					SetPartsBodyMode(animation.PartsBodyMode, _CurrentAnimation.PartsBodyMode);
				}

				if (_CurrentAnimation.PartsStateMode != animation.PartsStateMode)
				{
					SetPartsStateMode(animation.PartsStateMode, _CurrentAnimation.PartsStateMode);
				}
			}
			_CurrentAnimation = animation;
		}

		bool MakeModelJson(Param animation)
		{
			// モデル情報にuri情報がない場合は何もしない
			if (!animation.Uri.EndsWith(".json"))
			{
				return false;
			}
			var jsonByte = SolteDor.VCLocalFileAccess.Read(animation.Uri);
			// Decoded as UTF-8; an empty result is treated as a missing file.
			string json = Encoding.GetEncoding("utf-8").GetString(SolteDor.VCLocalFileAccess.Read(animation.Uri));
			
			if (string.IsNullOrEmpty(json))
			{
				Debug.LogError("Live2D file not found: " + animation.Uri);
				return false;
			}

			// Other files are resolved beside the json; for example, chara/a01/model.json gives
			// chara/a01/.
			var dir = Path.GetDirectoryName(animation.Uri) + "/";
			global::ScriptEngine.CharacterConfigData config = global::ScriptEngine.CharacterConfigData.Load(json);
            
            global::ScriptEngine.Log.Singleton().Info = "[live2d] " + config.GetModelName() + " " + config.GetTextureName(0) +
												"," + animation.IdleMotion + "|" + animation.BodyMotion + "," + animation.FaceMotion;

			var modelName = config.GetModelName();
			if (global::ScriptEngine.Config.Instance.Live2DLipsyncSizes != null &&
				global::ScriptEngine.Config.Instance.Live2DLipsyncSizes.ContainsKey(modelName))
			{
				float lipsyncsize = global::ScriptEngine.Config.Instance.Live2DLipsyncSizes[modelName];
				_Model.LipsyncSize = lipsyncsize;
			}
			else
			{
				_Model.LipsyncSize = global::ScriptEngine.Site.EffectConfig.Instance.Live2DLipsync;
			}

			_Model.SetModel(SolteDor.VCLocalFileAccess.Read(dir + config.GetModelName()));
			// The first two characters of the model name, as the story player sets them.
			_Model.SetModelID(modelName.Substring(0, 2));

			_Model.SetLayer(gameObject.layer);
            
			// Each 1x1 texture is resized by LoadImage, and config order becomes the texture slot
			// index.
			for (int i = 0; i < config.TextureNum; i++)
			{
				Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				tex.LoadImage(SolteDor.VCLocalFileAccess.Read(dir + config.GetTextureName(i)));
				_Model.AddTexture(tex);
			}

			string filename = config.GetPhysicsName();
			if (string.IsNullOrEmpty(filename))
			{
				// With no physics name, the model's name plus _physics.json is read from dir.
				config.SetPhysicsName(config.GetName() + "_physics.json");
			}

			if (!string.IsNullOrEmpty(config.GetPhysicsName()))
			{
				byte[] physics_json_byte = SolteDor.VCLocalFileAccess.Read(dir + config.GetPhysicsName());
				// Physics is applied only when the file could be read.
				if (physics_json_byte != null)
				{
					_Model.SetPhysics (physics_json_byte);
				}
			}

			_Model.SetLipsync(true);
			var IdleMotion = animation.IdleMotion;
			// The only motion added here, so it sits at index 0, which the model's idle playback
			// uses.
			_Model.AddMotion(SolteDor.VCLocalFileAccess.Read(animation.IdleMotion));

            // Must follow every Set and Add call, because Init reads only the data handed over
            // before it.
            _Model.Init();

			Layout = config.GetLayout();
			return true;
		}

		void SubTaskPlayMotion()
		{
			if (!_Model.IsPlayFinishMotion(currentMotionId))
			{
				return;
			}
			// Stays in PlayMotion until the queue no longer holds currentMotionId.
			eSubTask = ESubTask.ESubTaskUpdate;
		}

		public void Play(Param animation, AudioSource playingVoice_ = null)
		{
			if (animation == null)
			{
				DestroyResource();
				eSubTask = ESubTask.ESubTaskNone;
				return;
			}
			// LoadModel moves this to PlayMotion when a body motion is given.
			eSubTask = ESubTask.ESubTaskInitModel;
			LoadModel(animation);
			if (playingVoice_ != null)
			{
				// A null voice keeps any source set earlier.
				_Model.SetPlayingVoice(playingVoice_);
			}
		}
        private void SetPartsBodyMode(string partsBodyMode, string currentPartsBodyMode = "")
        {
			var partsName = "PARTS_01_BODY_MODE";
			if (currentPartsBodyMode != partsBodyMode)
			{
				var currentPartsBodyModeName = GetPartsModeName(currentPartsBodyMode, partsName);
				_Model.SetPartsVisible(currentPartsBodyModeName, false);
				var partsBodyModeName = GetPartsModeName(partsBodyMode, partsName);
				_Model.SetPartsVisible(partsBodyModeName, true);
			}
		}

		private void SetPartsStateMode(string partsStateMode, string currentPartsStateMode = "")
		{
			var partsName = "PARTS_01_STATE_MODE";
			if (currentPartsStateMode != partsStateMode)
			{
				var currentPartsStateModeName = GetPartsModeName(currentPartsStateMode, partsName);
				_Model.SetPartsVisible(currentPartsStateModeName, false);
				// An empty new state only hides the previous one, whereas body maps an empty mode
				// to 01.
				if (!string.IsNullOrEmpty(partsStateMode))
				{
					var partsStateModeName = GetPartsModeName(partsStateMode, partsName);
					_Model.SetPartsVisible(partsStateModeName, true);
				}
			}
		}

		private void SetPartsTranceMode(string partsTranceMode, string currentPartsTranceMode = "")
		{
			var partsName = "PARTS_01_TRANCE_MODE";
			if (currentPartsTranceMode != partsTranceMode)
			{
				var currentPartsTranceModeName = GetPartsModeName(currentPartsTranceMode, partsName);
				_Model.SetPartsVisible(currentPartsTranceModeName, false);
				if (!string.IsNullOrEmpty(partsTranceMode))
				{
					var partsTranceModeName = GetPartsModeName(partsTranceMode, partsName);
					_Model.SetPartsVisible(partsTranceModeName, true);
				}
			}
		}

		private string GetPartsModeName(string partsMode, string partsName)
		{
			// Builds the part ID from the group prefix: empty gives 01, "3" gives 03, and "12"
			// stays 12.
			if (string.IsNullOrEmpty(partsMode))
			{
				return partsName + "01";
			}
			var partsModeNum = partsMode.Length;
			if (partsModeNum == 1)
			{
				return partsName + "0" + partsMode;
			}
			return partsName + partsMode;
		}

		public void DestroyResource()
		{
			// Position, scale and current Param are reset so the next Play reloads from scratch.
			if (_Model != null) _Model.DestroyModel();
			modelPos = Vector3.zero;
			modelScale = Vector3.one;
			_CurrentAnimation = null;
		}
	}
}
