/*
 * Runs the battle play scene. On entry it sends the battle/play request with the parameter left by
 * the previous scene, then starts the effect controller, whose finish callback and the tap
 * collider drive a small phase machine. Taps move that machine from BattleFinish either straight
 * to the finish request with score -1 or, when last_bonus is set, into a bonus tap stage whose
 * score is sent instead. OnFinishScene posts the finish request and goes to the result scene on a
 * win or back to deck selection otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using Quaritro.Battle.Result;
using Quaritro.Card;
using Quaritro.Quest;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UniRx;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;
using RALDATOR.Sound;

namespace Quaritro.Battle.Play
{
    /// <summary>
    /// バトル開始画面
    /// </summary>
    public class BattlePlayController : SceneControllerBase
    {

        /// <summary>シーン引数 </summary>
        private BattlePlaySceneParam _sceneParam = new BattlePlaySceneParam();
        /// <summary>フェーズ </summary>
        private ReactiveProperty<Phase> _phase = new ReactiveProperty<Phase>(Phase.None);
        /// <summary>フェーズ </summary>
        public ReactiveProperty<Phase> phase { get { return this._phase; } }

        /// <summary>バトルのタップ制御 </summary>
        [SerializeField]
        private BattlePlayTapController _battleTapController = null;
        /// <summary>スキップのフリックなどバトルのタッチイベントを補足する </summary>
        [SerializeField]
        private GraphicCollider _tapCollider = null;
        [SerializeField]
        private Button _skipButton = null;
        [SerializeField]
        private GameObject _touchScreen = null;

        [SerializeField]
        private BattlePlayEffectController _effController = null;

        /// <summary>シーン開始API受け取りDTO</summary>
        private BattlePlayDto _dto = null;

        /// <summary>
        /// Listeners are attached once here. Every collider click goes to OnTap, and the skip
        /// button hides itself before asking the effect controller to skip to the battle finish.
        /// </summary>
        private void Awake()
        {
            _tapCollider.AddEventListener(EventTriggerType.PointerClick, _ => OnTap());

            _skipButton.onClick.AddListener(() =>
            {
                _skipButton.gameObject.SetActive(false);
                _effController.SkipBattleFinish(null);
            });
        }

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            int beforeSp = SingletonBehaviour<ContentsDataManager>.Instance.playerData.sp.current;
            _sceneParam = (BattlePlaySceneParam)RALDATOR.UpperView.SceneTransitionManager.currentSceneParam;

            bool succeeded = false;
            // The coroutine waits for this callback. On failure it stops before any callbacks or
            // effect setup are registered.
            yield return new BattlePlayApi(_sceneParam.postParam).ConnectAndWait<BattlePlayDto>((suc, dto) =>
            {
                succeeded = suc;
                _dto = dto;
            });
            if (!succeeded)
                yield break;

            if (_dto.last_bonus)
                _battleTapController.RegisterDownloadInfo();

            _effController.onBattleFinish = () =>
            {
                // Accepting the finish only from None means a later finish signal is ignored once
                // the phase has moved on to BattleFinish.
                if (_phase.Value != Phase.None)
                    return;

                _skipButton.gameObject.SetActive(false);
                _touchScreen.SetActive(true);
                phase.Value = Phase.BattleFinish;
            };

            _effController.onSkipButtonOff = () => _skipButton.gameObject.SetActive(false);

            // Runs when the bonus tap stage ends. While the tap tutorial is unfinished, a retry
            // popup is shown whose callback sends the score, and BonusTapWait lets the next tap
            // replay the bonus. Otherwise BonusFinish makes the next tap send the score. The
            // collider is re-enabled because starting the bonus hid it.
            _battleTapController.onFinish = score =>
            {
                if (_battleTapController.GetTutorialPhase() != BattlePlayTapTutorialController.Phase.Done)
                {
                    _battleTapController.ShowRetryPopup(() => this.OnFinishScene(_battleTapController.tapScore));

                    phase.Value = Phase.BonusTapWait;
                }
                else
                    phase.Value = Phase.BonusFinish;

                _tapCollider.gameObject.SetActive(true);
                _touchScreen.SetActive(true);
            };

            yield return this.StartCoroutine(_effController.Init(_sceneParam.battleInfo, _sceneParam.isClear));
        }

        public override IEnumerator OnAppearScene()
        {
            // Polls each frame until OnEnterScene has stored the play response.
            while (_dto == null)
                yield return null;

            var bgm = _sceneParam.selectStage.IsFesBattle ? "bgm18" : "bgm08";
            SoundManager.BGM.Play(bgm, 0f, true, 1f);
            _effController.PlayStartAnimation();
        }

        /// <summary>
        /// tapCount is sent as the score, or -1 when no bonus stage ran. If the connection fails
        /// nothing happens, and the phase is left where the caller set it.
        /// </summary>
        private void OnFinishScene(int tapCount)
        {
            new BattleFinishApi(new BattleFinishPostParameter()
            {
                m_battle_id = _sceneParam.postParam.m_battle_id,
                score = tapCount
            }).Connect<BattleFinishDto>((suc, dto) =>
            {
                if (!suc)
                    return;

                // 結果画面へ遷移
                if (dto.battle_result)
                {
                    // After a win, a bonus run that is still inside the tap tutorial ends the
                    // tutorial.
                    if (_dto.last_bonus && _battleTapController.GetTutorialPhase() != BattlePlayTapTutorialController.Phase.Done)
                        _battleTapController.EndTutorial();

                    // The leader is the first card of the first deck. The voice is the first
                    // battle_result entry for that card's character, or null if none matches.
                    RALDATOR.UpperView.SceneTransitionManager.GotoScene(
                        SceneType.BattleResult,
                        new BattleResultSceneParam()
                        {
                            leader = _sceneParam.battleInfo.deck[0].card_list[0],
                            selectStage = _sceneParam.selectStage,
                            finishDto = dto,
                            voice = _sceneParam.battleInfo.voiceList.Find(v => v.m_chara_id == _sceneParam.battleInfo.deck[0].card_list[0].character_id && v.category_type == CategoryType.battle_result),
                            useDeckCount = _sceneParam.postParam.use_deck_count,
                            isStageClear = _sceneParam.is_stage_clear,
                        },
                        null
                    );
                }
                else
                {
                    // On a loss, go to the deck select scene chosen by the effect controller, with
                    // the battle and cooperator IDs rebuilt from the play request.
                    SceneTransitionManager.GotoScene(_effController.deckSelectSceneType, new BattleDeckSelectSceneParam()
                    {
                        postParam = new BattleInfoPostParameter()
                        {
                            m_battle_id = _sceneParam.postParam.m_battle_id,
                            cooperator_id = _sceneParam.postParam.cooperator_id,
                        },
                        selectStage = _sceneParam.selectStage
                    }, TransitionType.BgChange);
                }
            });
        }

        private void OnFinishBttlePlay()
        {
            // Effects and the skip button are hidden and the tap controller is reset. Taps count
            // again only after the bonus appear animation, when the phase becomes BonusTapWait and
            // the bonus tap coroutine starts.
            if (_dto.last_bonus)
            {
                _skipButton.gameObject.SetActive(false);
                _effController.gameObject.SetActive(false);

                _battleTapController.Init();
                _battleTapController.PlayBonusAppear(() =>
                {
                    phase.Value = Phase.BonusTapWait;
                    _touchScreen.SetActive(true);
                    StartCoroutine(_battleTapController.StartBonusTap());
                });
            }
            else
                OnFinishScene(-1);
        }

        private void OnTap()
        {
            Debug.LogError("Screen Collider Clicked:" + _phase.Value);
            // Taps in None or BonusPlay do nothing.
            switch (_phase.Value)
            {
                case Phase.BattleFinish:
                    phase.Value = Phase.None;
                    OnFinishBttlePlay();
                    break;
                case Phase.BonusTapWait:
                    phase.Value = Phase.BonusPlay;
                    // Hiding the collider keeps taps during bonus play from reaching OnTap until
                    // onFinish turns it back on.
                    _battleTapController.PlayBonusStart(() => _tapCollider.gameObject.SetActive(false));
                    break;
                case Phase.BonusFinish:
                    // The phase is reset before the finish request so repeated taps cannot send it twice.
                    phase.Value = Phase.None;
                    OnFinishScene(_battleTapController.tapScore);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Order: None, then BattleFinish once the effects end, then either back to None or, with
        /// last_bonus, through BonusTapWait, BonusPlay and BonusFinish.
        /// </summary>
        public enum Phase
        {
            None,
            BattleFinish,
            BonusTapWait,
            BonusPlay,
            BonusFinish,
        }
    }

    /// <summary>
    /// Read through the current scene parameter. isClear goes to the effect controller's Init, and
    /// is_stage_clear is passed on to the result scene.
    /// </summary>
    public class BattlePlaySceneParam
    {
        /// <summary>選択した戦闘場所</summary>
        public BattlePlace selectStage { get; set; }
        /// <summary>挑戦情報</summary>
        public BattlePlayPostParameter postParam { get; set; }
        /// <summary>API取得結果（このシーンがPost先のため）</summary>
        public BattleInfoDto battleInfo { get; set; }
        /// <summary>クリアしているか</summary>
        public bool isClear { get; set; }
        public bool is_stage_clear { get; set; }
    }
}
