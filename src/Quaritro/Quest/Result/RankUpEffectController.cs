/*
 * Shows the player rank-up effect. Init fills the before and after ranks and the bonus lines from
 * a RankUpInfo. PlayStartAnimation fades in a blocking overlay and fires the Animator's start
 * trigger, and the clip calls back Anim_SE for sounds and Anim_OnEnd to fade out and hide the
 * object. Init must run before PlayStartAnimation, because Init is where the Animator is fetched.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Quest.Result
{
    [RequireComponent(typeof(Animator))]
    public class RankUpEffectController : MonoBehaviour
    {
        [SerializeField]
        private Text _rankBeforeText;
        [SerializeField]
        private Text _rankAfterText;
        [SerializeField]
        private Text _lpText;
        [SerializeField]
        private Text _storyKeyText;
        [SerializeField]
        private Text _friendText;
        [SerializeField]
        private Image _imageFade;
        [SerializeField]
        private CanvasGroup _canvasGroupFade;
        [SerializeField]
        private CanvasGroup _keyIconCanvas;

        private Animator _animator;

        /// <summary>
        /// Each bonus line is filled from a localized template and is shown only when its amount is
        /// above zero.
        /// </summary>
        public void Init(RankUpInfo rankData)
        {
            _animator = GetComponent<Animator>();

            _rankBeforeText.text = rankData.rank.before.ToString();

            // The after rank is the before rank plus the gain; for example, 9 + 1 shows 10.
            var rankAfter = rankData.rank.before + rankData.rank.add;
            _rankAfterText.text = rankAfter.ToString();

            _lpText.text = string.Format(
                ExternalTextController.Instance.GetText("rank_up_lp_message"),
                rankData.rankup_bonus.add_max_lp
            );

            _storyKeyText.text = string.Format(
                ExternalTextController.Instance.GetText("rank_up_key_message"),
                rankData.rankup_bonus.add_story_key
            );

            _friendText.text = string.Format(
                ExternalTextController.Instance.GetText("rank_up_friend_message"),
                rankData.rankup_bonus.add_max_friend
            );

            _lpText.gameObject.SetActive(rankData.rankup_bonus.add_max_lp > 0);
            _friendText.gameObject.SetActive(rankData.rankup_bonus.add_max_friend > 0);
            var hasKeyIncrease = rankData.rankup_bonus.add_story_key > 0;
            _storyKeyText.gameObject.SetActive(hasKeyIncrease);
            // The key icon is hidden by alpha rather than by deactivation.
            _keyIconCanvas.alpha = hasKeyIncrease ? 1 : 0;
        }

        public void PlayStartAnimation()
        {
            // The fade image catches raycasts so that taps cannot reach the UI beneath until
            // Anim_OnEnd.
            _imageFade.raycastTarget = true;
            _canvasGroupFade.DOFade(1f, 0.3f).SetEase(Ease.InCubic).Play();
            _animator.SetTrigger("StartTrigger");
        }

        // EndニメーションのEventから呼ばれる
        public void Anim_OnEnd()
        {
            _canvasGroupFade.DOFade(0f, 0.3f).SetEase(Ease.InCubic).Play();
            _imageFade.raycastTarget = false;
            // Deactivated right away; QuestResultExpController activates it again before each
            // Init.
            gameObject.SetActive(false);
        }

        public void Anim_SE(string id)
        {
            RALDATOR.Sound.SoundManager.SE.Play(id, 0f, false, 1f);
        }
    }
}
