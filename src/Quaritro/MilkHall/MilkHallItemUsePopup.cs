/*
 * Builds the list of item and gem options a player can spend to shorten or finish the milk hall
 * wait, and reports the chosen option back to the caller. Initialize must run first. It stores the
 * DTO, derives total and remaining minutes from its dates, filters the owned items by mode, picks
 * the matching support cost and opens a tab. The two tab builders share _itemList, _supportCost,
 * _restMinutes and _tab. Each one destroys the previous rows and instantiates
 * MilkHallItemUsePopupContent rows, whose use callbacks forward a cost entry and content data to
 * onItemUse. Showing and hiding the popup lock and unlock map input around the base transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;


namespace Quaritro.MilkHall
{
    public class MilkHallItemUsePopup : PopupBase
    {
        /// <summary>
        /// Selects which item type Initialize keeps (hakoniwa_time or hakoniwa_count) and which
        /// support cost and title are used. Invalid keeps no items, shows the "Error" title and
        /// does not assign _supportCost.
        /// </summary>
        public enum Mode
        {
            Invalid,
            Time,
            Count
        }

        /// <summary>
        /// Invalid is the starting value of _tab, so the first InitializeItemTab or
        /// InitializeDiaTab call builds rows. Passed as defaultTab, Invalid lets Initialize choose
        /// the tab by whether any item qualifies.
        /// </summary>
        public enum Tab
        {
            Invalid,
            Item,
            Dia
        }

        [SerializeField]
        private GameObject _contentPreafab;

        [SerializeField]
        private Transform _contentParent;

        [SerializeField]
        private Text _emptyLabel;

        [SerializeField]
        private RawImage _explainImage;

        [SerializeField]
        private Text _titleLabel;

        [SerializeField]
        private Button _itemButtonActive;

        [SerializeField]
        private Button _gemButtonActive;

        [SerializeField]
        private Button _itemButtonInactive;

        [SerializeField]
        private Button _gemButtonInactive;

        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private ScrollRectEx _scrollRect;
        [SerializeField]
        private ContentSizeFitter _contentSizeFitter;

        /// <summary>
        /// Invoked only after the hide animation finishes, whether from the close button or from
        /// the back key.
        /// </summary>
        public System.Action onClose { private get; set; }
        /// <summary>
        /// Receives the cost entry matched for the tapped row and that row's content data. For item
        /// rows the cost entry is null when no item-type cost in _supportCost has the row's item
        /// id.
        /// </summary>
        public System.Action<MilkHallCallSupportCostList, Common.ItemDialogContentData> onItemUse { private get; set; }
        /// <summary>
        /// Set to the use button of the row whose item count covers all remaining minutes. It is
        /// assigned only when such a row is built, so it otherwise keeps whatever value it held
        /// before.
        /// </summary>
        public Button finishItemUseButton { get; private set; }


        private Mode _mode = Mode.Invalid;

        private List<ItemList.UItemData> _itemList;

        private Tab _tab = Tab.Invalid;

        private MilkHallInfoDto _dto;

        /// <summary>
        /// Minutes from now_date to finish_date. Each item tab row set derives its required item
        /// count from this value.
        /// </summary>
        private double _restMinutes = 0;

        /// <summary>
        /// Minutes from play start to finish. Only the tutorial item count uses it.
        /// </summary>
        private double _totalMinutes = 0;

        /// <summary>
        /// Cost list for the current mode. Initialize does not assign it for Mode.Invalid, and both
        /// tab builders skip row creation while it is null.
        /// </summary>
        private MilkHallCallSupportCost _supportCost;

        /// <summary>
        /// The active and inactive buttons of a tab both call the same builder. The builder's _tab
        /// guard turns a tap on the already selected tab into a no-op.
        /// </summary>
        private void Awake()
        {
            // 閉じる
            _closeButton.onClick.AddListener(() =>
            {
                // Closing destroys the popup and calls onClose only once the hide has completed.
                HideAndDestroySelf(() =>
                {
                    if (this.onClose != null)
                    {
                        this.onClose();
                    }
                });
            });

            // アイテムタブ選択
            _itemButtonActive.onClick.AddListener(() =>
            {
                InitializeItemTab();
            });

            _itemButtonInactive.onClick.AddListener(() =>
            {
                InitializeItemTab();
            });

            // ダイアタブ選択
            _gemButtonActive.onClick.AddListener(() =>
            {
                InitializeDiaTab();
            });

            _gemButtonInactive.onClick.AddListener(() =>
            {
                InitializeDiaTab();
            });
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="mode_">モード</param>
        /// <param name="itemList_">所持アイテムリスト</param>
        public void Initialize(MilkHallInfoDto dto, Mode mode_, List<ItemList.UItemData> itemList_, bool isTutorial, Tab defaultTab = Tab.Invalid)
        {
            _mode = mode_;
            _dto = dto;

            // DateTime.Parse throws on a malformed string, which happens after only the mode and
            // DTO have been stored.
            DateTime playStartDate = DateTime.Parse(dto.play_start_date);
            DateTime finishDate = DateTime.Parse(dto.finish_date);
            DateTime nowDate = SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date;

            // Example: start 10:00, finish 12:00 and now 11:05 give _totalMinutes 120 and
            // _restMinutes 55. _restMinutes turns negative once now passes finish.
            _totalMinutes = (finishDate - playStartDate).TotalMinutes;
            _restMinutes = (finishDate - nowDate).TotalMinutes;

            // 説明画像
            TextureLoader.Default.LoadOrDownload("milkhall/bg_milkhall_item_shortage.png", _explainImage, null);

            // In the tutorial, the passed list is replaced by one synthesized item: the first item
            // cost of hakoniwa_time, with a count just big enough for the whole duration. For
            // example, 120 total minutes at effect 30 gives Ceiling(4.0) = 4 items. If no item
            // cost exists, the passed list is kept. The synthesized item still goes through the
            // mode filter below.
            if (isTutorial)
            {
                _contentSizeFitter.enabled = true;
                var costInfoItem = dto.hakoniwa_time.cost_list.FirstOrDefault(x => x.cost_type == MilkHallCallSupportCostType.item);
                if (costInfoItem != null)
                {
                    itemList_ = new List<ItemList.UItemData>() { new ItemList.UItemData() { m_item_id = costInfoItem.cost_id, item_count = (int)Math.Ceiling(_totalMinutes / costInfoItem.effect) } };
                }
            }

            // 条件に合致するものだけ抽出
            _itemList = new List<ItemList.UItemData>();
            // Only items whose master type matches the mode and whose count is positive are kept.
            // In Mode.Invalid none are kept.
            foreach (var item in itemList_)
            {

                switch (_mode)
                {
                    case Mode.Time:
                        if (item.MItem.item_type == ItemType.hakoniwa_time && item.item_count > 0)
                        {
                            _itemList.Add(item);
                        }
                        break;

                    case Mode.Count:
                        if (item.MItem.item_type == ItemType.hakoniwa_count && item.item_count > 0)
                        {
                            _itemList.Add(item);
                        }
                        break;
                }
            }

            switch (_mode)
            {
                case Mode.Time:
                    _titleLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("milkhall_time_item_popup_title");
                    _supportCost = dto.hakoniwa_time;
                    break;
                case Mode.Count:
                    _titleLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("milkhall_count_item_popup_title");
                    _supportCost = dto.hakoniwa_count;
                    break;
                default:
                    _titleLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("Error");
                    break;
            }

            // With no explicit tab, the dia tab opens when no item qualifies, and the item tab
            // opens otherwise.
            switch (defaultTab)
            {
                case Tab.Invalid:
                    if (_itemList.Count == 0)
                    {
                        InitializeDiaTab();
                    }
                    else
                    {
                        InitializeItemTab();
                    }
                    break;
                case Tab.Item:
                    InitializeItemTab();
                    break;
                case Tab.Dia:
                    InitializeDiaTab();
                    break;
            }
        }

        /// <summary>
        /// アイテムタブ初期化
        /// </summary>
        private void InitializeItemTab()
        {
            // Re-selecting the current tab keeps the existing rows instead of rebuilding them.
            if (_tab == Tab.Item)
            {
                return;
            }

            _tab = Tab.Item;
            ApplyTabButtonActive();

            // 生成したコンテンツを破棄
            foreach (Transform childObject in _contentParent)
            {
                Destroy(childObject.gameObject);
            }

            if (_supportCost != null && _supportCost.cost_list.Count > 0)
            {
                foreach (var item in _itemList)
                {
                    // Example: _restMinutes 95 and effect 30 need Ceiling(3.17) = 4 items. Owning
                    // 6, the item is sufficient, so rows 1 to 4 are built, each shortening 30*i*60
                    // seconds (1800 up to 7200). Row 4, the lastItemIndex, gets the finish text
                    // and becomes finishItemUseButton. Owning 2, rows 1 and 2 are built, and
                    // lastItemIndex 0 matches no row.
                    int effectMinutes = item.MItem.effect;
                    int requiredItemCount = (int)Math.Ceiling(_restMinutes / effectMinutes);
                    bool isSufficient = item.item_count >= requiredItemCount; // 使用アイテムを満たしているかどうか

                    int contentDisplayCount = isSufficient ? requiredItemCount : item.item_count;
                    int lastItemIndex = isSufficient ? requiredItemCount : 0;

                    // The cost entry is looked up among the item-type costs by this item's id, and
                    // every row of this item captures the same entry.
                    var costInfoItem = _supportCost.cost_list.Where(d => d.cost_type == MilkHallCallSupportCostType.item).FirstOrDefault(d => d.cost_id == item.m_item_id);
                    // Row i stands for using i items at once. Starting i at 1 keeps the shortened
                    // time and the count in the title matched to the row.
                    for (int i = 1; i <= contentDisplayCount; i++)
                    {
                        // Contentを生成 (1個使用するButtonを生成する)
                        var content = Instantiate(_contentPreafab, _contentParent);
                        var itemUsePopupContent = content.GetComponent<MilkHallItemUsePopupContent>();
                        bool interactable = contentDisplayCount >= i;
                        int shortenSeconds = effectMinutes * i * 60;
                        // The row index i is passed as the row's cost, so the row enables its
                        // button only when item_count is at least i.
                        var contentData = new Common.ItemDialogContentData(string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_use_title"), item.MItem.item_name, i),
                                                                                                 item.item_count,
                                                                                                 GetItemDiscription(lastItemIndex == i, shortenSeconds),
                                                                                                 item.m_item_id,
                                                                                                 shortenSeconds,
                                                                                                 ItemType.hakoniwa_time,
                                                                                                 i, item.limit_end_date);
                        itemUsePopupContent.Initialize(_mode, contentData, interactable);
                        // Each callback captures its own row's contentData, so the caller learns
                        // which count was chosen.
                        itemUsePopupContent.onItemUse = () =>
                        {
                            if (this.onItemUse != null)
                            {
                                this.onItemUse(costInfoItem, contentData);
                            }
                        };

                        if (lastItemIndex == i)
                        {
                            finishItemUseButton = itemUsePopupContent.GetItemUseButton();
                        }
                    }
                }
            }

            // The explanation image appears only when no item qualifies, and the empty label stays
            // hidden on this tab.
            _explainImage.gameObject.SetActive(_itemList.Count <= 0);
            _emptyLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the finish text for the row that uses up all remaining time. Any other row gets
        /// the shorten text, formatted with shortenSeconds through StringUtil.FormatSeconds.
        /// </summary>
        private string GetItemDiscription(bool isLastItem, int shortenSeconds)
        {
            string item_discription = string.Empty;
            if (isLastItem)
            {
                item_discription = SingletonBehaviour<ExternalTextController>.Instance.GetText("milkhall_time_item_popup_finish");
            }
            else
            {
                item_discription = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("milkhall_time_item_popup_shorten_time"), StringUtil.FormatSeconds(shortenSeconds));
            }
            return item_discription;
        }

        /// <summary>
        /// Shows exactly one button of each tab pair: the active item button with the inactive gem
        /// button, or the reverse. Any tab other than Item counts as the dia state.
        /// </summary>
        private void ApplyTabButtonActive()
        {
            bool isItemActive = _tab == Tab.Item ? true : false;
            _itemButtonActive.gameObject.SetActive(isItemActive);
            _itemButtonInactive.gameObject.SetActive(!isItemActive);

            _gemButtonActive.gameObject.SetActive(!isItemActive);
            _gemButtonInactive.gameObject.SetActive(isItemActive);
        }

        /// <summary>
        /// ダイアタブ初期化
        /// </summary>
        private void InitializeDiaTab()
        {
            // Re-selecting the dia tab keeps the existing rows.
            if (_tab == Tab.Dia)
            {
                return;
            }

            _tab = Tab.Dia;
            ApplyTabButtonActive();

            // 生成したコンテンツを破棄
            foreach (Transform childObject in _contentParent)
            {
                Destroy(childObject.gameObject);
            }

            // Gem rows are built only in Mode.Time, so Mode.Count and Mode.Invalid leave the list
            // empty.
            switch (_mode)
            {
                case Mode.Time:
                    if (_supportCost != null && _supportCost.cost_list.Count > 0)
                    {
                        // One row is built per gem-type cost entry, always passed as interactable.
                        // Its cost_count is passed as the row's cost, which
                        // MilkHallItemUsePopupContent compares with ItemManager.gem_count.
                        var costInfoList = _supportCost.cost_list.Where(d => d.cost_type == MilkHallCallSupportCostType.gem).ToList();
                        if (costInfoList.Count > 0)
                        {
                            foreach (var costInfoGem in costInfoList)
                            {
                                var contentData = new Common.ItemDialogContentData(string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_recovery_dia_title"), 20),
                                                                                                                                                             ItemManager.gem_count,
                                                                                                                                                             SingletonBehaviour<ExternalTextController>.Instance.GetText("milkhall_time_item_popup_finish"),
                                                                                                                                                             1,
                                                                                                                                                             100,
                                                                                                                                                             ItemType.gem_addition,
                                                                                                                                                             costInfoGem.cost_count, string.Empty);
                                var content = Instantiate(_contentPreafab, _contentParent);
                                var itemUsePopupContent = content.GetComponent<MilkHallItemUsePopupContent>();
                                itemUsePopupContent.Initialize(_mode, contentData, true);
                                itemUsePopupContent.onItemUse = () =>
                                {
                                    if (this.onItemUse != null)
                                    {
                                        this.onItemUse(costInfoGem, contentData);
                                    }
                                };
                            }
                        }
                    }
                    break;

                case Mode.Count:
                    break;
            }

            // Neither the empty label nor the explanation image is shown on the dia tab.
            _emptyLabel.gameObject.SetActive(false);
            _explainImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// スクロールビューを下端へ移動させます
        /// </summary>
        public void ScrollToBottom()
        {
            // この条件はスクロール描画の後、しばらく後に実行する必要がある
            _scrollRect.vertical = false;
            // Clamped movement with a normalized position of 0 pins the content at its bottom
            // edge. Turning vertical off keeps the user from scrolling away.
            _scrollRect.movementType = ScrollRect.MovementType.Clamped;
            _scrollRect.verticalNormalizedPosition = 0f;
        }

        /// <summary>
        /// 表示トランジション
        /// </summary>
        public override IEnumerator PlayShowAnimation()
        {
            // MEMO キャラクターがポップアップ表示中に動くのを停止させる
            MapController mapController = FindObjectOfType<MapController>();
            // Map input is locked before the show animation so the character cannot move while the
            // popup is open.
            if (mapController != null)
            {
                mapController.LockInput();
            }

            yield return base.PlayShowAnimation();
            // The ContentSizeFitter is enabled here only after the show animation, except in the
            // tutorial, where Initialize has already enabled it.
            _contentSizeFitter.enabled = true;

        }

        /// <summary>
        /// 非表示トランジション
        /// </summary>
        public override IEnumerator PlayHideAnimation()
        {
            // Input is unlocked only after the hide animation has completed.
            yield return base.PlayHideAnimation();

            // MEMO ポップアップ非表示後にキャラクターの入力ロックを解除する
            MapController mapController = FindObjectOfType<MapController>();
            if (mapController != null)
            {
                mapController.UnlockInput();
            }
        }

        // 戻るボタン処理
        public override void OnClickBackKey()
        {
            // The back key reuses the close button's handler, so it hides the popup and fires
            // onClose exactly like a tap.
            base.OnClickBackKey();
            if (_closeButton != null)
            {
                _closeButton.onClick.Invoke();
            }
        }
    }


}
