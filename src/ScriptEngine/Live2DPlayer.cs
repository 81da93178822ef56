/*
 * Turns ArticleLive2D descriptions into a CharacterModel on the same GameObject. Play loads the
 * model through a ResourceManager, reusing it when the Uri is unchanged and rebuilding it
 * otherwise. It then starts the body motion and shows the chosen part variants. Update only acts
 * while a body motion is pending, and _CurrentAnimation holds the last applied description that
 * later calls compare against.
 */
using System;
using UnityEngine;


namespace ScriptEngine
{
    public class Live2DPlayer : MonoBehaviour
    {
        /// <summary>
        /// Only ESubTaskPlayMotion does any work in Update; the other states just record how far
        /// the last Play got.
        /// </summary>
        private enum ESubTask
        {
            ESubTaskNone,
            ESubTaskInitModel,
            ESubTaskPlayMotion,
            ESubTaskUpdate,
            ESubTaskNum,
        }

        private ESubTask eSubTask;

        private CharacterModel _Model;

        private Vector3 modelPos = Vector3.zero;
        private Vector3 modelScale = Vector3.one;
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
        private int currentId = 0;
        private int idleMotionIdx = 0;

        public Rect Layout { get; private set; }

        /// <summary>
        /// Queue id of the body motion started by LoadModel, which SubTaskPlayMotion polls.
        /// </summary>
        private int currentMotionId = 0;
        /// <summary>
        /// Null means no model is loaded, so the next Play loads one and shows the parts from their
        /// defaults.
        /// </summary>
        private ArticleLive2D _CurrentAnimation;

        /// <summary>
        /// Added as the only motion of a moc model, so it becomes motion 0, the one CharacterModel
        /// loops as idle.
        /// </summary>
        private const string IDLE_MOTION = "00_idle.mtn";

        private void Start()
        {
        }

        private void Update()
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

        /// <summary>
        /// A different Uri destroys the current model first, so the staged lists start empty before
        /// the reload.
        /// </summary>
        private void LoadModel(ResourceManager tm, ArticleLive2D animation)
        {
            if (animation == null)
            {
                return;
            }
            if (_Model == null)
            {
                _Model = gameObject.AddComponent<CharacterModel>();
            }
            gameObject.transform.localPosition = modelPos;
            gameObject.transform.localScale = modelScale;

            if (_CurrentAnimation != null && _CurrentAnimation.Uri != animation.Uri)
            {
                _Model.DestroyModel();
                _CurrentAnimation = null;
            }

            // 読み込みが必要ならする
            if (_CurrentAnimation == null || _CurrentAnimation.Uri != animation.Uri)
            {
                // JSON is tried first, then moc; each returns false for the other extension. If
                // neither loads, _CurrentAnimation stays cleared, so the next Play retries.
                if (MakeModelJson(tm, animation) == false
                    && MakeModelMoc(tm, animation) == false)
                {
                    return;
                }
            }
            // メインモーションが違っていたら変更
            string bodyMotion = animation.BodyMotion;
            // The body motion is started only when it differs from the current one, and its lip
            // sync size overrides the per-model size set during loading. An empty body motion
            // leaves the state at ESubTaskInitModel.
            if (_CurrentAnimation == null || _CurrentAnimation.BodyMotion != bodyMotion)
            {
                if (!string.IsNullOrEmpty(bodyMotion))
                {
                    var infos = Config.Instance.Live2DLipsyncSizes;
                    if (infos != null && infos.ContainsKey(bodyMotion))
                    {
                        _Model.LipsyncSize = infos[bodyMotion];
                    }
                    else
                    {
                        _Model.LipsyncSize = Site.EffectConfig.Instance.Live2DLipsync;
                    }

                    currentMotionId = _Model.AddPlayMotion(tm.LoadBytes(bodyMotion));
                    eSubTask = ESubTask.ESubTaskPlayMotion;
                }
            }
            else
            {
                // モーション変更が不要なら
                // もうおしまいにする
                eSubTask = ESubTask.ESubTaskUpdate;
            }

            // After a fresh load Init has hidden all mode parts, so each setter compares against
            // an empty current mode; otherwise only the modes that changed are toggled.
            if (_CurrentAnimation == null)
            {
                SetPartsBodyMode(animation.PartsBodyMode);
                SetPartsStateMode(animation.PartsStateMode);
                SetPartsTranceMode(animation.PartsTranceMode);
            }
            else
            {
                SetPartsBodyMode(animation.PartsBodyMode, _CurrentAnimation.PartsBodyMode);
                SetPartsStateMode(animation.PartsStateMode, _CurrentAnimation.PartsStateMode);
                SetPartsTranceMode(animation.PartsTranceMode, _CurrentAnimation.PartsTranceMode);
            }

            _CurrentAnimation = animation;
        }

        /// <summary>
        /// Handles .moc Uris with one texture and the shared idle motion, and sets no physics or
        /// lip sync.
        /// </summary>
        private bool MakeModelMoc(ResourceManager tm, ArticleLive2D animation)
        {
            if (!animation.Uri.EndsWith(".moc"))
            {
                return false;
            }
            _Model.SetModel(tm.LoadBytes(animation.Uri));
            _Model.SetLayer(gameObject.layer);
            _Model.AddTexture(tm.LoadTexture(animation.Texture));
            _Model.AddMotion(tm.LoadBytes(IDLE_MOTION));
            _Model.Init();
            return true;
        }

        /// <summary>
        /// Returns false for non-JSON Uris or a missing or empty file, and otherwise returns true
        /// once Init has run.
        /// </summary>
        private bool MakeModelJson(ResourceManager tm, ArticleLive2D animation)
        {
            if (!animation.Uri.EndsWith(".json"))
            {
                return false;
            }

            var fileString = tm.LoadText(animation.Uri);
            if (string.IsNullOrEmpty(fileString))
            {
                Debug.LogError("Live2D file not found: " + animation.Uri);
                return false;
            }

            var json = CharacterConfigData.Load(fileString);

            Log.Singleton().Info = "[live2d] "
                + json.GetModelName() + " "
                + json.GetTextureName(0) + "," + json.GetIdolMotion()
                + "|"
                + animation.BodyMotion + "," + animation.FaceMotion;

            var modelName = json.GetModelName();

            var infos = Config.Instance.Live2DLipsyncSizes;
            if (infos != null && infos.ContainsKey(modelName))
            {
                _Model.LipsyncSize = infos[modelName];
            }
            else
            {
                _Model.LipsyncSize = Site.EffectConfig.Instance.Live2DLipsync;
            }

            _Model.SetModel(tm.LoadBytes(modelName));
            // The first two characters of the model file name become the ID that Lipsync matches
            // against voice names, so the name needs at least two characters.
            _Model.SetModelID(modelName.Substring(0, 2));
            _Model.SetLayer(gameObject.layer);

            for (int i = 0; i < json.TextureNum; i++)
            {
                _Model.AddTexture(tm.LoadTexture(json.GetTextureName(i)));
            }

            string physics_json = json.GetPhysicsName();
            // A missing physics name falls back to the JSON's name plus _physics.json, and physics
            // is applied only when its bytes load.
            if (string.IsNullOrEmpty(physics_json))
            {
                json.SetPhysicsName(json.GetName() + "_physics.json");
            }
            if (!string.IsNullOrEmpty(json.GetPhysicsName()))
            {
                byte[] p = tm.LoadBytes(json.GetPhysicsName());
                if (p != null)
                {
                    _Model.SetPhysics(p);
                }
            }
            _Model.SetLipsync(true);

            string mtn_idle = json.GetIdolMotion();
            if (string.IsNullOrEmpty(mtn_idle))
            {
                json.SetIdolMotion(json.GetName() + "_idle.mtn");
            }
            // The idle motion is the only motion added, so it sits at index 0, the motion
            // CharacterModel loops when nothing else plays.
            _Model.AddMotion(tm.LoadBytes(json.GetIdolMotion()));

            _Model.Init();

            Layout = json.GetLayout();
            return true;
        }

        /// <summary>
        /// Called every frame until the motion started by LoadModel finishes, then moves the state
        /// to ESubTaskUpdate.
        /// </summary>
        private void SubTaskPlayMotion()
        {
            if (_Model.IsPlayFinishMotion(currentMotionId) == false)
            {
                return;
            }
            eSubTask = ESubTask.ESubTaskUpdate;
        }

        /// <summary>
        /// A null animation tears the model down and stops polling.
        /// </summary>
        public void Play(ResourceManager tm, ArticleLive2D animation)
        {
            if (animation == null)
            {
                DestroyResource();
                eSubTask = ESubTask.ESubTaskNone;
                return;
            }

            eSubTask = ESubTask.ESubTaskInitModel;
            LoadModel(tm, animation);
        }

        private void SetPartsBodyMode(string partsBodyMode, string currentPartsBodyMode = "")
        {
            const string partsName = "PARTS_01_BODY_MODE";
            // The old variant is hidden before the new one is shown, so when both map to the same
            // ID the part ends up visible. Unlike state and trance modes, an empty body mode still
            // shows variant 01.
            if (currentPartsBodyMode != partsBodyMode)
            {
                _Model.SetPartsVisible(GetPartsModeName(currentPartsBodyMode, partsName), false);
                _Model.SetPartsVisible(GetPartsModeName(partsBodyMode, partsName), true);
            }
        }

        private void SetPartsStateMode(string partsStateMode, string currentPartsStateMode = "")
        {
            const string partsName = "PARTS_01_STATE_MODE";
            if (currentPartsStateMode != partsStateMode)
            {
                _Model.SetPartsVisible(GetPartsModeName(currentPartsStateMode, partsName), false);

                if (!string.IsNullOrEmpty(partsStateMode))
                {
                    _Model.SetPartsVisible(GetPartsModeName(partsStateMode, partsName), true);
                }
            }
        }

        private void SetPartsTranceMode(string partsTranceMode, string currentPartsTranceMode = "")
        {
            const string partsName = "PARTS_01_TRANCE_MODE";
            if (currentPartsTranceMode != partsTranceMode)
            {
                _Model.SetPartsVisible(GetPartsModeName(currentPartsTranceMode, partsName), false);

                if (!string.IsNullOrEmpty(partsTranceMode))
                {
                    _Model.SetPartsVisible(GetPartsModeName(partsTranceMode, partsName), true);
                }
            }
        }

        /// <summary>
        /// An empty or null mode gives suffix 01, a single character is zero-padded ("3" gives
        /// PARTS_01_BODY_MODE03), and longer strings are appended as they are.
        /// </summary>
        private string GetPartsModeName(string partsMode, string partsName)
        {
            if (string.IsNullOrEmpty(partsMode))
            {
                return partsName + "01";
            }
            switch (partsMode.Length)
            {
                case 1:
                    return partsName + "0" + partsMode;
            }
            return partsName + partsMode;
        }

        /// <summary>
        /// Also resets the stored position and scale and forgets the current animation, so the next
        /// Play reloads the model from scratch.
        /// </summary>
        public void DestroyResource()
        {
            if (_Model != null)
            {
                _Model.DestroyModel();
            }
            modelPos = Vector3.zero;
            modelScale = Vector3.one;
            _CurrentAnimation = null;
        }
    }
}
