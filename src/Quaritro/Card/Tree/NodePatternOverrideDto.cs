/*
 * Per-card replacement for a tree node, describing the reward it grants and what opening it costs.
 * cost loads and caches the cost rows for bonus_cost_id. The master properties below look up
 * give_id in their own table on every read. Description picks format arguments by give_type and
 * fills the external text whose key ends in the enum name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card.Tree;
using Quaritro.CharaDressUp.Background;
using Quaritro.Chara;
using Quaritro.Model;
using UnityEngine;

namespace Quaritro.Card.Tree {
    public class NodePatternOverrideDto
    {
    	// Properties
    	IList<NodeBonusCostDto> _cost;

    	string _icon_file_name;

    	public int m_card_id { get; set; }
    	public int node_id { get; set; }

    	public BonusType give_type { get; set; }
    	public int give_id { get; set; }
    	public int give_count { get; set; }

    	public int m_card_tree_pattern_node_release_condition_id { get; set; }

    	public IList<NodeBonusCostDto> cost
    	{
    		get
    		{
    			// A bonus_cost_id of 0 means no cost and yields null rather than an empty list.
    			if (bonus_cost_id == 0)
    			{
    				return null;
    			}

    			if (_cost != null)
    			{
    				return _cost;
    			}

    			AbstractSQLiteDao dao = new NodeOpenCostDataGetDao();
    			dao.AddParameter(bonus_cost_id);
    			_cost = dao.Read<NodeBonusCostDto>();

    			return _cost;
    		}
    	}
        public int bonus_cost_id { get; set; }

        public string icon_file_name
        {
            get
            {
                // The stored name is prefixed on every read, and an unset name yields just
                // "/common/".
                return "/common/" + _icon_file_name;
            }
            set
            {
                _icon_file_name = value;
            }
        }

        public string Description
        {
            get
            {
                object[] args;
                // e.g. give_type item with give_count 3 uses the key
                // "card_tree_get_item_caption_item" with the item name and 3.
                switch (give_type)
                {
                    case BonusType.background:
                        args = new object[] { MBackground.name };
                        break;
                    case BonusType.skill:
                        // Skill captions take no arguments.
                        args = new object[] { };
                        break;
                    case BonusType.story:
                        // The sub story row is looked up twice here, once for each argument.
                        args = new object[] { MSubStory.MSubStoryRoute.name, MSubStory.story_number };
                        break;
                    case BonusType.costume:
                        args = new object[] { MCostume.description };
                        break;
                    case BonusType.voice:
                        // Character short names are joined with no separator, so "A" and "B" give
                        // "AB"; Aggregate throws if the voice has no characters.
                        args = new object[] { MVoice.MCharas.Select(c => c.short_name).Aggregate((a, b) => (a + b)), MVoice.title };
                        break;
                    case BonusType.card:
                        args = new object[] { MCard.MChara.short_name, MCard.card_name };
                        break;
                    case BonusType.item:
                        args = new object[] { MItem.item_name, give_count };
                        break;
                    default:
                        // Reading Description throws for any give_type not listed.
                        throw new NotSupportedException("BonusType not supported: " + give_type);
                }
                return string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_tree_get_item_caption_" + give_type), args);
            }
        }

	     public MBackground MBackground {
	        	get {
	            	// These lookups are not cached and run again on every read. Each uses give_id
	            	// for its own table, whatever give_type says.
	            	return MasterDataRepository.background.FindOne(this.give_id);
	        	}
	    }
	    public MSubStory MSubStory {
	    	get {
	            return MasterDataRepository.subStory.FindOne(this.give_id);
	        }
	    }
        public MCostume MCostume {
            get {
                return MasterDataRepository.costume.FindOne(this.give_id);
            }
        }
        public MVoice MVoice {
            get {
                return MasterDataRepository.voice.FindOne(this.give_id);
            }
        }
        public MCard MCard {
            get {
                return MasterDataRepository.card.FindOne(this.give_id);
            }
        }
        public MItemData MItem {
            get
            {
                return MasterDataRepository.item.FindOne(this.give_id);
            }
        }
    }
}
