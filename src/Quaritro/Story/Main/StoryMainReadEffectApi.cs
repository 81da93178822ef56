/*
 * Request for story/main_read_effect that posts the route ids as one JSON array string under
 * m_route_id_list, for example "[3,5]".
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Quaritro.Story.Main
{
    public class StoryMainReadEffectApi : AbstractApi
    {
        public override string ApiName
        {
            get { return "story/main_read_effect"; }
        }

        public StoryMainReadEffectApi(List<int> mRouteIdList)
        {
            PostParameter.Add("m_route_id_list", JsonMapper.ToJson(mRouteIdList));
        }
    }
}
