/*
 * Builds an SQL count of the nodes in one card's tree pattern. Nodes gated by a limit_break
 * release condition whose value is above the second parameter are left out.
 */
using UnityEngine;

namespace Quaritro.Card
{
	public class AllNodeCountConsideredLimitBreakDao : MasterDBSqliteDao
	{
		protected override string Query
		{
			get
			{
				// Placeholders bind in order: card id, then limit break. With 2, nodes needing
				// limit_break 3 are dropped and nodes needing 2 are kept.
				return
					@"
SELECT COUNT(*) AS count FROM `m_card`
JOIN `m_card_tree`
ON `m_card`.`m_card_tree_id` = `m_card_tree`.`m_card_tree_id`
JOIN `m_card_tree_pattern_node`
ON `m_card_tree`.`m_card_tree_pattern_id` = `m_card_tree_pattern_node`.`m_card_tree_pattern_id`
WHERE `m_card_id` = ?
AND `m_card_tree_pattern_node`.`m_card_tree_pattern_node_release_condition_id` NOT IN (
	SELECT `m_card_tree_pattern_node_release_condition_id` FROM `m_card_tree_pattern_node_release_condition`
	WHERE `m_card_tree_pattern_node_release_condition`.`release_condition_type` = 'limit_break'
	AND `m_card_tree_pattern_node_release_condition`.`release_condition_value` > ?
);
				";
			}
		}
	}
}
