/*
 * Shows the items gained from accumulated fes points after a battle, or skips straight to the next
 * animator step when there are none. When there are items, it makes its canvas visible, waits half
 * a second and plays the bonus list animation. It then waits for a tap that fires GoNext.
 * Initialize must be called before the object is enabled, because OnEnable reads the list.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Quaritro.Battle.Result
{
    public class BattleResultFesPointBonusController : MonoBehaviour
    {
        //--------------------------------------------------------
        //
        // インスペクター設定
        //
        //--------------------------------------------------------
        [Header("Prefab")]
        [SerializeField] private FriendListConfirmPopup pfFriendListConfirmPopup;

        [Header("外部参照")]
        [SerializeField] private Animator sceneAnimator;
        
        [Header("UI")]
        
        [SerializeField] private ResultBonusListController _bonusController;

        [SerializeField] private CanvasGroup canvasGroup;
        
        private BattleFinishDto _dto;

        
        private DisplayState _state;

        private enum DisplayState
        {
            StandBy,
            BonusList,
            WaitForTap
        }

        /// <summary>
        /// Entering WaitForTap forces the list animation to its end, whether the animation finished
        /// or a tap cut it short.
        /// </summary>
        private DisplayState State
        {
            get => _state;
            set
            {
                Debug.LogWarning(_state);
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

        public void OnEnable()
        {
            if (_dto.get_fes_point_bonus_list is null || _dto.get_fes_point_bonus_list.Count == 0)
            {
                Debug.LogWarning("イベントポイントの累積によって獲得したアイテムなし.");
                sceneAnimator.SetTrigger(@"GoNext");
            }
            else
            {
                Debug.LogWarning("イベントポイントの累積によって獲得したアイテムあり.");
                State = DisplayState.BonusList;
                canvasGroup.alpha = 1f;
            }
        }

        private void OnEnteredState(DisplayState newState)
        {
            switch (newState)
            {
                case DisplayState.BonusList:
                    StartCoroutine(StartAnimation());
                    break;
                case DisplayState.WaitForTap:
                    _bonusController.SkipAnimation();
                    break;
            }
        }

        /// <summary>
        /// A tap during BonusList skips to WaitForTap. When StartAnimation later sets WaitForTap
        /// again, the setter sees no change and does nothing. A tap in WaitForTap fires GoNext.
        /// </summary>
        public void OnTap()
        {
            switch (State)
            {
                case DisplayState.WaitForTap:
                    sceneAnimator.SetTrigger(@"GoNext");
                    break;
            }
            State++;
        }

        private IEnumerator StartAnimation()
        {
            yield return new WaitForSeconds(0.5f);
            yield return _bonusController.StartAnimation();
            State = DisplayState.WaitForTap;
        }
    }
}
