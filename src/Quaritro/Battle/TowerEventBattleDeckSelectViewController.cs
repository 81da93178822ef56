/*
 * Shows the tower-event deck-select view: the enemy's image and comment, and gauges comparing the
 * chosen deck's parameter against what the enemy still needs to clear. SetBattleInfo, exposed as
 * onBattleInfoChange, stores the battle info and splits the deck total into default, specify and
 * challenge-boost parts. It then decides whether each part clears the enemy and starts the gauge
 * animations. Init reads the stored battle info, so SetBattleInfo must run first. The my-param and
 * specify gauge completion handlers show the success balloon and report the clear result through
 * onGaugeAnimEnd.
 */
using Quaritro.Card;
using Quaritro.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Quest;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Battle
{
    public class TowerEventBattleDeckSelectViewController : BattleDeckSelectViewControllerBase
    {

        public override SceneType sceneType => SceneType.TowerEventBattlePlay;

        [Header("ゲージ")]

        [SerializeField]
        private CountAnimationText _myTotalParam;

        [SerializeField]
        private Text _cardTypeLabel;

        [SerializeField]
        private CountAnimationText _enemyTotalParam;

        [SerializeField]
        private SlicedGauge _enemyGauge;

        [SerializeField]
        private SlicedGauge _myParamGauge;

        [SerializeField]
        private SlicedGauge _specifyParamGauge;

        [SerializeField]
        private SlicedGauge _challengeBoostGauge;

        [SerializeField]
        private Text _gaugeEnemyNameLabel;

        [SerializeField]
        private GameObject _successBalloon;

        [SerializeField]
        private Text _successBalloonLabel;

        [SerializeField]
        private Text _specifyParam;

        [SerializeField]
        private Text _challengeBoostParam;

        [SerializeField]
        private Animator _animParamFade;

        [SerializeField]
        private GameObject _specifyParamRoot;

        [SerializeField]
        private GameObject _challengeBoostParamRoot;

        [SerializeField]
        private RectTransform _marginParamText;

        [SerializeField]
        private List<RectTransform> _paramTexts;

        [SerializeField]
        private RawImage _enemyImage;

        [SerializeField]
        private Text _chraComment;

        [SerializeField]
        private Transform _messageAmuletsGrid;

        [SerializeField]
        private Text _stageLabel;

        /// <summary>
        /// Set at the end of Init. Until then, SetGaugeValue delays each gauge by half a second.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Clear flags computed by SetBattleInfo: _isClear uses the full deck total,
        /// _isClearMyParam the default part alone, and _isClearSpecify default plus specify.
        /// </summary>
        private bool _isClear;

        private bool _isClearMyParam;

        private bool _isClearSpecify;

        /// <summary>
        /// Original size of the margin text, kept so AdjustMarginParamText can change only the
        /// width and keep this height.
        /// </summary>
        private Vector2 _tempMargineSize;

        private BattleDeckSelectSceneParam _sceneParam;

        private BattleInfoDto _dto;

        public override bool isClear => _isClear;

        /// <summary>
        /// A stage clear also requires the enemy's progress to be zero.
        /// </summary>
        public override bool isStageClear => _isClear && _dto.enemy.progress == 0;

        private Action<BattleInfoDto, int> _onBattleInfoChange;
        public override Action<BattleInfoDto, int> onBattleInfoChange => _onBattleInfoChange;

        private Action<bool> _onGaugeAnimEnd;
        /// <summary>
        /// Write-only; the gauge completion handlers invoke it with _isClear.
        /// </summary>
        public override Action<bool> onGaugeAnimEnd { set => _onGaugeAnimEnd = value; }

        // MonoBehaviour Methods //
        private void Awake()
        {
            _onBattleInfoChange = SetBattleInfo;
            // When the my-param gauge finishes, the balloon appears if the default part alone
            // clears. If the specify gauge is hidden, no other handler reports, so the clear
            // result is sent here.
            _myParamGauge.onCompleteAnimation.AddListener(() =>
            {
                if (_isClearMyParam)
                {
                    PlayBalloonEffect();
                }
                if (!_specifyParamGauge.gameObject.activeSelf)
                {
                    _onGaugeAnimEnd?.Invoke(_isClear);
                }
            });
            // When the specify gauge finishes, it sends the clear result. It shows the balloon
            // only for a clear the default part didn't already announce, so the two handlers don't
            // both play it.
            _specifyParamGauge.onCompleteAnimation.AddListener(() =>
            {
                if (_isClear && !_isClearMyParam)
                {
                    PlayBalloonEffect();
                }
                _onGaugeAnimEnd?.Invoke(_isClear);
            });
            _tempMargineSize = _marginParamText.sizeDelta;

        }

        public override IEnumerator Init(BattleDeckSelectSceneParam sceneParam)
        {
            _sceneParam = sceneParam;
            _chraComment.text = _sceneParam.selectStage.chara_comment;

            // Reads _dto, so SetBattleInfo must already have run. The enemy image downloads and
            // loads only for a positive card id.
            if (_dto.enemy.m_card_id > 0)
            {
                _enemyImage.gameObject.SetActive(true);
                var cardImageData = new CardFullLoadInfo {id = _dto.enemy.m_card_id, limitBreakFlag = _dto.enemy.display_limit_break_flag, imageType = CardFullImageType.full_length};
                TextureLoader.CardFull.RegisterDownloadInfo(cardImageData);
                yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
                TextureLoader.CardFull.Load(cardImageData, _enemyImage);
                CardFullLayoutUtil.SetLayoutUIRoot(cardImageData.id, cardImageData.limitBreakFlag, _enemyImage.transform, CardFullLayoutUtil.LayoutType.Body);
            }

            _initialized = true;
            // The balloon starts collapsed; PlayBalloonEffect grows it to full scale on a clear.
            _successBalloon.transform.localScale = Vector3.zero;

            NavigationController.Instance.SetBackButtonCallback(OnBackButtonClick);

            // A null effect_info hides the amulet grid, the same as an inactive effect.
            if (_dto.effect_info != null && _dto.effect_info.is_active_effect)
            {
                var messageAmuletsObjectManager = new MessageAmuletsObjectManager();
                messageAmuletsObjectManager.ShowAmuletsMessageObject(_messageAmuletsGrid, _dto.effect_info.label_text, true);
                _messageAmuletsGrid.gameObject.SetActive(true);
            }
            else
            {
                _messageAmuletsGrid.gameObject.SetActive(false);
            }

            SetNavigator();
        }

        private void SetBattleInfo(BattleInfoDto dto, int useDeckCount)
        {
            _dto = dto;
            if (UCardSpecifyParam.Exists())
            {
                UCardSpecifyParam.Instance.SetSpecifyParamType(UCardSpecifyParam.SpecifyParamType.TowerEvent);
            }

            _stageLabel.text = _dto.tower_battle_info.tower_level.ToString();

            // useDeckCount is 1-based: a count of 1 reads index 0 of each list, and 0 would index
            // -1 and throw. A null specify or boost list counts as 0.
            var specifyTypeParam = 0;
            if (_dto.battle_deck_info.specify_param_list != null)
            {
                specifyTypeParam = _dto.battle_deck_info.specify_param_list[useDeckCount - 1];
            }

            var challengeCountBoostParam = 0;
            if (_dto.battle_deck_info.challenge_count_boost_list != null)
            {
                challengeCountBoostParam = _dto.battle_deck_info.challenge_count_boost_list[useDeckCount - 1];
            }

            var totalParam = _dto.battle_deck_info.param_list[useDeckCount - 1];
            // Trace with total 1000, specify 200, boost 100, hardle 2000 and progress 500: default
            // is 700, default plus specify is 900, the remainder is 1500, and enemyProgress2, the
            // remaining share, is 0.75.
            var defaultParam = _dto.battle_deck_info.param_list[useDeckCount - 1] - specifyTypeParam - challengeCountBoostParam;
            var fastModeAdditionalParamWithSpecifyParam = defaultParam + specifyTypeParam;
            var enemyHardleValue = _dto.enemy.hardle;
            var enemyProgress = _dto.enemy.progress;
            var restForClear = enemyHardleValue - enemyProgress;
            var enemyProgress2 = (float)(_dto.enemy.hardle - _dto.enemy.progress) / _dto.enemy.hardle;

            // A part clears only when it is strictly above the remainder, while the total also
            // clears when equal. In the trace, 700, 900 and 1000 all fall short of 1500, so
            // nothing clears.
            _isClearMyParam = defaultParam > _dto.enemy.hardle - _dto.enemy.progress;
            _isClearSpecify = fastModeAdditionalParamWithSpecifyParam > _dto.enemy.hardle - _dto.enemy.progress;
            _isClear = totalParam >= _dto.enemy.hardle - _dto.enemy.progress;

            // Boost is added into the other gauges only when it alone makes the difference or
            // nothing clears. With total 1500 and the same parts, default 1200 and default plus
            // specify 1400 don't exceed 1500, but 1500 equals it, so the clear is by boost only.
            var isClearOnlyByBoost = _isClear && !_isClearSpecify && !_isClearMyParam;
            var fastModeAdditionalProgressParamWithChallengeCount = isClearOnlyByBoost || !_isClear ? challengeCountBoostParam : 0;

            // A clearing default fills the gauge to the remaining share. Otherwise the target is
            // default plus any added boost over hardle, so the first trace gives (700 + 100) /
            // 2000 = 0.4.
            var myParamProgress = _isClearMyParam ? enemyProgress2 : (float)(defaultParam + fastModeAdditionalProgressParamWithChallengeCount) / _dto.enemy.hardle;
            _myTotalParam.SetValue(totalParam);
            // The enemy gauge jumps straight to the remaining share, while the player's gauges
            // animate toward their targets.
            _enemyGauge.SetValueImmediate(enemyProgress2);
            _enemyTotalParam.SetValue(restForClear);

            var gaugeSettingCoroutines = new List<IEnumerator>();
            gaugeSettingCoroutines.Add(SetGaugeValue(_myParamGauge, myParamProgress));

            // When the specify list is null, the specify gauge and its label keep their previous
            // state.
            if (_dto.battle_deck_info.specify_param_list != null)
            {
                // The specify gauge is hidden when the default part alone clears. In the first
                // trace it shows and fills to (900 + 100) / 2000 = 0.5; on any clear it fills to
                // the remaining share.
                var isShowSpecifiedParamGauge = specifyTypeParam > 0 && !_isClearMyParam;
                _specifyParamGauge.gameObject.SetActive(isShowSpecifiedParamGauge);
                _specifyParamRoot.SetActive(specifyTypeParam > 0);
                if (isShowSpecifiedParamGauge)
                {
                    var specifyParamProgress = _isClear ? enemyProgress2 : (float)(fastModeAdditionalParamWithSpecifyParam + fastModeAdditionalProgressParamWithChallengeCount) / _dto.enemy.hardle;
                    gaugeSettingCoroutines.Add(SetGaugeValue(_specifyParamGauge, specifyParamProgress));
                }
                var specifyText = StringUtil.CreateCommaSeparatedNumber(specifyTypeParam);
                _specifyParam.text = specifyText;
            }

            if (_dto.battle_deck_info.challenge_count_boost_list != null)
            {
                // The boost gauge shows under the same condition that adds boost into the other
                // gauges. In the first trace it fills to 100 / 2000 = 0.05.
                var isShowChallengeBoostGauge = challengeCountBoostParam > 0 && (isClearOnlyByBoost || !_isClear);
                _challengeBoostGauge.gameObject.SetActive(isShowChallengeBoostGauge);
                _challengeBoostParamRoot.SetActive(challengeCountBoostParam > 0);
                if (isShowChallengeBoostGauge)
                {
                    var challengeBoostParamProgress = (float)challengeCountBoostParam / _dto.enemy.hardle;
                    gaugeSettingCoroutines.Add(SetGaugeValue(_challengeBoostGauge, challengeBoostParamProgress));
                }
                var boostText = StringUtil.CreateCommaSeparatedNumber(challengeCountBoostParam);
                // At or above the maximum challenge count, the max text is appended. Otherwise the
                // count format is filled with the current and maximum counts.
                if (dto.tower_battle_info.challenge_count >= dto.tower_battle_info.max_challenge_count)
                {
                    boostText += ExternalTextController.Instance.GetText("tower_battle_info_boost_count_max");
                }
                else
                {
                    boostText +=
                        string.Format(ExternalTextController.Instance.GetText("tower_battle_info_boost_count"),
                            dto.tower_battle_info.challenge_count, dto.tower_battle_info.max_challenge_count);
                }

                _challengeBoostParam.text = boostText;
            }

            // The fade animator runs only when both the specify and the boost value are positive.
            _animParamFade.enabled = specifyTypeParam > 0 && challengeCountBoostParam > 0;

            // Balloon text and colors follow the tower info's is_level_clear flag.
            if (_dto.tower_battle_info.is_level_clear)
            {
                _successBalloonLabel.text = ExternalTextController.Instance.GetText("tower_event_battle_deck_select_expect_stageup");
                _successBalloonLabel.color = Color.white;
                _successBalloon.GetComponent<Image>().color = "#A200FF".ToColor();
            }
            else
            {
                _successBalloonLabel.text = ExternalTextController.Instance.GetText("tower_event_battle_deck_select_expect_win");
                _successBalloonLabel.color = "#BE1374".ToColor();
                _successBalloon.GetComponent<Image>().color = Color.white;
            }
            
            // Without a clear, the balloon shrinks over 0.3 seconds and is then deactivated. With
            // a clear, it is left to the gauge completion handlers.
            if (!_isClear)
            {
                _successBalloon.transform.DOScale(0.0f, 0.3f).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    _successBalloon.SetActive(false);
                });
            }

            _gaugeEnemyNameLabel.text = _dto.enemy.enemy_name;
            // The label key is built from the enemy color, giving one external text per color.
            _cardTypeLabel.text = ExternalTextController.Instance.GetText("battle_deck_select_param_" + _dto.enemy.color);

            StartCoroutine(CoroutineUtil.WhenAll(gaugeSettingCoroutines));
            StartCoroutine(AdjustMarginParamText());
        }

        private IEnumerator AdjustMarginParamText()
        {
            // Waits one frame so the param texts set this frame have a frame to lay out before the
            // widest is measured. Max throws on an empty _paramTexts list.
            yield return null;
            var width = _paramTexts.Max(d => d.sizeDelta.x);
            _marginParamText.sizeDelta = new Vector2(width, _tempMargineSize.y);
        }

        private IEnumerator SetGaugeValue(IGauge gauge, float progress)
        {
            // The flag is checked only when the coroutine runs, so gauges set before Init
            // completes animate half a second later.
            if (!_initialized)
            {
                yield return new WaitForSeconds(0.5f);
            }
            gauge.SetValue(progress);
        }

        private void PlayBalloonEffect()
        {
            // Activates the balloon when the sequence starts, waits 0.2 seconds, then scales it
            // from its current scale to 1 over 0.3 seconds.
            var sequence = DOTween.Sequence();
            sequence.OnStart(() =>
            {
                _successBalloon.SetActive(true);
            })
            .AppendInterval(0.2f)
            .Append(_successBalloon.transform.DOScale(1.0f, 0.3f).SetEase(Ease.OutCubic));
        }

        private void OnBackButtonClick()
        {
            // Back returns to the event top for the current MFes, using its id and revival flag.
            new SceneTransitionService()
                .GoToEventTop(ContentsDataManager.Instance.CurrentMFes.m_fes_id,
                    ContentsDataManager.Instance.CurrentMFes.isRevival, TransitionType.BgChange);
        }

        private void SetNavigator()
        {
            var etc = ExternalTextController.Instance;
            var nc = NavigationController.Instance;
            // The help hash is read once here. The callback opens the help webview popup with it
            // as the hash parameter.
            var hash = etc.GetText("scene_help_id_BattleDeckSelect_fes");

            nc.SetHelpButtonCallback(() =>
            {
                var webviewUrl = "/webview/page/help";
                var param = new Dictionary<string, string> {{"hash", hash}};
                var title = etc.GetText("how_to_play");
                WebviewPopupManager.Show(webviewUrl, param, title, true);
            });
        }

    }
}
