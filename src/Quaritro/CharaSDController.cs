/*
 * Drives a character's body and face Animators from three enum choices, sending a parameter only
 * when a requested value is not None and differs from the cached one. OnEnable clears that cache
 * and replays the last choice, so a reactivated object receives its state again. Two helpers shift
 * the sorting order or set the sorting layer on every SpriteMeshInstance and Renderer beneath it,
 * inactive ones included.
 */
using UnityEngine;

namespace Quaritro
{
    /// <summary>
    /// キャラクターSDのアニメーション制御
    /// </summary>
    public class CharaSDController : MonoBehaviour
    {
        /// <summary>
        /// Stand is 1 and Sit is 2, and the int value goes straight into the body Animator's Pose
        /// parameter.
        /// </summary>
        public enum PoseType : int { None, Stand, Sit = 2 }
        public enum BodyType : int { None, Idle, Talk, Specific }
        /// <summary>
        /// Member names become trigger names, so Smile fires Trigger_Smile on the face Animator.
        /// </summary>
        public enum FaceType : int { None, Basic, Smile, Worry, Impatience, Angry, Surprise, Shy, Specific }

        private Animator _faceAnimator;
        private Animator _bodyAnimator;

        private PoseType _poseType = PoseType.None;
        private BodyType _currentBodyAnimation = BodyType.None;
        private FaceType _currentFaceAnimation = FaceType.None;

        private void Awake()
        {
            _bodyAnimator = GetComponent<Animator>();
            // The body Animator must be on this object and the face Animator on its first child.
            _faceAnimator = transform.GetChild(0).GetComponent<Animator>(); //子階層にあるFaceMesh側が目とか口をつかさどってるので
        }

        // OnEnableの方がシークエンス的にずれずにキャラクターが表示出来るのでアニメーションはこちらで設定するように
        private void OnEnable()
        {
            var currentPose = _poseType;
            var currentBody = _currentBodyAnimation;
            var currentFace = _currentFaceAnimation;

            // PlayAnimation skips values equal to the cache, so clearing it first forces every
            // non-None value to be sent again.
            _poseType = PoseType.None;
            _currentBodyAnimation = BodyType.None;
            _currentFaceAnimation = FaceType.None;

            PlayAnimation(currentPose, currentBody, currentFace);
        }

        /// <summary>
        /// キャラクター表示で参照するアニメーションステートを設定
        /// </summary>
        public void PlayAnimation(PoseType pose, BodyType body, FaceType face)
        {
            if (pose != PoseType.None && pose != _poseType)
            {
                _poseType = pose;
                _bodyAnimator.SetInteger("Pose", (int)_poseType);
            }

            if (body != BodyType.None && body != _currentBodyAnimation)
            {
                _currentBodyAnimation = body;
                _bodyAnimator.SetTrigger("Trigger_" + body.ToString());
                // The face Animator's Talk flag follows the body only when the body value actually
                // changes.
                _faceAnimator.SetBool("Talk", body == BodyType.Talk);
            }

            if (face != FaceType.None && face != _currentFaceAnimation)
            {
                _currentFaceAnimation = face;
                _faceAnimator.SetTrigger("Trigger_" + face.ToString());
            }
        }

        public void AddOrderInLayer(int orderInLayer)
        {
            var spriteMeshInstanceArray = GetComponentsInChildren<Anima2D.SpriteMeshInstance>(true); //非アクティブ含めて取得
            foreach (var spriteMeshInstance in spriteMeshInstanceArray)
            {
                // The shift is relative: an order of 3 with orderInLayer 10 becomes 13, and a
                // second call adds 10 again.
                spriteMeshInstance.sortingOrder += orderInLayer;
            }

            var rendererArray = GetComponentsInChildren<Renderer>(true); //非アクティブ含めて取得
            foreach (var renderer in rendererArray)
            {
                renderer.sortingOrder += orderInLayer;
            }
        }

        public void SetSortingLayer(RALDATOR.UpperView.UpperViewLayer layer)
        {
            var spriteMeshInstanceArray = GetComponentsInChildren<Anima2D.SpriteMeshInstance>(true); //非アクティブ含めて取得
            foreach (var spriteMeshInstance in spriteMeshInstanceArray)
            {
                // Enum member names must match sorting layer names defined in the project.
                spriteMeshInstance.sortingLayerName = layer.ToString();
            }

            var rendererArray = GetComponentsInChildren<Renderer>(true); //非アクティブ含めて取得
            foreach (var renderer in rendererArray)
            {
                renderer.sortingLayerName = layer.ToString();
            }
        }
    }
}
