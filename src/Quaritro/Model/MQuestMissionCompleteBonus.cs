/*
 * Reward for completing a quest's missions, exposing the rewarded item or card through cached
 * MasterDataRepository lookups.
 */
using MessagePack;

namespace Quaritro.Model
{
    public class MQuestMissionCompleteBonus
    {
        public int m_quest_id { get; set; }
        public GiveType give_type { get; set; }
        public int give_id { get; set; }
        public int give_count { get; set; }

        /// <summary>
        /// MItem and MCard both key on give_id and neither checks give_type, so each searches its
        /// own table for whatever give_id holds.
        /// </summary>
        private MItemData _mItem = null;
        public MItemData MItem
        {
            get
            {
                if (_mItem == null)
                {
                    _mItem = MasterDataRepository.item.FindOne(give_id);
                }

                return _mItem;
            }
        }

        private MCard _mCard = null;
        public MCard MCard
        {
            get
            {
                if (_mCard == null)
                {
                    _mCard = MasterDataRepository.card.FindOne(give_id);
                }

                return _mCard;
            }
        }


	}
}
