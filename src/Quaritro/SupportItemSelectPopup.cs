/*
 * Popup for picking one support item. Initialize marks the item whose id matches setItemId. Each
 * toggle value change reports the currently selected id through onClose, and a toggle click or the
 * close button hides and destroys the popup. Clicks on disabled toggles are only forwarded to the
 * caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro
{
    public class SupportItemSelectPopup : PopupBase
    {
        public Action<int> onClose { private get; set; }
        public Action onDisabledToggleClick { private get; set; }

        [SerializeField] Button _closeButton;
        [SerializeField] SupportItemSelectListerView _itemLister;

        void Awake()
        {
            _closeButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf();
            });
            _itemLister.onToggleClick = () =>
            {
                HideAndDestroySelf();
            };
            _itemLister.onDisabledToggleClick = () =>
            {
                if (onDisabledToggleClick != null)
                {
                    onDisabledToggleClick();
                }
            };
            _itemLister.onToggleValueChange = () =>
            {
                if (onClose != null)
                {
                    // Runs for every value change a cell reports, so onClose can fire more than
                    // once during one switch and receives whatever is selected at that moment.
                    int item_id = GetSelectItemId();
                    onClose(item_id);
                }
            };
        }

        public void Initialize(List<Quaritro.Common.ItemDialogContentData> itemList, int setItemId)
        {
            List<SupportItemCellData> datalist = new List<SupportItemCellData>();
            foreach (var item in itemList)
            {
                datalist.Add(new SupportItemCellData()
                {
                    itemData = item,
                    isSelect = item.m_item_id == setItemId
                });
            }
            _itemLister.SetItemList(datalist);
        }

        /// <summary>
        /// 選択されている商品のItemIdを取得する
        /// </summary>
        int GetSelectItemId()
        {
            // The first selected entry wins; 0 is returned when none is selected.
            var firstSelectedData = _itemLister.currentDataList.FirstOrDefault(d => d.isSelect == true);
            if (firstSelectedData != null)
            {
                return firstSelectedData.itemData.m_item_id;
            }
            else
            {
                return 0;
            }
        }

        public override IEnumerator PlayHideAnimation()
        {
            yield return base.PlayHideAnimation();
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (_closeButton != null)
            {
                // Makes the back key act like the close button, whose listener hides and destroys
                // the popup.
                _closeButton.onClick.Invoke();
            }
        }
    }
}
