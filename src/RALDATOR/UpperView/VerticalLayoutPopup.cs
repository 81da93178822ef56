/*
 * Builds a modal popup with a title, message and buttons from a list of settings. Init destroys
 * buttons from an earlier call, fills the texts and hides an empty message. It then clones one
 * prototype per setting, by button type, placing the first buttonMaxRow in the top container and
 * the rest in the bottom one. Every variable-text button is widened to the widest measured label.
 * A button click calls HideAndDestroySelf with that setting's callback; a background tap also
 * closes the popup and runs the close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALDATOR.UpperView
{
	public class VerticalLayoutPopup : PopupBase, IModalView
	{
		/// <summary>
		/// The values index _buttonPrototypes, so the inspector array must list prototypes in this
		/// member order.
		/// </summary>
		public enum ButtonType : int
		{
			Neutral,
			Positive,
			Negative,
			Other
		}

		public class ButtonSettings
		{
			public string label;
			public ButtonType imageType;
			public Action clickCallback;

			public ButtonSettings(string label, ButtonType imageType, Action clickCallback)
			{
				this.label = label;
				this.imageType = imageType;
				this.clickCallback = clickCallback;
			}
		}

		[Header("UI")]
		[SerializeField] Text _titleText;
		[SerializeField] Text _messageText;
		[SerializeField] RectTransform _buttonContainerTop;
		[SerializeField] RectTransform _buttonContainerBottom;
		[SerializeField] RectTransform _verticalLayoutRoot;

		[Header("Layout")]
		[SerializeField] float _buttonTextMargin;
		[SerializeField] float[] _buttonSpacings;
		[SerializeField] float[] _buttonSizeCandidates;
		[SerializeField] int _buttonMaxRow;

		[Header("Button Prototype")]
		[SerializeField] Button[] _buttonPrototypes;

		List<Button> _generatedButtons;
		Action _closeCallback;

		public VerticalLayoutPopup() { }

		void Awake()
		{
			// 非アクティブにしておいてからInstantiateで生成する
			foreach (var button in _buttonPrototypes)
			{
				button.gameObject.SetActive(false);
			}
		}

		public void Init(string title, string message, int buttonMaxRow, ButtonSettings[] settings, Action closeCallback)
		{
			// A reused popup destroys the buttons from its previous Init first, so they do not
			// pile up.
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
			// The argument overrides the inspector value used for the row split below.
			_buttonMaxRow = buttonMaxRow;
			// An empty message hides the text and shrinks the layout root by its height.
			// _messageText is null-checked here, like the assignment above.
			if (_messageText != null && string.IsNullOrEmpty(_messageText.text))
			{
				Debug.Log("_messageText is null");
				_messageText.gameObject.SetActive(false);
				_verticalLayoutRoot.sizeDelta -= new Vector2(0, _messageText.rectTransform.rect.height);
			}

			var messageTextLE = _messageText != null ? _messageText.GetComponent<LayoutElement>() : null;
			// A preferredHeight above the LayoutElement's minHeight means the message needs more
			// than its reserved height; only then is a line added.
			if (messageTextLE != null && _messageText.preferredHeight > messageTextLE.minHeight)
			{
				_messageText.text += "\n"; // 2行目の下が見切れることがあるので1行空ける
			}

			// With no settings, the texts are set but no buttons are made and the close callback
			// is not stored.
			if (settings == null || settings.Length == 0)
			{
				Debug.LogError("ButtonSetting is null or empty.");
				return;
			}

			float maxWidth = 0f;
			var variableTextContainers = new List<VariableTextContainer>();
			RectTransform parent = new RectTransform();
			int count = 0;
			foreach (var setting in settings)
			{
				Button buttonPrototype = _buttonPrototypes[(int)setting.imageType];
				Button button = UnityEngine.Object.Instantiate(buttonPrototype);
				_generatedButtons.Add(button);
				// foreach gives each iteration a fresh variable, so each button's lambda keeps its
				// own setting.
				button.onClick.AddListener(() =>
				{
					HideAndDestroySelf(() =>
					{
						if (setting.clickCallback != null)
						{
							setting.clickCallback();
						}
					});
				});

				var variableTextComponent = button.GetComponent<VariableTextContainer>();
				if (variableTextComponent != null) // Normalの時はComponentがInspector上から削除されていることがあるっぽい
				{
					variableTextComponent.minMargin = _buttonTextMargin;
					variableTextComponent.candidateWidths = _buttonSizeCandidates;
					// SetString's result is used as the label's width; maxWidth keeps the largest,
					// for example 180 and 240 give 240.
					maxWidth = Mathf.Max(variableTextComponent.SetString(setting.label), maxWidth);
				}
				else
				{
					maxWidth = Mathf.Max(button.GetComponent<RectTransform>().rect.width, maxWidth);
				}
				// Nulls are added too, and the width loop below skips them.
				variableTextContainers.Add(variableTextComponent);

				var layoutElement = button.GetComponent<LayoutElement>();
				if (layoutElement.minWidth >= maxWidth)
				{
					maxWidth = layoutElement.minWidth;
				}

				// count is zero-based: with buttonMaxRow 2 and four settings, buttons 0 and 1 go
				// to the top container and 2 and 3 to the bottom.
				parent = (count < _buttonMaxRow) ? _buttonContainerTop : _buttonContainerBottom;

				button.gameObject.SetActive(true);
				button.transform.SetParent(parent, false);
				button.transform.localScale = Vector3.one;
				count++;
			}
			if (_buttonContainerBottom.childCount > 0)
			{
				_buttonContainerBottom.gameObject.SetActive(true);
			}

			foreach (var container in variableTextContainers)
			{
				if (container != null)
				{
					// Applied after the loop, because the shared width is known only once every
					// label is measured.
					container.width = maxWidth;
				}
			}


			// 閉じたらボタンの処理
			if (closeCallback != null)
			{
				_closeCallback = closeCallback;
			}
		}

		public Button GetButtonByIndex(int index)
		{
			// Returns null for an index outside the list instead of throwing.
			return _generatedButtons.ElementAtOrDefault(index);
		}

		public List<Button> GetGeneratedButtons()
		{
			return new List<Button>(_generatedButtons);
		}

		public void OnTapBackground()
		{
			// The close callback runs right after the hide is requested, instead of being passed
			// to it as the button callbacks are.
			HideAndDestroySelf(null);
			if (_closeCallback != null)
			{
				_closeCallback();
			}
		}

	}
}
