/*
 * Supplies the master-database query for the tree bonus cost row with a given bonus_cost_id,
 * leaving out rows whose del_flag is 1.
 */
namespace Quaritro.Card.Tree
{
    using UnityEngine;

    /// <summary>
    /// ノードの開放コストマスタ情報の取得
    /// </summary>
    public class NodeOpenCostDataGetDao : MasterDBSqliteDao
    {
        protected override string Query
        {
            get
            {
                return "SELECT * FROM `m_card_tree_bonus_cost` WHERE `bonus_cost_id` = ? AND `del_flag` != 1;";
            }
        }
    }
}
