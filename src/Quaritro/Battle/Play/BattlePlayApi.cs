/*
 * Wraps the "battle/play" request: the constructor attaches the given post parameter and ApiName
 * fixes the endpoint path.
 */
using Quaritro.Quest;

namespace Quaritro.Battle.Play
{
    /// <summary>
    /// バトル開始API
    /// </summary>
    public class BattlePlayApi : AbstractApi
    {
        public BattlePlayApi(BattlePlayPostParameter parameter)
        {
            this.AddPostParameter(parameter);
        }

		public override string ApiName { get { return "battle/play"; } }
    }
}
