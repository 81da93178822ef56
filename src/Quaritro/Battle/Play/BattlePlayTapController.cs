/*
 * Runs one bonus tap round and the flow around it. Init wires the button group's clear callback
 * and the animation end callback. StartBonusTap shows the UI, builds the buttons, plays the
 * tutorial when the guide phase calls for it, then makes each ofuda vanish in turn as the timer
 * gauge falls past its threshold, counting them. A clear scores from how many ofuda had vanished,
 * while a timeout keeps the current score. Either way PlayScoreEffect gives the score to the
 * animator, and the end callback reports it through onFinish.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;

namespace Quaritro.Battle.Play
{
    /// <summary>
    /// ボーナスのタップ演出、及びこのコンテンツのコントローラ
    /// </summary>
    public class BattlePlayTapController : MonoBehaviour
    {
        public enum TimerPoint
        {
            /// <summary> 中間 </summary>
            Middle,

            /// <summary> 最後 </summary>
            Last,
        }

        //bossimage
        private const string BOSS_IMAGE_FILE = "mbk00ab.png";

        /// <summary>
        /// Number of ofuda that have vanished so far this round; PlayScoreEffect turns it into the
        /// clear score.
        /// </summary>
        private int _ofudaCount;

        /// <summary> 最初のボタンのインデックス </summary>
        private int _firstButtonIndex;
        /// <summary>
        /// Holds its default until a clear or Restart sets it; Restart sets Bad.
        /// </summary>
        private Score _score;

        /// <summary>
        /// The same names the buttons build from se_404_ plus a letter; RegisterDownloadInfo queues
        /// them.
        /// </summary>
        private readonly string[] _seFileList = { "se_404_a", "se_404_b", "se_404_c", "se_404_d", "se_404_e" };

        //***********************************************************
        // serialize field
        //***********************************************************
        [Header("Back")]
        [SerializeField] private SpriteRenderer _background;

        [SerializeField] private List<SpriteRenderer> _vignetteSprites;

        [SerializeField]
        private List<Color> _bgColorList;

        [SerializeField]
        private GameObject _bgRoot;

        [Header("Front")]
        [SerializeField]
        private GameObject _buttonGroupPrefab;

        [SerializeField]
        private Transform _buttonGroupRoot;

        [SerializeField]
        private BattlePlayTapButtonGroupController _buttonController;

        [SerializeField]
        private SlicedGauge _timerGauge;

        [SerializeField]
        private Image _gaugeImage;

        [SerializeField]
        private List<Color> _gaugeColorList;

        /// <summary>
        /// Processed in list order. An ofuda whose threshold is above the gauge's current value
        /// vanishes right after the one before it.
        /// </summary>
        [SerializeField]
        private List<BattlePlayTapOfudaController> _ofudaList;

        [SerializeField]
        private GameObject _uiRoot;

        [SerializeField]
        private GameObject _startAnimRoot;

        [SerializeField]
        private GameObject _tapBlock;

        [SerializeField]
        private SpriteRenderer _circle;

        [SerializeField]
        private SpriteRenderer _boss;

        [SerializeField]
        private GraphicCollider _tapCollider;

        [SerializeField] private BattlePlayTapAnimationController _animController;

        [SerializeField] private BattlePlayTapTutorialController _tutorialController;

        [SerializeField]
        private Animator _animator;
        //***********************************************************
        // private field
        //***********************************************************
        /// <summary> 現在取られてるボタンの数字 </summary>
        private int _currentButtonNumber = 1;

        private Action<Score> _onFinish;

        public int tapScore
        {
            get
            {
                return (int)_score;
            }
        }

        //***********************************************************
        // public method
        //***********************************************************

        /// <summary> ゲーム終了時のコールバック </summary>
        public Action<Score> onFinish { set { _onFinish = value; } }

        //***********************************************************
        // private method
        //***********************************************************

        /// <summary> 初期化 </summary>
        public void Init()
        {
            TextureLoader.Story.Load(BOSS_IMAGE_FILE, _boss);

            // ボタンを押した後の処理
            _buttonController.onLastButtonClick = isClear => {
                // ゲージバー停止
                _timerGauge.enabled = false;

				PlayScoreEffect (isClear);

            };

            // Animationを監視するコンポーネントのコールバックを登録

            gameObject.GetComponent<AnimationEventCommon>().endCallback = () =>
            {
                if (_onFinish != null)
                {
                    _onFinish(_score);
                }
            };
        }

        /// <summary> Canvas部分スタート </summary>
        public IEnumerator StartBonusTap()
        {
            _uiRoot.SetActive(true);
            _bgRoot.SetActive(true);
            
            SoundManager.BGM.Play("bgm07");
            // ボタンを初期化
            yield return StartCoroutine(_buttonController.Init());

            // The tutorial plays for Start and Explan; Done and any unrecognised guide step skip
            // it.
            var phase = _tutorialController.GetPhase();
            if (phase == BattlePlayTapTutorialController.Phase.Start || phase == BattlePlayTapTutorialController.Phase.Explan)
            {
                yield return StartCoroutine(_tutorialController.PlayTapTutorial());
            }
            

            // Example: thresholds of 0.8, 0.6, 0.4 and 0.2 make the ofuda vanish one by one as the
            // gauge passes each value, and _ofudaCount is 1, 2, 3 and 4 after each. A clear
            // between the second and third vanish scores Good_.
            foreach (var ofuda in _ofudaList)
            {
                yield return StartCoroutine(CheckTimerGauge (ofuda));
                _ofudaCount++;
            }

            // 全部のお札が消えてゲージバーももう空っぽになったら
            yield return new WaitWhile(() => _timerGauge.currentValue > 0);
            PlayScoreEffect (false);
            yield break;
        }

        /// <summary>ゲージバーのレバー(タイマー)を始動</summary>
        public void StartTimer()
        {
            _circle.DOFade(1, 0.5f).SetEase(Ease.InCubic).Play();
            _buttonController.ButtonAppear();
            // The timer is the gauge heading toward zero; the ofuda checks and the timeout wait
            // read currentValue every frame.
            _timerGauge.SetValue(0);
        }

        private IEnumerator CheckTimerGauge(BattlePlayTapOfudaController ofuda)
        {
            // Polls once per frame until the gauge is at or below this ofuda's threshold, then
            // starts its vanish effect.
            while (_timerGauge.currentValue > ofuda.vanishCondition)
            {
                yield return null;
            }
            ofuda.PlayEffect();
        }


        public void PlayBonusAppear(Action onAppearEnd)
        {
            _animController.PlayBonusAppearAnimation(onAppearEnd);
        }

        public void ResetBonusAnimation()
        {
            _animController.ResetBonusAnimation();
        }
        
        public void PlayBonusStart(Action onStartEnd)
        {
            // After the start animation, the caller's callback runs, the start overlay and tap
            // block are hidden, and the timer starts.
            _animController.PlayBonusStartAnimation(() => {
                if (onStartEnd != null) onStartEnd.Invoke();
                _startAnimRoot.SetActive(false);
                _tapBlock.SetActive(false);
                StartTimer();
            });
        }

        private void PlayScoreEffect(bool isClear)
        {
            if (isClear == true)
            {
                // Example: a clear with no ofuda vanished gives Perfect_, and one with four
                // vanished gives Normal. Counts outside 0 to 4 leave _score unchanged.
                switch (_ofudaCount)
                {
                    case 0:
                        _score = Score.Perfect_;
                        break;

                    case 1:
                        _score = Score.Perfect;
                        break;

                    case 2:
                        _score = Score.Good_;
                        break;

                    case 3:
                        _score = Score.Good;
                        break;

                    case 4:
                        _score = Score.Normal;
                        break;
                }
            }

            SoundManager.BGM.Play("bgm17");
            // The score integer is set before the trigger so the triggered state can read it.
            _animator.SetInteger("score", (int)_score);
            _animator.SetTrigger("StartTrigger");
        }

        public BattlePlayTapTutorialController.Phase GetTutorialPhase()
        {
            return _tutorialController.GetPhase();
        }

        public void EndTutorial()
        {
            StartCoroutine(_tutorialController.ProceedGuideStep());
        }

        public void RegisterDownloadInfo()
        {
            _tutorialController.RegisterDownloadImages();
            TextureLoader.Story.RegisterDownloadInfo(BOSS_IMAGE_FILE);
            foreach (var file in _seFileList)
            {
                AudioClipLoader.SE.RegisterDownloadInfo(file);
            }
        }

        public void SetColorImage(int index)
        {
            _background.color = _bgColorList[index];
            _gaugeImage.color = _gaugeColorList[index];
            foreach (var sprite in _vignetteSprites)
            {
                sprite.color = _bgColorList[index];
            }
        }

        public void ShowRetryPopup(Action onClickNo)
        {
            _tutorialController.ShowRetryPopup(() => {
                // Yes restarts the round inside this component; No only hands control back to the
                // caller.
                StartCoroutine(Restart());
            }, () => {
                if (onClickNo != null) onClickNo.Invoke();
            });
        }

        private IEnumerator Restart()
        {
            _startAnimRoot.SetActive(true);
            ResetBonusAnimation();
            _animator.SetTrigger("RestartTrigger");

            // Stops every coroutine this component started, ending the previous round's
            // StartBonusTap and ofuda checks so they cannot count or score into the new round.
            StopAllCoroutines();

            // The old group keeps its counter, clear flag and hidden buttons, so a fresh instance
            // is made from the prefab instead of resetting the old one.
            Destroy(_buttonController.gameObject);
            _buttonController = null;
            var buttonGroup = Instantiate(_buttonGroupPrefab, _buttonGroupRoot);
            _buttonController = buttonGroup.GetComponent<BattlePlayTapButtonGroupController>();

            _score = Score.Bad;
            _ofudaCount = 0;
            _timerGauge.enabled = true;
            SetColorImage(0);
            _timerGauge.SetValueImmediate(1);
            
            foreach (var ofuda in _ofudaList)
            {
                ofuda.Reset();
            }

            // Init must run again because the new group has no clear callback yet.
            Init();
            yield return StartCoroutine(StartBonusTap());
        }

        public void SetBgColorSprite()
        {
            _background.color = Color.blue;
        }

		public void AttentionNoTap()
		{
			_buttonController.AttentionNoTap ();
		}
    }
}
