/*
 * Lists rank rewards and builds their rows from rank master data.
 */
using System.Collections.Generic;
using RALDATOR.UI;

namespace Quaritro.MilkHall
{
    public class RankRewardLister : LayoutGroupItemLister<RankRewardListCell, RankRewardData>
    {
        protected override void OnCreateCell(RankRewardListCell cell)
        {
        }

        /// <summary>
        /// Expects ranks in descending need_score order. Each rank's max is one less than the
        /// previous entry's need_score, and the first rank has no max: needs of 5000 then 1000 give
        /// "5000 and up", then 1000 to 4999. Rewards are looked up by rank name.
        /// </summary>
        public List<RankRewardData> GetRankRewardDataList(SelectMemberRankData rankData, string currentRankName)
        {
            var ret = new List<RankRewardData>();
            var rankMasterDatas = rankData.rankMasterData;

            for (var i = 0; i < rankMasterDatas.Count; ++i)
            {
                var rank = rankMasterDatas[i].rank;

                ret.Add(new RankRewardData
                {
                    rank_name = rank,
                    min_param = rankMasterDatas[i].need_score,
                    max_param = i == 0 ? null : (int?)(rankMasterDatas[i - 1].need_score - 1),
                    reward_list = rankData.rankBonusMasterData[rank],
                    is_current_rank = rank == currentRankName,
                });
            }
            return ret;
        }
    }
}
