/*
 * Runs the quest play tutorial for two waves: wave index 0 teaches the drag and tap controls,
 * index 3 shows a run of explanatory messages, and any other wave only turns the screen collider
 * off. Both parts call onStart, run under TutorialManager's overlay and message screens, and call
 * onPlay once the tutorial ends. The first part is a small state machine: the coroutine shows a
 * guide, sets _phase to a wait state and blocks until the click listener registered in Awake moves
 * _phase to Progress. realForwardIcon must be set before the first part runs, because the guide
 * hides and re-shows it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using RALDATOR.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Quest
{
    /// <summary>
    /// クエスト チュートリアル演出担当
    /// </summary>
    public class QuestPlayTutorialController : MonoBehaviour
    {
        private enum HeaderType
        {
            None,
            Slide,
            Tap
        }

        private enum Phase
        {
            FirstPart,
            FlickGuideTapWait,
            TapGuideTapWait,
            Progress,
            SecondPart
        }

        // 矢印
        [SerializeField]
        private GameObject _forwardIconLeftRoot;
        [SerializeField]
        private GameObject _buttonGuideRoot;

        // 矢印
        [SerializeField]
        private GameObject _forwardIconLeft;
        // タップガイド
        [SerializeField]
        private GameObject _buttonGuide;

        [SerializeField]
        private Image _guideHand;
        [SerializeField]
        private GraphicCollider _screenCollider;
        [SerializeField]
        private Image _touchScreen;

        [SerializeField]
        private List<GameObject> _tutorialImage;

        private GameObject _realForwardIcon;
        private Dictionary<HeaderType, GameObject> _dicHeaderObjects;

        private Action _onStart;
        private Action _onPlay;
        /// <summary>
        /// The coroutine and the click listener share this; the coroutine only moves past each
        /// WaitWhile after a click changes it.
        /// </summary>
        private Phase _phase;

        private const int FIRST_PART_WAVE_INDEX = 0;
        private const int SECOND_PART_WAVE_INDEX = 3;

        private IEnumerator _firstTutorial;
        private IEnumerator _secondTutorial;

        // インゲームチュートリアルで使用する画像名リストDL用
        private readonly string[] _tutorialCharaImageNames = new string[]
        {
            @"tutorial/chara/tutorial_chara_nn00aa.png",
            @"tutorial/chara/tutorial_chara_nn00ac.png",
            @"tutorial/chara/tutorial_chara_nn00af.png"
        };

        /// <summary>
        /// These are the inner images for the second part's messages 5 and 6; they are also
        /// registered for pre-download below.
        /// </summary>
        private readonly string _tutorialMessageImageName01 = @"tutorial/body/Img_Tutorial_Quest_1.png";
        private readonly string _tutorialMessageImageName02 = @"tutorial/body/Img_Tutorial_Quest_2.png";

        // ▼ プロパティ。
        /// <summary>
        /// フォワードアイコン
        /// </summary>
        public GameObject realForwardIcon { set { _realForwardIcon = value; } }
        /// <summary>
        /// チュートリアル開始
        /// </summary>
        public Action onStart { set { _onStart = value; } }
        /// <summary>
        /// チュートリアル進行
        /// </summary>
        public Action onPlay { set { _onPlay = value; } }

        private void Awake()
        {
            // A click during a wait phase closes the current guide, fades out the touch screen and
            // sets Progress so the waiting coroutine resumes. A click already in Progress turns
            // raycasts off, so later taps no longer reach this collider. FirstPart and SecondPart
            // ignore clicks.
            _screenCollider.AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerClick, _ => {
                switch (_phase)
                {
                    case Phase.FlickGuideTapWait:
                        _phase = Phase.Progress;
                        // The real forward icon, hidden while the flick guide was shown, is
                        // restored here.
                        _realForwardIcon.SetActive(true);
                        _forwardIconLeftRoot.gameObject.SetActive(false);
                        InActiveTouchScreen();
                        break;
                    case Phase.TapGuideTapWait:
                        _phase = Phase.Progress;
                        _buttonGuideRoot.gameObject.SetActive(false);
                        InActiveTouchScreen();
                        break;
                    case Phase.Progress:
                        _screenCollider.raycastTarget = false;
                        break;
                    default:
                        break;
                }
            }
            );

            // HeaderType.None has no entry, which is what lets SetHeaderMessage(None) hide every
            // header.
            _dicHeaderObjects = new Dictionary<HeaderType, GameObject>
            {
                { HeaderType.Slide, _tutorialImage[0] },
                { HeaderType.Tap, _tutorialImage[1] }
            };
        }

        /// <summary>
        /// 事前DLリストに必要なリソースを登録する
        /// </summary>
        public void RegisterDownloadImages()
        {
            // キャラクター画像を登録
            foreach (string imageName in _tutorialCharaImageNames)
            {
                // Every path that GetTutorialMessageInfo later passes to
                // TextureLoader.Default.Load is registered here: the character images and both
                // inner images.
                TextureLoader.Default.RegisterDownloadInfo(imageName, ResourceDownloader.QueueType.Default);
            }

            TextureLoader.Default.RegisterDownloadInfo(_tutorialMessageImageName01, ResourceDownloader.QueueType.Default);
            TextureLoader.Default.RegisterDownloadInfo(_tutorialMessageImageName02, ResourceDownloader.QueueType.Default);
        }

        /// <summary>
        /// チュートリアル演出
        /// </summary>
        /// <returns></returns>
        public IEnumerator PlayTutorial(int waveIndex)
        {
            if (waveIndex == FIRST_PART_WAVE_INDEX)
            {
                // 1WAVE目のチュートリアル
                _screenCollider.raycastTarget = true;
                // raycastTarget was turned on just above so the collider receives the guide taps;
                // each part turns it off again when it finishes.
                _firstTutorial = PlayTutorialFirstPart();
                yield return StartCoroutine(_firstTutorial);
            }
            else if (waveIndex == SECOND_PART_WAVE_INDEX)
            {
                // 4WAVE目のチュートリアル
                _screenCollider.raycastTarget = true;
                _secondTutorial = PlayTutorialSecondPart();
                yield return StartCoroutine(_secondTutorial);
            }
            else
            {
                // Any other wave ends immediately, with the collider no longer catching taps.
                _screenCollider.raycastTarget = false;
            }
        }

        private IEnumerator PlayTutorialFirstPart()
        {
            if (_onStart != null)
                _onStart();
            // チュートリアル開始
            RALDATOR.UpperView.TutorialManager.StartTutorial();
            RALDATOR.UpperView.TutorialManager.ShowOverlay();
            // 少し待つ(オーバーレイ待ち)
            yield return new WaitForSeconds(0.5f);
            // Execution blocks until the player has gone through both messages; the first argument
            // maps to a text key and the second picks the character image.
            yield return TutorialManager.ShowMessageAndWait(
                GetTutorialMessageInfo(1, 1), // テキスト・タイプ1
                GetTutorialMessageInfo(2, 2) // テキスト・タイプ2
                );
            // メッセージを閉じる
            TutorialManager.HideMessage();
            TutorialManager.HideOverlay();
            // 少し待つ（オーバーレイ待ち）
            yield return new WaitForSeconds(0.5f);
            // 指の演出
            yield return DOTween.Sequence()
                .AppendCallback(() => 
                {
                    SetHeaderMessage(HeaderType.Slide);
                    _forwardIconLeftRoot.gameObject.SetActive(true);
                    _realForwardIcon.SetActive(false);
                    // This arrow move loops forever with Restart, jumping back to its start each
                    // second.
                    _forwardIconLeft.transform.DOLocalMove(new Vector3(-220, -154),1f).SetEase(Ease.OutQuad).SetLoops(-1,LoopType.Restart);
                })
                .AppendInterval(1f)
                .OnComplete(() =>
                {
                    // This runs after the 1 s interval, so the arrow is visible for a moment
                    // before taps are accepted; the tap-enabled rect spans x -640 to 640 and y 0
                    // to 720.
                    _touchScreen.gameObject.SetActive(true);
                    _phase = Phase.FlickGuideTapWait;
                    TutorialManager.SetTapEnabledRect(new Rect(new Vector2(-640f, 0f), new Vector2(1280f, 720f)));
                })
                .Play()
                .WaitForCompletion();
            // The coroutine resumes only after the click listener moves _phase from
            // FlickGuideTapWait to Progress.
            yield return new WaitWhile(() => _phase == Phase.FlickGuideTapWait);
            TutorialManager.ClearTapEnabledRect();

            yield return DOTween.Sequence()
                .AppendCallback(() =>
                {
                    SetHeaderMessage(HeaderType.Tap);
                    _buttonGuideRoot.gameObject.SetActive(true);
                    // In this looping guide, the hand slides to Y -140 in 1 s, waits 0.2 s, fades
                    // out in 0.2 s and waits 0.2 s, then the whole 1.6 s cycle restarts without
                    // end.
                    DOTween.Sequence()
                        .Append(_buttonGuide.transform.DOLocalMoveY(-140f,1f).SetEase(Ease.OutQuad))
                        .AppendInterval(0.2f)
                        .Append(_guideHand.DOFade(0f,0.2f))
                        .AppendInterval(0.2f)
                        .Play()
                        .SetEase(Ease.Linear)
                        .SetLoops(-1, LoopType.Restart);
                })
                .AppendInterval(1f)
                .OnComplete(() =>
                {
                    SetHeaderMessage(HeaderType.None);
                    _touchScreen.gameObject.SetActive(true);
                    _phase = Phase.TapGuideTapWait;
                    // This is needed again because the click listener turns raycasts off when a
                    // tap arrives during Progress, which was the phase after the flick step.
                    _screenCollider.raycastTarget = true;
                    TutorialManager.SetTapEnabledRect(new Rect(new Vector2(-640f, 0f), new Vector2(1280f, 720f)));
                })
                .Play()
                .WaitForCompletion();
            // The coroutine resumes after the listener sees a tap in TapGuideTapWait and sets
            // Progress.
            yield return new WaitWhile(() => _phase == Phase.TapGuideTapWait);

            TutorialManager.ShowOverlay();

            yield return TutorialManager.ShowMessageAndWait(
                GetTutorialMessageInfo(3, 2) // テキスト・タイプ2
                );

            // メッセージを閉じる
            TutorialManager.HideMessage();
            TutorialManager.HideOverlay();
            // The phase is set again before EndTutorialAndWait so that any click in the meantime
            // only disables raycasts.
            _phase = Phase.Progress;
            // チュートリアル終了
            yield return TutorialManager.EndTutorialAndWait();

            // The collider is turned off last, then onPlay is called if it is set.
            _screenCollider.raycastTarget = false;
            if (_onPlay != null)
                _onPlay();
        }

        private IEnumerator PlayTutorialSecondPart()
        {
            if (_onStart != null)
                _onStart();
            // チュートリアル開始
            RALDATOR.UpperView.TutorialManager.StartTutorial();
            RALDATOR.UpperView.TutorialManager.ShowOverlay();
            // 少し待つ(オーバーレイ待ち)
            yield return new WaitForSeconds(0.5f);
            // Four messages run in sequence; messages 5 and 6 also carry the inner images
            // registered for pre-download.
            yield return TutorialManager.ShowMessageAndWait(
                GetTutorialMessageInfo(4, 3), // テキスト・タイプ3
                GetTutorialMessageInfo(5, 1, _tutorialMessageImageName01), // テキスト・タイプ1 + チュートリアル説明画像1
                GetTutorialMessageInfo(6, 2, _tutorialMessageImageName02), // テキスト・タイプ2 + チュートリアル説明画像2
                GetTutorialMessageInfo(7, 1) // テキスト・タイプ1
                );

            // メッセージを閉じる
            TutorialManager.HideMessage();
            TutorialManager.HideOverlay();
            // チュートリアル終了
            yield return TutorialManager.EndTutorialAndWait();

            _screenCollider.raycastTarget = false;
            if (_onPlay != null)
                _onPlay();
        }

        private void InActiveTouchScreen()
        {
            // The touch screen fades to alpha 0 over 0.5 s and is deactivated only when the fade
            // completes.
            DOTween.Sequence()
                .Append(_touchScreen.DOFade(0f, 0.5f).SetEase(Ease.InCubic))
                .OnComplete(() =>
                {
                    _touchScreen.gameObject.SetActive(false);
                })
                .Play();
        }

        private TutorialMessageInfo GetTutorialMessageInfo(int messageId, int typeIndex, string innerImage = null)
        {
            // Example: messageId 3 reads the text key tutorial_questplay_message3.
            string message = ExternalTextController.Instance.GetText(string.Format("tutorial_questplay_message{0}", messageId));
            // typeIndex is 1-based: 1 to 3 pick the three character images, and any other value
            // throws IndexOutOfRangeException.
            Texture2D charaImage = TextureLoader.Default.Load(_tutorialCharaImageNames[typeIndex - 1]);

            Texture innerImageTexture = null;
            // A null or empty innerImage leaves the inner texture null.
            if (!string.IsNullOrEmpty(innerImage))
            {
                innerImageTexture = TextureLoader.Default.Load(innerImage);
            }

            return new TutorialMessageInfo(
                message,
                Vector2.zero,
                innerImageTexture,
                charaImage,
                false);
        }

        private void SetHeaderMessage(HeaderType type)
        {
            foreach (KeyValuePair<HeaderType, GameObject> pair in _dicHeaderObjects)
            {
                // Only the header matching type is shown; None turns all of them off.
                bool activeFlag = type == HeaderType.None ? false : pair.Key == type;
                pair.Value.SetActive(activeFlag);
            }
        }
    }
}
