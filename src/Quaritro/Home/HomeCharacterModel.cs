/*
 * Holds the Live2D resources for one home-screen character and animates it every frame. Callers
 * pass the moc bytes, textures, motions, expressions and physics through the Set and Add methods,
 * then call Init. Init builds the model, the canvas matrix and both motion queues, and marks the
 * model valid; before that, LateUpdate and OnRenderObject do nothing beyond the target point. Each
 * LateUpdate falls back to the idle motion when the body queue is empty and no voice plays, then
 * layers body motion, lip sync, drag-driven angles, expression and physics before updating the
 * model. DestroyModel releases everything so a new model can be loaded.
 */
using UnityEngine;
using live2d;
using live2d.framework;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Home
{
	/// <summary>
	/// Runs OnRenderObject in the editor too, where the not-playing branch updates and draws the
	/// model itself.
	/// </summary>
	[ExecuteInEditMode]
	public class HomeCharacterModel : MonoBehaviour
	{
		live2d.Live2DModelUnity model;
	
		L2DTargetPoint targetPoint = new L2DTargetPoint();
		/// <summary>
		/// Multiplies the smoothed voice volume before the mouth-opening curve is applied in
		/// Lipsync.
		/// </summary>
		public float LipsyncSize;
		L2DPhysics physics = new L2DPhysics();
		MotionQueueManager motionManager;
		MotionQueueManager faceMotionManager;
		List<Live2DMotion> motionList = new List<Live2DMotion>();
		List<AMotion> faceMotionList = new List<AMotion>();
		Matrix4x4 canvasPos;
		List<Texture2D> textureFiles = new List<Texture2D>();
		List<byte[]> motionFiles = new List<byte[]>();
		List<byte[]> faceMotionFiles = new List<byte[]>();
		byte[] mocFile;
		bool lipsyncEnable;
		int motionQueueId;
		int faceMotionQueueId;
		float[] mouthMoveHistory = new float[10];
		bool isValid;
		bool isEnableTargetPoint;
		L2DEyeBlink eyeBlink = new L2DEyeBlink();
		/// <summary>
		/// Never assigned here, so it stays 0 and idle playback uses the first motion added.
		/// </summary>
		int idleMotionIdx;
		string modelID;
		bool isIdoling;
		/// <summary>
		/// Smoothed volume from the previous Lipsync call, blended with each new sample.
		/// </summary>
		float lastVolume;
		AudioSource _playingVoice;
		/// <summary>
		/// Absolute value of the largest sample from the last GetWave call; Lipsync divides loud
		/// values by it.
		/// </summary>
		float _peakWave;
		public float CanvasHeight
		{
			get
			{
				return model.getCanvasHeight();
			}
		}

		public float CanvasWidth
		{
			get
			{
				return model.getCanvasWidth();
			}
		}

		void Start()
		{
		}

		public void SetModel(TextAsset asset)
		{
			if (asset == null)
			{
				return;
			}
			SetModel(asset.bytes);
		}

		public void SetModel(byte[] asset)
		{
			if (asset == null)
			{
				return;
			}
			// Only stored; the model is built from it in Init.
			mocFile = asset;
		}

		public void AddTexture(Texture2D texture)
		{
			if (texture == null)
			{
				return;
			}
			// Add order becomes the texture slot index in Init.
			textureFiles.Add(texture);
		}

		public void AddMotion(TextAsset asset)
		{
			if (asset == null)
			{
				return;
			}
			AddMotion(asset.bytes);
		}

		public void AddMotion(byte[] asset)
		{
			if (asset == null)
			{
				return;
			}
			// Parsed in Init; its index in motionList follows add order, so the first motion added
			// is the idle one.
			motionFiles.Add(asset);
		}

		public int AddPlayMotion(TextAsset asset)
		{
			if (asset == null)
			{
				return 0;
			}
			return AddPlayMotion(asset.bytes);
		}

		public int AddPlayMotion(byte[] asset)
		{
			if (asset == null)
			{
				return 0;
			}
			Live2DMotion livemo = new Live2DMotion();
			livemo = Live2DMotion.loadMotion(asset);
			// Needs the queue created by Init; the returned id is what IsPlayFinishMotion checks,
			// and clearing isIdoling switches LateUpdate to its non-idle parameter order.
			motionQueueId = motionManager.startMotion(livemo, false);
			isIdoling = false;
			return motionQueueId;
		}

		// モーションキューマネージャに登録されているものは再生が終わるとリストから削除される。このメソッドではそのリストに登録されているかを判定する。リストに登録されていないモーションのIDを渡すと再生が終わったとみなされます。:
		public bool IsPlayFinishMotion(int index)
		{
			return motionManager.isFinished(index);
		}

		public void AddFaceMotion(TextAsset asset)
		{
			AddFaceMotion(asset.bytes);
		}

		public void AddFaceMotion(byte[] asset)
		{
			// Only files added before Init are loaded into faceMotionList.
			faceMotionFiles.Add(asset);
		}

		public int AddPlayFaceMotion(TextAsset asset)
		{
			return AddPlayFaceMotion(asset.bytes);
		}

		public int AddPlayFaceMotion(byte[] asset)
		{
			AMotion livemo = L2DExpressionMotion.loadJson(asset);

			faceMotionQueueId = faceMotionManager.startMotion (livemo, false);//モーションキューマネージャにモーションを登録 ロードしたものを引数に渡してください
			return faceMotionQueueId;
		}

		public bool IsPlayFinishFaceMotion(int index)
		{
			return faceMotionManager.isFinished(index);
		}

		public void SetPhysics(TextAsset asset)
		{
			SetPhysics(asset.bytes);
		}

		public void SetPhysics(byte[] asset)
		{
			physics = L2DPhysics.load(asset);
		}

		public int GetFaceMotionCount()
		{
			return faceMotionFiles.Count;
		}

		public int GetMotionCount()
		{
			return motionFiles.Count;
		}

		public void SetLipsync(bool enable)
		{
			lipsyncEnable = enable;
		}

		public void SetEnableTagetPoint(bool target)
		{
			isEnableTargetPoint = target;
		}

		public void SetModelID(string _modelID)
		{
			modelID = _modelID;
		}

		public void SetIdoling(bool _isIdoling)
		{
			isIdoling = _isIdoling;
		}

		public bool GetIsIdoling()
		{
			return isIdoling;
		}

		public bool PlayMotion(int motionIdx, bool loop = false)
		{
			// Starts only when the queue is empty and the index exists, so a running motion is
			// never cut off; index 1 with one loaded motion returns false.
			if (motionManager.isFinished() && motionList.Count > motionIdx)
			{
				motionList[motionIdx].setLoop(loop);
				motionList[motionIdx].setFadeIn(1000);
				motionList[motionIdx].setFadeOut(0);
				motionQueueId = motionManager.startMotion(motionList[motionIdx], false);
				// startMotion returning -1 is reported as false.
				return (motionQueueId == -1 ? false : true);
			}
			return false;
		}

		public void PlayIdleMotion()
		{
			PlayMotion(idleMotionIdx, true);
		}

		public bool PlayFaceMotion(int motionIdx)
		{
			if (faceMotionManager.isFinished() && faceMotionList.Count > motionIdx)
			{
				faceMotionQueueId = faceMotionManager.startMotion(faceMotionList[motionIdx], false);
				return (faceMotionQueueId == -1 ? false : true);
			}
			return false;
		}

		bool IsValid()
		{
			return isValid;
		}

		public void SetLayer(int layer)
		{
			// Does nothing until Init has created the model.
			if (model == null)
			{
				return;
			}

			gameObject.layer = layer;
			model.setRenderMode(1);
			model.setLayer(layer);
		}

		public void SetPartsVisible(string partsName, bool isVisible)
		{
			if (model == null)
			{
				return;
			}
			var param = isVisible ? 1f : 0f;
			// Linear scan by parts ID; only the first match changes, and an unknown name changes
			// nothing.
			var idList = model.getModelImpl().getPartsDataList();
			foreach (var item in idList)
			{
				var itemId = item.getPartsDataID().ToString();
				if (itemId == partsName)
				{
					model.setPartsOpacity(itemId, param);
					break;
				}
			}
		}

		public void InitPartsVisible()
		{
			if (model == null)
			{
				return;
			}
			var idList = model.getModelImpl().getPartsDataList();
			foreach (var item in idList)
			{
				var itemId = item.getPartsDataID().ToString();
				// Hides every part in the three mode groups, so only the parts that
				// HomeLive2DPlayer turns back on are visible.
				if (itemId.StartsWith("PARTS_01_STATE_MODE")
					|| itemId.StartsWith("PARTS_01_BODY_MODE")
					|| itemId.StartsWith("PARTS_01_TRANCE_MODE"))
				{
					model.setPartsOpacity(itemId, 0f);
				}
			}
		}

		// 初期化:
		public void Init()
		{
			if (!global::ScriptEngine.Live2DManager.I.Live2DLibInit)
			{
				global::ScriptEngine.Live2DManager.I.InitLive2D();
			}
			if (mocFile != null)
			{
				model = Live2DModelUnity.loadModel(mocFile);
				// Saving right after load stores the default parameters that loadParam restores
				// during idle frames.
				model.saveParam();

				float modelHeight = model.getCanvasHeight();//モデルの大きさを取り出す
                float modelWidth = model.getCanvasWidth();
                // Centres the width in a square of side height; for example, height 2000 and width
                // 1200 give marginX 400 and an x range of -400 to 1600. Bottom is set to height
                // and top to 0, so y runs downward.
                float marginX = (modelHeight - modelWidth) / 2f;
				canvasPos = Matrix4x4.Ortho(-marginX, modelHeight - marginX, modelHeight, 0, -50f, 50f);

				int num = textureFiles.Count;
				for (int i = 0; i < num; i++)
				{
					model.setTexture(i, textureFiles[i]);
				}
				motionManager = new MotionQueueManager();
				num = motionFiles.Count;
				for (int i = 0; i < num; i++)
				{
					Live2DMotion live = new Live2DMotion();
					live = Live2DMotion.loadMotion(motionFiles[i]);
					motionList.Add(live);
				}

				faceMotionManager = new MotionQueueManager();
				num = faceMotionFiles.Count;
				for (int i = 0; i < num; i++)
				{
					faceMotionList.Add(L2DExpressionMotion.loadJson(faceMotionFiles[i]));
				}
					
				// Set only when moc bytes were given, so every frame method stays idle otherwise.
				isValid = true;
				
				InitPartsVisible();

			}
		}

		void OnRenderObject()
		{
			if (!IsValid ()) {
					return;
			}
			// Draws only for cameras whose GameObject is on this object's layer.
			if (Camera.current.gameObject.layer != gameObject.layer)
			{
				return;
			}
			
			if(!Application.isPlaying)
			{
				model.update ();
				model.draw ();
			} else {
				// In play mode the model parameters were already updated in LateUpdate; this step
				// only places the canvas through the transform.
				model.setMatrix (this.transform.localToWorldMatrix * canvasPos);
				model.draw();
			}
		}

		void LateUpdate()
		{
			UpdateTargetPoint();

			targetPoint.update();

			if (!IsValid())
			{
				return;
			}

			// A playing voice keeps the idle motion from starting even after the body motion ends.
			if (motionManager.isFinished() && !CanGetWaveData())
			{
				PlayIdleMotion();
				isIdoling = true;
			}

			if (isIdoling)
			{
				// During idle, the saved defaults are restored before the eye blink is applied.
				// Otherwise save followed by load leaves the current values untouched.
				model.loadParam();
				model.saveParam();
				eyeBlink.updateParam(model);
			}
			else {
				model.saveParam();
				model.loadParam();
			}

			motionManager.updateParam(model);
			if (lipsyncEnable)
			{
				Lipsync ();
			}
			if (isEnableTargetPoint)
			{
				// The target point lies in -1 to 1. For example, x 0.5 adds 15 to head angle X, 5
				// to body angle X and 0.5 to the eyeballs.
				model.addToParamFloat("PARAM_ANGLE_X", targetPoint.getX() * 30f);
				model.addToParamFloat("PARAM_ANGLE_Y", targetPoint.getY() * 30f);
				model.addToParamFloat("PARAM_BODY_ANGLE_X", targetPoint.getX() * 10f);
				model.addToParamFloat("PARAM_EYE_BALL_X", targetPoint.getX());
				model.addToParamFloat("PARAM_EYE_BALL_Y", targetPoint.getY());
			}
			faceMotionManager.updateParam(model);
			if (physics != null)
			{
				physics.updateParam(model);
			}
			// With a time scale of zero the model is not advanced, which freezes its pose.
			if (Time.timeScale > 0f)
			{
				model.update();
			}
		}

		void UpdateTargetPoint()
		{
			if (!IsValid() || !isEnableTargetPoint)
			{
				return;
			}
			Vector3 mousePos = Input.mousePosition;
			// The press frame itself does nothing. Holding maps the screen to -1 to 1 (x 960 of
			// 1920 gives 0), and releasing recentres the point.
			if (Input.GetMouseButtonDown(0))
			{
			}
			else
			{
				if (Input.GetMouseButton(0))
				{
					targetPoint.Set(mousePos.x / Screen.width * 2f - 1f, mousePos.y / Screen.height * 2f - 1f);
				}
				else
				{
					if (Input.GetMouseButtonUp(0))
					{
						targetPoint.Set(0f, 0f);
					}
				}
			}
		}

		void OnDisable()
		{
			for (int i = 0; i < mouthMoveHistory.Length; i++) {
				mouthMoveHistory[i] = 0f;
			}
		}

		public void DestroyModel()
		{
			isValid = false;
			lipsyncEnable = false;
			faceMotionManager = null;
			motionManager = null;

			if (model != null)
			{
				foreach (var item in textureFiles)
				{
					// Textures are destroyed only when a model had been built; the true argument
					// allows asset destruction.
					DestroyImmediate(item, true);
				}
				model.releaseModel ();
			}
			// Cleared so the next load starts from empty lists.
			motionList.Clear ();
			motionFiles.Clear ();
			faceMotionList.Clear ();
			faceMotionFiles.Clear ();
			textureFiles.Clear ();
			model = null;
			mocFile = null;
		}
		void Lipsync()
		{
			if (CanGetWaveData())
			{
				float wave = GetWave();
				float data = 0;
				// Silence drops quickly with weights 0.2/0.8. A change under 0.2 blends slowly at
				// 0.9/0.1, and a fall over 0.2 uses 0.7/0.3. For example, last 0.5 and wave 0.1
				// give 0.35 + 0.03 = 0.38.
				if (wave < 0.0001f)
				{
					data = lastVolume * 0.2f + wave * 0.8f;
				}
				else {
					if (Mathf.Abs(lastVolume - wave) < 0.2f)
					{
						//差分が一定以下であれば移行を優先
						data = lastVolume * 0.9f + wave * 0.1f;
					}else if((lastVolume - wave) > 0.2f)
					{
						//差分が二割以上なら動きを早める
						data = lastVolume * 0.7f + wave * 0.3f;
					}else {
						data = lastVolume * 0.2f + wave * 0.8f;
					}
				}
				lastVolume = data;
				float volMag = data * LipsyncSize;
				float sine = Mathf.Sin(10 * Time.realtimeSinceStartup);//入力される値がふわふわ変化
				// sine^4 lies in 0 to 1, so this factor wavers between 0.15 and 1.
				float saturate = -0.85f * sine * sine * sine * sine + 1;
				//-0.85x^4 + 1 のグラフ
				volMag *= saturate;//入力が1の時の変化量：少 入力が0の時の変化量:小
				if (volMag > 0.9f)
				{
					volMag /= _peakWave;
				}
				// The power of 0.6 lifts small openings; 0.1 becomes about 0.25.
				volMag = Mathf.Pow(volMag, 0.6f);
				model.setParamFloat("PARAM_MOUTH_OPEN_Y", volMag);
				return;
			}
			// With no playing voice the mouth is closed.
			model.setParamFloat("PARAM_MOUTH_OPEN_Y", 0f);
		}
		public void SetPlayingVoice(AudioSource playingVoice_)
		{
			_playingVoice = playingVoice_;
		}
		public bool CanGetWaveData()
		{
			if (_playingVoice != null && _playingVoice.isPlaying)
				return true;
			return false;
		}
		//データを取得
		public float GetWave()
		{
			//波のデータを格納する配列
			float[] waves = new float[256];

			float wave = 0;


			//ここで実際の値を取得する
			_playingVoice.GetOutputData(waves, 0);
			// Side effect read later by Lipsync.
			_peakWave = Mathf.Abs(waves.Max());
			//取得された値の合計
			foreach (var f in waves)
			{
				wave += Mathf.Abs(f);
			}

			// Mean absolute amplitude of 256 samples from channel 0; a sum of 25.6 gives 0.1.
			return wave / 256;
		}

		//データを取得
		public float GetWaveData()
		{
			return GetWave();
		}
	}
}
