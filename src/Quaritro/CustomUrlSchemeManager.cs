/*
 * Redeems campaign codes that are saved in PlayerPrefs as a comma-separated list. It runs only
 * after common data with tutorial info has loaded and the tutorial is no longer active. All codes
 * go in a single CodeCampaignApi request. The key is deleted only after success, so a failed
 * request leaves the codes in place to be sent again on a later call.
 */
using Quaritro.CodeCampaign;
using System.Collections;
using UnityEngine;

namespace Quaritro {
    public class CustomUrlSchemeManager {
        private const string PREFS_KEY_CUSTOM_URL_SCHEME_CODE_LIST = "CustomUrlSchemeCodeList";

        public IEnumerator ExecuteCustomUrlSchemeProcessIfNeeded() {
            if (ContentsDataManager.Instance.commonData == null || ContentsDataManager.Instance.commonData.tutorial == null) {
                yield break;
            }
            if (ContentsDataManager.Instance.commonData.is_tutorial) {
                // チュートリアルが終わった後に実行する
                yield break;
            }
            string codes = PlayerPrefs.GetString(PREFS_KEY_CUSTOM_URL_SCHEME_CODE_LIST);
            if (string.IsNullOrEmpty(codes)) {
                yield break;
            }
            // For example, "A1,B2" is sent as two codes. Empty entries such as those from "A1,,B2"
            // are passed through unchanged.
            string[] codeArray = codes.Split(',');
            if (codeArray.Length == 0) {
                yield break;
            }
            bool success = false;
            yield return new CodeCampaignApi(codeArray).ConnectAndWait<BaseDto>(
                (s, d) => {
                    success = s;
                }
            );
            if (!success) {
                yield break;
            }
            // Save writes the deletion to disk at once, so a crash afterwards cannot resend codes
            // that were already redeemed.
            PlayerPrefs.DeleteKey(PREFS_KEY_CUSTOM_URL_SCHEME_CODE_LIST);
            PlayerPrefs.Save();
        }
    }
}
