/*
 * Holds the request for the battle/retire API, which posts the battle ID it is given, and an empty
 * result type.
 */
namespace Quaritro.Battle
{
    public class BattleRetireApi : AbstractApi
    {
        public BattleRetireApi(int m_battle_id)
        {
            AddPostParameter(new Param<int>(m_battle_id));
        }

        public override string ApiName
        {
            get { return "battle/retire"; }
        }
    }

    public class BattleRetireDto : BaseDto
    {
    }
}
