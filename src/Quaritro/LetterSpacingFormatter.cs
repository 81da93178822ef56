/*
 * Rewraps a UI Text by inserting newlines. The label's text is watched for changes, and each row
 * is broken wherever the running width would exceed the RectTransform width read once in Start.
 * That running width is fontSize per character plus LetterSpacing spacing per gap.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Linq;
using UniRx;

/// <summary>
/// テキストの文頭の位置を決める
/// </summary>

namespace Quaritro
{
	public class LetterSpacingFormatter : MonoBehaviour
	{
		Text Label;
		float Space;
		float Width;
		string DisplayText;

		void Start()
		{
			Label = GetComponent<Text>();
			Space = this.GetComponent<LetterSpacing>().spacing;
			Width = this.GetComponent<RectTransform>().sizeDelta.x;

			Label.ObserveEveryValueChanged(t => t.text)
					.Subscribe(newText =>
			{
				// Skips the text this component wrote itself, so its own output is not rewrapped
				// again.
				if (newText == DisplayText) { return; }
				if (Label.horizontalOverflow == HorizontalWrapMode.Overflow) { return; }

				var sb = new StringBuilder();
				var textRows = newText.Split('\n');
				for (var rowIndex = 0; rowIndex < textRows.Length; ++rowIndex)
				{
					var row = textRows[rowIndex];
					var sum = 0.0f;
					for (var current = 0; current < row.Length; ++current)
					{
						if (current < row.Length - 1) // ラスト文字の右は計算しない
						{
							// Spacing is added once for each gap between letters in a row.
							sum += Space; // 文字と文字の間隔
						}

						sum += Label.fontSize; // 文字サイズ
						if (sum > Width)
						{
							sb.Append("\n");
							// Example with fontSize 20, spacing 2 and width 60: sums run 22, 44,
							// then 66 at the third character, so a newline goes before it and the
							// count restarts at 22.
							sum = Space + Label.fontSize;
						}
						sb.Append(row.ToCharArray()[current]);
					}

					if (newText.EndsWith("\n") || rowIndex < textRows.Length - 1)
					{
						sb.Append("\n"); // 改行入れる 
					}
				}
				DisplayText = sb.ToString();
				Label.text = DisplayText;
			});
		}
	}
}
