/*
 * Request object for the API named battle/finish, posting the battle id and score from
 * BattleFinishPostParameter. The dummy JSON file name is the base value, unchanged.
 */
using Quaritro.Battle;

namespace Quaritro.Battle.Result
{
    public class BattleFinishApi : AbstractApi
    {
        public override string ApiName => "battle/finish";
        public override string DummyJsonFileName => base.DummyJsonFileName;

        /// <summary>
        /// Api
        /// </summary>
        /// <param name="parameter">バトル終了情報</param>
        public BattleFinishApi(BattleFinishPostParameter parameter)
        {
            AddPostParameter(parameter);
        }
    }
}
