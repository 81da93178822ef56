/*
 * Requests the tower level ranking, posting the event id and level number as one tuple.
 */
namespace Quaritro.EventRanking
{
	public class TowerEventRankingApi : AbstractApi
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TowerEventRankingApi(int eventId, int levelNumber)
		{
			base.AddPostParameter(new UtTuple<int, int>(eventId, levelNumber));
		}

		/// <summary>
		/// APIの名前を返す
		/// 派生クラスで必ず値を設定すること
		/// </summary>
		public override string ApiName { get { return "fes/levelranking"; } }
	}
}
