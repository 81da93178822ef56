/*
 * Data shapes of the quest finish response. It holds the finish screen's character and the result
 * blocks for talk experience and bonuses, player rank, card and intimacy gains, mission progress
 * and drops, plus a replay flag. The DTO also looks up the quest's missions in master data and
 * caches them.
 */
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;

namespace Quaritro.Quest.Result {
    public class QuestFinishDto : BaseDto {
        public CharaInfo character_info { get; set; }
        public ResultInfo quest_result { get; set; }
        public bool is_display_replay { get; set; }
        /// <summary>
        /// Filled on the first GetMissionList call and reused afterward.
        /// </summary>
        private IList<MQuestMission> _mission_list;

        public IList<MQuestMission> GetMissionList(QuestFinishPostParameter questData) {
            // Once the list is cached, it is returned whatever questData is passed later.
            if (_mission_list != null) {
                return _mission_list;
            }

            // Keeps every master mission whose quest id matches the played quest. An unmatched id
            // gives an empty list, which is cached too.
            _mission_list =
                MasterDataRepository.questMission.FindAll()
                    .Where(d => d.m_quest_id == questData.param.m_quest_id).ToList();
            return _mission_list;
        }
    }

    public class ResultInfo {
        public TalkExpInfo talk_exp_info { get; set; }
        public List<GiveBonus> talk_bonus_list { get; set; }
        public RankUpInfo rank_info { get; set; }
        public List<CardCollect> card_list { get; set; }
        public List<Intimacy> intimacy_list { get; set; }
        public List<MissionStatus> mission_progress { get; set; }
        public List<GiveBonus> drop_list { get; set; }

        public GiveBonus TalkBonus {
            // Null when the list is null; otherwise the first entry, or the default value when the
            // list is empty.
            get { return (talk_bonus_list == null) ? null : talk_bonus_list.FirstOrDefault(); }
        }

        public class Intimacy {
            private MCharaDetail _mCharaDetail;

            public int m_chara_id { get; set; }
            public IntimacyRank intimacy { get; set; }
            public IntimacyExp intimacy_exp { get; set; }

            public MCharaDetail MCharaDetail {
                get {
                    // Loaded by character id on first access and then cached; the first row read
                    // is used.
                    if (_mCharaDetail == null) {
                        var dao = new MCharaDetailGetDao();
                        dao.AddParameter(m_chara_id);
                        _mCharaDetail = dao.Read<MCharaDetail>()[0];
                    }
                    return _mCharaDetail;
                }
            }

            public class IntimacyRank {
                public int before { get; set; }
                public int after { get; set; }
                public int max { get; set; }
            }

            public class IntimacyExp {
                public int before { get; set; }
                public int after { get; set; }
                public int add { get; set; }
                public int before_progress { get; set; }
                public int after_progress { get; set; }
                public int max { get; set; }
            }
        }
    }

    public class TalkExpInfo {
        public int before { get; set; }
        public int after { get; set; }
        public int add { get; set; }
        public List<int> talk_exp_list { get; set; }
    }

    public class RankUpInfo {
        public bool is_rankup { get; set; }
        /// <summary>
        /// The new rank is rank.before plus rank.add, as PlayerRankController computes it.
        /// </summary>
        public RankInfo rank { get; set; }
        public ExpInfoDto rank_exp { get; set; }
        public RankUpBonus rankup_bonus { get; set; }
        /// <summary>
        /// Upper rank limit, passed to the level gauge as max_level.
        /// </summary>
        public int max { get; set; }
    }

    public class RankUpBonus {
        public int add_max_lp { get; set; }
        public int add_max_sp { get; set; }
        public int add_max_friend { get; set; }
        public int add_story_key { get; set; }
    }

    public class CharaInfo {
        public int m_card_id { get; set; }
        public int m_chara_id { get; set; }
        public string comment { get; set; }
        public string voice_file_name { get; set; }
        /// <summary>
        /// Passed with m_card_id to the full-length card load and to the face layout.
        /// </summary>
        public bool display_limit_break_flag { get; set; }
    }
}
