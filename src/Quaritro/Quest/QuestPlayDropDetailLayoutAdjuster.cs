/*
 * Resizes the drop detail panel for a number of entries. Each entry is perBaseSize.x wide, and
 * rightSpacing goes between entries. Example: base 100, spacing 10 and count 3 give a root width
 * of 320, and the other rects get 300.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Quest
{
    public class QuestPlayDropDetailLayoutAdjuster : MonoBehaviour
    {
        [SerializeField] RectTransform _dropDetailRoot;
        [SerializeField] List<RectTransform> _adjustRectList;
        [SerializeField] Vector2 perBaseSize = Vector2.zero;
        [SerializeField] float rightSpacing;

        public void Adjust(int count)
        {
            var width = perBaseSize.x * count;

            _dropDetailRoot.sizeDelta = new Vector2(width + rightSpacing * (count - 1), perBaseSize.y);

            foreach(var adjustRect in _adjustRectList)
            {
                adjustRect.sizeDelta = new Vector2(width, perBaseSize.y);
            }
        }
    }
}
