/*
 * Alert demo built on AlertManager: a single-button confirm alert, a yes/no alert whose callback
 * receives the choice as a bool, and a custom alert with three buttons described by
 * ButtonSettings. OnEnterScene wires the buttons. OnExitScene yields on ShowConfirmAlertAndWait,
 * so the exit coroutine does not finish until that alert is dismissed.
 */
using System.Collections;
using UnityEngine;
using RALDATOR.UpperView;

namespace CyviRen.Sample3
{
    public class Sample3Controller : SceneControllerBase
    {
        [SerializeField] private UnityEngine.UI.Button _backButton = null;
        [SerializeField] private UnityEngine.UI.Button _showConfirmAlertButton = null;
        [SerializeField] private UnityEngine.UI.Button _showYesNoAlertButton = null;
        [SerializeField] private UnityEngine.UI.Button _showCustomAlertButton = null;

        public override IEnumerator OnEnterScene()
        {
            _backButton.onClick.AddListener(delegate
            {
                SceneTransitionManager.GotoScene(SceneType.SampleTop);
            });

            _showConfirmAlertButton.onClick.AddListener(delegate
            {
                ShowConfirmAlert();
            });

            _showYesNoAlertButton.onClick.AddListener(delegate
            {
                ShowYesNoAlert();
            });

            _showCustomAlertButton.onClick.AddListener(delegate
            {
                ShowCustomAlert();
            });

            yield break;
        }

        public override IEnumerator OnExitScene()
        {
            // Passes null as the title; this coroutine stays suspended until the alert's button is
            // pressed.
            yield return AlertManager.ShowConfirmAlertAndWait(
                null, "シーン遷移時の暗転中にアラートを出すことも可能です。\n" +
                "コルーチン内でAlertManager.ShowConfirmAlertAndWaitを呼ぶことで\n" +
                "ボタンが押されるまで待機できます。");
        }

        private void ShowConfirmAlert()
        {
            // Named arguments give the single Positive button its own label and a callback that
            // runs when the alert closes.
            AlertManager.ShowConfirmAlert(
                title: "OKアラート",
                message: "AlertManager.ShowConfirmAlertで\nアラートメッセージポップアップを表示します。\n\n" +
                "テキストの文字数やボタンラベルの文字数に応じて\n枠やボタンのサイズが自動的に調整されます。",
                buttonType: AlertPopup.ButtonType.Positive,
                buttonLabel: "このボタンをタップで閉じる",
                closeCallback: delegate
                {
                    Debug.Log("「OK」ボタンが押された");
                });
        }

        private void ShowYesNoAlert()
        {
            // Button labels are looked up by key through ExternalTextController rather than
            // written as literals.
            AlertManager.ShowYesNoAlert(
                title: "はい・いいえアラート",
                message: "AlertManager.ShowYesNoAlertで\nはい・いいえ系のメッセージポップアップを表示します。",
                positiveButtonLabel: ExternalTextController.Instance.GetText("common_button_yes"),
                negativeButtonLabel: ExternalTextController.Instance.GetText("common_button_no"),
                closeCallback: delegate(bool result)
                {
                    // true maps to the positive label and false to the negative one.
                    Debug.Log(result ? "「はい」を選択" : "「いいえ」を選択");
                });
        }

        private void ShowCustomAlert()
        {
            // Each ButtonSettings takes a label, a button type, a click callback and a bool flag,
            // and the array length sets the number of buttons. Only the second button sets the
            // flag to true.
            AlertManager.ShowAlert(
                title: "カスタムアラート",
                message: "AlertManager.ShowAlertで\n任意の個数、ラベルのボタンのアラートを表示します。",
                buttonSettings: new AlertPopup.ButtonSettings[]
                {
                    new AlertPopup.ButtonSettings
                    (
                        "ボタン１",
                        AlertPopup.ButtonType.Positive,
                        delegate
                        {
                            Debug.Log("「ボタン１」を選択");
                        },
                        false
                    ),

                    new AlertPopup.ButtonSettings
                    (
                        "ボタン２",
                        AlertPopup.ButtonType.Negative,
                        delegate
                        {
                            Debug.Log("「ボタン２」を選択");
                        },
                        true
                    ),
                    new AlertPopup.ButtonSettings
                    (
                        "ボタン３",
                        AlertPopup.ButtonType.Neutral,
                        delegate
                        {
                            Debug.Log("「ボタン３」を選択");
                        },
                        false
                    ),
                });
        }
    }
}
