/*
 * Builds the event exchange tab from shop.events: one tab for each event, the currencies that
 * event costs, and its item list. Its flow follows the gem exchange tab. It takes or fetches a
 * ShopListDto, reports an error and leaves for the shop list scene when shop data is missing, and
 * shows the empty text when there are no events. It then creates tabs whose clicks stop cell
 * audio, switch the event and restyle every tab. Each refresh also redraws up to
 * MAX_DISPLAY_COST_COUNT cost entries, and an exchange restarts initialisation with a null dto to
 * fetch again while keeping the selected index.
 */
using Quaritro.Common;
using System;
using System.Collections;
using UnityEngine;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopExchangeItem
{
    public class ShopExchangeEventController : MonoBehaviour
    {
        /// <summary>交換アイテムなしの場合テキスト</summary>
        [SerializeField]
        private GameObject _emptyText;

        /// <summary>交換対象親</summary>
        [SerializeField]
        private Transform _costGrid;

        /// <summary>タブ親</summary>
        [SerializeField]
        private Transform _tabGrid;

        /// <summary>交換アイテムの使用金額</summary>
        [SerializeField]
        private ShopExchangeItemCost _costPrototype;

        /// <summary>タブめくり見本</summary>
        [SerializeField]
        private ShopExchangeItemTab _tabPrototype;

        /// <summary>交換アイテム要素群</summary>
        [SerializeField]
        private ShopExchangeItemLister _itemLister;

        /// <summary>ショップ一覧APIのレスポンス</summary>
        private ShopListDto _dto;

        /// <summary>選択中のタブインデックス</summary>
        private int _currentIndex = 0;

        /// <summary>最大表示するコスト数</summary>
        private const int MAX_DISPLAY_COST_COUNT = 2;

        /// <summary>一覧更新後に呼ぶアクション</summary>
        private Action<ShopListDto> _onRefreshComplete;

        /// <summary>
        /// With a null dto, ShopListApi is called. A failed call exits and leaves the previous
        /// tabs, costs and list untouched.
        /// </summary>
        public IEnumerator InitializeCoroutine(ShopListDto dto = null, Action<ShopListDto> onRefreshComplete = null)
        {
            _dto = dto;
            _onRefreshComplete = onRefreshComplete;

            // Both prototypes stay hidden, and only their clones are shown.
            _costPrototype.gameObject.SetActive(false);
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

            if (_dto == null || _dto.shop == null)
            {
                // Reached when shop is null, whether the data came from a successful request or
                // from the caller.
                ErrorReportApi.SendClientErrorReport("necessary data is empty, could not initialize exchange item");
                SceneTransitionManager.GotoScene(SceneType.ShopList);
                yield break;
            }

            // Clears the old tabs, costs and list, and returns before any tabs or lister callbacks
            // are set.
            if (_dto.shop.events == null || _dto.shop.events.Count == 0)
            {
                foreach (Transform child in _tabGrid)
                {
                    Destroy(child.gameObject);
                }
                foreach (Transform child in _costGrid)
                {
                    Destroy(child.gameObject);
                }
                _itemLister.gameObject.SetActive(false);
                _emptyText.SetActive(true);
                yield break;
            }

            // Only tabs are removed here. RefreshItemList clears _costGrid itself before it draws
            // the costs of the selected event.
            foreach (Transform child in _tabGrid)
            {
                Destroy(child.gameObject);
            }

            // For example, with five events and index 4 selected, a fresh fetch that returns three
            // events resets the index to 0.
            if (_currentIndex >= _dto.shop.events.Count)
            {
                _currentIndex = 0;
            }

            //タブめくりの生成
            for (var i = 0; i < _dto.shop.events.Count; i++)
            {
                var tab = Instantiate(_tabPrototype, _tabGrid);
                tab.Initialize(i, _dto.shop.events[i]);
                // Each tab receives the current index, so only the tab that matches it shows as
                // selected.
                tab.SwitchState(_currentIndex);
                tab.gameObject.SetActive(true);

                tab.onTabClicked = (int index) =>
                {
                    // Audio from the cells of the current list stops before that list is replaced.
                    StopBgm();
                    _currentIndex = index;
                    RefreshItemList(_dto.shop.events[index]);

                    foreach (Transform child in _tabGrid)
                    {
                        // Children without a ShopExchangeItemTab are skipped, so other objects
                        // under the grid do not break the restyling.
                        ShopExchangeItemTab tapmenu = child.GetComponent<ShopExchangeItemTab>();
                        if (tapmenu == null)
                        {
                            continue;
                        }
                        tapmenu.SwitchState(index);
                    }
                };
            }

            _itemLister.onExchangeItem = () =>
            {
                // The current callback is passed into the restart, which stores it again, so the
                // refresh callback carries over from one exchange to the next.
                Action<ShopListDto> refreshAction = _onRefreshComplete;
                StartCoroutine(InitializeCoroutine(null, refreshAction));
            };

            // The remembered index was reset above if the event list shrank.
            RefreshItemList(_dto.shop.events[_currentIndex]);
        }

        /// <summary>
        /// Redraws the selected event: its description, up to MAX_DISPLAY_COST_COUNT cost entries,
        /// and either the empty text or the item list. It then reports the whole _dto to
        /// _onRefreshComplete on every call, tab clicks included.
        /// </summary>
        private void RefreshItemList(ShopExchangeItemDto dto)
        {
            //区分帯下コメント
            NavigationController.Instance.SetDescription(dto.title_comment);

            //一旦交換アイテムを削除
            foreach (Transform child in _costGrid)
            {
                // Destroy takes effect at the end of the frame, so for the rest of this frame the
                // old cost objects stay children next to the new clones.
                Destroy(child.gameObject);
            }

            // 交換対象を最大2つまで表示
            int displayedCostCount = 0;
            // cost_item_list is read without a null check, so it must not be null. For example,
            // three cost items draw the first two and then stop, and zero items draw none.
            foreach (var cost in dto.cost_item_list)
            {
                var item = Instantiate(_costPrototype, _costGrid);
                item.InitializeFromCostItem(cost);
                item.gameObject.SetActive(true);
                ++displayedCostCount;

                // The check runs after each clone is made, so a limit of 2 shows at most two
                // entries.
                if (displayedCostCount >= MAX_DISPLAY_COST_COUNT)
                {
                    break;
                }
            }

            // The lister is turned on only when the selected event has at least one item.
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
