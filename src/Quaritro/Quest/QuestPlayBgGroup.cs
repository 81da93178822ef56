/*
 * References to one background group's left and right foreground and background roots and its
 * canvas group.
 */
using UnityEngine;

namespace Quaritro.Quest
{
	/// <summary>
	/// クエストプレイの前面背景のコントローラー
	/// </summary>
	public class QuestPlayBgGroup : MonoBehaviour
	{
        public RectTransform _foregroundRootLeft;
        public RectTransform _foregroundRootRight;
        public CanvasGroup _bgCanvasGroup;
        public RectTransform _bgRootLeft;
        public RectTransform _bgRootRight;
	}
}
