/*
 * Builds the gem exchange tab: one tab button for each entry in shop.exchange_gem, plus an item
 * list for the selected entry. InitializeCoroutine uses the ShopListDto it is given or fetches
 * one. When shop data is missing, it sends an error report and returns to the shop list scene;
 * when there are no entries, it shows the empty text. Tab clicks stop cell audio, switch the list
 * and restyle every tab. After an exchange, the lister restarts InitializeCoroutine with a null
 * dto, so the data is fetched again while _currentIndex keeps the selection.
 */
using Quaritro.Common;
using Quaritro.Shop.ShopExchangeItem;
using Quaritro.Shop.ShopUseGemHistory;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopExchangeGem
{
    /// <summary>
    /// ジェムタブ
    /// </summary>
    public class ShopExchangeGemController : MonoBehaviour
    {
        /// <summary>交換アイテムなしの場合テキスト</summary>
        [SerializeField]
        private GameObject _emptyText;

        /// <summary>タブ親</summary>
        [SerializeField]
        private Transform _tabGrid;

        /// <summary>タブめくり見本</summary>
        [SerializeField]
        private ShopExchangeItemTab _tabPrototype;

        /// <summary>交換アイテム要素群</summary>
        [SerializeField]
        private ShopExchangeItemLister _itemLister;

        /// <summary>交換履歴ボタン</summary>
        [SerializeField]
        private Button _historyButton;

        /// <summary>交換履歴ポップアップ</summary>
        [SerializeField]
        private ShopUseGemHistoryPopup _historyPopup;

        /// <summary>ショップ一覧APIのレスポンス</summary>
        private ShopListDto _dto;

        /// <summary>選択中のタブインデックス</summary>
        private int _currentIndex = 0;

        /// <summary>一覧更新後に呼ぶアクション</summary>
        private Action<ShopListDto> _onRefreshComplete;

        /// <summary>
        /// With a null dto, ShopListApi is called. A failed call exits and leaves the previous tabs
        /// and list in place.
        /// </summary>
        public IEnumerator InitializeCoroutine(ShopListDto dto = null, System.Action<ShopListDto> onRefreshComplete = null)
        {
            _dto = dto;
            _onRefreshComplete = onRefreshComplete;

            //交換履歴の履歴ボタンにイベントアタッチ
            _historyButton.onClick.RemoveAllListeners();
            // Listeners are cleared first, so the restart after each exchange does not add another
            // handler that opens the popup.
            _historyButton.onClick.AddListener(() =>
            {
                UpperViewManager.CreateAndShow<ShopUseGemHistoryPopup>(_historyPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
            });

            // The prototype itself stays hidden, and only its clones are turned on below.
            _tabPrototype.gameObject.SetActive(false);

            if (_dto == null)
            {
                bool success = false;
                yield return new ShopListApi().ConnectAndWait<ShopListDto>((s, d) =>
                {
                    success = s;
                    _dto = d;
                });
                if (!success)
                {
                    yield break;
                }
            }

            //状態取得出来てない場合
            if (_dto == null || _dto.shop == null)
            {
                // Reached when shop is null, whether the data came from a successful request or
                // from the caller.
                ErrorReportApi.SendClientErrorReport("necessary data is empty, could not initialize exchange item");
                SceneTransitionManager.GotoScene(SceneType.ShopList);
                yield break;
            }

            //交換アイテムが無い場合
            if (_dto.shop.exchange_gem == null || _dto.shop.exchange_gem.Count == 0)
            {
                // Clears the old tabs and list, and returns without building tabs or wiring the
                // lister.
                foreach (Transform child in _tabGrid)
                {
                    Destroy(child.gameObject);
                }
                _itemLister.gameObject.SetActive(false);
                _emptyText.SetActive(true);
                yield break;
            }

            // Tabs from the previous run are removed before new clones are made. Destroy takes
            // effect at the end of the frame, so the old children still exist for the rest of this
            // frame.
            foreach (Transform child in _tabGrid)
            {
                Destroy(child.gameObject);
            }

            // For example, with tab 3 selected and a fresh fetch that returns two entries, the
            // index drops back to 0 instead of running past the end of the list.
            if (_currentIndex >= _dto.shop.exchange_gem.Count)
            {
                _currentIndex = 0;
            }

            //タブめくりの生成
            for (var i = 0; i < _dto.shop.exchange_gem.Count; i++)
            {
                var tab = Instantiate(_tabPrototype, _tabGrid);
                tab.Initialize(i, _dto.shop.exchange_gem[i]);
                // Each tab receives the current index, so only the tab that matches it shows as
                // selected.
                tab.SwitchState(_currentIndex);
                tab.gameObject.SetActive(true);

                // At click time, the index the tab passes picks the entry from _dto.
                tab.onTabClicked = (int index) =>
                {
                    // Audio from the cells of the current list stops before that list is replaced.
                    StopBgm();
                    _currentIndex = index;
                    RefreshItemList(_dto.shop.exchange_gem[index]);

                    //全体色変更
                    foreach (Transform t in _tabGrid)
                    {
                        // Children without a ShopExchangeItemTab are skipped, so other objects
                        // under the grid do not break the restyling.
                        ShopExchangeItemTab tapmenu = t.GetComponent<ShopExchangeItemTab>();
                        if (tapmenu == null)
                        {
                            continue;
                        }
                        tapmenu.SwitchState(index);
                    }
                };
            }

            //交換後に再初期化する
            _itemLister.onExchangeItem = () =>
            {
                // The current callback is passed into the restart, which stores it again, so the
                // refresh callback carries over from one exchange to the next.
                System.Action<ShopListDto> refreshAction = _onRefreshComplete;
                StartCoroutine(InitializeCoroutine(null, refreshAction));
            };

            // The remembered index is kept within the tab count above before it is used
            // here.
            RefreshItemList(_dto.shop.exchange_gem[_currentIndex]);
        }

        /// <summary>
        /// Sets the description under the tab bar, shows either the empty text or the lister
        /// depending on whether item_list is null or empty, and fills the lister only when items
        /// exist.
        /// </summary>
        private void RefreshItemList(ShopExchangeItemDto dto)
        {
            //区分帯下コメント
            NavigationController.Instance.SetDescription(dto.title_comment);

            bool isEmpty = dto.item_list == null || dto.item_list.Count == 0;
            _emptyText.SetActive(isEmpty);
            _itemLister.gameObject.SetActive(!isEmpty);


            if (!isEmpty)
            {
                _itemLister.SetItemList(dto.item_list);
            }

            //一覧更新後のコールバック
            if (_onRefreshComplete != null)
            {
                // The whole _dto is reported on every refresh, including each tab click, and not
                // only after initialisation.
                _onRefreshComplete(_dto);
            }
        }

        public void StopBgm()
        {
            // Calls OnStop on each cell the lister returns.
            foreach (ShopExchangeItemCell cell in _itemLister.GetCellList())
            {
                cell.OnStop();
            }
        }
    }
}
