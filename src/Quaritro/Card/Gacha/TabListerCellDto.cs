/*
 * Carries what one tab cell draws: its series, label, badge count and the action run on press.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Quaritro.Card.Gacha
{
    public class TabListerCellDto
    {
        public GachaSeries type { get; set; }
        public string name { get; set; }
        /// <summary>
        /// ガチャのNEWボタンの表示数
        /// </summary>
        public int badgeCount { get; set; }
        public UnityAction onActiveCallback { get; set; }
    }
}
