/*
 * A single requirement inside a mission condition: its condition_type, the id and count it applies
 * to, and a lazily queried MCharaDetail.
 */
namespace Quaritro.Model
{
    public class MQuestMissionConditionDetail
    {
        public int m_quest_mission_detail_id { get; set; }
        public int m_quest_mission_condition_id { get; set; }
        public ConditionType condition_type { get; set; }
        public int condition_id { get; set; }
        public int condition_count { get; set; }
        public string detail { get; set; }
        public int del_flag { get; set; }

        private MCharaDetail _mCharaDetail = null;
        public MCharaDetail MCharaDetail
        {
            get
            {
                // Queries MCharaDetailGetDao with condition_id whatever condition_type is, and
                // keeps the first row. If nothing comes back, the [0] index throws.
                if (_mCharaDetail == null)
                {
                    var dao = new MCharaDetailGetDao();
                    dao.AddParameter(condition_id);
                    this._mCharaDetail = dao.Read<MCharaDetail>()[0];
                }
                return _mCharaDetail;
            }
        }

        /// <summary>
        /// 条件の種別
        /// </summary>
        public enum ConditionType
        {
            /// <summary>
            /// Members take implicit values 0 to 6 in declaration order, so reordering or inserting
            /// a member changes their numbers.
            /// </summary>
            stone,
            chara,
            chapter,
            all,
            card,
            talk,
            fever,
        }
    }
}
