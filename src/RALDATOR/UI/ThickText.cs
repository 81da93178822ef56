/*
 * A UI Text that accepts <b>…</b> markup and strips the tags from the text it displays. It passes
 * the position of each bold run in the stripped text to the attached Thick component, which is
 * told not to apply to the whole text. The getter returns the stripped string, while m_Text keeps
 * the raw text with its tags. Both the setter and OnEnable reparse the text through
 * UpdateTextAndTagInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

namespace RALDATOR.UI
{
    /// <summary>
    /// 部分的に太字にできるテキスト
    /// Thick使って実装されてるから使うならThickをアタッチしてる必要がある
    /// </summary>
    [RequireComponent(typeof(Thick))]
    public class ThickText : Text
    {
        private const string TAG_START_BOLD = "<b>";
        private const string TAG_END_BOLD = "</b>";

        private string _withoutBoldTagText;

        private Thick _thick;

        private List<int> _startBoldTagIndexList = new List<int>();
        private List<int> _endBoldTagIndexList = new List<int>();
        /// <summary>
        /// Each entry is (start, end) in stripped-text character indices, with end exclusive.
        /// </summary>
        private List<Vector2> _boldRangeList = new List<Vector2>();
        
        private Thick thick
        {
            get
            {
                // Fetched lazily, and applyWholeText is cleared on the first fetch so that only
                // the listed ranges are affected.
                if (_thick == null)
                {
                    _thick = GetComponent<Thick>();
                    _thick.applyWholeText = false;
                }

                return _thick;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateTextAndTagInfo(m_Text);
        }

        public override string text
        {
            get
            {
                return _withoutBoldTagText;
            }
            set
            {
                // Null or empty input clears all range data, and the graphic is only marked dirty
                // when there was text before.
                if (string.IsNullOrEmpty(value))
                {
                    _startBoldTagIndexList.Clear();
                    _endBoldTagIndexList.Clear();
                    _boldRangeList.Clear();
                    thick.boldRangeList = _boldRangeList.ToArray();
                    _withoutBoldTagText = string.Empty;

                    if (string.IsNullOrEmpty(m_Text))
                    {
                        return;
                    }

                    m_Text = string.Empty;
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    UpdateTextAndTagInfo(value);
                    
                    m_Text = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        private void UpdateTextAndTagInfo(string text)
        {
            _boldRangeList.Clear();

            // Running count of tag characters seen so far, used to turn raw indices into
            // stripped-text indices. Example: "a<b>bc</b>d" gives start 1, caretSum 3 and end 6,
            // so the range is (1, 3), which is "bc" in "abcd".
            int caretSum = 0;
            int startBoldTagIndex = text.IndexOf(TAG_START_BOLD, StringComparison.OrdinalIgnoreCase);

            while (startBoldTagIndex >= 0)
            {
                caretSum += TAG_START_BOLD.Length;
                int endBoldTagIndex = text.IndexOf(TAG_END_BOLD, startBoldTagIndex, StringComparison.OrdinalIgnoreCase);

                if (endBoldTagIndex >= 0)
                {
                    int boldStart = (startBoldTagIndex - caretSum) + TAG_START_BOLD.Length;
                    int boldEnd = endBoldTagIndex - caretSum;
                    _boldRangeList.Add(new Vector2(boldStart, boldEnd));

                    // 太文字範囲最後のタグの分
                    caretSum += TAG_END_BOLD.Length;
                }
                else
                {
                    // 終太文字終了タグが見つからないため処理終了
                    break;
                }

                // The next search starts at the closing tag, so runs are found in order and never
                // overlap.
                startBoldTagIndex = text.IndexOf(TAG_START_BOLD, endBoldTagIndex, StringComparison.OrdinalIgnoreCase);
            }

            // Tags are removed case-insensitively, including an unmatched <b> that stopped the
            // loop, so the displayed text carries no tags.
            _withoutBoldTagText = Regex.Replace(text, TAG_START_BOLD, string.Empty, RegexOptions.IgnoreCase);
            _withoutBoldTagText = Regex.Replace(_withoutBoldTagText, TAG_END_BOLD, string.Empty, RegexOptions.IgnoreCase);

            thick.applyWholeText = false;
            thick.boldRangeList = _boldRangeList.ToArray();
        }
    }
}
