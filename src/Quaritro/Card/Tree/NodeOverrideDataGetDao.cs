/*
 * Supplies the master-database query for one m_card_id's card-specific tree bonus rows, leaving
 * out rows whose del_flag is 1.
 */
namespace Quaritro.Card.Tree
{
    using UnityEngine;

    /// <summary>
    /// カード個別ボーナスマスタ情報の取得
    /// </summary>
    public class NodeOverrideDataGetDao : MasterDBSqliteDao
    {
        protected override string Query
        {
            get
            {
                return "SELECT * FROM `m_card_tree_bonus_each_card` WHERE `m_card_id` = ? AND `del_flag` != 1;";
            }
        }
    }
}
