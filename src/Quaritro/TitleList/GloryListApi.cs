/*
 * Request and reply for "glory/list", which posts no parameters. The reply groups owned glories as
 * main and events, each with its bonus_get_flag, and also holds set_glory_list.
 */
using System.Collections.Generic;

namespace Quaritro.TitleList
{
public class GloryListApi : AbstractApi
{
    public override string ApiName {
        get {
            return "glory/list";
        }
    }
}

public class GloryListDto : BaseDto {
    
    public class HaveGlory {
        public class OwnedGloryInfo {
            public int m_glory_id { get; set; }
            public bool bonus_get_flag { get; set; }
        }

		        public List < OwnedGloryInfo > main { get; set; }
        public List < OwnedGloryInfo > events { get; set; }
    }


    public HaveGlory have_glory { get; set; }

    public List<int> set_glory_list { get; set; }
}
}
