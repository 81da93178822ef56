/*
 * Builds the tower floor picker. TowerEventRankingLevelPopupController.DrawData creates one
 * TowerEventRankingLevelPopupCell for each floor from 1 to maxLevel. Each cell puts the formatted
 * floor label on both its active and inactive buttons and shows only the one that matches the
 * selection. When a floor is picked, the popup hides itself first and passes the floor to onSelect
 * from the hide callback, so the caller gets the choice only after the popup is gone. A short
 * timer then scrolls the list to the top.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using UniRx;

namespace Quaritro.EventRanking
{
    /// <summary>
    /// タワーイベントランキング階層リストポップアップのセル
    /// ロックされている階層が来ることにも注意してください
    /// </summary>
    public class TowerEventRankingLevelPopupCell : MonoBehaviour
    {
        [SerializeField]
        private Text _activeButtonText = default;

        [SerializeField]
        private Text _inactiveButtonText = default;

        [SerializeField]
        private GameObject _activeButtonObject = default;

        [SerializeField]
        private GameObject _inactiveButtonObject = default;

        [SerializeField]
        private Button _levelSelectButton = default;

        /// <summary>
        /// isSelected shows either the active or the inactive button object, never both; a null
        /// onSelect makes the tap do nothing.
        /// </summary>
        public void DrawData(int levelNumber, bool isSelected, UnityAction<int> onSelect)
        {
            var text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("toewr_event_ranking_level_list_button_label"), levelNumber.ToString());
            _activeButtonText.text = text;
            _inactiveButtonText.text = text;
            _activeButtonObject.SetActive(isSelected);
            _inactiveButtonObject.SetActive(!isSelected);
            _levelSelectButton.onClick.AddSingleListener(() =>
            {
                onSelect?.Invoke(levelNumber);
            });
        }
    }

    /// <summary>
    /// タワーイベントランキング階層リストポップアップ
    /// </summary>
    public class TowerEventRankingLevelPopupController : PopupBase
    {
        [SerializeField]
        private Button _popupCloseButton;

        [SerializeField]
        private Transform _levelListGrid;

        [SerializeField]
        private ScrollRect _listScrollRect;

        [SerializeField]
        private TowerEventRankingLevelPopupCell _levelCellPrototype;

        public void DrawData(int maxLevel, int targetLevel, UnityAction<int> onSelect)
        {
            // Hides the template so it is not seen as a row; each clone is switched back on right
            // after it is created.
            _levelCellPrototype.gameObject.SetActive(false);

            foreach (Transform child in _levelListGrid)
            {
                Destroy(child.gameObject);
            }

            // Floors count from 1 to maxLevel inclusive: maxLevel 3 with targetLevel 2 makes three
            // cells with the second one highlighted. A maxLevel of 0 gives an empty list, and a
            // targetLevel outside the range highlights nothing.
            for (var i = 1; i <= maxLevel; i++)
            {
                var cell = Instantiate(_levelCellPrototype, _levelListGrid);
                cell.gameObject.SetActive(true);
                cell.DrawData(i, i == targetLevel, (int level) =>
                {
                    HideAndDestroySelf(() =>
                    {
                        onSelect?.Invoke(level);
                    });
                });
            }

            _popupCloseButton.onClick.AddSingleListener(() =>
            {
                HideAndDestroySelf();
            });

            // After 0.1 seconds, sets verticalNormalizedPosition to 1, the top of the ScrollRect.
            // AddTo(this) disposes the timer if this component is destroyed first.
            Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                _listScrollRect.verticalNormalizedPosition = 1f;
            }).AddTo(this);
        }
    }
}
