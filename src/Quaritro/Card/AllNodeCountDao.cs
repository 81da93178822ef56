/*
 * Builds an SQL count of every pattern node in the tree of one card, bound to the card id through
 * its single placeholder.
 */
using System.Linq;
using UnityEngine;

namespace Quaritro.Card
{
	public class AllNodeCountDao : MasterDBSqliteDao
	{
		protected override string Query
		{
			get
			{
				return @"
select count(*) as count from m_card

join m_card_tree
on m_card.m_card_tree_id = m_card_tree.m_card_tree_id

join m_card_tree_pattern_node
on m_card_tree.m_card_tree_pattern_id = m_card_tree_pattern_node.m_card_tree_pattern_id

where m_card_id = ?";
			}
		}
	}
}
