
/*
 * Request object for the API named battle/info; the constructor adds the given parameter object as
 * post data.
 */
namespace Quaritro.Battle
{
    public class BattleInfoApi : AbstractApi
    {
        public override string ApiName => "battle/info";

        public BattleInfoApi(BattleInfoPostParameter parameter)
        {
            AddPostParameter(parameter);
        }
    }
}
