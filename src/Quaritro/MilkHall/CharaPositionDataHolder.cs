/*
 * Decides which characters stand at which spots of a hall and which talk script each talk position
 * plays. It saves that choice in PlayerPrefs as JSON, together with the time of the next refresh,
 * and answers lookups for each position's script. ShufflePositionDataIfNeeded reloads the saved
 * choice and, once the current time is past the stored refresh time, redraws it through
 * CreateNewPositionData. CreatePositionData reads script rows through GetHakoniwaScriptDao and
 * hands out pair scripts first, then specific scripts, then free spots to the characters still
 * left. The lookup and download-registration methods all read charaPositionData, so a Create or
 * Shuffle method must have set it first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using RALDATOR.ResourceLoader;

namespace Quaritro.MilkHall
{
  /// <summary>
  /// Binds one parameter, the hall id, and skips rows whose del_flag is 1.
  /// </summary>
  public class GetHakoniwaScriptDao : MasterDBSqliteDao
  {
    protected override string Query
    {
      get{
        return "SELECT * FROM m_hakoniwa_script WHERE m_hakoniwa_id = ? AND del_flag != 1;";
      }
    }
  }

  //　ホール内キャラクターデータ格納＆設定機
  public class CharaPositionDataHolder
  {
    /// <summary>
    /// Holds the refresh time as DateTime.ToString text, which ShufflePositionDataIfNeeded parses
    /// back.
    /// </summary>
    public const string PREFS_KEY_REFRESH_DATETIME = "milkhall_refresh_datetime";
    /// <summary>
    /// Holds the CharaPositionData serialized with JsonMapper.ToJson.
    /// </summary>
    const string PREFS_KEY_CHARA_POSITION_DATA = "milkhall_chara_position_data";

    /// <summary>
    /// Created on first use by GetTalkSequenceData or GetScriptId.
    /// </summary>
    ScriptDataLoader _scriptDataLoader;

    public CharaPositionData charaPositionData {get; private set;}
    
    /// <summary>
    /// Static, so it can run with no holder instance; ClearCache also calls it. Once both keys are
    /// gone, the next ShufflePositionDataIfNeeded reports failure until a Create method writes them
    /// again.
    /// </summary>
    public static void ClearPermanantData()
    {
      PlayerPrefs.DeleteKey(PREFS_KEY_REFRESH_DATETIME);
      PlayerPrefs.DeleteKey(PREFS_KEY_CHARA_POSITION_DATA);
    }

    // ダウンロード情報更新（新しくダウンロードしたいファイルが発生したら追加するように）
    public void RegisterDownloadInfo()
    {
      // ペア会話ダウンロード情報登録
      if (charaPositionData.talkPositionIdToPairTalkDataMap != null) {
        // Each chosen pair script's file is registered under its download URL and local path.
        foreach (var data in charaPositionData.talkPositionIdToPairTalkDataMap.Values) {
          ResourceDownloader.RegisterDownloadInfo(GetTalkTextURL(data.script_file_name), GetTalkTextLocalPath(data.script_file_name), false);
        }
      }
      // 固有会話ダウンロード情報登録
      if (charaPositionData.talkPositionIdToSpecificTalkDataMap != null) {
        foreach (var data in charaPositionData.talkPositionIdToSpecificTalkDataMap.Values) {
          ResourceDownloader.RegisterDownloadInfo(GetTalkTextURL(data.script_file_name), GetTalkTextLocalPath(data.script_file_name), false);
        }
      }
      // 自由会話ダウンロード情報登録
      if (charaPositionData.talkPositionIdToSingleTalkDataList != null) {
        // A free-talk entry holds several candidate files, and all of them are registered because
        // GetTalkSequenceData picks one at random only when it plays.
        foreach (var singleDataList in charaPositionData.talkPositionIdToSingleTalkDataList.Values) {
          var fileNames = singleDataList.script_file_name_list;
          foreach (var file in fileNames) {
            ResourceDownloader.RegisterDownloadInfo(GetTalkTextURL(file), GetTalkTextLocalPath(file), false);
          }
        }
      }
    }

    /// <summary>
    /// Searches the pair map, then the specific map, then the free-talk list, and the first that
    /// holds the id decides the file. It returns null when no file is found, including when a
    /// free-talk entry has an empty list.
    /// </summary>
    public List<TalkSequenceData> GetTalkSequenceData(int talkPositionId)
    {
      if (_scriptDataLoader == null) {
        _scriptDataLoader = new ScriptDataLoader();
      }

      string filename = null;
      // The maps are keyed by the position id as a decimal string, so 101 becomes "101", matching
      // the keys written by CreatePositionData and CreateDefaultData.
      var id = talkPositionId.ToString();
      if (charaPositionData.talkPositionIdToPairTalkDataMap != null && charaPositionData.talkPositionIdToPairTalkDataMap.ContainsKey(id)) {
        filename = charaPositionData.talkPositionIdToPairTalkDataMap[id].script_file_name;
      } else if (charaPositionData.talkPositionIdToSpecificTalkDataMap != null && charaPositionData.talkPositionIdToSpecificTalkDataMap.ContainsKey(id)) {
        filename = charaPositionData.talkPositionIdToSpecificTalkDataMap[id].script_file_name;
      } else if (charaPositionData.talkPositionIdToSingleTalkDataList != null && charaPositionData.talkPositionIdToSingleTalkDataList.ContainsKey(id)) {
        var fileNames = charaPositionData.talkPositionIdToSingleTalkDataList[id].script_file_name_list;
        if (fileNames != null && fileNames.Length > 0) {
          // The int overload of Random.Range excludes its maximum, so with three names the index
          // is 0, 1 or 2.
          var index = UnityEngine.Random.Range(0, fileNames.Length);
          filename = fileNames[index];
        }
      }

      if (string.IsNullOrEmpty(filename)) {
        return null;
      }
      return _scriptDataLoader.GetTalkSequenceData(filename);
    }
    /// <summary>
    /// Only pair and specific entries carry a script id, so free-talk positions and unknown ids
    /// yield 0.
    /// </summary>
    public int GetScriptId(int talkPositionId)
    {
      if (_scriptDataLoader == null) {
        _scriptDataLoader = new ScriptDataLoader();
      }

      var id = talkPositionId.ToString();
      if (charaPositionData.talkPositionIdToPairTalkDataMap != null && charaPositionData.talkPositionIdToPairTalkDataMap.ContainsKey(id)) {
        return charaPositionData.talkPositionIdToPairTalkDataMap[id].m_hakoniwa_script_id;
      } else if (charaPositionData.talkPositionIdToSpecificTalkDataMap != null && charaPositionData.talkPositionIdToSpecificTalkDataMap.ContainsKey(id)) {
        return charaPositionData.talkPositionIdToSpecificTalkDataMap[id].m_hakoniwa_script_id;
      }
      return 0;

    }

    // データ破棄
    public void ClearCache()
    {
      CharaPositionDataHolder.ClearPermanantData();
      // Leaves no data at all, so a Create or Shuffle call must follow before any lookup.
      charaPositionData = null;
    }

    // PlayerPrefsから読み込んだキャッシュ情報をもとにデータをセット
    public void ShufflePositionDataIfNeeded(int milkhallId, CharaSpot[] spots, DateTime currentDateTime, DateTime nextRefreshDateTime, out bool succeeded)
    {
      // On a missing key or broken JSON, succeeded is false and charaPositionData keeps its
      // previous value. Otherwise succeeded is true, whether or not a redraw happened.
      if (!PlayerPrefs.HasKey(PREFS_KEY_CHARA_POSITION_DATA)) {
        Debug.LogError("No PositionData Cache!!");
        succeeded = false;
        return;
      }

      try {
        charaPositionData = JsonMapper.ToObject<CharaPositionData>(PlayerPrefs.GetString(PREFS_KEY_CHARA_POSITION_DATA));
      } catch {
        Debug.LogError("Broken PositionData Cache!!");
        succeeded = false;
        return;
      }

      // Non-zero entries are the characters already placed, and they become the pool for a redraw,
      // so the same characters are redistributed.
      var charas = charaPositionData.spotIndexToCharaId.Where(charaId => charaId != 0).ToArray();

      // A default DateTime is the earliest possible value, and TryParse also yields it on bad
      // text. A missing or unreadable refresh time therefore forces a redraw.
      var refreshDateTime = new DateTime(); // 初期化
      if (PlayerPrefs.HasKey(PREFS_KEY_REFRESH_DATETIME)) {
        try {
          DateTime.TryParse(PlayerPrefs.GetString(PREFS_KEY_REFRESH_DATETIME), out refreshDateTime);
        } catch {
          Debug.LogError("Broken RefreshDateTime Cache!!");
        }
      }

      // For example, a stored refresh of 10:00 and a current time of 10:05 cause a redraw, which
      // stores nextRefreshDateTime as the new deadline.
      if (currentDateTime > refreshDateTime) {
        CreateNewPositionData(milkhallId, charas, spots, nextRefreshDateTime);
      }

      succeeded = true;
    }

    // 新しいデータをくじで引き直し
    public void CreateNewPositionData(int milkhallId, int[] charas, CharaSpot[] spots, DateTime nextRefreshDateTime)
    {
      charaPositionData = CreatePositionData(milkhallId, charas, spots);
      // Writing both keys lets the next ShufflePositionDataIfNeeded restore this draw.
      PlayerPrefs.SetString(PREFS_KEY_CHARA_POSITION_DATA, JsonMapper.ToJson(charaPositionData));
      PlayerPrefs.SetString(PREFS_KEY_REFRESH_DATETIME, nextRefreshDateTime.ToString());
    }

    // 自由会話のみのスクリプトを引く、他のスクリプトは引かない
    public void CreateNewPositionData_FreeTalkOnly(int milkhallId, int[] charas, CharaSpot[] spots, DateTime nextRefreshDateTime)
    {
      // Runs the full draw and then drops the pair and specific scripts. The characters placed on
      // those spots stay in spotIndexToCharaId; only their scripts are removed.
      charaPositionData = CreatePositionData(milkhallId, charas, spots);
      charaPositionData.talkPositionIdToSpecificTalkDataMap = null;
      charaPositionData.talkPositionIdToPairTalkDataMap = null;

      PlayerPrefs.SetString(PREFS_KEY_CHARA_POSITION_DATA, JsonMapper.ToJson(charaPositionData));
      PlayerPrefs.SetString(PREFS_KEY_REFRESH_DATETIME, nextRefreshDateTime.ToString());
    }

    // 空のデータをセット
    public void CreateEmptyData(CharaSpot[] spots)
    {
      // Deleting the stored keys first means the empty data is never persisted, so a later Shuffle
      // reports failure.
      ClearCache();
      // The array starts at all zeros, and zero marks an unoccupied spot, as the filter in
      // ShufflePositionDataIfNeeded shows.
      charaPositionData = new CharaPositionData() {
        spotIndexToCharaId = new int[spots.Length],
        talkPositionIdToSingleTalkDataList = new Dictionary<string, SingleTalkData>(),
      };
    }

    /// <summary>
    /// Puts the two default characters on spots 0 and 1, so spots must hold at least two entries,
    /// and gives positions "101" and "102" one default script each. Nothing here is written to
    /// PlayerPrefs.
    /// </summary>
    public void CreateDefaultData(CharaSpot[] spots)
    {
      ClearCache();
      charaPositionData = new CharaPositionData() {
        spotIndexToCharaId = new int[spots.Length],
        talkPositionIdToSingleTalkDataList = new Dictionary<string, SingleTalkData>(),
      };
      charaPositionData.spotIndexToCharaId[0] = MilkHallSettings.DEFAULT_CHARA_IDS[0];
      charaPositionData.spotIndexToCharaId[1] = MilkHallSettings.DEFAULT_CHARA_IDS[1];

      charaPositionData.talkPositionIdToSingleTalkDataList.Add("101", new SingleTalkData(){
        m_chara_id=charaPositionData.spotIndexToCharaId[0],
        script_file_name_list = new string[1]{MilkHallSettings.DEFAULT_CHARA_SCRIPT_FILES[0]}});
      charaPositionData.talkPositionIdToSingleTalkDataList.Add("102", new SingleTalkData(){
        m_chara_id=charaPositionData.spotIndexToCharaId[1],
        script_file_name_list = new string[1]{MilkHallSettings.DEFAULT_CHARA_SCRIPT_FILES[1]}});
    }

    private CharaPositionData CreatePositionData(int milkhallId, int[] charas, CharaSpot[] spots)
    {
      var getScriptDao = new GetHakoniwaScriptDao();
      // Fills the hall-id placeholder of the query.
      getScriptDao.AddParameter(milkhallId);
      var masterTalkDatas = getScriptDao.Read<MilkHallScriptMasterData>();

      // 引くスクリプトの数を確認する
      int pairTalkDataCount = 0;
      int specificTalkDataCount = 0;
      // 表示するキャラ数が0人：スクリプトなし
      // 表示するキャラ数が1人：固有スクリプト0~1つ
      // 表示するキャラ数が2~3人：固有スクリプト1つ
      // 表示するキャラ数が4~6人：ペアスクリプト1つ、固有スクリプト1つ
      // 表示するキャラ数が7~9人：ペアスクリプト1つ、固有スクリプト2つ
      // 表示するキャラ数が10人：ペアスクリプト2つ、固有スクリプト2つ
      var charaIdList = new List<int>(charas);
      // For example, 5 characters give 1 pair and 1 specific script, which use up 3 characters and
      // leave 2 for free spots.
      var charaCount = charaIdList.Count;
      if (charaCount == 0) { // 0人
        pairTalkDataCount = 0;
        specificTalkDataCount = 0;
      } else if (charaCount <= 1) { // 1人
        pairTalkDataCount = 0;
        // With one character there is an even chance of one specific script or none.
        specificTalkDataCount = UnityEngine.Random.value < 0.5f ? 0 : 1;
      } else if (charaCount <= 3) { // 2~3人
        pairTalkDataCount = 0;
        specificTalkDataCount = 1;
      } else if (charaCount <= 6) { // 4~6人
        pairTalkDataCount = 1;
        specificTalkDataCount = 1;
      } else if (charaCount <= 9) { // 7~9人
        pairTalkDataCount = 1;
        specificTalkDataCount = 2;
      } else { // 10人
        // Any count above 9 lands here.
        pairTalkDataCount = 2;
        specificTalkDataCount = 2;
      }

      var dataMap = new CharaPositionData() {
        spotIndexToCharaId = new int[spots.Length],
        talkPositionIdToSingleTalkDataList = new Dictionary<string, SingleTalkData>(),
        talkPositionIdToPairTalkDataMap = new Dictionary<string, PairTalkData>(),
        talkPositionIdToSpecificTalkDataMap = new Dictionary<string, SpecificTalkData>(),
      };

      // 会話機能のあるスポットを集める
      var pairTalkpositionSpotMap = new Dictionary<int,List<int>>(); // key:talk_positon_id, value:list of index in spots
      // Groups pair-type spots by talk position id. The first two spot indices of a group later
      // receive the pair's two characters.
      for (int i=0; i<spots.Length; ++i) {
        if (spots[i].spotType == CharaSpotType.Pair) {
          if (pairTalkpositionSpotMap.ContainsKey(spots[i].talkPositionId)) {
            pairTalkpositionSpotMap[spots[i].talkPositionId].Add(i);
          } else {
            var list = new List<int>();
            list.Add(i);
            pairTalkpositionSpotMap.Add(spots[i].talkPositionId, list);
          }
        }
      }
      // Position ids still free for pair scripts; each round removes the one it uses.
      var tmpTalkPositionids = pairTalkpositionSpotMap.Keys.ToList();

      //　ペアトークの抽選
      var tmpPairTalkDatas = masterTalkDatas.Where(data => data.talk_type == MilkHallScriptMasterData.TalkType.duo).ToList();

      // Each round keeps only duo scripts whose members are all still unplaced. The filtered list
      // replaces the pool, so it shrinks over the rounds, and the whole pair phase stops with an
      // error log when none qualify.
      for (int i=0; i<pairTalkDataCount; ++i) {
        // キャラの条件を満たしていないデータの除外
        var filterd = tmpPairTalkDatas.Where(data => 
          data.talkMemberIds.All(id => charaIdList.IndexOf(id) != -1)).ToList();
        if (filterd.Count() == 0) {
          Debug.LogError("ペア会話の抽選に失敗.");
          break;
        }
        tmpPairTalkDatas = filterd.ToList();

        //　スクリプトが見つかったのでスクリプト抽選開始
        // ペアのスクリプトを1つ選択
        var dataIndex = UnityEngine.Random.Range(0, tmpPairTalkDatas.Count);
        // The script's first two talkMemberIds become the pair's two characters.
        var hakoniwaScriptMasterData = tmpPairTalkDatas[dataIndex];

        // ペアを置く場所を選択
        var positionIndex = UnityEngine.Random.Range(0, tmpTalkPositionids.Count);
        var hakoniwaTalkpositionId = tmpTalkPositionids[positionIndex];

        var pairTalkData = new PairTalkData(){
          m_hakoniwa_script_id = hakoniwaScriptMasterData.m_hakoniwa_script_id,
          m_chara_id_1 = hakoniwaScriptMasterData.talkMemberIds[0],
          m_chara_id_2 = hakoniwaScriptMasterData.talkMemberIds[1],
          script_file_name = hakoniwaScriptMasterData.script_file_name
        };

        // 選択したスクリプトとboxIdの紐付けデータを追加
        dataMap.talkPositionIdToPairTalkDataMap.Add(hakoniwaTalkpositionId.ToString(), pairTalkData);

        // キャラクターとスポットの紐付けを行う
        {
          // The group's first spot gets member 1 and its second spot gets member 2.
          dataMap.spotIndexToCharaId[pairTalkpositionSpotMap[hakoniwaTalkpositionId][0]] = pairTalkData.m_chara_id_1;
          dataMap.spotIndexToCharaId[pairTalkpositionSpotMap[hakoniwaTalkpositionId][1]] = pairTalkData.m_chara_id_2;
        }

        // 使われたスクリプトやポジション、キャラクターを消去
        tmpPairTalkDatas.RemoveAt(dataIndex);
        // Removing the script, the position and both characters keeps later rounds from reusing
        // them. List.Remove drops only the first occurrence of an id.
        tmpTalkPositionids.RemoveAt(positionIndex);
        charaIdList.Remove(pairTalkData.m_chara_id_1);
        charaIdList.Remove(pairTalkData.m_chara_id_2);
      }

      // 固有会話の会話所を集める
      var tmpSpecificTalkPositionSpots = spots.Where(spot => spot.spotType == CharaSpotType.Specific).ToList();
      //　固有トークの抽選
      var tmpSpecificTalkDatas = masterTalkDatas.Where(data => data.talk_type == MilkHallScriptMasterData.TalkType.solo).ToList();

      // Each round filters solo scripts to characters still unplaced. It then makes up to five
      // random picks, looking for a script whose character is listed in the specificMotionCharaIds
      // of some remaining specific spot. If all five picks fail, the specific phase ends.
      for (int i=0; i<specificTalkDataCount; ++i) {
        //　固有会話し易いキャラリストを抽出
        var filterd = tmpSpecificTalkDatas.Where(data => 
          data.talkMemberIds.All(id => charaIdList.IndexOf(id) != -1));
        if (filterd.Count() == 0) {
          Debug.LogError("固有会話の抽選に失敗.");
          break;
        }
        tmpSpecificTalkDatas = filterd.ToList();

        // 条件が一致するまで固有会話スクリプトの選択を繰り返す
        var dataIndex = 0;
        var talkCharaId = 0;
        IEnumerable<CharaSpot> specificTalkSpots = null;
        for (int j=0; j<5; ++j) {
          dataIndex = UnityEngine.Random.Range(0, tmpSpecificTalkDatas.Count);
          talkCharaId = tmpSpecificTalkDatas[dataIndex].talkMemberIds[0];
          specificTalkSpots = tmpSpecificTalkPositionSpots.Where(spot => 
            spot.specificMotionCharaIds.Contains(talkCharaId));
          if (specificTalkSpots.Count() > 0) {
            break;
          }
        }

        if (specificTalkSpots == null || specificTalkSpots.Count() == 0) {
          break;
        }

        // スポットの選択
        var specificTalkSpotsArray = specificTalkSpots.ToArray();
        var positionIndex = UnityEngine.Random.Range(0, specificTalkSpotsArray.Length);
        // Maps the chosen spot back to its index in the remaining list, so the same entry can be
        // removed afterwards.
        var tmpIndex = tmpSpecificTalkPositionSpots.IndexOf(specificTalkSpotsArray[positionIndex]);

        // 選択した会話スクリプトをセット
        var talkData = new SpecificTalkData(){
          m_hakoniwa_script_id = tmpSpecificTalkDatas[dataIndex].m_hakoniwa_script_id,
          m_chara_id = talkCharaId,
          script_file_name = tmpSpecificTalkDatas[dataIndex].script_file_name
        };
        dataMap.talkPositionIdToSpecificTalkDataMap.Add(tmpSpecificTalkPositionSpots[tmpIndex].talkPositionId.ToString(), talkData);

        // Array.IndexOf finds the chosen spot in the full spots array, whose indices
        // spotIndexToCharaId shares.
        dataMap.spotIndexToCharaId[Array.IndexOf(spots, tmpSpecificTalkPositionSpots[tmpIndex])] = talkData.m_chara_id;

        //　使用したスクリプトとポジションを破棄
        tmpSpecificTalkDatas.RemoveAt(dataIndex);
        tmpSpecificTalkPositionSpots.RemoveAt(tmpIndex);
        charaIdList.Remove(talkData.m_chara_id);
      }

      // 最後に残った自由行動スポットの選択をランダムで行う
      var tmpFreeTalkSpots = spots.Where(spot => spot.spotType == CharaSpotType.Free).ToList();
      // Each remaining character takes a random free spot. Characters left over once the free
      // spots run out stay unplaced. A character is placed even when it has no normal scripts, but
      // its position then gets no free-talk entry.
      foreach (var charaId in charaIdList) {
        var positionIndex = UnityEngine.Random.Range(0, tmpFreeTalkSpots.Count);
        dataMap.spotIndexToCharaId[Array.IndexOf(spots, tmpFreeTalkSpots[positionIndex])] = charaId;

        // 会話シーンリストのセット
        var talkData = new SingleTalkData(){
          m_chara_id = charaId,
          script_file_name_list = masterTalkDatas.Where(data =>
            data.talk_type == MilkHallScriptMasterData.TalkType.normal &&
            data.talkMemberIds[0] == charaId)
            .Select(data => data.script_file_name).ToArray()
        };
        if (talkData.script_file_name_list != null && talkData.script_file_name_list.Length > 0) {
          dataMap.talkPositionIdToSingleTalkDataList.Add(tmpFreeTalkSpots[positionIndex].talkPositionId.ToString(), talkData);
        }

        //　使用したポジションを破棄
        tmpFreeTalkSpots.RemoveAt(positionIndex);
        if (tmpFreeTalkSpots.Count == 0) {
          break;
        }
      }

      // 何らかの理由で抽選に失敗した場合null
      if (dataMap.talkPositionIdToSingleTalkDataList.Count == 0) {
        dataMap.talkPositionIdToSingleTalkDataList = null;
      }
      if (dataMap.talkPositionIdToPairTalkDataMap.Count == 0) {
        dataMap.talkPositionIdToPairTalkDataMap = null;
      }
      if (dataMap.talkPositionIdToSpecificTalkDataMap.Count == 0) {
        dataMap.talkPositionIdToSpecificTalkDataMap = null;
      }

      return dataMap;
    }

    /// <summary>
    /// Builds the server path from a fixed folder plus the file name and lets ResourcePathResolver
    /// turn it into the download URL.
    /// </summary>
    private string GetTalkTextURL(string fileName)
    {
      var path = "/appli/data/milkhall/talk/" + fileName;
      return ResourcePathResolver.GetDownloadURL(path, null);
    }

    private string GetTalkTextLocalPath(string fileName)
    {
      // The local copy sits under the persistent data path and mirrors the server folder layout.
      return SolteDor.VCPlugin.GetPersistentDataPath() + "/data/milkhall/talk/" + fileName;
    }
  }
}
