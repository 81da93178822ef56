/*
 * Sets up a button from a RevivalFesButtonInfo. It may apply an immediate color state when the
 * event isn't playable, and it attaches a click handler that goes to an event top, goes to the
 * revival list or shows an alert. It then starts one of two balloon text effects. Clicks do
 * nothing until SetInfo has run, because the listener is added there. PlayAnimation is independent
 * of SetInfo and only fires an animator trigger.
 */
namespace Quaritro.Common
{
    using Quaritro.Model;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class RevivalEventButtonController : MonoBehaviour
    {
        [SerializeField]
        private RevivalEventButtonBalloonEffectController _effectController;
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private RALDATOR.UI.GraphicColorTransition _color;

        /// <summary>
        /// A null info returns before any listener or effect is set up, so this class gives the
        /// button no click handler.
        /// </summary>
        public void SetInfo(RevivalFesButtonInfo info)
        {
            if (info == null)
            {
                return;
            }

            // 未開始色表示
            if (!(info.is_playable))
            {
                _color.SetColorImmediate();
            }

            _button.onClick.AddListener(() =>
            {
                // イベントTop or 復刻一覧にいるなら無視する
                if ((RALDATOR.UpperView.SceneTransitionManager.currentScene == RALDATOR.UpperView.SceneType.EventTop && SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.isRevival) || RALDATOR.UpperView.SceneTransitionManager.currentScene == RALDATOR.UpperView.SceneType.RevivalList)
                {
                    return;
                }

                // The handler reads the flag when the button is clicked, from the same info object
                // that SetInfo captured.
                if (info.is_playable)
                {
                    // A positive revival id leads to the event top of the original fes found in
                    // master data. An id of zero or below opens the revival list instead. If the
                    // master lookup returns null, the click does nothing.
                    if (info.m_revival_fes_id > 0)
                    {
                        var masterData = Quaritro.Model.MasterDataRepository.revivalFes.FindOne(info.m_revival_fes_id);
                        if (masterData != null)
                        {
                            new SceneTransitionService().GoToEventTop(masterData.original_m_fes_id, true, RALDATOR.UpperView.TransitionType.BgChange);
                        }
                    }
                    else
                    {
                        RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.RevivalList, null, RALDATOR.UpperView.TransitionType.BgChange);
                    }
                }
                else
                {
                    // When the event isn't playable, a confirm alert is shown with a title and
                    // body read from external text keys and a null callback.
                    RALDATOR.UpperView.AlertManager.ShowConfirmAlert
                    (
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("fes_beginner_missions_complete_required_confirm_body"),
                        null
                    );
                }
            });

            // is_active takes precedence over is_campaign_term, and when both are false no effect
            // is played.
            if(info.is_active)
            {
                _effectController.PlayTextPlay();
            }
            else if(info.is_campaign_term)
            {
                _effectController.PlayTextFreeOpen();
            }
        }

        public void PlayAnimation()
        {
            _animator.SetTrigger("StartTrigger");
        }
    }
}
