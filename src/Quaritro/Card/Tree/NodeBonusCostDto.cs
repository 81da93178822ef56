/*
 * One cost entry for opening a tree node. The matching item master row is looked up on first use
 * and cached; an id of 0 yields no item, and a null lookup is tried again on the next read.
 */
using Quaritro.Model;

namespace Quaritro.Card.Tree {
    /// <summary>
    /// ノード開放に必要なコスト
    /// </summary>
    public class NodeBonusCostDto
    {
        MItemData _item;

        public CostType cost_type { get; set; }
        public int cost_id { get; set; }
        public int cost_count { get; set; }

        public MItemData item
        {
            get
            {
                if (cost_id == 0)
                {
                    return null;
                }

                if (_item != null)
                {
                    return _item;
                }

                _item = MasterDataRepository.item.FindOne(cost_id);

                return _item;
            }
        }
    }
}
