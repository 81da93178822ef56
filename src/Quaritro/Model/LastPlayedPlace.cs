/*
 * Saves the last played place type and id for each quest stage as JSON in PlayerPrefs. Each stage
 * has its own key, and Get reads that key back with LitJson.
 */
using LitJson;
using UnityEngine;

namespace Quaritro.Model {
    public class LastPlayedPlace {
        public static LastPlayedPlace Get(int mQuestStageId) {
            // The stage id is padded to four digits: 12 gives "LastPlayedPlace_0012", and 12345
            // gives "LastPlayedPlace_12345". Set builds the same key, so the two must stay in
            // step.
            var key = string.Format("LastPlayedPlace_{0:0000}", mQuestStageId);
            var value = PlayerPrefs.GetString(key);
            return JsonMapper.ToObject<LastPlayedPlace>(value);
        }

        public static void Set(int mQuestStageId, PlaceType placeType, int placeId) {
            var value = JsonMapper.ToJson(new LastPlayedPlace() {
                m_quest_stage_id = mQuestStageId,
                PlaceType = placeType,
                PlaceId = placeId,
            });
            var key = string.Format("LastPlayedPlace_{0:0000}", mQuestStageId);
            PlayerPrefs.SetString(key, value);
        }

        public int m_quest_stage_id { get; set; }
        public PlaceType PlaceType { get; set; }
        public int PlaceId { get; set; }
    }
}
