/*
 * Fills one recovery-item row of the LP or SP dialog, decides whether its use button is enabled,
 * and opens a confirmation popup when the button is pressed. Initialize must run first, because it
 * stores the mode, item data and callback that OnUseButton reads later. Labels come from
 * ExternalTextController format keys, and the icon loads asynchronously. Stamina figures are read
 * live from ContentsDataManager's playerData at both steps. OnUseButton computes before and after
 * values, passes them with the item data to RecoveryItemConfirmDialog, and forwards the popup's
 * result to the stored callback.
 */
using Quaritro.Common;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

/*
 * LPとSPの回復用アイテムコンテンツ
 */
namespace Quaritro.Common
{
    public class RecoveryItemDialogContent : MonoBehaviour
    {
        [SerializeField]
        Text _possessionCountText;

        [SerializeField]
        Text _nameText;

        [SerializeField]
        Text _descriptionText;

        [SerializeField]
        Text _limitText;

        [SerializeField]
        RawImage _itemIcon;

        [SerializeField]
        RecoveryItemConfirmDialog _confirmDialogPrefab;

        [SerializeField]
        Button _pbUse;

        /// <summary>
        /// Set by Initialize and dereferenced by OnUseButton, so the button must not fire before
        /// Initialize runs.
        /// </summary>
        ItemDialogContentData _data;
        RecoveryItemDialog.Mode _mode;
        Action<RecoveryItemConfirmDialog.Results> _usedCallback;

        public void Initialize(RecoveryItemDialog.Mode mode_, ItemDialogContentData data_, Action<RecoveryItemConfirmDialog.Results> usedCallback_)
        {
            _usedCallback = usedCallback_;
            _mode = mode_;
            _data = data_;

            _possessionCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_count_middle"), _data.item_count);
            _nameText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_use_title"), _data.item_name, _data.cost_count);
            string limit_time_str = _data.GetLimitTimeString();
            // An empty string means the item has no time limit, so the label is hidden; otherwise
            // the string is fetched again for the formatted label.
            if (limit_time_str == string.Empty)
            {
                _limitText.gameObject.SetActive(false);
            }
            else
            {
                _limitText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_time_limit"), _data.GetLimitTimeString());
            }
            _descriptionText.text = _data.description;
            // The icon stays fully transparent until the texture callback fires, so no blank or
            // stale image shows while it loads.
            _itemIcon.color = new Color(1, 1, 1, 0f);
            TextureLoader.Item.LoadOrDownload(_data.m_item_id, (Texture2D tex) => {
                _itemIcon.texture = tex;
                _itemIcon.color = new Color(1, 1, 1, 1);
            });

            if (_mode == RecoveryItemDialog.Mode.LP)
            {
                bool isEnoughItemCount = false;
                // Gem-addition items are paid from the global gem count rather than the item's own
                // stock; a cost of 3 needs ItemManager.gem_count of at least 3.
                if (data_.item_type == ItemType.gem_addition)
                {
                    isEnoughItemCount = (ItemManager.gem_count >= data_.cost_count);
                }
                else
                {
                    isEnoughItemCount = (_data.item_count >= data_.cost_count);
                }
                int now = SingletonBehaviour<ContentsDataManager>.Instance.playerData.lp.current;
                int max = SingletonBehaviour<ContentsDataManager>.Instance.playerData.lp.max_stamina;
                bool isCurrentFull = now >= max;

                // LP use needs enough stock and a current value below max_stamina.
                _pbUse.interactable = isEnoughItemCount && !isCurrentFull;
            }
            else if (_mode == RecoveryItemDialog.Mode.SP)
            {
                bool isEnoughItemCount = false;
                if (data_.item_type == ItemType.gem_addition)
                {
                    isEnoughItemCount = (ItemManager.gem_count >= data_.cost_count);
                }
                else
                {
                    isEnoughItemCount = (_data.item_count >= data_.cost_count);
                }
                int now = SingletonBehaviour<ContentsDataManager>.Instance.playerData.sp.current;
                int max = SingletonBehaviour<ContentsDataManager>.Instance.playerData.sp.max_stamina;
                bool isOver = false;
                // realAddValue is the room left below the cap, and _itemEffect is the effect per
                // unit of cost, so cost_count must be nonzero. With max 100, now 90, effect 20 and
                // cost 2, room is 10 and per-unit is 10; 10 <= 10 and 90 + 20 > 100, so isOver
                // disables the button. With effect 30 and cost 1, per-unit 30 exceeds room 10,
                // isOver stays false and the button stays enabled.
                int realAddValue = max - now;
                int _itemEffect = data_.effect / data_.cost_count;
                if (_itemEffect <= realAddValue)
                {
                    isOver = now + data_.effect > max;
                }
                bool isCurrentFull = now >= max;
                _pbUse.interactable = isEnoughItemCount && !isOver && !isCurrentFull;
            }
        }

        bool IsSPFull()
        {
            return SingletonBehaviour<ContentsDataManager>.Instance.playerData.IsSPFull();
        }

        bool IsLPFull()
        {
            return SingletonBehaviour<ContentsDataManager>.Instance.playerData.IsLPFull();
        }

        /// <summary>
        /// Fullness is checked again at press time, because stamina may have changed since
        /// Initialize; when full, an alert is shown and no popup opens.
        /// </summary>
        public void OnUseButton()
        {
            int now = 0;
            int after = 0;
            int max = 0;

            // LP treats this raw effect as a percentage of max_lp; SP adds it as a flat amount.
            int _itemEffect = _data.effect;

            // 回復
            if (_mode == RecoveryItemDialog.Mode.LP)
            { // LP
                if (IsLPFull()) //現在のLPがMAXの場合はreturn
                {
                    AlertManager.ShowConfirmAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_lp_is_full"),
                        () => { }, UpperViewLayer.Alert, AlertManager.SizeType.Small
                        );
                    return;
                }

                now = SingletonBehaviour<ContentsDataManager>.Instance.playerData.lp.current;
                // Multiplication runs before the integer division: max_lp 50 and effect 30 give 50
                // * 30 / 100 = 15. The result is not clamped to max here.
                after = SingletonBehaviour<ContentsDataManager>.Instance.playerData.lp.current + SingletonBehaviour<ContentsDataManager>.Instance.playerData.max_lp * _itemEffect / 100;
                max = SingletonBehaviour<ContentsDataManager>.Instance.playerData.max_lp;
            }
            else
            { //SP
                if (IsSPFull()) //現在のSPがMAXの場合はreturn
                {
                    AlertManager.ShowConfirmAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_sp_is_full"),
                        () => { }, UpperViewLayer.Alert, AlertManager.SizeType.Small
                        );
                    return;
                }

                now = SingletonBehaviour<ContentsDataManager>.Instance.playerData.sp.current;
                // Current 40 and effect 30 give after 70.
                after = SingletonBehaviour<ContentsDataManager>.Instance.playerData.sp.current + _itemEffect;
                max = SingletonBehaviour<ContentsDataManager>.Instance.playerData.max_sp;
            }

            string itemDescriptionStr = string.Empty;
            // Both messages show stock as item_count before and item_count - 1 after, regardless
            // of cost_count, plus the mode name and the before and after values. The gem message
            // has no item name.
            if (_data.isItemTypeGem())
            {
                itemDescriptionStr = string.Format(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("gem_use_confirm_message"),
                    _data.item_count,
                    _data.item_count - 1,
                    _mode.ToString(),
                    now,
                    after);
            }
            else
            {
                itemDescriptionStr = string.Format(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("item_use_confirm_message"),
                    _data.item_name,
                    _data.item_count,
                    _data.item_count - 1,
                    _mode.ToString(),
                    now,
                    after
                    );
            }

            // The popup gets the cost, stock and exchange-shop fields together with the values;
            // this class only forwards the popup's result.
            RecoveryItemConfirmDialog dialog = UpperViewManager.CreateAndShow<RecoveryItemConfirmDialog>(_confirmDialogPrefab, UpperViewMode.Popup, UpperViewLayer.Popup);
            RecoveryItemConfirmDialog.InitParam initParms = new RecoveryItemConfirmDialog.InitParam();

            initParms._itemEffect = _itemEffect;
            initParms._before = now;
            initParms._after = after;
            initParms._max = max;
            initParms._itemCount = _data.item_count;

            initParms._itemName = _data.item_name;
            initParms.m_item_id = _data.m_item_id;
            initParms._itemType = _data.item_type;
            initParms._mode = _mode;
            initParms._consumeCount = _data.cost_count;
            initParms._mExchangeShop = _data._mExchangeShop;
            initParms.exchangeCount = _data.ExchangeCount;
            dialog.Init(
                initParms,
                (RecoveryItemConfirmDialog.Results result) =>
                {
                    // The callback is null-checked when the popup reports, so with none stored the
                    // result is dropped.
                    if (_usedCallback != null)
                        _usedCallback(result);
                });
        }
    }
}
