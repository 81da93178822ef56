/*
 * Renders one row of the item-use popup. Initialize fills the texts and icon from an
 * ItemDialogContentData and decides whether the use button can be pressed. A tap on that button
 * either offers the gem shop or calls the onItemUse callback set by the owning popup.
 */
using System;
using System.Linq;
using Quaritro.Common;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.MilkHall
{
    public class MilkHallItemUsePopupContent : MonoBehaviour
    {
        [SerializeField]
        private Text _possessionCountText;

        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private Text _descriptionText;

        [SerializeField]
        private Text _limitText;

        [SerializeField]
        private RawImage _itemIcon;

        [SerializeField]
        private MilkHallShortenTimeItemConfirmPopup _confirmItemUsePopup;

        [SerializeField]
        private ConfirmForceFinishPopup _confirmForceFinishPopup;

        [SerializeField]
        private Button _pbUse;

        /// <summary>
        /// Set by MilkHallItemUsePopup to forward the row's cost and data. When it is null, a tap
        /// does nothing once the gem check has passed.
        /// </summary>
        public System.Action onItemUse { private get; set; }

        private ItemDialogContentData _data;
        private MilkHallItemUsePopup.Mode _mode;

        private void Awake()
        {
            _pbUse.onClick.AddListener(() =>
            {
                this.OnUseButton();
            });
        }

        /// <summary>
        /// In Mode.Time the button needs both the caller's interactable flag and enough stock. For
        /// gems, ItemManager.gem_count is compared with cost_count, and for other items the row's
        /// item_count is. Mode.Count leaves the button's interactable state as it was.
        /// </summary>
        public void Initialize(MilkHallItemUsePopup.Mode mode_, ItemDialogContentData data_, bool interactable)
        {
            _mode = mode_;
            _data = data_;

            _possessionCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_count"), _data.item_count);
            _nameText.text = _data.item_name;
            var limitTimeString = _data.GetLimitTimeString();
            // An empty limit string hides the limit label. Otherwise the label shows the limit
            // time.
            if (limitTimeString == string.Empty)
            {
                _limitText.gameObject.SetActive(false);
            }
            else
            {
                _limitText.text = string.Format("使用期限 {0}まで", _data.GetLimitTimeString());
            }
            _descriptionText.text = _data.description;

            // The icon stays fully transparent until its texture arrives, and the load callback
            // then makes it opaque.
            _itemIcon.color = new Color(1f, 1f, 1f, 0f);
            TextureLoader.Item.LoadOrDownload(_data.m_item_id, tex =>
            {
                _itemIcon.texture = tex;
                _itemIcon.color = new Color(1f, 1f, 1f, 1f);
            });

            bool isSufficient = false;
            if (data_.item_type == ItemType.gem_addition)
            {
                isSufficient = ItemManager.gem_count >= data_.cost_count;
            }
            else
            {
                isSufficient = _data.item_count >= data_.cost_count;
            }

            if (_mode == MilkHallItemUsePopup.Mode.Time)
            {
                _pbUse.interactable = isSufficient && interactable;
            }
            else if (_mode == MilkHallItemUsePopup.Mode.Count)
            {
            }
        }

        public void OnUseButton()
        {
            // A gem row with fewer than 5 gems opens a yes/no alert instead of using anything. Yes
            // moves to the gem charge shop, and onItemUse is not called in either case.
            if (_data.isItemTypeGem() && ItemManager.gem_count < 5)
            {
                AlertManager.ShowYesNoAlert(
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_shortage_popup"),
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_shop"),
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_close"),
                            (isYes) =>
                            {
                                if (isYes)
                                {
                                    SceneTransitionManager.GotoScene(SceneType.ShopList, new Quaritro.Shop.ShopListSceneParams(Quaritro.Shop.ShopDisplayType.charge_gem), TransitionType.BgChange);
                                }
                            });
                return;
            }

            if (this.onItemUse != null)
            {
                this.onItemUse();
            }
        }

        /// <summary>
        /// Lets the owning popup expose this row's button as finishItemUseButton.
        /// </summary>
        public Button GetItemUseButton()
        {
            return _pbUse;
        }
    }
}
