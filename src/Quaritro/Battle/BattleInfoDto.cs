/*
 * Battle information received from the server: the enemy, decks, cooperator card, skills in the
 * decks, effects, tower data and popup data. Read-only properties turn the id lists in
 * battle_deck_info into master data records or counts. The link and deck skill lists are rebuilt
 * on every read, while the voice list is loaded once and kept. These properties read
 * battle_deck_info directly and expect it to be set.
 */
using Quaritro.Card;
using Quaritro.Card.DeckEdit.BattleDeckEdit;
using Quaritro.Model;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Battle
{
    public class BattleInfoDto : BaseDto
    {
        /// <summary>
        /// Backing fields for the computed lists; the skill fields hold only the most recent build.
        /// </summary>
        private List<List<MCardLinkSkill>> _linkSkillData;
        private List<MDeckSkill> _deckSkillData;
        private List<MClientVoice> _voiceList;

        /// <summary>
        /// 戦闘の敵情報
        /// </summary>
        public EnemyInfo enemy { get; set; }

        /// <summary>
        /// バトルの情報
        /// </summary>
        public BattleInfo battle_info { get; set; }

        /// <summary>
        /// 一つ以上あるデッキの情報
        /// </summary>
        public List<BattleDeckDto> deck { get; set; }

        /// <summary>
        /// 助っ人情報
        /// </summary>
        public CardSummaryDto cooperator_card { get; set; }

        /// <summary>
        /// デッキに入っているスキルの情報
        /// </summary>
        public BattleDeckInfo battle_deck_info { get; set; }

        /// <summary>
        /// 効果の情報
        /// </summary>
        public ActiveEffectInfo effect_info { get; set; }

        /// <summary>
        /// 指定カード情報
        /// </summary>
        public List<SpecifyCardInfo> specify_card_list { get; set; }

        /// <summary>
        /// タワー情報
        /// </summary>
        public TowerBattleInfo tower_battle_info { get; set; }

        /// <summary>
        /// バトルに負けた時に表示するポップアップ
        /// </summary>
        public PopupBody on_lose_popup { get; set; }

        /// <summary>
        /// デッキのパラメータ一覧
        /// </summary>
        public List<int> deck_param_list => battle_deck_info.param_list;

        /// <summary>
        /// ポップアップ一覧
        /// </summary>
        public List<PopupBody> popup_list { get; set; }

        public List<List<MCardLinkSkill>> linkSkillData
        {
            get
            {
                _linkSkillData = new List<List<MCardLinkSkill>>();

                // Adds one entry per deck id list, and a null id list gives a null entry so
                // positions still match the decks. Ids with no master record are dropped; for
                // example, [[3, 7], null] with no record for 7 gives [[skill 3], null].
                foreach (var skillIdList in battle_deck_info.link_skill_id_list)
                {
                    if (skillIdList == null)
                    {
                        _linkSkillData.Add(null);
                        continue;
                    }
                    var linkSkillList = new List<MCardLinkSkill>();
                    foreach (var skillId in skillIdList)
                    {
                        var result = MasterDataRepository.cardLinkSkill.FindOne(skillId);

                        if (result == null)
                        {
                            continue;
                        }
                        linkSkillList.Add(result);
                    }

                    _linkSkillData.Add(linkSkillList);
                }
                return _linkSkillData;
            }
        }

        public List<MDeckSkill> deckSkillData
        {
            get
            {
                // With no deck skill ids at all, the result is three nulls, one per deck.
                if (battle_deck_info.deck_skill_id_list == null)
                {
                    return new List<MDeckSkill>() { null, null, null };
                }
                _deckSkillData = new List<MDeckSkill>();

                foreach (var list in battle_deck_info.deck_skill_id_list)
                {
                    if (list != null && list.Length > 0)
                    {
                        // Only the first id of each deck is used. If that id has no master record
                        // nothing is added, so the result can be shorter than the id list.
                        var id = list.FirstOrDefault();
                        var result = MasterDataRepository.deckSkill.FindOne(id);

                        if (result != null)
                        {
                            _deckSkillData.Add(result);
                        }
                    }
                    else
                    {
                        _deckSkillData.Add(null);
                    }

                }

                return _deckSkillData;
            }
        }

        public int ActiveSkillCount => ActiveLinkSkillCount + ActiveDeckSkillCount;

        /// <summary>
        /// Counts ids, including ids that have no master record, and treats a null list as 0.
        /// </summary>
        public int ActiveLinkSkillCount => battle_deck_info.link_skill_id_list.Sum(ids => ids == null ? 0 : ids.Length);

        public int ActiveDeckSkillCount
        {
            get
            {
                var sum = 0;
                if (battle_deck_info.deck_skill_id_list != null)
                {
                    // Counts every id of each deck, while deckSkillData uses only the first one.
                    sum = battle_deck_info.deck_skill_id_list.Sum(ids => ids == null ? 0 : ids.Length);
                }
                return sum;
            }
        }

        public List<MClientVoice> voiceList
        {
            get
            {
                // Loaded on first read and kept for the lifetime of this object.
                if (_voiceList == null)
                {
                    _voiceList = MasterDataRepository.clientVoice.FindAll().ToList();
                }
                return _voiceList;
            }
        }
    }
}
