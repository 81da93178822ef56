/*
 * A list cell for choosing a support item, with SupportItemCellData pairing each item with a
 * selection flag. DrawData fills the texts and icon and enables the toggle only when stock is
 * positive. It also writes toggle changes back into the cell data, so the list's data doubles as
 * the selection record. Clicks and value changes go up through three Action properties that the
 * lister view assigns.
 */
using System;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro {

    public class SupportItemSelectContentCell : ItemListerCell<SupportItemCellData> {
        [SerializeField] Text _possessionCountText;
        [SerializeField] Text _nameText;
        [SerializeField] Text _descriptionText;
        [SerializeField] Text _limitText;
        [SerializeField] RawImage _itemIcon;
        [SerializeField] Toggle _toggle;
        [SerializeField] GameObject _toggleOnLabel;
        [SerializeField] GameObject _toggleOffLabel;

        Common.ItemDialogContentData _data;

        public Action onToggleValueChange { private get; set; }//SupportItemSelectListerViewに通知
        public Action onToggleClick { private get; set; }//SupportItemSelectListerViewに通知
        public Action onDisabledToggleClick { private get; set; }//SupportItemSelectListerViewに通知

        void Awake()
        {
            // First() means only the first pointer click is observed for this cell's lifetime. A
            // click on a disabled toggle calls onDisabledToggleClick and then onToggleClick as
            // well.
            _toggle.OnPointerClickAsObservable()
                .First()
                .Subscribe(_ =>
                {
                    //無効状態の場合
                    if (onDisabledToggleClick != null && _toggle.interactable == false)
                    {
                        onDisabledToggleClick();
                    }

                    if (onToggleClick != null)
                    {
                        onToggleClick();
                    }
                })
                .AddTo(this);
        }

        protected override IEnumerator DrawData(SupportItemCellData data)
        {
            _data = data.itemData;
            _possessionCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_count"), _data.item_count);
            _nameText.text = _data.item_name;
            string limit_time_str =_data.GetLimitTimeString();
            if(string.IsNullOrEmpty(limit_time_str)){
                _limitText.gameObject.SetActive(false);
            }else{
                _limitText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_time_limit"), _data.GetLimitTimeString());
            }
            _descriptionText.text = _data.description;
            _itemIcon.color = new Color(1, 1, 1, 0f);
            TextureLoader.Item.LoadOrDownload(_data.m_item_id, (Texture2D tex) => {
                _itemIcon.texture = tex;
                _itemIcon.color = new Color(1, 1, 1, 1);
            });

            // Items with zero stock cannot be toggled.
            _toggle.interactable = (_data.item_count > 0);
            // isOn is assigned before this call adds its listener, so the new listener does not
            // run for this assignment, and the labels are set directly below instead.
            _toggle.isOn = data.isSelect;

            SetLabelActive(data.isSelect);
            _toggle.onValueChanged.AddListener((isOn) =>
            {
                // Writing back into the shared data lets the popup read the selection from
                // currentDataList.
                data.isSelect = isOn;
                SetLabelActive(isOn);

                if (onToggleValueChange != null)
                {
                    onToggleValueChange();
                }
            });

            yield break;
        }

        //ToggleGroupを紐付け
        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            _toggle.group = toggleGroup;
        }

        //Toggle onValueChangedでも呼んでるのでToggleGroup使ってわざわざ再Setしない
        public void SetLabelActive(bool isOn)
        {
            // Exactly one of the two labels is active at a time.
            _toggleOnLabel.SetActive(isOn);
            _toggleOffLabel.SetActive(!isOn);
        }
    }

    public class SupportItemCellData
    {
        public Common.ItemDialogContentData itemData { get; set; }
        public bool isSelect { get; set; }
    }
}
