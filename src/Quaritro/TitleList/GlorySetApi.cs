/*
 * Request for "glory/set", which posts two glory ids in one parameter in the order given. Its
 * reply type adds no fields to BaseDto.
 */
namespace Quaritro.TitleList
{
public class GlorySetApi : AbstractApi
{
    public GlorySetApi (int set_m_glory_id01, int set_m_glory_id02)
    {
        this.AddPostParameter<PostParameter<int, int>> (new PostParameter<int, int> (set_m_glory_id01, set_m_glory_id02));
    }

    public override string ApiName {
        get {
            return "glory/set";
        }
    }
}

public class GlorySetDto : BaseDto {}
}
