/*
 * Request and reply for "glory/get_bonus". The constructor posts the glory id, and the reply lists
 * the granted bonuses in get_glory_bonus_list.
 */
using System.Collections.Generic;

namespace Quaritro.TitleList
{
public class GloryGetBonusApi : AbstractApi
{
    public GloryGetBonusApi (int m_glory_id)
    {
        this.AddPostParameter<PostParameter<int>> (new PostParameter<int> (m_glory_id));
    }

    public override string ApiName {
        get {
            return "glory/get_bonus";
        }
    }
}

public class GloryGetBonusDto : BaseDto 
{
    public List< Quaritro.Model.GiveBonus > get_glory_bonus_list { get; set; }
}
}
