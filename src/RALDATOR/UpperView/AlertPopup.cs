/*
 * Builds the buttons of an alert popup at run time from hidden prototype buttons and lays them out
 * in one centered row. Init clones a prototype for each ButtonSettings and wires each click to
 * hand that setting's callback to HideAndDestroySelf. It also records the first back-action
 * setting for OnClickBackKey. Widths come from VariableTextContainer where present and shrink to
 * fit the container when needed. Init can run again because it first destroys the buttons from the
 * previous call.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALDATOR.UpperView
{
    public class AlertPopup : PopupBase, IBackKeyHandler
    {
        /// <summary>
        /// ボタンの種類
        /// </summary>
        /// <remarks>
        /// ここで返すenumの値は画像のインデックスと同じ。
        /// </remarks>
        public enum ButtonType
        {
            Neutral,
            Positive,
            Negative,
        }

        /// <summary>
        /// Describes one button: its text, which prototype to clone, the callback run on close, and
        /// whether the back key triggers it.
        /// </summary>
        public class ButtonSettings
        {
            public string label;
            public ButtonType imageType;
            public Action closeCallback;
            public bool isBackAction;

            public ButtonSettings(string label, ButtonType imageType, Action closeCallback, bool isBackAction)
            {
                this.label = label;
                this.imageType = imageType;
                this.closeCallback = closeCallback;
                this.isBackAction = isBackAction;
            }
        }

        [Header("UI")]
        [SerializeField]
        Text _titleText;
        [SerializeField]
        Text _messageText;
        [SerializeField]
        RectTransform _buttonContainer;

        [Header("Layout")]
        /// <summary>
        /// ボタンの中で文字列がなるべく左右に余ってわ良いように、
        /// 最低でもこの幅はマージンに使われる。
        /// </summary>
        [SerializeField]
        float _buttonTextMargin;
        /// <summary>
        /// ボタン数に応じたボタン間の間隔。
        /// </summary>
        [SerializeField]
        float[] _buttonSpacings;
        /// <summary>
        /// ボタンの候補となる大きさ一覧。
        /// </summary>
        [SerializeField]
        float[] _buttonSizeCandidates;

        [Header("Button Prototype")]
        [SerializeField] Button[] _buttonPrototypes;

        /// <summary>
        /// Buttons made by the last Init, in settings order; null until the first Init.
        /// </summary>
        List<Button> _generatedButtons;
        bool _closeOnBack;
        Action _backAction;

        void Awake()
        {
            // Prototypes are hidden so only the clones made by Init are visible.
            foreach (var prototype in _buttonPrototypes)
            {
                prototype.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// ボタンの配置を計算し、アラートポップアップを初期化する。
        /// </summary>
        public void Init(string title, string message, ButtonSettings[] settings)
        {
            // Earlier buttons are destroyed so a repeated Init starts from an empty row.
            if (_generatedButtons != null)
            {
                foreach (var button in _generatedButtons)
                {
                    GameObjectUtil.SafeDestroyObject(button);
                }
                _generatedButtons.Clear();
            }
            else
            {
                _generatedButtons = new List<Button>();
            }

            if (_titleText != null)
            {
                _titleText.text = title;
            }

            if (_messageText != null)
            {
                _messageText.text = message;
            }

            // Back behavior is reset here and set again from the new settings below.
            _closeOnBack = false;
            _backAction = null;

            // _messageText is null-checked here too, like the assignment above.
            var messageLayoutElementSetting = _messageText != null ? _messageText.GetComponent<LayoutElement>() : null;

            // When the message is taller than the LayoutElement's minHeight, a trailing newline is
            // appended.
            if (messageLayoutElementSetting != null && _messageText.preferredHeight > messageLayoutElementSetting.minHeight)
            {
                _messageText.text += "\n";
            }

            // ButtonSettingがない場合は適当にもろもろを設定する
            if (settings == null || settings.Length == 0)
            {
                if (_messageText != null)
                {
                    var size = _messageText.GetComponent<RectTransform>().sizeDelta;
                    size.y += 64;
                    _messageText.GetComponent<RectTransform>().sizeDelta = size;

                    var localPos = (Vector2)_messageText.GetComponent<RectTransform>().localPosition;
                    localPos.y -= 32;
                    _messageText.GetComponent<RectTransform>().localPosition = localPos;
                }
                Debug.LogError("ButtonSetting is null or empty.");

                return;
            }

            var minWidth = 0f;

            var variableTextContainers = new List<VariableTextContainer>();

            foreach (var setting in settings)
            {
                // imageType picks the prototype; for example, Negative (2) clones
                // _buttonPrototypes[2].
                var prototype = _buttonPrototypes[(int)setting.imageType];
                var button = Instantiate(prototype);
                _generatedButtons.Add(button);
                button.onClick.AddListener(() =>
                {
                    // The click hands the setting's callback to HideAndDestroySelf, which receives
                    // it as a continuation.
                    HideAndDestroySelf(() =>
                    {
                        if (setting.closeCallback != null)
                        {
                            setting.closeCallback();
                        }
                    });
                });

                var variableTextContainer = button.GetComponent<VariableTextContainer>();
                if (variableTextContainer != null)
                {
                    variableTextContainer.minMargin = _buttonTextMargin;
                    variableTextContainer.candidateWidths = _buttonSizeCandidates;
                    // minWidth ends as the widest width over all buttons, taken from SetString's
                    // return value or from the button's own rect.
                    minWidth = Mathf.Max(variableTextContainer.SetString(setting.label), minWidth);
                } else
                {
                    minWidth = Mathf.Max(button.GetComponent<RectTransform>().rect.width, minWidth);
                }

                variableTextContainers.Add(variableTextContainer);

                // Clones copy the inactive state of the prototype, so they are activated here.
                button.gameObject.SetActive(true);
                button.transform.SetParent(_buttonContainer, false);
                button.transform.localScale = Vector3.one;

                // Only the first setting with isBackAction is used for the back key.
                if (!_closeOnBack && setting.isBackAction)
                {
                    _closeOnBack = true;
                    _backAction = setting.closeCallback;
                }
            }

            // Spacing is picked by button count minus 2: 2 buttons use index 0 and 3 use index 1;
            // 1 button or a count past the array uses the last entry, or 0 if the array is empty.
            var spacing = _buttonSpacings.LastOrDefault();
            var idx = settings.Length - 2;
            if (idx >= 0 && idx < _buttonSpacings.Length)
            {
                spacing = _buttonSpacings[idx];
            }

            // Example: width 200, spacing 20 and 3 buttons give (200+20)*3-20 = 640.
            var totalWidth = (minWidth + spacing) * settings.Length - spacing;

            if (totalWidth > _buttonContainer.rect.width)
            {
                // ボタンの表記分にマージンを入れたら容器の幅に収まらない場合
                // ボタンの幅を小さくして容器の幅に収める。
                totalWidth = _buttonContainer.rect.width;
                // Example: with a container 600 wide, minWidth = (600 - 2*20) / 3 ≈ 186.67.
                minWidth = (totalWidth - (settings.Length - 1) * spacing) / settings.Length;
            }

            // Starts at the left button's center so the row is centered on 0; continuing the
            // example, x = -206.67, 0, 206.67.
            var localX = -0.5f * (totalWidth - minWidth);
            foreach (var button in _generatedButtons)
            {
                button.transform.localPosition = new Vector3(localX, 0, 0);
                localX += minWidth + spacing;
            }

            foreach (var variableTextContainer in variableTextContainers)
            {
                if (variableTextContainer != null)
                {
                    // Every button with a VariableTextContainer gets the same width; the others
                    // keep their prefab size.
                    variableTextContainer.width = minWidth;
                }
            }
        }

        /// <summary>
        /// settingsで指定したインデックスの要素に対応するボタンを返す。
        /// </summary>
        public Button GetButtonByIndex(int index)
        {
            // Returns null when index is out of range.
            return _generatedButtons.ElementAtOrDefault(index);
        }

        public List<Button> GetGeneratedButtons()
        {
            // Returns a copy, so changes made by callers don't affect the popup's list.
            return new List<Button>(_generatedButtons);
        }

        public void OnClickBackKey()
        {
            // Acts only if Init found a back-action setting; otherwise the back key is ignored.
            if (_closeOnBack)
            {
                HideAndDestroySelf(() =>
                {
                    if (_backAction != null)
                    {
                        _backAction();
                    }
                });
            }
        }
    }
}
