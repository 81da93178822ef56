/*
 * Popup listing ways to recover LP or SP, split across a limited-event item tab, a regular item
 * tab and a gem tab. Initialize filters the caller's items down to the mode's item type with a
 * positive count, ordered by highest effect first. It also loads the exchange shop entries that
 * give the mode's resource, then opens the requested tab or chooses one. Each tab switch clears
 * the content parent and instantiates one prefab row per choice, passing OnUsedItem as the row's
 * callback. A RecoveryItemConfirmDialog result reported through that callback closes this dialog,
 * and a Used result first runs the recover action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaritro.ItemList;
using Quaritro.Model;
using Quaritro.Shop;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Common
{
    /// <summary>
    /// LP SP回復アイテム選択画面.
    /// </summary>
    public class RecoveryItemDialog : PopupBase
    {
        /// <summary>
        /// ダイアログモード.
        /// </summary>
        public enum Mode
        {
            Invalid,

            LP,

            SP
        }

        /// <summary>
        /// タブタイプ.
        /// </summary>
        public enum Tab
        {
            Invalid,
            LimitedItem,
            Item,
            Dia,
        }

        /// <summary>
        /// Row prefab. Every list builder fetches a RecoveryItemDialogContent component from each
        /// instance and initializes it, so the prefab needs that component.
        /// </summary>
        [SerializeField]
        private GameObject _contentPreafab;

        [SerializeField]
        private Transform _contentParent;

        [SerializeField]
        private Text _emptyLabel;

        [SerializeField]
        Text _titleLabel;                   //!< タイトルラベル

        [SerializeField]
        Button _limitedItemButtonActive;    //!< 期間限定アイテムボタン活性化

        [SerializeField]
        Button _itemButtonActive;           //!< 通常アイテムボタン活性化

        [SerializeField]
        Button _gemButtonActive;            //!< ジェムボタン活性化

        [SerializeField]
        Button _limitedItemButtonInactive;  //!< 期間限定ボタン非活性化

        [SerializeField]
        Button _itemButtonInactive;         //!< 通常ボタン非活性化

        [SerializeField]
        Button _gemButtonInactive;          //!< ジェムボタン非活性化

        [SerializeField]
        ContentSizeFitter _contentSizeFitter;

        /// <summary>
        /// Set in Initialize. It decides the item filter, the titles, and which list builder and
        /// gem layout each tab uses.
        /// </summary>
        Mode _mode;

        /// <summary>
        /// Rows for the item tab currently shown, rebuilt on every item tab switch from _itemData.
        /// Its count decides whether the empty label shows.
        /// </summary>
        List<UItemData> _itemList;

        /// <summary>
        /// Starts as Invalid, so the first tab initialization always builds rows; later requests
        /// for the tab already shown return early.
        /// </summary>
        Tab _tab = Tab.Invalid;

        /// <summary>
        /// Exchange shop entries that give the mode's resource, sorted by give_count from smallest
        /// to largest; the gem tab builds its rows from this list.
        /// </summary>
        List<MExchangeShop> _mExchangeShop;

        /// <summary>
        /// Deferred LINQ query built in Initialize over the caller's list. Each Any or Where
        /// applied to it later evaluates it again against that list's current contents.
        /// </summary>
        private IEnumerable<UItemData> _itemData;

        /// <summary>
        /// Fixed LP amount. It is used as the recovery value of every LP gem row and as the LP cap
        /// in SetItemMultiList.
        /// </summary>
        private const Int32 LP_EFFECT_MAX = 100;

        /// <summary>
        /// Invoked only when a row reports Used, just before this dialog is destroyed.
        /// </summary>
        private UnityAction _onRecover;

        void Awake()
        {
            // Both the active and inactive image of each tab are wired to the same handler, so a
            // click on either one switches tabs; the handler returns early when that tab is
            // already shown.
            this._itemButtonActive.onClick.AddListener(OnButtonItem);
            this._itemButtonInactive.onClick.AddListener(OnButtonItem);

            this._limitedItemButtonActive.onClick.AddListener(OnButtonLimitedItem);
            this._limitedItemButtonInactive.onClick.AddListener(OnButtonLimitedItem);

            this._gemButtonActive.onClick.AddListener(OnButtonDia);
            this._gemButtonInactive.onClick.AddListener(OnButtonDia);

            // Dialog開いた直後は全体のサイズ計算がおかしいので1フレーム遅らせる
            Observable.NextFrame().Subscribe(v =>
            {
                _contentSizeFitter.enabled = true;
            })
            .AddTo(gameObject);
        }

        /// <summary>
        /// LP回収ダイアログ初期化
        /// </summary>
        /// <param name="itemList_">回収アイテムリスト</param>
        public void Initialize(Mode mode_, List<UItemData> itemList_,
            Tab defaultTab = Tab.Invalid, UnityAction onRecover = null)
        {
            this._mode = mode_;
            IList<MExchangeShop> mExchangeShop = MasterDataRepository.exchangeShop.FindAll();
            _onRecover = onRecover;

            switch (_mode)
            {
                case Mode.LP:
                    // LP lists only ap-type items the player owns at least one of, with the
                    // strongest effect first; SP below does the same with bp-type items.
                    _itemData = itemList_
                      .Where(d => d.MItem.item_type == ItemType.ap && d.item_count > 0)
                      .OrderByDescending(d => d.MItem.effect);

                    this._titleLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("lp_recovery_dialog_title");

                    // Gem options are ordered by the amount they give, smallest first.
                    this._mExchangeShop = mExchangeShop.Where(i => i.give_type == GiveType.ap)
                        .OrderBy(i => i.give_count).ToList();
                    break;

                case Mode.SP:
                    _itemData = itemList_
                          .Where(d => d.MItem.item_type == ItemType.bp && d.item_count > 0)
                          .OrderByDescending(d => d.MItem.effect);

                    this._titleLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("sp_recovery_dialog_title");

                    this._mExchangeShop = mExchangeShop.Where(i => i.give_type == GiveType.bp)
                        .OrderBy(i => i.give_count).ToList();
                    break;

                default:
                    this._titleLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("Error");
                    break;
            }

            // With no requested tab, the limited tab opens if any usable item is an event item,
            // otherwise the regular item tab opens, and with no usable items at all the gem tab
            // opens. For example, owning only main items selects Item.
            switch (defaultTab)
            {
                case Tab.Invalid:
                    if (_itemData.Any())
                    {
                        if (_itemData.Any(d => d.MItem.isEventTypeEvents))
                        {
                            InitializeItemTab(Tab.LimitedItem);
                        }
                        else
                        {
                            InitializeItemTab(Tab.Item);
                        }
                    }
                    else
                    {
                        InitializeDiaTab();
                    }
                    break;
                case Tab.Item:
                    InitializeItemTab(Tab.Item);
                    break;
                case Tab.LimitedItem:
                    InitializeItemTab(Tab.LimitedItem);
                    break;
                case Tab.Dia:
                    InitializeDiaTab();
                    break;
            }
        }

        /// <summary>
        /// アイテムタブ初期化
        /// </summary>
        private void InitializeItemTab(Tab tabType)
        {
            // 重複呼び出しの場合は何もしない
            if (_tab == tabType)
            {
                return;
            }

            this._itemList = new List<UItemData>();

            // Any tab other than Item, in practice LimitedItem, takes the event items. Item takes
            // the items whose event_type string equals the main event type's name, so items of
            // other event types appear in neither tab.
            if (tabType != Tab.Item)
            {
                this._itemList = _itemData.Where(d => d.MItem.isEventTypeEvents).ToList();
            }
            else
            {
                this._itemList = _itemData.Where(d => d.MItem.event_type.Equals(QuaritroEventType.main.ToString())).ToList(); ;
            }

            // The tab must be recorded before the buttons are refreshed, because
            // ApplyTabButtonActive reads _tab.
            this._tab = tabType;
            ApplyTabButtonActive();

            // 表示されているラベルを削除
            foreach (Transform child in _contentParent)
            {
                // Destroy defers the actual removal until after the current frame's update, so
                // destroying children while iterating the parent does not disturb the loop.
                Destroy(child.gameObject);
            }

            // 生成
            if (_mode == Mode.SP)
            {
                // SP mode expands each item into one row per usable multiple, while LP mode gets a
                // single row per item.
                SetItemMultiList();
            }
            else
            {
                SetItemList();
            }

            // The empty label shows only when the chosen tab has no items.
            this._emptyLabel.gameObject.SetActive(_itemList.Count <= 0);
        }

        /// <summary>
        /// アイテムリストCreate
        /// </summary>
        private void SetItemList()
        {
            // One row per item, built straight from the owned item data.
            foreach (var item in this._itemList)
            {
                // PrefabからGameObject作成
                var selectItem = GameObject.Instantiate(_contentPreafab) as GameObject;
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                selectItem.transform.SetParent(_contentParent, false);

                // 生成後の処理
                // Dialog内にアイテムリスト追加
                var dialogContent = selectItem.GetComponent<RecoveryItemDialogContent>();
                dialogContent.Initialize(this._mode, new ItemDialogContentData(item), OnUsedItem);
            }
        }

        /// <summary>
        /// アイテムリストCreate リスト表示回数分表示
        /// </summary>
        private void SetItemMultiList()
        {
            // maxEffect stays 0 for any mode other than LP or SP, so the division below gives 0
            // and no rows are built in that case.
            var maxEffect = 0;
            ItemType itemType;
            var educationText = string.Empty;

            switch (this._mode)
            {
                case Mode.LP:
                    maxEffect = LP_EFFECT_MAX;
                    itemType = ItemType.ap;
                    educationText = SingletonBehaviour<ExternalTextController>.Instance.GetText("item_recovery_lp_message");
                    break;

                case Mode.SP:
                    maxEffect = SingletonBehaviour<ContentsDataManager>.Instance.playerData.max_sp;
                    itemType = ItemType.bp;
                    educationText = SingletonBehaviour<ExternalTextController>.Instance.GetText("item_recovery_dia_sp_message");
                    break;
                default:
                    itemType = ItemType.bp;
                    break;
            }

            foreach (var item in this._itemList)
            {
                var itemEffect = item.MItem.effect;
                // Integer division gives how many uses fit under the cap, and the remainder is
                // dropped. For example, max_sp 10 with effect 3 gives 3 rows, offering 3, 6 and 9
                // SP.
                var times = maxEffect / itemEffect;
                var maxTimes = times;

                for (var i = 1; i <= maxTimes; i = i + 1)
                {
                    // PrefabからGameObject作成
                    var selectItem = Instantiate(_contentPreafab, _contentParent) as GameObject;

                    // 生成後の処理
                    // Dialog内にアイテムリスト追加
                    var dialogContent = selectItem.GetComponent<RecoveryItemDialogContent>();
                    // Row i offers i uses: both the message and the effect value are itemEffect
                    // times i. The row also receives i itself, along with the item's id, owned
                    // count and limit end date.
                    var model = new ItemDialogContentData(item.MItem.item_name, item.item_count, string.Format(educationText, itemEffect * i), item.m_item_id, itemEffect * i, itemType, i, item.limit_end_date);
                    dialogContent.Initialize(_mode, model, OnUsedItem);
                }
            }
        }

        /// <summary>
        /// アイテム消費完了callback
        /// </summary>
        private void OnUsedItem(RecoveryItemConfirmDialog.Results result)
        {
            // Failed closes this dialog without running _onRecover, and Used runs _onRecover
            // before destroying the dialog through UpperViewManager. Canceled matches no case, so
            // the list stays open for another choice.
            switch (result)
            {
                case RecoveryItemConfirmDialog.Results.Failed:
                    HideAndDestroySelf(null);
                    break;

                case RecoveryItemConfirmDialog.Results.Used:
                    if (this._onRecover != null)
                    {
                        this._onRecover();
                    }

                    UpperViewManager.HideAndDestroy(this.gameObject);
                    break;
            }
        }

        /// <summary>
        /// タブボタン表示切り替え
        /// </summary>
        void ApplyTabButtonActive()
        {
            // In each active/inactive pair exactly one image is visible, chosen by _tab; with
            // Invalid, all three tabs show their inactive image.
            bool isItem = this._tab == Tab.Item;
            bool isLimitedItem = this._tab == Tab.LimitedItem;
            bool isDiaTab = this._tab == Tab.Dia;

            this._itemButtonActive.gameObject.SetActive(isItem);
            this._itemButtonInactive.gameObject.SetActive(!isItem);

            this._limitedItemButtonActive.gameObject.SetActive(isLimitedItem);
            this._limitedItemButtonInactive.gameObject.SetActive(!isLimitedItem);

            this._gemButtonActive.gameObject.SetActive(isDiaTab);
            this._gemButtonInactive.gameObject.SetActive(!isDiaTab);
        }

        /// <summary>
        /// Diaタブ初期化
        /// </summary>
        void InitializeDiaTab()
        {
            // Returns early if the gem tab is already shown, so repeated clicks do not rebuild the
            // rows.
            if (this._tab == Tab.Dia)
            {
                return;
            }

            this._tab = Tab.Dia;
            ApplyTabButtonActive();

            // 表示されているラベルを削除
            foreach (Transform child in this._contentParent)
            {
                Destroy(child.gameObject);
            }

            // 生成
            if (this._mode == Mode.LP)
            {
                // In LP mode there is one row per exchange entry. Each row restores LP_EFFECT_MAX,
                // costs that entry's cost_count gems, and shows the player's gem count as the
                // owned amount.
                for (int i = 0; this._mExchangeShop.Count > i; i++)
                {
                    var item = this._mExchangeShop[i];
                    var info = new ItemDialogContentData(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_label_gem"),
                        ItemManager.gem_count,
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("item_recovery_dia_lp_message"),
                        1,
                        LP_EFFECT_MAX,
                        ItemType.gem_addition,
                        item.cost_count,
                        string.Empty,
                        item,
                        1);

                    // PrefabからGameObject作成
                    var selectItem = GameObject.Instantiate(this._contentPreafab) as GameObject;
                    selectItem.transform.SetParent(this._contentParent, false);

                    var dialogContent = selectItem.GetComponent<RecoveryItemDialogContent>();
                    dialogContent.Initialize(this._mode, info, OnUsedItem);
                }
            }
            else
            {
                // In SP mode, each exchange entry is expanded into one row per multiple from 1 up
                // to the player's max SP.
                var maxSP = SingletonBehaviour<ContentsDataManager>.Instance.playerData.max_sp;

                for (int i = 0; this._mExchangeShop.Count > i; i++)
                {
                    var item = _mExchangeShop[i];

                    for (int j = 1; j <= maxSP; j++)
                    {
                        // Row j gives j times give_count SP for j times cost_count gems. For
                        // example, give_count 1, cost_count 5 and max_sp 3 produce rows of 1, 2
                        // and 3 SP for 5, 10 and 15 gems.
                        var costCount = j * item.cost_count;

                        var info = new ItemDialogContentData(SingletonBehaviour<ExternalTextController>.Instance.GetText("common_label_gem"),
                            ItemManager.gem_count,
                            String.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_recovery_dia_sp_message"), item.give_count * j),
                            1,
                            item.give_count * j,
                            ItemType.gem_addition,
                            costCount,
                            string.Empty,
                            item,
                            j);


                        // PrefabからGameObject作成
                        var selectItem = GameObject.Instantiate(this._contentPreafab, this._contentParent) as GameObject;

                        var dialogContent = selectItem.GetComponent<RecoveryItemDialogContent>();
                        dialogContent.Initialize(this._mode, info, OnUsedItem);
                    }
                }
            }

            // The empty label is hidden here without any check, including when _mExchangeShop has
            // no entries.
            _emptyLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// 閉じるボタン.
        /// </summary>
        public void OnCloseButton()
        {
            // Closes without running _onRecover; the null argument means nothing runs after the
            // hide.
            this.HideAndDestroySelf(null);
        }

        /// <summary>
        /// アイテムボタン.
        /// </summary>
        public void OnButtonItem()
        {
            InitializeItemTab(Tab.Item);
        }

        /// <summary>
        /// 期間限定アイテムボタン.
        /// </summary>
        public void OnButtonLimitedItem()
        {
            InitializeItemTab(Tab.LimitedItem);
        }

        /// <summary>
        /// ジェムボタン.
        /// </summary>
        public void OnButtonDia()
        {
            InitializeDiaTab();
        }

        /// <summary>
        /// Androidの「戻る」 ハードウェアキー処理 .
        /// </summary>
        public override void OnClickBackKey()
        {
            // The back key closes the whole dialog, the same way the close button does.
            base.OnClickBackKey();
            this.OnCloseButton();
        }
    }
}
