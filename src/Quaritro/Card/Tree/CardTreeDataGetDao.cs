/*
 * Gives the query that reads one card tree row by id and leaves out rows whose del_flag is 1.
 */
using UnityEngine;
using RALDATOR;

namespace Quaritro.Card.Tree
{
    public class CardTreeDataGetDao : MasterDBSqliteDao
    {
        protected override string Query
        {
            get
            {
                return "SELECT * FROM `m_card_tree` WHERE `m_card_tree_id` = ? AND `del_flag` != 1;";
            }
        }
    }
}
