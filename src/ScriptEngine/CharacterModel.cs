/*
 * Wraps one Live2D model as a Unity component. Callers first stage model bytes, textures, motion
 * and expression data through the Set and Add methods. Init then builds the model, both motion
 * queues and the motion lists from that staged data, and marks the component valid. Each
 * LateUpdate layers parameters in a fixed order: idle fallback, eye blink, body motion, lip sync,
 * pointer tracking, expression, physics, and finally model.update. OnRenderObject draws the result
 * for cameras on the same layer, and DestroyModel releases everything so a later Init starts from
 * empty lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using live2d;
using live2d.framework;
using Debug = UnityEngine.Debug;


namespace ScriptEngine
{
    /// <summary>
    /// ExecuteInEditMode lets OnRenderObject run outside play mode, where it updates and draws the
    /// model without applying the canvas matrix.
    /// </summary>
    [ExecuteInEditMode]
    public class CharacterModel : MonoBehaviour
    {
        /// <summary>
        /// Null until Init loads the staged bytes, and null again after DestroyModel.
        /// </summary>
        private Live2DModelUnity model;
        /// <summary>
        /// Built by Init from motionFiles in the same order, so PlayMotion indices follow the order
        /// of the AddMotion calls.
        /// </summary>
        private List<Live2DMotion> motionList = new List<Live2DMotion>();
        private List<AMotion> faceMotionList = new List<AMotion>();
        private List<Texture2D> textureFiles = new List<Texture2D>();
        /// <summary>
        /// Staged raw data is read only by Init, so data added after Init is not played until the
        /// model is rebuilt.
        /// </summary>
        private List<byte[]> motionFiles = new List<byte[]>();
        private List<byte[]> faceMotionFiles = new List<byte[]>();

        /// <summary>
        /// Set by UpdateTargetPoint and advanced once per LateUpdate; its X and Y feed the head,
        /// body and eye parameters.
        /// </summary>
        private L2DTargetPoint targetPoint = new L2DTargetPoint();

        /// <summary>
        /// Gain from smoothed voice volume to mouth opening in Lipsync.
        /// </summary>
        public float LipsyncSize = 70.0f;

        /// <summary>
        /// Body motions and expressions run in separate queues, so starting one does not end the
        /// other; both are created in Init and nulled by DestroyModel.
        /// </summary>
        private MotionQueueManager motionManager;
        private MotionQueueManager faceMotionManager;
        private L2DEyeBlink eyeBlink = new L2DEyeBlink();
        private float[] mouthMoveHistory = new float[10];
        private Matrix4x4 canvasPos;
        private L2DPhysics physics = new L2DPhysics();

        private byte[] mocFile;

        private bool lipsyncEnable = false;

        /// <summary>
        /// Queue id of the last started body motion; PlayMotion treats -1 as a failed start.
        /// </summary>
        private int motionQueueId;
        private int faceMotionQueueId;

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

        /// <summary>
        /// Set only at the end of a successful Init and cleared by DestroyModel; LateUpdate and
        /// OnRenderObject do nothing while it is false.
        /// </summary>
        private bool isValid;
        private bool isEnableTargetPoint;
        /// <summary>
        /// Never assigned in this class, so it stays 0 and PlayIdleMotion loops the first motion
        /// added before Init.
        /// </summary>
        private int idleMotionIdx;  //　アイドリング状態を管理
        /// <summary>
        /// Prefix that Lipsync matches against voice sound names; it stays empty unless SetModelID
        /// is called.
        /// </summary>
        private string modelID = "";
        /// <summary>
        /// True selects the idle branch of LateUpdate (parameter reset plus eye blink);
        /// AddPlayMotion clears it.
        /// </summary>
        private bool isIdoling = false;

        /// <summary>
        /// Smoothed volume from the previous Lipsync frame, which the next blend starts from.
        /// </summary>
        private float lastVolume;


        public void SetModel(TextAsset asset)
        {
            if (asset == null)
            {
                return;
            }

            SetModel(asset.bytes);
        }

        /// <summary>
        /// Only stores the bytes for Init; null input keeps any bytes stored earlier.
        /// </summary>
        public void SetModel(byte[] asset)
        {
            if (asset == null)
            {
                return;
            }
            mocFile = asset;
        }

        public void AddTexture(Texture2D texture)
        {
            if (texture == null)
            {
                return;
            }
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

        /// <summary>
        /// Loads a body motion and starts it at once on the queue that Init builds, so Init must
        /// already have run. Returns 0 for null input, and otherwise the queue id to poll with
        /// IsPlayFinishMotion.
        /// </summary>
        public int AddPlayMotion(byte[] asset)
        {
            if (asset == null)
            {
                return 0;
            }
            Live2DMotion motion = new Live2DMotion();
            motion = Live2DMotion.loadMotion(asset);
            motionQueueId = motionManager.startMotion(motion, false);

            // Stops the idle parameter reset and eye blink until the motion ends and LateUpdate
            // falls back to idle again.
            isIdoling = false;
            return motionQueueId;
        }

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
            faceMotionFiles.Add(asset);
        }

        public int AddPlayFaceMotion(TextAsset asset)
        {
            return AddPlayFaceMotion(asset.bytes);
        }

        /// <summary>
        /// Parses expression JSON, starts it on the face queue and returns its id for
        /// IsPlayFinishFaceMotion.
        /// </summary>
        public int AddPlayFaceMotion(byte[] asset)
        {
            AMotion motion = L2DExpressionMotion.loadJson(asset);
            faceMotionQueueId = faceMotionManager.startMotion(motion, false);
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

        /// <summary>
        /// Starts a stored motion only when the body queue is empty and the index is in range;
        /// otherwise it returns false without queuing anything. Both fades are set to 1000 before
        /// every start.
        /// </summary>
        public bool PlayMotion(int motionIdx, bool loop = false)
        {
            if (motionManager.isFinished() && motionList.Count > motionIdx)
            {
                motionList[motionIdx].setLoop(loop);
                motionList[motionIdx].setFadeIn(1000);
                motionList[motionIdx].setFadeOut(1000);
                motionQueueId = motionManager.startMotion(motionList[motionIdx], false);

                return motionQueueId == -1 ? false : true;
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

                return faceMotionQueueId == -1 ? false : true;
            }
            return false;
        }

        private bool IsValid()
        {
            return isValid;
        }

        /// <summary>
        /// Stores the layer on the GameObject, which OnRenderObject compares with the camera layer,
        /// and on the model; it does nothing before Init has built a model.
        /// </summary>
        public void SetLayer(int layer)
        {
            if (model == null)
            {
                return;
            }
            gameObject.layer = layer;
            model.setRenderMode(1);
            model.setLayer(layer);
        }

        /// <summary>
        /// Linear search over the parts: only the first part whose ID matches gets opacity 1 or 0,
        /// and an unknown name changes nothing.
        /// </summary>
        public void SetPartsVisible(string partsName, bool isVisible)
        {
            if (model == null)
            {
                return;
            }
            float opacity = isVisible ? 1.0f : 0.0f;

            var partsList = model.getModelImpl().getPartsDataList();
            foreach (var p in partsList)
            {
                var name = p.getPartsDataID().ToString();
                if (name == partsName)
                {
                    model.setPartsOpacity(name, opacity);
                    return;
                }
            }
        }

        /// <summary>
        /// Hides every part whose ID starts with one of the three mode prefixes, so that callers
        /// can then show one chosen variant of each.
        /// </summary>
        public void InitPartsVisible()
        {
            if (model == null)
            {
                return;
            }
            var partsList = model.getModelImpl().getPartsDataList();
            foreach (var p in partsList)
            {
                var name = p.getPartsDataID().ToString();
                if (name.StartsWith("PARTS_01_STATE_MODE")
                    || name.StartsWith("PARTS_01_BODY_MODE")
                    || name.StartsWith("PARTS_01_TRANCE_MODE"))
                {
                    model.setPartsOpacity(name, 0.0f);
                }
            }
        }

        /// <summary>
        /// Without staged model bytes this does nothing and the component stays invalid, so all
        /// staging must come before this call.
        /// </summary>
        public void Init()
        {
            if (!Live2DManager.I.Live2DLibInit)
            {
                Live2DManager.I.InitLive2D();
            }

            if (mocFile != null)
            {
                model = Live2DModelUnity.loadModel(mocFile);
                model.saveParam();

                // Centres a square view of CanvasHeight by CanvasHeight on the canvas, with Y
                // running downward. For height 2 and width 1, left is -0.5, so X spans -0.5 to
                // 1.5.
                float left = -(CanvasHeight - CanvasWidth) * 0.5f;
                canvasPos = Matrix4x4.Ortho(left, CanvasHeight + left, CanvasHeight, 0, -50.0f, 50.0f);

                int drawCount = textureFiles.Count;
                // Texture slot i gets the i-th texture added, so textures must be added in slot
                // order.
                for (int i = 0; i < drawCount; i++)
                {
                    model.setTexture(i, textureFiles[i]);
                }

                // motion
                motionManager = new MotionQueueManager();
                drawCount = motionFiles.Count;
                for (int i = 0; i < drawCount; i++)
                {
                    Live2DMotion motion = new Live2DMotion();
                    motion = Live2DMotion.loadMotion(motionFiles[i]);
                    motionList.Add(motion);
                }

                // faceMotion
                faceMotionManager = new MotionQueueManager();
                drawCount = faceMotionFiles.Count;
                for (int i = 0; i < drawCount; i++)
                {
                    faceMotionList.Add(L2DExpressionMotion.loadJson(faceMotionFiles[i]));
                }
                isValid = true;

                InitPartsVisible();
            }
        }

        /// <summary>
        /// Runs once per camera render, and only a camera on this object's layer draws the model.
        /// In play mode the object's transform is combined with the canvas projection.
        /// </summary>
        private void OnRenderObject()
        {
            if (!IsValid())
            {
                return;
            }
            if (Camera.current.gameObject.layer != gameObject.layer)
            {
                return;
            }

            bool isPlay = Application.isPlaying;
            if (!isPlay)
            {
                model.update();
                model.draw();
                return;
            }
            model.setMatrix(transform.localToWorldMatrix * canvasPos);
            model.draw();
        }


        /// <summary>
        /// Later steps add to or override the values set by earlier ones, so their order shapes the
        /// pose. model.update runs last; when Time.timeScale is 0 it is skipped, which freezes the
        /// pose.
        /// </summary>
        private void LateUpdate()
        {
            if (!IsValid())
            {
                return;
            }
            UpdateTargetPoint();
            targetPoint.update();
            var audioPlayer = StoryHandler.Singleton().AudioPlayerVoice;

            // When the body motion has ended and there is no voice wave data, the first motion
            // loops as idle.
            if (motionManager.isFinished() && !audioPlayer.CanGetWaveData())
            {
                PlayIdleMotion();
                isIdoling = true;
            }


            // While idling, parameters are restored to the last saved snapshot each frame before
            // eye blink writes over them. Otherwise the current values are saved first, so the
            // load returns them unchanged.
            if (isIdoling)
            {
                model.loadParam();
                model.saveParam();
                eyeBlink.updateParam(model);
            }
            else
            {
                model.saveParam();
                model.loadParam();
            }
            motionManager.updateParam(model);


            if (lipsyncEnable)
            {
                Lipsync();
            }

            if (isEnableTargetPoint)
            {
                // Scaled additions on top of the motion: a target X of 0.5 turns the head by 15,
                // the body by 5 and the eyeballs by 0.5.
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
            if (Time.timeScale > 0.0f)
            {
                model.update();
            }
        }

        /// <summary>
        /// While the left button is held, the mouse position is mapped to -1..1 on each axis from
        /// the bottom-left corner; at three quarters of the width, X is 0.75*2-1 = 0.5. The press
        /// frame leaves the target as it was, and release recentres it.
        /// </summary>
        private void UpdateTargetPoint()
        {
            if (!IsValid() || !(isEnableTargetPoint))
            {
                return;
            }
            Vector3 v = Input.mousePosition;

            if (Input.GetMouseButtonDown(0))
            {
            }
            else if (Input.GetMouseButton(0))
            {
                targetPoint.Set(v.x / (float)Screen.width * 2.0f - 1.0f,
                   v.y / (float)Screen.height * 2.0f - 1.0f);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                targetPoint.Set(0f, 0f);
            }
        }

        private void OnDisable()
        {
            for (int i = 0; i < mouthMoveHistory.Length; i++)
            {
                mouthMoveHistory[i] = 0.0f;
            }
        }

        /// <summary>
        /// Clears isValid first so that rendering and LateUpdate stop. All lists are cleared
        /// because Init appends to motionList, and clearing keeps the idle motion at index 0 after
        /// a rebuild.
        /// </summary>
        public void DestroyModel()
        {
            isValid = false;
            lipsyncEnable = false;
            faceMotionManager = null;
            motionManager = null;
            if (model != null)
            {
                foreach (Texture2D tex in textureFiles)
                {
                    DestroyImmediate(tex, true);
                }
                model.releaseModel();
            }

            motionList.Clear();
            motionFiles.Clear();
            faceMotionList.Clear();
            faceMotionFiles.Clear();
            textureFiles.Clear();
            model = null;
            mocFile = null;
        }

        private void Lipsync()
        {
            var audioPlayer = StoryHandler.Singleton().AudioPlayerVoice;

            var currentSound = audioPlayer.soundName;

            // A non-empty sound name that does not start with v_ or full_v_ plus modelID belongs
            // to another model, so the mouth is left unchanged.
            if (!string.IsNullOrEmpty(currentSound))
            {
                bool isModelSound = false;
                string v = audioPlayer.soundName;
                isModelSound |= v.StartsWith("v_" + modelID);
                isModelSound |= v.StartsWith("full_v_" + modelID);

                if (isModelSound == false)
                {
                    return;
                }
            }

            if (audioPlayer.CanGetWaveData())
            {
                float volume = audioPlayer.GetWaveData();
                float newVolume = 0f;
                // Near silence and sharp rises follow the new value at weight 0.8, changes under
                // 0.2 are smoothed at 0.1, and drops over 0.2 fall at 0.3. For example, last 0.5
                // and volume 0.1 give 0.7*0.5+0.3*0.1 = 0.38.
                if (volume < 0.0001f)
                {
                    newVolume = 0.2f * lastVolume + 0.8f * volume;
                }
                else if (Mathf.Abs(lastVolume - volume) < 0.2f)
                {
                    newVolume = 0.9f * lastVolume + 0.1f * volume;
                }
                else if ((lastVolume - volume) > 0.2f)
                {
                    newVolume = 0.7f * lastVolume + 0.3f * volume;
                }
                else
                {
                    newVolume = 0.2f * lastVolume + 0.8f * volume;
                }

                lastVolume = newVolume;
                var mouthHeight = newVolume * LipsyncSize;

                float sine = Mathf.Sin(10f * Time.realtimeSinceStartup);
                // sin^4 lies between 0 and 1, so this factor swings between 0.15 and 1 and makes
                // the mouth flutter even when the volume is steady.
                float saturate = -0.85f * sine * sine * sine * sine + 1.0f;
                mouthHeight *= saturate;

                if (mouthHeight > 0.9f)
                {
                    mouthHeight /= audioPlayer.GetPeakWaveData();
                }

                // Raising to 0.6 enlarges values below 1 and shrinks values above 1.
                mouthHeight = Mathf.Pow(mouthHeight, 0.6f);

                model.setParamFloat("PARAM_MOUTH_OPEN_Y", mouthHeight);
            }
            else
            {
                model.setParamFloat("PARAM_MOUTH_OPEN_Y", 0f);
            }
        }
    }
}
