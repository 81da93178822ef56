/*
 * A popup that shows a message and offers two buttons: one opens the present list scene, and the
 * other closes the popup. Init sets the text and connects both buttons. The back key goes through
 * the close button's own click handler, so it closes the popup in the same way.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.MissionList
{
    public class MissionListRewardConfirmPopup : PopupBase
    {
        [SerializeField]
        private Text lbContent = null;

        [SerializeField]
        private Button pbGotoPresentBox = null;

        [SerializeField]
        private Button pbClose = null;

        public void Init(string message)
        {
            lbContent.text = message;

            pbGotoPresentBox.onClick.AddListener(() =>
            {
                // 報酬受取ページ遷移
                SceneTransitionManager.GotoScene(SceneType.PresentList, null, TransitionType.BgChange);
            });

            pbClose.onClick.AddListener(() =>
            {
                // ポップアップを閉じる
                HideAndDestroySelf();
            });
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            // Invoking the close button's click event runs the handler that Init attached, so the
            // back key destroys the popup just as a tap on close does.
            if(pbClose != null)
            {
                pbClose.onClick.Invoke();
            }
        }
    }
}
