/*
 * Draws one gacha series tab as a pair of buttons, an active one and an inactive one, plus a badge
 * with a count. DrawData copies the DTO's series, name and badge count into the cell and wires the
 * inactive button to the DTO's callback. SwitchTabState then shows exactly one of the two buttons,
 * depending on whether the stored series equals the selected one. isType compares against that
 * same stored series, so DrawData must have run before either call gives a meaningful answer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Card.Gacha
{
    public class TabListerCell:ItemListerCell<TabListerCellDto>
    {
        [SerializeField]
        private Button _activeButton;

        [SerializeField]
        private Text _activeButtonText;

        [SerializeField]
        private Button _inactiveButton;

        [SerializeField]
        private Text _inactiveButtonText;

        /// <summary>
        /// newアイコンのバッジを表示するテキスト
        /// </summary>
        [SerializeField]
        private Text _newCountText;

        /// <summary>
        /// newアイコンのバッジのオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject _newCountObject;

        /// <summary>
        /// シリーズタイプ
        /// </summary>
        GachaSeries _type;

        protected override IEnumerator DrawData(TabListerCellDto tabData)
        {
            _type = tabData.type;
            _activeButtonText.text = tabData.name;
            _inactiveButtonText.text = tabData.name;
            // A click handler is added here only to the inactive button, so pressing the tab that
            // is already shown as active triggers nothing from this cell.
            _inactiveButton.onClick.AddSingleListener(() =>
            {
                // The null-conditional call means a DTO without a callback leaves the tab press as
                // a no-op.
                tabData.onActiveCallback?.Invoke();
            });

            _newCountText.text = tabData.badgeCount.ToString();

            // The badge shows only for a positive count: 3 shows "3", while 0 or a negative count
            // hides it, though the text is still set.
            _newCountObject.SetActive(tabData.badgeCount > 0);
            // All drawing is synchronous, so the coroutine ends on its first step.
            yield break;
        }

        /// <summary>
        /// タブ選択時のボタン表示切り替え
        /// </summary>
        /// <param name="type">タブのタイプ</param>
        public void SwitchTabState(GachaSeries type)
        {
            bool isSelected = _type == type;
            _activeButton.gameObject.SetActive(isSelected);
            _inactiveButton.gameObject.SetActive(!isSelected);
        }

        /// <summary>
        /// タイプ指定したタブの取得
        /// </summary>
        /// <param name="type">指定したいタブのタイプ</param>
        /// <returns>指定したタブならtrue</returns>
        public bool isType(GachaSeries type)
        {
            return _type == type;
        }

        /// <summary>
        /// Exposes the inactive button, the one that carries the click handler wired in DrawData.
        /// </summary>
        public Button TabButton => _inactiveButton;
    }
}
