/*
 * Shows a popup that lists the bonus items granted when a story ends. SetData flags the final
 * item, passes the list to the recycling list view, optionally sets the title, and wires the close
 * and receive-box buttons. Both buttons call HideAndDestroySelf before their follow-up runs. The
 * back key goes through the close button's click, so it takes the same path as a tap.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using RALDATOR.UpperView;
using RALDATOR.UI;
using System.Linq;
using Quaritro.Model;

namespace Quaritro.ScriptEngine
{
    /// <summary>
    /// Story finish bonus popup.
    /// </summary>
    public class StoryFinishBonusPopup : PopupBase
    {
        [SerializeField]
        private Button _pbClose;
        [SerializeField]
        private Button pbGotoReceiveBox;
        [SerializeField]
        private StoryFinishBonusListerView _bonusListerView;
        [SerializeField]
        private Text lbTitle;

        public void SetData(List<GiveBonus> dataList, string title = null, Action onClose = null, bool showGotoReceiveBox = false)
        {
            // A null or empty list destroys the popup at once and returns without ever calling
            // onClose.
            if (dataList == null || dataList.Count == 0)
            {
                HideAndDestroySelf(null);
                return;
            }
            dataList.Last().IsLast = true;
            _bonusListerView.SetItemList(dataList);
            // A null title leaves the label's existing text in place.
            if (title != null)
            {
                lbTitle.text = title;
            }
            _pbClose.onClick.AddListener(() =>
            {
                HideAndDestroySelf(() =>
                {
                    if (onClose != null)
                    {
                        onClose();
                    }
                });
            });

            pbGotoReceiveBox.gameObject.SetActive(showGotoReceiveBox);
            pbGotoReceiveBox.onClick.AddSingleListener(() =>
            {
                HideAndDestroySelf(() =>
                {
                    // This path closes the popup and opens the PresentList scene without running
                    // onClose.
                    SceneTransitionManager.GotoScene(SceneType.PresentList, null, TransitionType.BgChange);
                });
            });
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (_pbClose != null)
            {
                _pbClose.onClick.Invoke();
            }
        }
    }
}
