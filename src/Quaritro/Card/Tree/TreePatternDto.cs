/*
 * Base pattern for a tree node, holding the parameter values it grants, its level requirement, its
 * icon and what opening it costs. The icon name is prefixed with "/common/" on read. Cost rows
 * load on first access and are cached, and a bonus_cost_id of 0 gives null.
 */
using System.Collections.Generic;
using Quaritro.Card.Tree;

namespace Quaritro.Card.Tree {
    /// <summary>
    /// 解放パターン
    /// </summary>
    public class TreePatternDto {
        public int tree_id { get; set; }
        public int node_id { get; set; }

        /// <summary>
        /// Comma-separated numbers, of which NodeController shows only the largest.
        /// </summary>
        public string give_params { get; set; }

        public int card_level { get; set; }
        public int bonus_cost_id { get; set; }

        // 動的に遅延取得させたい
        IList<NodeBonusCostDto> _cost;

        string _icon_file_name;
        public string icon_file_name
        {
            get
            {
                return "/common/" + _icon_file_name;
            }
            set
            {
                _icon_file_name = value;
            }
        }

        public IList<NodeBonusCostDto> cost
        {
            get
            {
                if (bonus_cost_id == 0)
                {
                    return null;
                }

                if (_cost != null) return _cost;

                AbstractSQLiteDao dao = new NodeOpenCostDataGetDao();
                dao.AddParameter(bonus_cost_id);
                _cost = dao.Read<NodeBonusCostDto>();

                return _cost;
            }
        }
    }
}
