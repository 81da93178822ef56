/*
 * Maps a shop cost to item ids, owned counts and display names, and binds a count text to live
 * updates. The pay, gem and medal cost types resolve to the first master item of the matching item
 * type, while item and any other type use cost_id directly. The ExchangeShopItemDto overloads wrap
 * cost_type and cost_id in a CostItem and reuse the CostItem versions. FreeGemCounterController
 * separately rewrites the free gem count every frame.
 */
using Quaritro.EventTop;
using Quaritro.Shop;
using Quaritro.Model;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;

namespace Quaritro.Shop {
    public class ExchangeShopCostManager {
        public int GetDisplayItemIdFromExchangeShopData(ExchangeShopItemDto data) {
            return GetDisplayItemIdFromCostItem(new CostItem() {cost_type = data.cost_type, cost_id = data.cost_id});
        }

        /// <summary>
        /// Returns a single id for showing the cost: pay maps to the purchased gem item, gem to the
        /// handed-out gem item and medal to the medal item.
        /// </summary>
        public int GetDisplayItemIdFromCostItem(CostItem data) {
            switch (data.cost_type) {
                case CostType.pay:
                    return GetItemIdFromItemType(ItemType.gem_purchase);
                case CostType.gem:
                    return GetItemIdFromItemType(ItemType.gem_handout);
                case CostType.medal:
                    return GetItemIdFromItemType(ItemType.medal);
                case CostType.item:
                    return data.cost_id;
                default:
                    return data.cost_id;
            }
        }

        /// <summary>
        /// Unlike the single display id, gem returns both the handed-out and the purchased gem ids,
        /// so a count over them covers both; pay returns only the purchased one.
        /// </summary>
        public int[] GetItemIdsFromCostItem(CostItem data) {
            switch (data.cost_type) {
                case CostType.pay:
                    return new int[] {
                        GetItemIdFromItemType(ItemType.gem_purchase)
                    }; 
                case CostType.gem:
                    return new int[] {
                        GetItemIdFromItemType(ItemType.gem_handout), 
                        GetItemIdFromItemType(ItemType.gem_purchase)
                    }; 
                case CostType.medal:
                    return new int[] {
                        GetItemIdFromItemType(ItemType.medal)
                    }; 
                case CostType.item:
                    return new int[] {
                        data.cost_id
                    };
                default:
                    return new int[] {
                        data.cost_id
                    };
            }
        }

        /// <summary>
        /// Takes the first master item with that type; if there is none, it reports an error and
        /// returns 0.
        /// </summary>
        int GetItemIdFromItemType(ItemType type) {
            var itemData = MasterDataRepository.item.FindAll().FirstOrDefault(x => x.item_type == type);

            if (itemData == null) {
                ErrorReportApi.SendClientErrorReport($"item data is empty, so could not get item id.");
                return 0;
            }

            return itemData.m_item_id;
        }

        public int GetHaveCountFromExchangeShopData(ExchangeShopItemDto data) {
            return GetHaveCountFromCostItem(new CostItem() {cost_type = data.cost_type, cost_id = data.cost_id});
        }
        
        /// <summary>
        /// Owned counts come from ItemManager: gem uses gem_count and pay uses payed_gem_count.
        /// Unknown types count as 0 rather than falling back to cost_id.
        /// </summary>
        public int GetHaveCountFromCostItem(CostItem data) {
            switch (data.cost_type) {
                case CostType.pay:
                    return ItemManager.payed_gem_count;
                case CostType.gem:
                    return ItemManager.gem_count;
                case CostType.medal:
                    return ItemManager.medal_count;
                case CostType.item:
                    return ItemManager.CountOwnItems(new int[] { data.cost_id });
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Pay uses the currency text. Every other type, including gem, looks up the item name of
        /// its display id, so gem shows the handed-out gem item's name.
        /// </summary>
        public string GetCostNameFromExchangeShopData(ExchangeShopItemDto data) {
            switch (data.cost_type) {
                case CostType.pay:
                    //通貨名取得
                    return SingletonBehaviour<ExternalTextController>.Instance.GetText("common_label_gem");
                default:
                    //表示するIDに変換
                    var displayItemId = GetDisplayItemIdFromExchangeShopData(data);

                    //アイテム名を取得
                    return MasterDataRepository.item.FindOne(displayItemId).item_name;
            }
        }

        //該当するデータの個数表示と、ポイントの増加演出
        public void DrawCostItemAndKeepLatest(CostItem costItem, Text textObject, string format = null) {
            //表示するIDリスト(有償Pと通常Pの合計値を取得するためにリストで渡す)
            var displayItemIdList = GetItemIdsFromCostItem(costItem);
            
            //表示・演出
            ItemManager.DrawCountAndKeepLatest(textObject, format, displayItemIdList);
        }
    }

    /// <summary>
    /// Update reformats the free gem count every frame with group separators, e.g. 12345 as 12,345
    /// under an English culture.
    /// </summary>
    public class FreeGemCounterController : MonoBehaviour {
        [SerializeField] private Text _gemCountText;

        private void Update() {
            _gemCountText.text = string.Format("{0:n0}", ItemManager.free_gem_count);
        }
    }
}
