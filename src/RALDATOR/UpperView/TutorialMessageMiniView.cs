/*
 * Shows a small tutorial message at a given position with a freshly spawned character playing a
 * face animation, then waits either for one tap on the screen trigger or for a set time.
 * ShowMessage runs this in the background while ShowMessageAndWait lets the caller's coroutine
 * wait for it; both store the info in a field that the shared inner coroutine reads. The show and
 * hide animations scale the message container in or out over 0.4 seconds.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Quaritro;
using UnityEngine.UI;
using UniRx;
using RALDATOR.Sound;

namespace RALDATOR.UpperView
{
    public class TutorialMessageMiniView : MonoBehaviour, IUpperView
    {
        [Header("Message View")]
        [SerializeField]
        private Text _messageText;
        [SerializeField]
        private RawImage _charaImage;
        [Header("Container")]
        [SerializeField]
        private RectTransform _messageContainer;
        [SerializeField]
        private UniRx.Triggers.ObservableEventTrigger _tapScreenTrigger;
        [SerializeField]
        private GameObject _charaPrefab;
        [SerializeField]
        private Transform _charaRoot;

        /// <summary>
        /// Set just before each run of ShowMessage_Inner, which reads it instead of taking a
        /// parameter.
        /// </summary>
        private TutorialMessageMiniInfo _messageInfo;
        private GameObject _charaInstance;

        private void Draw(TutorialMessageMiniInfo info, CharaSDController.FaceType faceType)
        {
            _messageText.text = info.message;
            // Moves the whole view, not only the message container, to the info's position.
            transform.localPosition = info.position;
            // A null image keeps the texture from the previous message.
            if (info.charaImage != null)
            {
                _charaImage.texture = info.charaImage;
            }
            
            // A new character instance is made on every Draw and the previous one is removed first,
            // so only one stays under _charaRoot.
            if (_charaInstance != null)
            {
                Destroy(_charaInstance);
            }
            var instantiateChara = Instantiate(_charaPrefab, _charaRoot);
            _charaInstance = instantiateChara;
            var sdChara = instantiateChara.GetComponent<CharaSDController>();
            // Only the face is set; pose and body are passed as None.
            sdChara.PlayAnimation(CharaSDController.PoseType.None, CharaSDController.BodyType.None, faceType);
        }

        public void ShowMessage(TutorialMessageMiniInfo messageInfo)
        {
            _messageInfo = messageInfo;
            // Started on this component, so the caller does not wait, and the coroutine stops if
            // this object is deactivated.
            StartCoroutine(ShowMessage_Inner());
        }

        public IEnumerator ShowMessageAndWait(TutorialMessageMiniInfo info)
        {
            _messageInfo = info;
            yield return ShowMessage_Inner();
        }

        private IEnumerator ShowMessage_Inner(CharaSDController.FaceType faceType = CharaSDController.FaceType.Smile)
        {
            _tapScreenTrigger.gameObject.SetActive(true);
            // A wait time of exactly zero means tap to continue; any other value, negative
            // included, takes the timed branch.
            var isTapEnable = _messageInfo.waitTime == 0f;
            
            Draw(_messageInfo, faceType);
            
            if (isTapEnable)
            {
                // First completes after one click, so a single tap ends the wait and the click
                // sound plays once.
                yield return _tapScreenTrigger.OnPointerClickAsObservable().First().ToYieldInstruction();
                SoundManager.SystemSE.Play(SystemSEType.ButtonPositive);
            }
            else
            {
                yield return new WaitForSeconds(_messageInfo.waitTime);
            }
            
            // The trigger is active only while a message is waiting.
            _tapScreenTrigger.gameObject.SetActive(false);
        }

        public IEnumerator PlayShowAnimation()
        {
            _messageContainer.localScale = Vector3.zero;
            _messageContainer.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
            
            // The wait matches the 0.4 second tween so the caller resumes when the pop-in ends.
            yield return new WaitForSeconds(0.4f);
        }

        public IEnumerator PlayHideAnimation()
        {
            _messageContainer.transform.localScale = Vector3.one;
            // InBack pulls slightly outward before shrinking to zero, mirroring the OutBack
            // pop-in.
            _messageContainer.transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack);

            yield return new WaitForSeconds(0.4f);
        }
    }

    /// <summary>
    /// Data for one mini message; the default waitTime of 0 makes the message wait for a tap.
    /// </summary>
    public class TutorialMessageMiniInfo
    {
        public string message;
        public Vector2 position;
        public Texture charaImage;
        public float waitTime;

        public TutorialMessageMiniInfo(string message, Vector2 position, Texture charaImage, float waitTime = 0f)
        {
            this.message = message;
            this.position = position;
            this.charaImage = charaImage;
            this.waitTime = waitTime;
        }
    }
}
