/*
 * Drives the experience part of a quest result screen as a state machine moved on by taps. The
 * player's rank gauge animates first, then one row per card shows its experience, and a tap then
 * replaces those rows with bond gauge rows for the characters. Initialize is a coroutine that runs
 * the player and card steps in order. OnOverlayTap, wired to the overlay button, either starts the
 * next step after a finished one or jumps a running step to its end state. The coroutines and the
 * tap handler share CurrentDisplayStatus and compare its numeric order to learn whether the other
 * side has already moved on, and the callback given to Initialize runs after the last tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritro;
using Quaritro.Chara;
using DG.Tweening;
using RALDATOR.ResourceLoader;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Quest.Result {
    
    /// <summary>
    /// Rows are cloned from the hidden templates MemberObject and _ptKizunaGauge under
    /// MemberRootObject. Each card row needs RectTransform, CanvasGroup and MemberRankController
    /// components, and each bond row needs the same with MemberKizunaRankController instead.
    /// </summary>
    public class QuestResultExpController : MonoBehaviour {
        [SerializeField]
        private KizunaRankUpPopup pfKizunaRankUpPopup;
        [SerializeField]
        private Text NameLabel;
        [SerializeField]
        private RALDATOR.UI.CountAnimationText ExpIncrementLabel;
        [SerializeField]
        private LevelUpGaugeView LevelGauge;
        [SerializeField]
        private GameObject MemberObject;
        [SerializeField]
        private GameObject _ptKizunaGauge;
        [SerializeField]
        private RectTransform MemberRootObject;
        [SerializeField]
        private RankUpEffectController _rankUpController;
        [SerializeField]
        private GameObject _goTapScreen;
        [SerializeField]
        private Button pbOverlay;

        /// <summary>
        /// Server result read by every step and by the skip branches of OnOverlayTap.
        /// </summary>
        private QuestFinishDto Dto;
        private Action Callback;
        /// <summary>
        /// Both the coroutines and OnOverlayTap write this, and the &gt; checks in DisplayCardData
        /// depend on the enum values following display order.
        /// </summary>
        private DisplayStatus CurrentDisplayStatus;
        /// <summary>
        /// Set when the bond popup first opens, so the skip branch in OnOverlayTap and the end of
        /// DisplayCharaData cannot both open it.
        /// </summary>
        private bool isKizunaRankUpPopupDisplayed = false;
        private bool _isInitialized = false;

        /// <summary>
        /// Card rows in creation order, kept so a skip tap can call AnimationSkip on each.
        /// </summary>
        private List<MemberRankController> _memberControllerList = new List<MemberRankController>();
        /// <summary>
        /// Bond rows, cleared at the start of DisplayCharaData before new rows are added.
        /// </summary>
        private List<MemberKizunaRankController> _memberKizunaRankControllers = new List<MemberKizunaRankController>();

        /// <summary>
        /// Must be run as a coroutine, and it returns once the player gauge step and the card step
        /// have run or stopped early.
        /// </summary>
        public IEnumerator Initialize(QuestFinishDto dto, Action callback) {
            Dto = dto;
            Callback = callback;

            CurrentDisplayStatus = DisplayStatus.StandBy;
            _goTapScreen.SetActive(false);
            pbOverlay.onClick.AddListener(() => OnOverlayTap());
            // The row templates stay hidden; DisplayCardData and DisplayCharaData clone them and
            // activate each clone.
            MemberObject.SetActive(false);
            _ptKizunaGauge.SetActive(false);

            // Player rank first, then cards; each yield lasts until that step's animations end.
            yield return DisplayPlayerData();
            yield return DisplayCardData();

            _isInitialized = true;
        }

        /// <summary>
        /// Fills the name, the exp counter and the rank gauge from rank_info, then yields until the
        /// gauge animation returns. A tap during this step sets the counter and the gauge to their
        /// final values instead.
        /// </summary>
        private IEnumerator DisplayPlayerData() {
            CurrentDisplayStatus = DisplayStatus.PlayerExp;

            var rankUpInfo = Dto.quest_result.rank_info;

            NameLabel.text = ContentsDataManager.Instance.playerData.nickname;
            // The counter is reset before the gained exp is added, so it runs from zero up to
            // rank_exp.add.
            ExpIncrementLabel.SetValueImmediate(0);
            ExpIncrementLabel.AddValue(rankUpInfo.rank_exp.add);

            // The after level is the before level plus the ranks gained; for example, rank 12 with
            // add 2 gives 14. The progress values pass through unchanged.
            LevelUpData rankData = new LevelUpData {
                max_level = rankUpInfo.max,
                before_status = new LevelUpStatusData {
                    level = rankUpInfo.rank.before,
                    exp_percent = rankUpInfo.rank_exp.before_progress,
                },
                after_status = new LevelUpStatusData {
                    level = (rankUpInfo.rank.before + rankUpInfo.rank.add),
                    exp_percent = rankUpInfo.rank_exp.after_progress,
                }
            };

            LevelGauge.SetData(rankData);
            yield return LevelGauge.StartAnimation();
        }

        /// <summary>
        /// Adds one row per card, starts their experience animations together, waits for them, then
        /// shows the tap prompt and the player rank-up effect. After a skip tap (state
        /// CardExpDisplaying) it still runs to its end. Once the bond step has begun (any later
        /// state), it stops at its next check.
        /// </summary>
        private IEnumerator DisplayCardData() {
            CurrentDisplayStatus = DisplayStatus.CardExpAnimating;
            yield return new WaitForSeconds(0.3f);

            var cardList = Dto.quest_result.card_list;
            for (int i = 0; i < cardList.Count; i++) {
                yield return new WaitForSeconds(0.1f);
                // Only states after CardExpDisplaying end the loop, so the remaining rows are
                // still added after a skip tap.
                if (CurrentDisplayStatus > DisplayStatus.CardExpDisplaying) {
                    yield break;
                }

                var memberRankObject = Instantiate(MemberObject, MemberRootObject);
                memberRankObject.SetActive(true);

                var controllerRect = memberRankObject.GetComponent<RectTransform>();
                // Rows stack downwards 106.5 units apart from the template's position; for
                // example, the third row (i = 2) sits 213 units lower.
                controllerRect.localPosition -= new Vector3(0, 106.5f * i);

                var memberController = memberRankObject.GetComponent<MemberRankController>();
                memberController.Initialize(cardList[i]);
                _memberControllerList.Add(memberController);

                // Each row fades in and slides to x = 239.5 over 0.2 s, and with the 0.1 s wait
                // per row the rows appear one after another.
                var sequence = DOTween.Sequence();
                sequence.Append(memberRankObject.GetComponent<CanvasGroup>().DOFade(1, 0.2f))
                        .Join(memberRankObject.transform.DOLocalMoveX(239.5f, 0.2f));
                sequence.Play();
            }

            yield return new WaitForSeconds(0.2f);
            if (CurrentDisplayStatus > DisplayStatus.CardExpDisplaying) {
                yield break;
            }

            // Only the first row gets true, so just one row is asked for the sound even though all
            // rows start together.
            var isPlaySE = true;
            foreach (var item in _memberControllerList) {
                item.AnimationStart(isPlaySE);

                if (isPlaySE) {
                    isPlaySE = false;
                }
            }

            // Because every row started at once, this wait ends when the longest row animation
            // ends.
            foreach (var member in _memberControllerList) {
                yield return new WaitWhile(() => member.IsAnimating);
            }

            if (CurrentDisplayStatus > DisplayStatus.CardExpDisplaying) {
                yield break;
            }
            // CardExpDisplaying here can only come from the skip tap, which has already played the
            // rank-up effect, so the effect is not started a second time.
            var wasSkipped = CurrentDisplayStatus == DisplayStatus.CardExpDisplaying;
            CurrentDisplayStatus = DisplayStatus.CardExpDisplaying;
            _goTapScreen.SetActive(true);

            var rankUpInfo = Dto.quest_result.rank_info;

            if (rankUpInfo.is_rankup && !wasSkipped) {
                _rankUpController.gameObject.SetActive(true);
                _rankUpController.Init(rankUpInfo);
                _rankUpController.PlayStartAnimation();
            }
        }

        /// <summary>
        /// Replaces the card rows with one bond gauge row per intimacy_list entry, animates them,
        /// then sets Finished and may open the bond rank-up popup. It is started only from
        /// OnOverlayTap in CardExpDisplaying and has no state checks, so after a skip it still runs
        /// to its end.
        /// </summary>
        private IEnumerator DisplayCharaData() {
            CurrentDisplayStatus = DisplayStatus.CharaExpAnimating;
            _goTapScreen.SetActive(false);
            yield return new WaitForSeconds(0.3f);

            var charas = Dto.quest_result.intimacy_list;

            // Destroy takes effect at the end of the frame, so childCount does not shrink while
            // this loop reads the children by index.
            for (int i = 0; i < MemberRootObject.childCount; i++) {
                var child = MemberRootObject.GetChild(i);
                UnityEngine.Object.Destroy(child.gameObject);
            }

            _memberKizunaRankControllers.Clear();

            // Same layout and timing as the card rows: 106.5 units apart, 0.1 s between rows, and
            // a 0.2 s fade and slide.
            for (int i = 0; i < charas.Count; i++) {
                yield return new WaitForSeconds(0.1f);

                var memberRankObject = Instantiate(_ptKizunaGauge, MemberRootObject);
                memberRankObject.SetActive(true);

                var controllerRect = memberRankObject.GetComponent<RectTransform>();
                controllerRect.localPosition -= new Vector3(0, 106.5f * i);

                var memberController = memberRankObject.GetComponent<MemberKizunaRankController>();
                memberController.Initialize(charas[i]);
                _memberKizunaRankControllers.Add(memberController);

                var sequence = DOTween.Sequence();
                sequence.Append(memberRankObject.GetComponent<CanvasGroup>().DOFade(1, 0.2f))
                        .Join(memberRankObject.transform.DOLocalMoveX(239.5f, 0.2f));
                sequence.Play();
            }

            yield return new WaitForSeconds(0.2f);

            var isPlaySE = true;
            foreach (var item in _memberKizunaRankControllers) {
                item.AnimationStart(isPlaySE);
                if (isPlaySE) {
                    isPlaySE = false;
                }
            }

            foreach (var member in _memberKizunaRankControllers) {
                yield return new WaitWhile(() => member.IsAnimating);
            }

            CurrentDisplayStatus = DisplayStatus.Finished;
            _goTapScreen.SetActive(true);

            // HasUnlockedBonuses decides from intimacy_list whether a popup is needed, and the
            // flag keeps this to a single popup.
            if (KizunaRankUpPopup.HasUnlockedBonuses(Dto.quest_result.intimacy_list) && !isKizunaRankUpPopupDisplayed) {
                isKizunaRankUpPopupDisplayed = true;
                UpperViewManager
                    .CreateAndShow(pfKizunaRankUpPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true)
                    .Init(Dto.quest_result.intimacy_list, false);
            }
        }

        /// <summary>
        /// Each call moves the state forward by exactly one value. In a running step it jumps that
        /// step to its end; in a finished step it starts the next one. Waiting ignores taps, so
        /// Callback is not run again.
        /// </summary>
        public void OnOverlayTap() {
            switch (CurrentDisplayStatus) {
                case DisplayStatus.StandBy: {
                        // Only changes the state; DisplayPlayerData sets the same value itself
                        // when it runs.
                        CurrentDisplayStatus = DisplayStatus.PlayerExp;
                    }
                    break;

                case DisplayStatus.PlayerExp: {
                        CurrentDisplayStatus = DisplayStatus.CardExpAnimating;
                        // Shows the final counter and gauge values. Setting CardExpAnimating ahead
                        // of DisplayCardData means the next tap skips the card animations.
                        ExpIncrementLabel.SetValueImmediate(Dto.quest_result.rank_info.rank_exp.add);
                        LevelGauge.ShowResult();
                    }
                    break;

                case DisplayStatus.CardExpAnimating: {
                        //Skip!
                        CurrentDisplayStatus = DisplayStatus.CardExpDisplaying;
                        // Completes and kills any tweens whose id is this enum value before each
                        // row is told to skip.
                        DG.Tweening.DOTween.Kill(DisplayStatus.CardExpAnimating, true);
                        foreach (var item in _memberControllerList) {
                            item.AnimationSkip();
                        }
                        _goTapScreen.SetActive(true);

                        var rankUpInfo = Dto.quest_result.rank_info;

                        // Same steps as the end of DisplayCardData; the coroutine can still be
                        // waiting on rows at this point, but it sees the state has already moved
                        // on and does not start the rank-up effect again.
                        if (rankUpInfo.is_rankup) {
                            _rankUpController.gameObject.SetActive(true);
                            _rankUpController.Init(rankUpInfo);
                            _rankUpController.PlayStartAnimation();
                        }
                    }
                    break;

                case DisplayStatus.CardExpDisplaying: {
                        // The card coroutine may still be running in the caller's coroutine; it
                        // stops itself once the state moves past CardExpDisplaying, so it cannot
                        // change the state or restart the rank-up effect after the bond step
                        // begins.
                        StopAllCoroutines();
                        // StartCoroutine runs DisplayCharaData up to its first wait at once, so
                        // the state is already CharaExpAnimating when this tap returns.
                        StartCoroutine(DisplayCharaData());
                    }
                    break;

                case DisplayStatus.CharaExpAnimating: {
                        // DisplayCharaData keeps waiting on the rows and then repeats the Finished
                        // steps; the popup flag stops it from opening a second popup.
                        CurrentDisplayStatus = DisplayStatus.Finished;
                        DG.Tweening.DOTween.Kill(DisplayStatus.CharaExpAnimating, true);
                        foreach (var item in _memberKizunaRankControllers) {
                            item.AnimationSkip();
                        }
                        _goTapScreen.SetActive(true);

                        if (
                            KizunaRankUpPopup.HasUnlockedBonuses(Dto.quest_result.intimacy_list) &&
                            !isKizunaRankUpPopupDisplayed
                        ) {
                            isKizunaRankUpPopupDisplayed = true;
                            UpperViewManager
                                .CreateAndShow(pfKizunaRankUpPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true)
                                .Init(Dto.quest_result.intimacy_list, false);
                        }
                    }
                    break;

                case DisplayStatus.Finished: {
                        // Waiting is set before the callback runs, so any later tap does nothing.
                        CurrentDisplayStatus = DisplayStatus.Waiting;
                        if (Callback != null) {
                            Callback();
                        }
                    }
                    break;

                case DisplayStatus.Waiting: {
                    }
                    break;
            }
        }

        /// <summary>
        /// The values follow display order and the &gt; checks in DisplayCardData rely on that
        /// order, so any new value must be placed at its position in the sequence.
        /// </summary>
        private enum DisplayStatus {
            StandBy = 0,
            PlayerExp = 1,
            CardExpAnimating = 2,
            CardExpDisplaying = 3,
            CharaExpAnimating = 4,
            Finished = 5,
            Waiting = 6,
        }
    }
}
