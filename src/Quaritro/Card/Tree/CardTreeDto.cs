/*
 * Holds one card tree, loaded lazily from the master database. Setting m_card_tree_id reads the
 * tree row at once and keeps its pattern and bonus ids. node_list and bonus_list each run their
 * own query on first access, using those ids, and cache the result. The id must therefore be set
 * before either list is read.
 */
using UnityEngine;
using System.Collections.Generic;
using RALDATOR;

namespace Quaritro.Card.Tree
{
    public class CardTreeDto
    {
        private IList<NodeDto> _node_list;
        private IList<TreePatternDto> _bonus_list;
        private TreeData SQLiteTreeData;
        private int _m_card_tree_id;

        /// <summary>
        /// Row shape read from m_card_tree; only these two ids are kept.
        /// </summary>
        private class TreeData
        {
            public int m_card_tree_pattern_id;
            public int m_card_tree_bonus_id;
        }

        public int m_card_tree_id
        {
            get { return _m_card_tree_id; }
            set
            {
                _m_card_tree_id = value;
                AbstractSQLiteDao dao = new CardTreeDataGetDao();
                dao.AddParameter(value);
                // Takes the first row, so the id must match at least one row that is not deleted.
                SQLiteTreeData = dao.Read<TreeData>()[0];
            }
        }

        public IList<NodeDto> node_list
        {
            get
            {
                // Lists already read stay cached even if m_card_tree_id is set again later.
                if (_node_list != null) return _node_list;
                AbstractSQLiteDao dao = new NodeDataGetDao();
                dao.AddParameter(SQLiteTreeData.m_card_tree_pattern_id);
                _node_list = dao.Read<NodeDto>();
                return _node_list;
            }
        }

        public IList<TreePatternDto> bonus_list
        {
            get
            {
                if (_bonus_list != null) return _bonus_list;
                AbstractSQLiteDao dao = new NodePatternDataGetDao();
                // Bonus patterns are keyed by the bonus id from the tree row, not by the tree id.
                dao.AddParameter(SQLiteTreeData.m_card_tree_bonus_id);
                _bonus_list = dao.Read<TreePatternDto>();
                return _bonus_list;
            }
        }
    }
}
