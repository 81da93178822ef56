/*
 * Static factory for alert popups. It picks a popup prefab by size and by whether a title is
 * given, has UpperViewManager create and show it on a layer, and fills it with button settings
 * through AlertPopup.Init. Confirm alerts get one button that is also the back-key action, and
 * yes/no alerts get a negative button then a positive one, mapped to false and true. The AndWait
 * variants are coroutines that show the same alert, wait until its button callback sets a local
 * flag, and then return.
 */
using System;
using System.Collections;

namespace RALDATOR.UpperView
{
    public static class AlertManager
    {
        public enum SizeType
        {
            Small,
            Medium,
            Large,
        }

        const string MESSAGE_WITH_TITLE_POPUP_S_PREFAB_PATH = "Prefabs/TitleAndMessageAlertPopup";
        const string MESSAGE_WITH_TITLE_POPUP_M_PREFAB_PATH = "Prefabs/TitleAndMessageAlertPopupM";
        const string MESSAGE_WITH_TITLE_POPUP_L_PREFAB_PATH = "Prefabs/TitleAndMessageAlertPopupL";

        /// <summary>
        /// _MESSAGE_WITH_TITLE_POPUP_PREFAB_PATH プレハブへのパス
        /// </summary>
        const string _MESSAGE_WITH_TITLE_POPUP_PREFAB_PATH = "Prefabs/VerticalLayoutAlertPopup";

        const string MESSAGE_POPUP_S_PREFAB_PATH = "Prefabs/MessageAlertPopup";
        const string MESSAGE_POPUP_M_PREFAB_PATH = "Prefabs/MessageAlertPopupM";
        const string MESSAGE_POPUP_L_PREFAB_PATH = "Prefabs/MessageAlertPopupL";
        const string DEFAULT_OK_BUTTON_LABEL = "　ＯＫ　";

        public static AlertPopup ShowConfirmAlert(string title, string message, Action closeCallback = null,
            UpperViewLayer layer = UpperViewLayer.Alert, SizeType sizeType = SizeType.Small)
        {
            // The label text comes from ExternalTextController under the key common_button_ok.
            return ShowConfirmAlert(title, message, AlertPopup.ButtonType.Positive, SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_ok"), closeCallback, layer, sizeType);
        }

        public static AlertPopup ShowConfirmAlertClose(string title, string message, Action closeCallback = null)
        {
            // Close variant: one Negative-styled button labeled through common_button_close, on
            // the default layer and size.
            return ShowConfirmAlert(title, message, AlertPopup.ButtonType.Negative, SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_close"), closeCallback);
        }

        public static AlertPopup ShowConfirmAlert(string title, string message, AlertPopup.ButtonType buttonType, string buttonLabel, Action closeCallback,
            UpperViewLayer layer = UpperViewLayer.Alert, SizeType sizeType = SizeType.Small)
        {
            var alertPopup = CreateAndShowAlert(title, layer, sizeType);

            var settings = new[] {
                new AlertPopup.ButtonSettings(buttonLabel, buttonType, closeCallback, true),
            };
            alertPopup.Init(title, message, settings);
            return alertPopup;
        }

        public static IEnumerator ShowConfirmAlertAndWait(string title, string message)
        {
            // Yields the inner IEnumerator, which Unity runs as a nested coroutine until the popup
            // closes.
            yield return ShowConfirmAlertAndWait(title, message, AlertPopup.ButtonType.Positive, SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_ok"), UpperViewLayer.Alert);
        }

        public static IEnumerator ShowConfirmAlertAndWait(string title, string message, AlertPopup.ButtonType buttonType, string buttonLabel, UpperViewLayer layer = UpperViewLayer.Alert)
        {
            var closed = false;
            // The close callback is the only place closed is set, so the wait ends only when the
            // button or the back key closes the popup.
            ShowConfirmAlert(title, message, buttonType, buttonLabel, () =>
            {
                closed = true;
            }, layer);
            yield return new UnityEngine.WaitUntil(() => closed);
        }

        public static AlertPopup ShowYesNoAlert(string title, string message, string positiveButtonLabel, string negativeButtonLabel, Action<bool> closeCallback, UpperViewLayer layer = UpperViewLayer.Alert, SizeType sizeType = SizeType.Small, bool pressNoOnBackKey = true)
        {
            var alertPopup = CreateAndShowAlert(title, layer, sizeType);

            var settings = new[] {
                new AlertPopup.ButtonSettings(negativeButtonLabel, AlertPopup.ButtonType.Negative, () => { closeCallback(false); }, pressNoOnBackKey),
                new AlertPopup.ButtonSettings(positiveButtonLabel, AlertPopup.ButtonType.Positive, () => { closeCallback(true); }, false),
            };
            alertPopup.Init(title, message, settings);
            return alertPopup;
        }

        public static IEnumerator ShowYesNoAlertAndWait(string title, string message, string positiveButtonLabel, string negativeButtonLabel, Action<bool> closeCallback, UpperViewLayer layer = UpperViewLayer.Alert, SizeType sizeType = SizeType.Small, bool pressNoOnBackKey = true)
        {
            var closed = false;
            var result = false;
            ShowYesNoAlert(title, message, positiveButtonLabel, negativeButtonLabel, (res) =>
            {
                closed = true;
                result = res;
            }, layer, sizeType, pressNoOnBackKey);
            yield return new UnityEngine.WaitUntil(() => closed);
            // The result is delivered only after the wait, so the caller's callback runs from the
            // coroutine rather than from the button click.
            if (closeCallback != null)
                closeCallback(result);
        }

        public static AlertPopup ShowAlert(string title, string message, AlertPopup.ButtonSettings[] buttonSettings, UpperViewLayer layer = UpperViewLayer.Alert, SizeType sizeType = SizeType.Small)
        {
            var alertPopup = CreateAndShowAlert(title, layer, sizeType);
            alertPopup.Init(title, message, buttonSettings);
            return alertPopup;
        }

        public static VerticalLayoutPopup ShowAlert(string title, string message, int buttonMaxRow,VerticalLayoutPopup.ButtonSettings[] buttonSettings, System.Action closeCallBack = null, UpperViewLayer layer = UpperViewLayer.Alert)
        {
            // sizeType does not apply here; this overload always uses the vertical layout prefab.
            var alertPopup = UpperViewManager.CreateAndShow<VerticalLayoutPopup>(_MESSAGE_WITH_TITLE_POPUP_PREFAB_PATH, layer: layer);
            alertPopup.Init(title, message, buttonMaxRow, buttonSettings, closeCallBack);
            return alertPopup;
        }

        static AlertPopup CreateAndShowAlert(string title, UpperViewLayer layer, SizeType sizeType)
        {
            // Example: Medium with the title "Error" picks TitleAndMessageAlertPopupM, while a
            // null or empty title picks MessageAlertPopupM.
            var hasTitle = !String.IsNullOrEmpty(title);
            var prefabPath = string.Empty;
            switch (sizeType)
            {
                case SizeType.Small:
                    prefabPath = hasTitle ? MESSAGE_WITH_TITLE_POPUP_S_PREFAB_PATH : MESSAGE_POPUP_S_PREFAB_PATH;
                    break;
                case SizeType.Medium:
                    prefabPath = hasTitle ? MESSAGE_WITH_TITLE_POPUP_M_PREFAB_PATH : MESSAGE_POPUP_M_PREFAB_PATH;
                    break;
                case SizeType.Large:
                    prefabPath = hasTitle ? MESSAGE_WITH_TITLE_POPUP_L_PREFAB_PATH : MESSAGE_POPUP_L_PREFAB_PATH;
                    break;
            }
            return UpperViewManager.CreateAndShow<AlertPopup>(prefabPath, layer: layer);
        }
    }
}
