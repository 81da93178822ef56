/*
 * Draws one owned item as a list cell: its icon, name, description, count, optional expiry, and an
 * action button. The button's label and handler depend on the item's master category and type, and
 * a master link name plus scheme replaces both. For recovery items the button opens a
 * RecoveryItemDialog once the player's stamina has been checked. A completed recovery refreshes
 * the ItemListController in the scene and then shows an alert. All master fields are read through
 * UItemData.MItem, so every draw relies on that master entry being found.
 */
namespace Quaritro.ItemList
{
    using Quaritro.Common;
    using Quaritro.Model;
    using Quaritro.Shop;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR.ResourceLoader;
    using RALDATOR.UI;
    using RALDATOR.UpperView;

    public class ItemCell : ItemListerCell<UItemData>
    {
        [SerializeField]
        private RawImage _itemIconImage;

        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private Text _timeLimitText;

        [SerializeField]
        private Text _descText;

        [SerializeField]
        private Text _amountText;

        [SerializeField]
        private Text _buttonText;
        
        [SerializeField]
        private Button _button;

        [Header("Prefabs")]
        [SerializeField]
        private RecoveryItemDialog _recoveryItemDialogPrefab;

        /// <summary>
        /// This runs as a coroutine but finishes in a single step. Only the icon arrives later,
        /// when the loader callback assigns the texture.
        /// </summary>
        protected override IEnumerator DrawData(UItemData data)
        {
            //* アイテムアイコン読み込み
            TextureLoader.Item.LoadOrDownload(data.m_item_id, (tex2d) => _itemIconImage.texture = tex2d);
            _nameText.text = data.MItem.item_name;
            _descText.text = data.MItem.description;
            _amountText.text = data.item_count.ToString();
            // A null limit_end_date leaves the label empty. Any other string is parsed with
            // DateTime.Parse and formatted with a pattern read from external text, so that text
            // entry decides how the date looks.
            _timeLimitText.text = (data.limit_end_date == null) ? string.Empty : DateTime.Parse(data.limit_end_date).ToString(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_list_time_limit"));
            // The button is shown and its listeners cleared on every draw, so a redraw of this
            // cell keeps no handler or hidden state from an earlier item. Each branch below then
            // either adds one handler or hides the button.
            _button.gameObject.SetActive(true);
            _button.onClick.RemoveAllListeners();

            switch(data.MItem.item_category)
            {
                // Recovery items don't navigate anywhere; they start the stamina recovery flow in
                // DisplayRecoverPopup.
                case ItemCategory.recovery:
                    _buttonText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("item_cell_button_text_use");
                    _button.onClick.AddListener(() =>
                    {
                        DisplayRecoverPopup(data);
                    });
                    break;

                case ItemCategory.growth:
                    _buttonText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("item_cell_button_text_growth");
                    _button.onClick.AddListener(() =>
                    {
                        RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.TreeCardList);
                    });
                    break;

                case ItemCategory.others:
                    switch(data.MItem.item_type)
                    {
                        case ItemType.medal:
                            _buttonText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("item_cell_button_text_shop");
                            _button.onClick.AddListener(() =>
                            {
                                // Medals open the shop list in medal-exchange mode with a
                                // background-change transition.
                                RALDATOR.UpperView.SceneTransitionManager.GotoScene(
                                    RALDATOR.UpperView.SceneType.ShopList, 
                                    new ShopListSceneParams(
                                        ShopDisplayType.exchange_medal,
                                        null
                                    ),
                                    TransitionType.BgChange
                                );
                            });
                            break;

                        case ItemType.ticket:
                            _buttonText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("item_cell_button_text_gacha");
                            _button.onClick.AddListener(() =>
                            {
                                RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.GachaTop);
                            });
                            break;

                        case ItemType.key:
                            _buttonText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("item_cell_button_text_story");
                            _button.onClick.AddListener(() =>
                            {
                                RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.StorySelect);
                            });
                            break;

                        case ItemType.hakoniwa_time:
                        case ItemType.hakoniwa_count:
                            _buttonText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("item_cell_button_text_milkhall");
                            _button.onClick.AddListener(() =>
                            {
                                RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.MilkHall, null, TransitionType.FadeBlack);
                            });
                            break;
                        // Any other type under others hides the button, though a link further down
                        // can show it again.
                        default:
                            _button.gameObject.SetActive(false);
                            break;
                    }
                    break;

                // Hidden items and any unlisted category get a label but no listener. The button
                // stays visible because of the earlier SetActive(true).
                case ItemCategory.hidden:
                default:
                    _buttonText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("item_cell_button_text_hidden");
                    break;
            }

            // Both link fields must be non-empty. When they are, the link name replaces the label,
            // a listener for the scheme is added, and the button is shown again even if a branch
            // above hid it.
            if(!string.IsNullOrEmpty(data.MItem.link_name) && !string.IsNullOrEmpty(data.MItem.link_scheme))
            {
                _buttonText.text = data.MItem.link_name;
                _button.onClick.AddSingleListener(() =>
                {
                    UrlSchemeController.ActionUrlScheme(data.MItem.link_scheme);
                });
                _button.gameObject.SetActive(true);
            }

            yield break;
        }

        /// <summary>
        /// Returns without doing anything when player data isn't loaded. Each full-stamina check
        /// shows its alert and returns, so the dialog opens only when the item's own gauge has
        /// room. For example, an ap item with lp current 120 and max_stamina 120 gives isLpFull
        /// true and shows the lp error instead.
        /// </summary>
        private void DisplayRecoverPopup(UItemData item)
        {
            var playerData = ContentsDataManager.Instance.playerData;
            if(playerData == null)
            {
                return;
            }

            bool isApItem = item.MItem.item_type == ItemType.ap;
            bool isLpFull = playerData.lp.current >= playerData.lp.max_stamina;
            if(isApItem && isLpFull)
            {
                AlertManager.ShowConfirmAlert
                (
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("lp_recover_error_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("lp_recover_error_popup_body")
                );
                return;
            }

            bool isBpItem = item.MItem.item_type == ItemType.bp;
            bool isSpFull = playerData.sp.current >= playerData.sp.max_stamina;
            if(isBpItem && isSpFull)
            {
                AlertManager.ShowConfirmAlert
                (
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("sp_recover_error_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("sp_recover_error_popup_body")
                );
                return;
            }

            // Every item that isn't ap opens the dialog in SP mode, including bp items and any
            // other recovery type.
            RecoveryItemDialog.Mode mode = isApItem ? RecoveryItemDialog.Mode.LP : RecoveryItemDialog.Mode.SP;
            // The dialog receives the whole ItemManager.UItemList and Tab.Invalid. Its callback
            // starts onRecover on this cell, so this cell's GameObject has to be active when the
            // callback fires for the coroutine to start.
            var recoveryItemDialog = UpperViewManager.CreateAndShow(_recoveryItemDialogPrefab);

            recoveryItemDialog.Initialize
            (
                mode,
                ItemManager.UItemList,
                RecoveryItemDialog.Tab.Invalid,
                () => StartCoroutine(onRecover(item))
            );
        }

        /// <summary>
        /// First waits for the list controller to rebuild the recovery category from
        /// ItemManager.UItemList, then shows an alert chosen by item type. FindObjectOfType returns
        /// the first ItemListController it finds.
        /// </summary>
        private IEnumerator onRecover(UItemData item)
        {
            yield return FindObjectOfType<ItemListController>().GetAndRefresh(ItemCategory.recovery);

            switch (item.MItem.item_type)
            {
                case ItemType.ap:
                    AlertManager.ShowConfirmAlert
                    (
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_lp_recovered_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_lp_recovered")
                    );
                    break;
                case ItemType.bp:
                    AlertManager.ShowConfirmAlert
                    (
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_sp_recovered_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_sp_recovered")
                    );
                    break;
                // Every other item type gets a generic completion alert whose body is the item
                // name followed by external text, with an empty callback.
                default: 
                    //アイテム使用完了
                    AlertManager.ShowConfirmAlert
                    (
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("complete_popup_title"),
                        item.MItem.item_name + SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_item_other"),
                        () => {}
                    );
                    break;
            }
        }
    }
}
