/*
 * Drives one numbered tap button in a chain of five. Initialize sets a button's number and then,
 * as a nested coroutine, initializes its neighbour on one side with the next number, so one call
 * for button 1 builds the whole chain 1 to 5, and every later button follows the direction the
 * first one chose. Each button that Initialize sets up passes pointer events to the onTap callback
 * set by its owner. PlayTapCorrectEffect plays the sound, kanji, bloom, line-fill and fade-out
 * sequence for a correctly tapped button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.Sound;

using Random = System.Random;

namespace Quaritro.Battle.Play
{
    public class BattlePlayTapButtonController : MonoBehaviour
    {
        /// <summary> 右回りか左回りか </summary>
        public enum Direction
        {
            /// <summary>
            /// Only the first button of a chain picks a direction; Initialize passes the same value
            /// down to every later button.
            /// </summary>
            ClockWise, CounterClockWise
        }

        //***********************************************************
        // serialize field
        //***********************************************************

        [SerializeField]
        private CanvasGroup _buttonCanvasGroup;

        /// <summary> ボタンの画像 </summary>
        [SerializeField]
        private Image _buttonImage;

        /// <summary> ボタンのベース画像 </summary>
        [SerializeField]
        private Image _buttonBaseImage;

        /// <summary> 右回りボタン </summary>
        [SerializeField]
        private BattlePlayTapButtonController _clockWiseButton;

        /// <summary> 左回りボタン </summary>
        [SerializeField]
        private BattlePlayTapButtonController _counterClockWiseButton;

        /// <summary> 右回りボタンから出てくる線の画像 </summary>
        [SerializeField]
        private Image _lineClockWise;

        /// <summary> 左回りボタンから出てくる線の画像 </summary>
        [SerializeField]
        private Image _lineCounterClockWise;

        /// <summary> 右回りエフェクト </summary>
        [SerializeField]
        private GameObject _lineEffectClockWise;

        /// <summary> 左回りエフェクト </summary>
        [SerializeField]
        private GameObject _lineEffectCounterClockWise;

        /// <summary> ボタンに書かれている番号 </summary>
        [SerializeField]
        private Text _textButtonNumber;

        [SerializeField]
        private GameObject _particleRoot;

        [SerializeField]
        private Image _effLight;

        [SerializeField]
        private RawImage _kanjiNumber;

        /// <summary>
        /// Indexed by button number minus one, so it needs at least five entries.
        /// </summary>
        [SerializeField]
        private List<Texture> _kanjiNumberList;

        [SerializeField]
        private List<RectTransform> _locatorList;

        [SerializeField]
        private Animator _bloomAnim;

        //***********************************************************
        // private field
        //***********************************************************
        /// <summary> ボタンの数 </summary>
        private const int BUTTON_COUNT = 5;

        /// <summary>
        /// Checked for null at each pointer event, so pointer events that arrive before it is set
        /// do nothing.
        /// </summary>
        private Action<int> _onTap;

        /// <summary> 上がってくる線 </summary>
        private Image _lineImageIn;

        /// <summary> 下がってくる線 </summary>
        private Image _lineImageOut;

        /// <summary>
        /// Auto-kill is off for both; _sequence01 is built idle and is started by the first
        /// callback of _sequence02.
        /// </summary>
        private Sequence _sequence01, _sequence02;

        [SerializeField]
        private int _buttonNumber = 1;
        
        //***********************************************************
        // public method
        //***********************************************************

        /// <summary> ボタンの番号 </summary>
        public float buttonNumber { get { return _buttonNumber; } }

        /// <summary> ボタンを押した時のコールバック </summary>
        public Action<int> onTap { set { _onTap = value; } }

        //***********************************************************
        // private method
        //***********************************************************

        /// <summary> コントローラを初期化 </summary>
        public IEnumerator Initialize(int buttonNumber, Direction? direction = null)
        {
            // This stops the recursion: the call for number 6, which button 5 makes on its
            // neighbour, returns before touching that neighbour, so the chain holds exactly five
            // numbers. Button 5 still needs a neighbour reference to make that call.
            if (buttonNumber > BUTTON_COUNT)
            {
                yield break;
            }

            // ボタンの番号を登録
            _buttonNumber = buttonNumber;
            _kanjiNumber.texture = _kanjiNumberList[_buttonNumber - 1];
            _textButtonNumber.text = _buttonNumber.ToString();
            
            // A null direction only comes from the first call in a chain; the recursion always
            // passes one explicitly.
            if (direction == null)
            {
                //ランダムに方向を指定
                direction = RandomDerection();
            }

            // 方向によって適宜ボタンと線を生成または取得する
            switch (direction)
            {
                // Example: if button 1 picks ClockWise, its clockwise neighbour becomes 2, that
                // one's clockwise neighbour becomes 3, and so on up to 5.
                case Direction.ClockWise:
                    // 右回りの次ボタンを生成
                    yield return StartCoroutine(_clockWiseButton.Initialize(_buttonNumber + 1, Direction.ClockWise));
                    // 右回りボタンからの線のFillOriginを変更
                    if (_lineClockWise != null)
                    {
                        _lineClockWise.fillOrigin = (int)Image.OriginHorizontal.Left;
                    }

                    // The line on the chosen side is the incoming line that PlayTapCorrectEffect
                    // fills first; the line on the other side is the outgoing line, handled later
                    // in that sequence.
                    _lineImageIn = _lineClockWise;
                    _lineImageOut = _lineCounterClockWise;

                    break;
                
                case Direction.CounterClockWise:
                    // 左回りの次ボタンを生成
                    yield return StartCoroutine(_counterClockWiseButton.Initialize(_buttonNumber + 1, Direction.CounterClockWise));
                    // 左回りボタンからの線のFillOriginを変更
                    if (_lineCounterClockWise != null)
                    {
                        _lineCounterClockWise.fillOrigin = (int)Image.OriginHorizontal.Right;
                    }

                     _lineImageIn = _lineCounterClockWise;
                    _lineImageOut = _lineClockWise;

                    break;
            }

            // ボタンが押されたときの処理を登録
            _buttonImage.AddEventListener(EventTriggerType.PointerEnter, _ => {
                // The handler is attached to PointerEnter, so a pointer moving onto the button
                // triggers it. Buttons that never reach this point get no handler and never report
                // a tap.
                if (_onTap != null)
                {
                    _onTap(_buttonNumber);
                }
            });
        }

        /// <summary> ボタンが押された際の演出 </summary>
        public void PlayTapCorrectEffect(int buttonNumber)
        {
            // Target fill amounts for the incoming and outgoing lines. The defaults give a full
            // incoming line and an empty outgoing one; button 1 leaves its incoming line empty,
            // and button 5 also fills its outgoing line.
            float line01Num = 1;
            float line02Num = 0;
            string seFile = "a";
            // Example: button 3 plays se_404_c, fills the incoming line to 1 and empties the
            // outgoing line. A number outside 1 to 5 keeps the defaults and plays se_404_a.
            switch (buttonNumber)
            {
                case 1:
                    line01Num = 0;
                    seFile = "a";
                    break;
                case 2:
                    seFile = "b";
                    break;
                case 3:
                    seFile = "c";
                    break;
                case 4:
                    seFile = "d";
                    break;
                case 5:
                    line02Num = 1;
                    seFile = "e";
                    break;
            }

            // These names match the list that BattlePlayTapController queues for download.
            SoundManager.SE.Play(String.Format("se_404_{0}", seFile));

            Vector3[] movePos = { _locatorList[0].position, transform.position };
            // Kanji pop: over 0.3 s it fades in, scales to 1.6 with overshoot and moves to the
            // local centre, while a fade-out inserted at 0.1 s takes over the alpha. The bloom
            // trigger fires at 0.2 s.
            _sequence01 = DOTween.Sequence()
                .Append(_kanjiNumber.DOFade(1, 0.3f).SetEase(Ease.OutCubic))
                .Join(_kanjiNumber.rectTransform.DOScale(1.6f, 0.3f).SetEase(Ease.OutBack))
                .Join(_kanjiNumber.rectTransform.DOLocalMove(Vector3.zero, 0.3f).SetEase(Ease.OutCubic))
                .Insert(0.1f, _kanjiNumber.DOFade(0, 0.3f).SetEase(Ease.InExpo))
                .InsertCallback(0.2f, () =>
                {
                    _bloomAnim.SetTrigger("ButtonTap");
                })
                .SetAutoKill(false);

            // Played at once. At 0 s the particles turn on and the kanji sequence starts. From 0
            // to 0.3 s the button grows and the light fades in, and from 0.1 s the incoming line
            // fills. From 0.3 s the outgoing line changes while the joined fades hide the button
            // and its base, ending near 0.8 s.
            _sequence02 = DOTween.Sequence()
                .AppendCallback(() =>
                {
                    _particleRoot.SetActive(true);
                    _sequence01.Play();
                })
                .Append(this._buttonImage.transform.DOScale(1.25f, 0.3f).SetEase(Ease.OutCubic))
                .Join(_effLight.DOFade(1, 0.3f).SetEase(Ease.OutCubic))
                .Insert(0.1f, DOTween.To(() => _lineImageIn.fillAmount, (value) => _lineImageIn.fillAmount = value, line01Num, 0.3f).SetEase(Ease.OutCubic))
                .Insert(0.3f, DOTween.To(() => _lineImageOut.fillAmount, (value) => _lineImageOut.fillAmount = value, line02Num, 0.3f).SetEase(Ease.OutCubic))
                .Join(_buttonImage.DOFade(0, 0.5f).SetEase(Ease.OutCubic))
                .Join(_buttonBaseImage.DOFade(0, 0.5f).SetEase(Ease.OutCubic))
                .OnComplete(() =>
                {
                    // Once the sequence completes, the light fades out on its own tween and the
                    // button image is deactivated, so it no longer receives pointer events.
                    _effLight.DOFade(0, 0.3f).SetEase(Ease.OutCubic).Play();
                    _buttonImage.gameObject.SetActive(false);
                    
                })
                .SetAutoKill(false)
                .Play();
        }

        /// <summary> ランダムにボタンが右回りか左回りかを決定 </summary>
        private Direction RandomDerection()
        {
            // A new time-seeded generator is made on each call. The enum values are sorted by
            // random keys and the first one is taken, which gives either direction.
            Random _Random = new System.Random();
            return System.Enum.GetValues(typeof(Direction))
                .Cast<Direction>()
                .OrderBy(x => _Random.Next())
                .FirstOrDefault();
        }

        /// <summary>
        /// Blinks the button: the group fades to 0 over 0.5 s three times, each loop restarting
        /// from the starting alpha, then fades back to 1, about 2 s in all.
        /// </summary>
        public void TapAttentionAnimation()
        {
            DOTween.Sequence()
                .Append(_buttonCanvasGroup.DOFade(0, 0.5f).SetEase(Ease.InCubic).SetLoops(3, LoopType.Restart))
                .Append(_buttonCanvasGroup.DOFade(1, 0.5f).SetEase(Ease.InCubic))  
                .Play();  
        }
        

        private void Anim_SE()
        {
            SoundManager.SE.Play("se_408");
        }
        
    }
}
