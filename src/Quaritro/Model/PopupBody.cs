/*
 * Popup description: a type, title, text and buttons, plus fields used by particular kinds, such
 * as images, guide steps, a page path, scroll items and bonuses. SizeType and Button.ButtonType
 * translate its own enums into AlertManager and AlertPopup types. A kind without its own case
 * falls through to the default branch.
 */
using System.Collections.Generic;
using Quaritro.Common;
using RALDATOR.UpperView;

namespace Quaritro.Model
{
    public class PopupBody
    {
        /// <summary>
        /// Members take implicit values in declaration order, so middle sits after large;
        /// reordering shifts every later number.
        /// </summary>
        public enum PopupType
        {
            small,
            medium,
            large,
            middle,
            tutorial,
            webview,
            scroll,
            bonus,
            exchangeShop
        }

        public PopupType popup_type { get; set; }
        public string title { get; set; }

        /// <summary>
        /// ポップアップの本文. 原則 plain テキストを入れます.
        /// </summary>
        public string contents { get; set; }

        /// <summary>
        /// ボタン要素のリスト.
        /// </summary>
        public List<PopupBody.Button> bottom_buttons { get; set; }

        public AlertManager.SizeType SizeType
        {
            get
            {
                // middle shares Medium with medium. large and every remaining kind, such as
                // tutorial or webview, fall to Large.
                switch (this.popup_type)
                {
                    case PopupType.small:   return AlertManager.SizeType.Small;
                    case PopupType.medium:  return AlertManager.SizeType.Medium;
                    case PopupType.middle:  return AlertManager.SizeType.Medium;
                    case PopupType.large:
                    default:                return AlertManager.SizeType.Large;
                }
            }
        }

        public List<string> image_list { get; set; }

        public int guide_number { get; set; }
        public int guide_step { get; set; }
        public string page_path { get; set; }
        public string page_hash { get; set; }

        public List<ScrollContentPopupData> scroll_list { get; set; }
        public string sub_title { get; set; }
        public List<GiveBonus> bonus_list { get; set; }
        public int content_id { get; set; }

        public class Button
        {
            public enum Display
            {
                /// <summary>
                /// The @ prefix lets the keyword default serve as a member name. It is value 0, the
                /// value an unset display holds.
                /// </summary>
                @default,
                negative,
                positive,
                neutral,
            }

            public string name { get; set; }
            public string url_scheme { get; set; }
            public Display display { get; set; }

            public AlertPopup.ButtonType ButtonType
            {
                get
                {
                    // default and neutral both yield Neutral, as does any value outside the
                    // declared members.
                    switch (this.display)
                    {
                        case Display.negative:  return AlertPopup.ButtonType.Negative;
                        case Display.positive:  return AlertPopup.ButtonType.Positive;
                        case Display.@default:
                        case Display.neutral:   
                        default:                return AlertPopup.ButtonType.Neutral;
                    }
                }
            }
        }
    }
}
