/*
 * Builds a row of support item slots from a list of slot definitions, and keeps a reset button and
 * an auto set button matched to what the slots hold. CreateSelectableSlot clears the content and
 * creates one slot per definition. It stores that slot's owned candidate items in _haveItemInfo at
 * the same index the slot has in _itemSlotList, then redraws the buttons and applies spacing.
 * Choosing an item in the popup, auto set and reset all change slot ids and then call
 * drawResetAndAutoSetButton again, so the visible button follows the filled state.
 * CreateSelectedSlot builds slots from already chosen ids, and GetSetItemIdList reads chosen ids
 * back. Awake has to run before either creation method, because SetSpacing reads the map it
 * builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Quaritro.ItemList;
using Quaritro.Common;
using RALDATOR.UpperView;
using Quaritro.Model;

namespace Quaritro.Common
{
    /// <summary>サポートアイテムスロットグループのコントローラー
    /// </summary>
    public class SupportItemSlotGroupController : MonoBehaviour
    {
        #region SerializeField

        /// <summary>スロット
        /// </summary>
        [SerializeField]
        private GameObject _slotPrefab;

        /// <summary>
        /// Parent of every created slot; CreateSelectableSlot destroys its existing children before
        /// adding new ones.
        /// </summary>
        [SerializeField]
        private RectTransform _content;

        /// <summary>
        /// Layout group whose spacing SetSpacing replaces according to the current slot count.
        /// </summary>
        [SerializeField]
        private HorizontalLayoutGroup _layoutGroup;

        /// <summary>
        /// Shown whenever the auto set button is hidden; pressing it empties every slot and redraws
        /// both buttons.
        /// </summary>
        [SerializeField]
        private Button _resetButton;
        /// <summary>
        /// Shown only when at least one slot has an owned candidate item and no slot holds an item
        /// yet.
        /// </summary>
        [SerializeField]
        private Button _autoSetButton;

        /// <summary>
        /// Popup prefab handed to UpperViewManager.CreateAndShow when a slot that has owned
        /// candidates is pressed.
        /// </summary>
        [SerializeField]
        private SupportItemSelectPopup _supportItemSelectPopup;

        /// <summary>スロットごとのSpacing値
        /// </summary>
        [SerializeField]
        private float[] _spacingList = new float[MAX_SLOT];

        #endregion

        #region private

        /// <summary>キー：スロット数 値：スロット間の値
        /// </summary>
        private Dictionary<int, float> _dicSpacing;

        /// <summary>スロットを保持するリスト
        /// </summary>
        private List<ItemSlot> _itemSlotList = new List<ItemSlot>();

        /// <summary>スロットの最大数
        /// </summary>
        private const int MAX_SLOT = 4;

        /// <summary>デッキに入力可能な所持アイテムのリスト
        /// </summary>
        private List<List<UItemData>> _haveItemInfo;

        /// <summary>デッキに入力可能な所持アイテムが一枚以上　あるかどうか
        /// </summary>
        private bool _isHaveItem = false;
        #endregion

        /// <summary>
        /// Invoked from the shortage alert's URL scheme callback when the scheme resolves to the
        /// shop exchange popup link type.
        /// </summary>
        public Action onExchangeCallback { private get; set; }

        /// <summary>
        /// Maps slot counts starting at 1 to the serialized spacing values, so index 0 applies to a
        /// single slot; for example, _spacingList {10, 8, 6, 4} gives a three slot row a spacing of
        /// 6.
        /// </summary>
        void Awake()
        {
            _dicSpacing = new Dictionary<int, float>();

            for (int i = 0; i < _spacingList.Length; i++)
            {
                _dicSpacing.Add(i + 1, _spacingList[i]);
            }
        }

        /// <summary>スロットを生成する
        /// </summary>
        public void CreateSelectableSlot(List<SupportItem> supportItemList)
        {
            // Removes slots from a previous build; Unity's Destroy takes effect at the end of the
            // frame, so old children still exist while the new slots are added.
            foreach (Transform t in _content)
            {
                Destroy(t.gameObject);
            }

            // Resets all per-slot state, so index i in the slot list and in _haveItemInfo refers
            // to the same new slot.
            _haveItemInfo = new List<List<UItemData>>();
            _itemSlotList = new List<ItemSlot>();
            _isHaveItem = false;

            //スロット生成
            foreach (SupportItem item in supportItemList)
            {
                GameObject g = Instantiate(_slotPrefab, _content);
                ItemSlot itemSlot = g.GetComponent<ItemSlot>();

                var idList = item.item_id_list;
                // Owned items whose id is in this slot's allowed list; the query is deferred, so
                // Any, Sum and ToList below each evaluate it again against ItemManager.UItemList.
                var itemDataQuery = ItemManager.UItemList.Where(t => idList.Contains(t.m_item_id));

                var itemCount = 0;
                System.Action onPushSelectButton = null;

                // A slot with owned candidates opens the selection popup; a slot with none opens
                // the shortage alert instead.
                if (itemDataQuery.Any())
                {
                    _isHaveItem = true;

                    onPushSelectButton = () =>
                    {
                        var popup = UpperViewManager.CreateAndShow(_supportItemSelectPopup, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
                        // When the popup closes with a chosen id, the slot takes it and the
                        // buttons are redrawn, because the filled state may have changed.
                        popup.onClose = (itemId) =>
                        {
                            itemSlot.SetItemSelectable(itemId);
                            
                            drawResetAndAutoSetButton();
                        };
                        // Tapping a disabled entry in the popup shows the shortage alert for this
                        // slot's definition.
                        popup.onDisabledToggleClick = () =>
                        {
                            showItemLackPopup(item);
                        };

                        // The popup receives every allowed id, owned or not, through
                        // GetItemDataList, together with the id the slot currently holds.
                        popup.Initialize(GetItemDataList(idList), itemSlot.setItemId);
                    };

                    // The count shown on the slot is the total over all owned allowed items; for
                    // example, owned counts of 3 and 2 give 5. It stays 0 when nothing is owned.
                    itemCount = itemDataQuery.Sum(d => d.item_count);
                }
                else
                {
                    onPushSelectButton = () => 
                    {
                        showItemLackPopup(item);
                    };
                }
                // The slot starts with the first allowed id, or 0 when the allowed list is empty.
                var initId = item.item_id_list.FirstOrDefault();
                itemSlot.Initialize(initId, itemCount, onPushSelectButton);

                _itemSlotList.Add(itemSlot);

                // Stored at the slot's own index so that auto set can pair each candidate list
                // with its slot.
                _haveItemInfo.Add(itemDataQuery.ToList());
            }
            drawResetAndAutoSetButton();
            // Spacing is chosen from the number of slots just created.
            SetSpacing(_itemSlotList.Count);
        }

        /// <summary>リセットもしくはオールオートボタンを描画
        /// </summary>
        private void drawResetAndAutoSetButton()
        {
            // Both buttons are optional; if either is missing, no button state or listener is set
            // at all.
            if (_resetButton == null || _autoSetButton == null)
            {
                return;
            }

            // スロットにアイテムが一つ以上入っているかどうか
            var isFilledSlot = false;
            // A slot counts as filled when its id is above 0.
            foreach (ItemSlot item in _itemSlotList)
            {
                if (item.setItemId <= 0)
                {
                    continue;
                }
                isFilledSlot = true;
                break;
            }


            // For example, if owned items exist and every slot is at 0, auto set is shown and
            // reset is hidden. In every other case, including when nothing is owned, reset is
            // shown.
            var showAutoSetButton = _isHaveItem && !isFilledSlot;

            // オールオートボタンとリセットボタンの設定
            _resetButton.gameObject.SetActive(!showAutoSetButton);
            _autoSetButton.gameObject.SetActive(showAutoSetButton);
            if (showAutoSetButton)
            {
                // Auto set fills only the slots whose candidate list is not empty, taking one item
                // for each from the sort below.
                _autoSetButton.onClick.AddSingleListener(() =>
                {
                    for (int i = 0; i < _haveItemInfo.Count; i++)
                    {
                        var haveItemInfo = _haveItemInfo[i];
                        if (!haveItemInfo.Any())
                        {
                            continue;
                        }

                        // Items that have a limit end date come before items without one; these
                        // are ordered by their end date strings compared as text, and ties go to
                        // the higher id. For example, two items with the same end date and ids 7
                        // and 4 resolve to id 7.
                        UItemData item = haveItemInfo.OrderByDescending(x => !string.IsNullOrEmpty(x.limit_end_date)).ThenBy(x => x.limit_end_date).ThenByDescending(x => x.m_item_id).First();
                        _itemSlotList[i].SetItemSelectable(item.m_item_id);
                        
                        // The buttons swap only once a slot is actually filled, so a click that
                        // finds no candidates leaves auto set visible.
                        _resetButton.gameObject.SetActive(true);
                        _autoSetButton.gameObject.SetActive(false);
                    }

                });
            }
            // After everything is cleared, the redraw shows auto set again when owned items exist.
            _resetButton.onClick.AddSingleListener(() =>
            {
                ResetAllItemSlot();

                drawResetAndAutoSetButton();
            });
        }

        /// <summary> デッキの組み合わせ状態からスロットを生成する
        /// </summary>
        public void CreateSelectedSlot(List<int> itemIdList, bool isEffect = false)
        {
            // Adds to the existing slot list and content without clearing them, so spacing uses
            // the total count including any earlier slots.
            foreach (var id in itemIdList)
            {
                GameObject g = Instantiate(_slotPrefab, _content);
                ItemSlot slot = g.GetComponent<ItemSlot>();
                slot.SetItemSelected(id, isEffect);
                _itemSlotList.Add(slot);
            }
            SetSpacing(_itemSlotList.Count);
        }

        /// <summary>生成したスロットのリストを返す
        /// </summary>
        public List<int> GetSetItemIdList()
        {
            // Ids of filled slots in slot order; slots with id 0 are dropped, so a position in the
            // result need not match a slot index.
            List<int> list = _itemSlotList.Select(d => d.setItemId).Where(id => id != 0).ToList();
            return list;
        }

        /// <summary>スロットのアイテムを外す
        /// </summary>
        public void ResetAllItemSlot()
        {
            // Sets every slot to 0, which drawResetAndAutoSetButton treats as empty.
            foreach (ItemSlot item in _itemSlotList)
            {
                item.SetItemSelectable(0);
            }
        }

        /// <summary>idListからUItemDataを取得する
        /// </summary>
        public List<ItemDialogContentData> GetItemDataList(int[] idList)
        {
            List<ItemDialogContentData> contentDataList = new List<ItemDialogContentData>();
            foreach (int id in idList)
            {
                // Owned data is preferred and master data is the fallback, so the result has one
                // entry per id, in input order.
                UItemData uItemData = ItemManager.UItemList.FirstOrDefault(d => d.m_item_id == id);

                if(uItemData != null)
                {
                    contentDataList.Add(new ItemDialogContentData(uItemData));
                    continue;
                }

                MItemData mItemData = MasterDataRepository.item.FindOne(id);

                contentDataList.Add(new ItemDialogContentData(mItemData));

            }
            return contentDataList;
        }


        /// <summary>スロット数から、スロット間のスキマの長さをセットする
        /// </summary>
        private void SetSpacing(int slotCount)
        {
            // Counts with no configured spacing, such as 0 or more than the serialized array
            // length, leave the current spacing unchanged.
            if (!_dicSpacing.ContainsKey(slotCount))
            {
                return;
            }
            _layoutGroup.spacing = _dicSpacing[slotCount];
        }

        /// <summary>アイテム不足ポップアップを表示する
        /// </summary>
        private void showItemLackPopup(SupportItem item)
        {
            // Yes/no alert whose positive button is labelled with the definition's button_text;
            // choosing it runs that definition's url_scheme.
            AlertManager.ShowYesNoAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("support_item_shortage_popup"),
                item.button_text,
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                isPositive =>
                {
                    if (isPositive)
                    {
                        UrlSchemeController.ActionUrlScheme(item.url_scheme, linkType =>
                        {
                            switch (linkType)
                            {
                                // Only the shop exchange popup link type reaches
                                // onExchangeCallback; scene and other types do nothing more here.
                                case UrlSchemeController.LinkType.shopExchangePopup:
                                    onExchangeCallback();
                                    break;
                            }
                        });
                    }
                },
                RALDATOR.UpperView.UpperViewLayer.Alert,
                AlertManager.SizeType.Small,
                true
            );

        }
    }
}
