using System.Collections.Generic;

namespace Quaritro.MilkHall
{/* public methods
- CharaPositionData()
// public fields
- public int[] spotIndexToCharaId;
- public Dictionary<string, SingleTalkData> talkPositionIdToSingleTalkDataList;
- public Dictionary<string, PairTalkData> talkPositionIdToPairTalkDataMap;
- public Dictionary<string, SpecificTalkData> talkPositionIdToSpecificTalkDataMap;
*/
    [System.Serializable]
    public class CharaPositionData
    {
        #region public field

        /// <summary>
        /// Index i is the i-th spot in the order MapController collects them across all maps; an id
        /// of 0 leaves that spot empty. Keys of the talk maps are talk position ids stored as
        /// strings and parsed with int.Parse.
        /// </summary>
        public int[] spotIndexToCharaId;
        public Dictionary<string, SingleTalkData> talkPositionIdToSingleTalkDataList;
        public Dictionary<string, PairTalkData> talkPositionIdToPairTalkDataMap;
        public Dictionary<string, SpecificTalkData> talkPositionIdToSpecificTalkDataMap;
        #endregion
    }
}
