/*
 * Defines the request classes and response shapes for the mission endpoints. Each AbstractApi
 * subclass supplies its endpoint path through ApiName, and MissionGetBonusApi also fills in its
 * post parameter. Each Dto subclass declares the fields it expects in the response. Their
 * snake_case property names match the response keys, and nested classes mirror the nested JSON
 * objects.
 */
using System.Collections.Generic;
using Quaritro.Model;
using LitJson;

namespace Quaritro.MissionList
{
    /// <summary>
    /// ミッション一覧取得API
    /// </summary>
    public class MissionBeginnerListApi : AbstractApi
    {

        public override string ApiName { get { return "mission/beginner_list"; } }
  }

    /// <summary>
    /// Response of mission/beginner_list. The missions sit one level down, inside beginner_mission.
    /// </summary>
    public class MissionBeginnerListDto : BaseDto
    {
        /// <summary>
        /// ビギナーミッション情報
        /// </summary>
        public BeginnerMission beginner_mission { set; get; }

        public class BeginnerMission
        {

            /// <summary>
            /// ミッション一覧情報(MissionInfo）
            /// </summary>
            public List<UMission> mission_list { set; get; }

        }
    }

    /// <summary>
    /// ミッション受取API
    /// </summary>
    /// <remarks>
    /// 指定したミッションのボーナスを受取ります。複数指定した場合はそれぞれ受取ります。
    /// </remarks>
    public class MissionGetBonusApi : AbstractApi
    {

        /// <summary>
        /// The id list is sent as a single JSON text parameter rather than as separate values. For
        /// example, ids 3 and 7 are sent as "[3,7]".
        /// </summary>
        public MissionGetBonusApi(List<int> m_mission_id_list)
        {
            PostParameter.Add("m_mission_id_list", JsonMapper.ToJson(m_mission_id_list));
        }

        public override string ApiName { get { return "mission/get_bonus"; } }
    }

    /// <summary>
    /// Response of mission/get_bonus. It holds one list of granted bonuses for the requested
    /// missions.
    /// </summary>
    public class MissionGetBonusDto : BaseDto
    {
        /// <summary>
        /// 付与ボーナス情報リスト(GiveBonus）
        /// </summary>
        public List<GiveBonus> get_mission_bonus_list { set; get; }
    }

    /// <summary>
    /// ミッション一覧取得API
    /// </summary>
    public class MissionListsApi : AbstractApi
    {
        public override string ApiName { get { return "mission/lists"; } }
    }

    public class MissionListsDto : BaseDto
    {
        /// <summary>
        /// ミッション一覧情報
        /// </summary>
        public List<MissionLists> mission_lists { set; get; }

        /// <summary>
        /// One mission group. Its missions come as three separate lists that share the same element
        /// type.
        /// </summary>
        public class MissionLists
        {
            /// <summary>
            /// ミッショングループモデルID
            /// </summary>
            public int m_mission_group_id { set; get; }

            /// <summary>
            /// ミッション一覧情報(MissionInfo）
            /// </summary>
            public List<UMission> mission_list { set; get; }

            /// <summary>
            /// ミッション一覧情報(MissionInfo）
            /// </summary>
            public List<UMission> normal_mission_list { set; get; }

            /// <summary>
            /// ミッション一覧情報(MissionInfo）
            /// </summary>
            public List<UMission> limited_mission_list { set; get; }
        }
    }
}
