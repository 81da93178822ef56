/*
 * Saves the last played area category as JSON under one fixed PlayerPrefs key. Get reads it back
 * and deserializes it with LitJson.
 */
using LitJson;
using UnityEngine;

namespace Quaritro.Model {
    public class LastPlayedArea {
        const string PREFS_KEY = "LastPlayedArea";

        public static LastPlayedArea Get() {
            var value = PlayerPrefs.GetString(PREFS_KEY);
            return JsonMapper.ToObject<LastPlayedArea>(value);
        }

        public static void Set(AreaCategory areaCategory) {
            var value = JsonMapper.ToJson(new LastPlayedArea() {
                area_category = areaCategory,
            });
            PlayerPrefs.SetString(PREFS_KEY, value);
        }

        public AreaCategory area_category { get; set; }
    }
}
