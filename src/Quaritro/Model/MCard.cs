/*
 * A card master row. The character, character detail, skill and exp table are looked up on first
 * access and cached. Two name properties build display text from the card name, the rarity and the
 * character detail. MCardTree is looked up again on every access. A constant gives the separator
 * for opened node id lists.
 */
using Quaritro.Card;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Model {
    public class MCard {
        public int m_card_id;
        public CardType color;
        public string card_name;
        public int card_exp_id;
        public int m_chara_id;
        public int m_card_skill_id;
        public CardRarity rare;
        public int m_card_tree_id;
        public CardSpecifyType specify_icon_type;
        public bool awoken_change_flag;

        public int m_card_param_id { get; set; }
        public DateTime? specify_display_start_date { get; set; }
        public DateTime? specify_display_end_date { get; set; }
        private MChara _mChara;
        private MCharaDetail _mCharaDetail;
        private MCardSkill _mCardSkill;
        private List<MCardExp> _mCardExps;

        public string NameWithCharaName {
            get {
                // Card "Summer" for the character "Jane Doe" gives "【Summer】Jane Doe".
                return string.Format("【{0}】{1}", card_name, MCharaDetail.FullName);
            }
        }

        public string RarityCardNameAndCharaName {
            get {
                // Puts the rarity enum's name first and uses the character name without spaces,
                // for example "SR【Summer】JaneDoe".
                return string.Format("{0}【{1}】{2}", rare, card_name, MCharaDetail.FullNameWithoutSpace);
            }
        }

        public MChara MChara {
            get {
                if (_mChara == null) {
                    _mChara = MasterDataRepository.chara.FindOne(m_chara_id);
                }
                return _mChara;
            }
        }

        public MCharaDetail MCharaDetail {
            get {
                if (_mCharaDetail == null) {
                    // The detail is keyed by m_chara_id, the same id as MChara.
                    _mCharaDetail = MasterDataRepository.charaDetail.FindOne(m_chara_id);
                }
                return _mCharaDetail;
            }
        }

        public MCardSkill MCardSkill {
            get {
                if (_mCardSkill == null) {
                    _mCardSkill = MasterDataRepository.cardSkill.FindOne(m_card_skill_id);
                }
                return _mCardSkill;
            }
        }

        public List<MCardExp> MCardExps {
            get {
                if (_mCardExps == null) {
                    // Find can give several exp rows for one card_exp_id. They are copied to a
                    // list and kept.
                    _mCardExps = MasterDataRepository.cardExp.Find(card_exp_id).ToList();
                }
                return _mCardExps;
            }
        }

        /// <summary>
        /// No cache: each access runs a new lookup.
        /// </summary>
        public MCardTree MCardTree {
            get {
                return MasterDataRepository.cardTree.FindOne(m_card_tree_id);
            }
        }

        /// <summary>
        /// The separator character for splitting an opened node id list string.
        /// </summary>
        public const char OPENED_NODE_ID_LIST_SPLIT_CHARACTER = ',';
    }
}
