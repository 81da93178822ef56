/*
 * A reward of some give_type, identified by give_id and give_count. Each master property looks up
 * give_id in a different master table and caches the row, so only the property that matches
 * give_type gives a meaningful row. Description builds the display text per type from those rows.
 * Name goes through an IBonusData chosen once by SetBonusDataIfNull. LotItem carries the same
 * fields and converts to a GiveBonus.
 */
using Quaritro.CharaDressUp.Background;

namespace Quaritro.Model {
    public class GiveBonus {

        /// <summary>
        /// Lookup caches. A null result is not stored, so a missing row is looked up again on every
        /// access.
        /// </summary>
        private MItemData _mItem;
        private MCard _mCard;
        private MSubStory _mSubStory;
        private MBackground _mBackground;
        private MGlory _mGlory;
        private IBonusData _bonusData;

        public GiveType give_type { get; set; }
        public int give_id { get; set; }
        public int give_count { get; set; }
        public bool new_flag { get; set; }
        public LotItem lot_item { get; set; }
        public bool IsLast { get; set; }

        /// <summary>
        /// Looks up give_id in the item table no matter what give_type is.
        /// </summary>
        public MItemData MItem {
            get {
                if (_mItem == null) {
                    _mItem = MasterDataRepository.item.FindOne(give_id);
                }
                return _mItem;
            }
        }

        public MCard MCard {
            get {
                if (_mCard == null) {
                    _mCard = MasterDataRepository.card.FindOne(give_id);
                }
                return _mCard;
            }
        }

        public MSubStory MSubStory {
            get {
                if (_mSubStory == null) {
                    _mSubStory = MasterDataRepository.subStory.FindOne(give_id);
                }
                return _mSubStory;
            }
        }

        public MBackground MBackground {
            get {
                if (_mBackground == null) {
                    _mBackground = MasterDataRepository.background.FindOne(give_id);
                }
                return _mBackground;
            }
        }

        public MGlory MGlory {
            get {
                if (_mGlory == null) {
                    _mGlory = MasterDataRepository.glory.FindOne(give_id);
                }
                return _mGlory;
            }
        }

        public string Description {
            get {
                switch (give_type) {
                    case GiveType.none:
                        return SingletonBehaviour<ExternalTextController>.Instance.GetText("common_no_bonus");
                    case GiveType.item:
                        // n0 adds group separators with no decimals. An item named "Potion" with
                        // count 1200 gives "Potion ×1,200" (the separator depends on culture).
                        return string.Format("{0} ×{1:n0}", MItem.item_name, give_count);
                    case GiveType.card:
                        // Card text puts the card name in brackets and then the character's full
                        // name, for example "【Summer】Jane Doe ×1".
                        return string.Format("【{0}】{1} ×{2:n0}", MCard.card_name, MCard.MCharaDetail.FullName, give_count);
                    case GiveType.story:
                        // A story whose row is missing gives empty text.
                        if (MSubStory == null) return string.Empty; //Warning patch.
                        return string.Format("{0} {1}", MSubStory.title, MSubStory.name);
                    case GiveType.background:
                        return MBackground.name;
                    case GiveType.glory:
                        return MGlory.name;
                    // Types without a case here (ap, bp, card_limit and others) throw
                    // NotImplementedException.
                    default:
                        throw new System.NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Copies the type, id and count and adds the quest id. new_flag and lot_item are not
        /// carried over.
        /// </summary>
        public MQuestMissionCompleteBonus ToMQuestMissionCompleteBonus(int m_quest_id) {
            return new MQuestMissionCompleteBonus() {
                give_type = give_type,
                give_id = give_id,
                give_count = give_count,
                m_quest_id = m_quest_id,
            };
        }

        public string Name
        {
            get {
                // Name depends on SetBonusDataIfNull. Only the item, illust and movie cases assign
                // _bonusData there.
                SetBonusDataIfNull();
                return _bonusData.Name;
            }
        }

        private void SetBonusDataIfNull()
        {
            // Once set, the bonus data is kept for this object. A null result leaves the field
            // empty, so the switch runs again on the next call.
            if (_bonusData != null) return;

            switch (give_type)
            {
                case GiveType.none:
                    break;
                case GiveType.item:
                    _bonusData = MItem;
                    break;
                case GiveType.card:
                    break;
                case GiveType.ap:
                    break;
                case GiveType.bp:
                    break;
                case GiveType.card_limit:
                    break;
                case GiveType.card_raised:
                    break;
                case GiveType.background:
                    break;
                case GiveType.bgm:
                    break;
                case GiveType.story:
                    break;
                case GiveType.glory:
                    break;
                case GiveType.illust:
                    _bonusData = MasterDataRepository.illust.FindOne(give_id);
                    break;
                case GiveType.movie:
                    _bonusData = MasterDataRepository.movie.FindOne(give_id);
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Same give fields as the outer type. ToGiveBonus copies them into a new GiveBonus whose
        /// lookup caches start empty.
        /// </summary>
        public class LotItem {
            public GiveType give_type { get; set; }
            public int give_id { get; set; }
            public int give_count { get; set; }
            public bool new_flag { get; set; }

            public GiveBonus ToGiveBonus() {
                return new GiveBonus() {
                    give_type = give_type,
                    give_id = give_id,
                    give_count = give_count,
                    new_flag = new_flag,
                };
            }
        }
    }
}
