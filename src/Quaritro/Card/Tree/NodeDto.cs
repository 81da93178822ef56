/*
 * One node of a card's tree, joining its base pattern, an optional per-card override and a lazily
 * loaded release condition. When override_data is set, it wins for the release condition id and
 * the icon name, while give_params comes only from the pattern. NodeController reads these values
 * to draw the node.
 */
using System.Collections.Generic;
using Quaritro.Card.Tree;
using UnityEngine.UI;

namespace Quaritro.Card.Tree {
    public class NodeDto {
        int _m_card_tree_pattern_node_release_condition_id;

        NodeReleaseConditionDto _release_condition;

        /// <summary>
        /// Set to the node's icon image when its button is clicked, so the detail view receives it
        /// with the node.
        /// </summary>
        public RawImage Icon { get; set; }

        public int m_card_tree_pattern_id { get; set; }
        public int node_id { get; set; }
        public int depth { get; set; }
        public int parent_node_id { get; set; }

        public int m_card_tree_pattern_node_release_condition_id
        {
            get
            {
                if (override_data != null)
                {
                    return override_data.m_card_tree_pattern_node_release_condition_id;
                }
                return _m_card_tree_pattern_node_release_condition_id;
            }
            set
            {
                _m_card_tree_pattern_node_release_condition_id = value;
            }
        }
        public NodeReleaseConditionDto release_condition
        {
            get
            {
                // An id of 0 means no condition, which NodeController treats as unlocked.
                if (m_card_tree_pattern_node_release_condition_id == 0)
                {
                    return null;
                }

                // The first loaded condition is cached and kept even if override_data later
                // changes the id above.
                if (_release_condition != null) return _release_condition;

                AbstractSQLiteDao dao = new NodeReleaseConditionGetDao();
                dao.AddParameter(m_card_tree_pattern_node_release_condition_id);
                IList<NodeReleaseConditionDto> result = dao.Read<NodeReleaseConditionDto>();
                _release_condition = result[0];

                return _release_condition;
            }
        }

        public NodePatternOverrideDto override_data { get; set; }

        public int x { get; set; }
        public int y { get; set; }

        public int card_level { get; set; }
        public bool opened_flag { get; set; }
        public bool selectable_flag { get; set; }

        public TreePatternDto pattern { get; set; }

        public string give_params
        {
            get {
                if (pattern == null)
                {
                    return null;
                }
                return pattern.give_params;
            }
        }

        public string icon_file_name
        {
            get
            {
                // The override icon wins over the pattern icon; with neither, null is passed to
                // the texture loader.
                if (override_data != null)
                {
                    return override_data.icon_file_name;
                }
                if (pattern != null)
                {
                    return pattern.icon_file_name;
                }
                return null;
            }
        }
    }
}
