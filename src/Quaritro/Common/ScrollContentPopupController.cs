/*
 * Popup that shows a title, a message and a scrolling list of ScrollContentPopupData rows taken
 * from a PopupBody. Initialize gives each row an onClick that hides the popup and afterwards runs
 * the row's own callback, the shared callback and any URL scheme, in that order. The close button
 * runs only the shared callback. A null or empty list sends an error report and closes the popup
 * immediately.
 */
using System;
using Quaritro.Model;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Common
{
    /// <summary>
    /// ポップアップ表示 ｽｸﾛｰﾙ付き.
    /// </summary>
    /// <seealso cref="RALDATOR.UpperView.PopupBase" />
    public class ScrollContentPopupController : PopupBase
    {
        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private Text _messageText;

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private ScrollContentPopupScroll _conditionScroll;

        public void Initialize(PopupBody body, Action callback)
        {
            if (body.scroll_list == null || body.scroll_list.Count == 0)
            {
                ErrorReportApi.SendClientErrorReport("condition list is empty, so could not show popup.");
                HideAndDestroySelf(null);
                return;
            }

            _titleText.text = body.title;
            _messageText.text = body.contents;

            // Each row gets its onClick before SetItemList hands the rows to the scroll list, and
            // the lambda captures that row's own data.
            foreach (var data in body.scroll_list)
            {
                data.onClick = () =>
                {
                    HideAndDestroySelf(() =>
                    {
                        if (data.callback != null)
                        {
                            data.callback();
                        }

                        if (callback != null)
                        {
                            callback();
                        }

                        if (string.IsNullOrEmpty(data.url_scheme) == false)
                        {
                            UrlSchemeController.ActionUrlScheme(data.url_scheme, null);
                        }
                    });
                };
            }

            _conditionScroll.SetItemList(body.scroll_list);

            // Clearing the close button first keeps a repeated Initialize from stacking handlers.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() => HideAndDestroySelf(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            }));

            // Runs once after a 10 millisecond timer instead of within this call, so it comes
            // after the list population above.
            Observable.Timer(TimeSpan.FromMilliseconds(10)).Subscribe(_ =>
            {
                // スクロール位置が最下部になってるので、最上部に差し戻す。
                _scrollRect.verticalNormalizedPosition = 1;
            });
        }
    }

    /// <summary>
    /// Per-row data. Initialize overwrites onClick, while callback and url_scheme are the row's own
    /// actions that run after the popup hides.
    /// </summary>
    public class ScrollContentPopupData
    {
        public bool is_clear { get; set; }

        public string condition_description { get; set; }

        public string url_scheme { get; set; }

        public string button_text { get; set; }

        public ActivatePopupInfo activate_popup_info { get; set; }

        public int m_exchange_shop_group_id { get; set; }

        public Action callback { get; set; }

        public Action onClick { get; set; }
    }

    public class ActivatePopupInfo
    {
        public int m_item_id { get; set; }
        public int cost_count { get; set; }
        public int target_id { get; set; }
    }

    /// <summary>
    /// Lister that binds ScrollContentPopupCell to ScrollContentPopupData and adds no per-cell
    /// setup of its own.
    /// </summary>
    public class ScrollContentPopupScroll : LayoutGroupItemLister<ScrollContentPopupCell, ScrollContentPopupData>
    {
        protected override void OnCreateCell(ScrollContentPopupCell cell)
        {
        }
    }
}
