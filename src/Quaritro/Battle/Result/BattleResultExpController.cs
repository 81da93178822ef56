/*
 * Shows one cell per intimacy entry of the battle finish data, animates the cells, then offers a
 * rank up popup. A small state machine drives this. Enabling the object enters CardExp, which
 * clones the template cell for each entry and starts every cell. Once no cell is animating, or on
 * a tap, Finished completes the animations and checks for unlocked bonuses. A tap in Finished
 * fires the scene animator's GoNext trigger. Initialize must have stored the data before the
 * object is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Chara;
using Quaritro.Quest.Result;
using DG.Tweening;
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.Battle.Result
{
    public class BattleResultExpController : MonoBehaviour
    {
        //--------------------------------------------------------
        //
        // インスペクター設定
        //
        //--------------------------------------------------------
        [Header("Prefab")]
        [SerializeField] private KizunaRankUpPopup pfKizunaRankUpPopup;
        
        [Header("外部参照")]
        [SerializeField] private Animator sceneAnimator;
        
        [Header("UI")]
        [SerializeField] private LevelUpThumbController _memberObject;
        [SerializeField] private GameObject _tapScreen;

        private BattleFinishDto _dto;

        private DisplayState _state;

        private enum DisplayState
        {
            StandBy,
            CardExp,
            Finished
        }

        /// <summary>
        /// Setting the current value does nothing; any other value is stored and its entry action
        /// runs once.
        /// </summary>
        private DisplayState State
        {
            get => _state;
            set
            {
                if (value == _state)
                {
                    return;
                }
                _state = value;
                OnEnteredState(_state);
            }
        }

        public void Initialize(BattleFinishDto dto)
        {
            _dto = dto;
        }

        private List<LevelUpThumbController> _cells = new List<LevelUpThumbController>();

        public void OnEnable()
        {
            State = DisplayState.CardExp;
        }

        private void OnEnteredState(DisplayState newState)
        {
            switch (newState)
            {
                case DisplayState.CardExp:
                    StartCoroutine(Animate());
                    break;
                case DisplayState.Finished:
                    // Completes the tweens whose id is the CardExp value and jumps every cell to
                    // its end state before the popup check.
                    DOTween.Kill(DisplayState.CardExp, true);
                    _cells.ForEach(cell => cell.AnimationSkip());
                    // 絆度ランクアップしていたらポップアップを表示する
                    ShowKizunaRankUpPopup();
                    break;
            }
        }

        /// <summary>
        /// Advances one state per tap. In CardExp it skips to Finished. In Finished it fires GoNext
        /// and moves past the last declared state, which OnEnteredState ignores.
        /// </summary>
        private void OnScreenTap()
        {
            switch (State)
            {
                case DisplayState.Finished:
                    sceneAnimator.SetTrigger(@"GoNext");
                    break;
            }
            State++;
        }

        private IEnumerator Animate()
        {
            // Assigned to the field, not the property, so the entry action does not run a second
            // time.
            _state = DisplayState.CardExp;

            foreach (var exp in _dto.intimacy_list)
            {
                // Clones share the template's parent, and the template itself is hidden once all
                // the clones are made.
                var member = Instantiate(_memberObject, _memberObject.transform.parent);
                member.Initialize(exp);
                _cells.Add(member);
            }

            _memberObject.gameObject.SetActive(false);
            
            // With no entries, Finished runs its skip and its popup check on an empty list, and
            // then the tap handler fires GoNext at once.
            if (_cells.Count == 0)
            {
                // 絆度加算がなければ次の画面へ
                State = DisplayState.Finished;
                Debug.LogWarning("絆度加算なし.");
                OnScreenTap();
                yield break;
            }
            
            // Only the first cell is told to play its sound effect, so a list of three cells plays
            // it once.
            var isPlaySE = true;
            foreach (var cell in _cells)
            {
                DOTween.Sequence()
                    .Append(cell.GetComponent<CanvasGroup>().DOFade(1f, 0.2f))
                    .OnComplete(() => { })
                    .Play();
                
                cell.AnimationStart(isPlaySE);
                
                if (isPlaySE)
                {
                    isPlaySE = false;
                }
            }

            yield return new WaitWhile(() => _cells.Any(t => t.IsAnimating));

            State = DisplayState.Finished;
        }

        private void ShowKizunaRankUpPopup()
        {
            // Copies each entry's character id and its before and after ranks into the popup's own
            // type. The popup opens only if HasUnlockedBonuses reports any.
            var kizunaList = _dto.intimacy_list.Select(i => new ResultInfo.Intimacy()
            {
                m_chara_id  = i.m_chara_id,
                intimacy = new ResultInfo.Intimacy.IntimacyRank() { after = i.intimacy.after, before = i.intimacy.before }
            }).ToList();

            if (!KizunaRankUpPopup.HasUnlockedBonuses(kizunaList))
            {
                return;
            }
            
            var popup = UpperViewManager.CreateAndShow(pfKizunaRankUpPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
            popup.Init(kizunaList);
        }
    }
}
