/*
 * Defines the user/detail request and the shape of its response: profile fields, equipped title
 * ids and the leader card with its limit break count.
 */
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Quaritro.Menu
{
    public class UserDetailApi : AbstractApi
    {
        public override string ApiName
        {
            get { return "user/detail"; }
        }
    }

    public class UserDetailDto : BaseDto
    {
        public UserInfo user_detail { get; set; }

        public class UserInfo
        {
            public long friend_code { get; set; }
            public string nickname { get; set; }
            public string first_name { get; set; }
            public string last_name { get; set; }
            public int rank { get; set; }
            /// <summary>
            /// UserDetailSceneController reads index 0 as the main title and index 1 as the sub
            /// title, so the list is expected to hold at least two ids.
            /// </summary>
            public List<int> set_glory_list { get; set; }
            public string birthday { get; set; }
            public LeaderCardInfo leader_card { get; set; }
            public class LeaderCardInfo : Quaritro.Model.ThumbCardData
            {
                public int limit_break { get; set; }
            }
        }
    }
}
