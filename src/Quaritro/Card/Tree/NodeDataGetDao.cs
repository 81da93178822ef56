/*
 * Selects the non-deleted tree pattern node rows for any of the given pattern ids.
 */
using System.Linq;
using System.Text;
using Quaritro.Card.Tree;
using Quaritro.Model;
using UnityEngine;

namespace Quaritro.Card.Tree {
	public class NodeDataGetDao : MasterDBSqliteDao {
		protected override string Query
        {
	        get {
            	StringBuilder sb = new StringBuilder("SELECT * FROM `m_card_tree_pattern_node` WHERE `m_card_tree_pattern_id` IN ( ?");

            	// Starts at 1 because the first ? is already written; three parameters give "( ?,
            	// ?, ? )".
            	for (int i = 1; i < Parameter.Count; i++)
	        	{
	            	sb.Append(", ?");
            	}

            	sb.Append(" ) AND `del_flag` != 1;");
            	return sb.ToString();
	        }
	    }

	}

}
