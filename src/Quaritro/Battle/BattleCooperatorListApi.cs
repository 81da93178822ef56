/*
 * Requests the cooperator list for one battle, sending the battle id as the m_battle_id post
 * parameter.
 */
namespace Quaritro.Battle
{
    public class BattleCooperatorListApi : AbstractApi
    {
        public override string ApiName => "battle/cooperator";

        public override string DummyJsonFileName => base.DummyJsonFileName;

        public BattleCooperatorListApi(int battleId)
        {
            PostParameter.Add("m_battle_id", battleId);
        }
    }
}
