/*
 * A confirmation popup for spending items to complete the calling early. SetData fills in the
 * before and after counts and the prompt, and decides which buttons can be pressed. The Yes button
 * hides the popup and hands onExecute to HideAndDestroySelf as its callback. Cancel hides it
 * without running onExecute, and the back key does the same when Cancel is enabled. Map input is
 * locked before the show animation and unlocked after the hide animation, and onFinishOpen runs
 * once the show animation has finished.
 */
using UnityEngine;
using System.Collections;
using System;
using RALDATOR.UpperView;
using UnityEngine.UI;

namespace Quaritro.MilkHall
{
    public class ConfirmForceFinishPopup : PopupBase
    {
        [Header("Buttons")]
        [SerializeField]
        private Button YesButton;
        [SerializeField]
        private Button CancelButton;

        [Header("Labels")]
        [SerializeField]
        private Text UseExplanatoryText; //アイテムを◯◯使用しますか？
        [SerializeField]
        private Text DescriptionText;
        [SerializeField]
        private Text BeforeItem;
        [SerializeField]
        private Text AfterItem; //照会結果 - 残数

        /// <summary>
        /// Set by the caller and read only inside this class; Cancel and the back key never run
        /// onExecute.
        /// </summary>
        public System.Action onExecute { private get; set; }
        public System.Action onFinishOpen { private get; set; }

        public Button GetYesButton()
        {
            return YesButton;
        }


        private void Awake()
        {
            CancelButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf();
            });
            YesButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf(() =>
                {
                    if (onExecute != null) onExecute();
                });
            });
        }

        public void SetData(int currentItemCount, int consumeItemCount, bool isTutorial)
        {
            // The #,0 format groups thousands, so 12345 is shown as 12,345.
            BeforeItem.text = string.Format("{0:#,0}個", currentItemCount);
            UseExplanatoryText.text = string.Format("ダイヤ{0}個を使用して、呼び込みを完了させますか？", consumeItemCount);
            if (isTutorial)
            {
                AfterItem.text = string.Format("{0:#,0}個", currentItemCount);
                DescriptionText.text = "※チュートリアル中はダイヤが消費されません";
            }
            else
            {
                // The count is clamped at zero for display: owning 3 and needing 5 shows 0 rather
                // than -2.
                AfterItem.text = string.Format("{0:#,0}個", Mathf.Max(0, currentItemCount - consumeItemCount));
                DescriptionText.text = "※無償ダイヤから使用されます";
            }

            // Outside the tutorial, Yes needs enough items, so 3 owned and 5 needed leaves it
            // disabled. In the tutorial, Yes is always enabled and Cancel is disabled, so
            // confirming is the only way out.
            YesButton.interactable = currentItemCount >= consumeItemCount || isTutorial;
            CancelButton.interactable = !isTutorial;
        }

        public override IEnumerator PlayShowAnimation()
        {
            var mapController = FindObjectOfType<MapController>();
            if (mapController != null)
            {
                mapController.LockInput();
            }

            yield return base.PlayShowAnimation();

            if (onFinishOpen != null) onFinishOpen();
        }

        public override IEnumerator PlayHideAnimation()
        {
            yield return base.PlayHideAnimation();
            var mapController = FindObjectOfType<MapController>();
            if (mapController != null)
            {
                mapController.UnlockInput();
            }
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            // Because SetData disables Cancel in the tutorial, the back key cannot close the popup
            // there.
            if(CancelButton != null && CancelButton.interactable)
            {
                CancelButton.onClick.Invoke();
            }
        }
    }
}
