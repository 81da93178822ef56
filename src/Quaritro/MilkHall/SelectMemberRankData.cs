/*
 * Loads the rank rows for one hall that are active on a given date, plus the bonus rows for each
 * of those ranks. It then maps a total parameter to a rank and to a gauge value. The ranks are
 * sorted by need_score from highest to lowest, and both GetRankByTotalParam and the gauge rely on
 * that order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.MilkHall
{
  public class GetRankDao : MasterDBSqliteDao
  {
    protected override string Query
    {
      get{
        return "SELECT * FROM m_hakoniwa_rank WHERE m_hakoniwa_id = ? AND del_flag != 1;";
      }
    }
  }

  public class GetRankBonusDao : MasterDBSqliteDao
  {
    protected override string Query
    {
      get{
        return "SELECT * FROM m_hakoniwa_rank_bonus WHERE m_hakoniwa_id = ? AND rank = ? AND del_flag != 1;";
      }
    }
  }

  public class SelectMemberRankData
  {
    public List<MilkHallRankMasterData> rankMasterData {get; private set;}
    public Dictionary<string, List<MilkHallRankBonusMasterData>> rankBonusMasterData {get; private set;}

    public SelectMemberRankData(int milkhallId, DateTime nowDate)
    {
      rankMasterData = new List<MilkHallRankMasterData>();
      var getRankDao = new GetRankDao();
      getRankDao.AddParameter(milkhallId);
      var retList = getRankDao.Read<MilkHallRankMasterData>().OrderByDescending(data => data.need_score).ToList();
      foreach (var data in retList){
        DateTime startDate;
        DateTime endDate;
        // A missing or unparsable start date counts as always started.
        if (!DateTime.TryParse (data.start_date, out startDate)) {
          startDate = DateTime.MinValue;
        }
        // A missing or unparsable end date counts as never ending.
        if (!DateTime.TryParse (data.end_date, out endDate)) {
          endDate = DateTime.MaxValue;
        }
        if ((startDate <= nowDate) && (nowDate <= endDate)){
          rankMasterData.Add(data);
        }
      }

      rankBonusMasterData = new Dictionary<string, List<MilkHallRankBonusMasterData>>();
      foreach (var masterData in rankMasterData) {
        var getRankBonusDao = new GetRankBonusDao();
        getRankBonusDao.AddParameter(milkhallId);
        getRankBonusDao.AddParameter(masterData.rank);
        var rankList = getRankBonusDao.Read<MilkHallRankBonusMasterData>();
        // Ranks with no bonus rows get no key, so callers must check for the key before reading.
        if (rankList != null && rankList.Count > 0) {
          rankBonusMasterData.Add(masterData.rank, rankList.ToList());
        }
      }
    }

    public MilkHallRankMasterData GetRankByTotalParam(int totalParam)
    {
      // Because of the descending order, the first rank whose need_score is at most the total is
      // the highest rank reached. A total below every rank falls back to the last, lowest rank.
      var result = rankMasterData.FirstOrDefault(data => data.need_score <= totalParam);
      if (result == null) {
        result = rankMasterData.Last();
      }
      return result;
    }

    public float GetRankGaugeValueByTotalParam(int totalParam)
    {
      var num = rankMasterData.Count;
      var rankMaster = GetRankByTotalParam(totalParam);
      if (rankMaster == null) {
        return 0;
      }

      var index = rankMasterData.IndexOf(rankMaster);
      // Index 0 is the top rank, so the gauge is full.
      if (index <= 0) {
        return 1f;
      }

      var prevMaster = rankMasterData[index-1];
      // For example, ranks needing 300, 200 and 100 with a total of 250 pick rank 200 at index 1
      // with 300 above it. That gives a gauge of 0.5 and a result of (3-1-1+0.5)/3 = 0.5.
      float gauge = 1f * (totalParam - rankMaster.need_score) / (prevMaster.need_score - rankMaster.need_score);
      return ((num - 1 - index) + gauge) / num;
    }
  }
}
