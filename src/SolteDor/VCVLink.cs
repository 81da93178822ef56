/*
 * Wraps the VLinkPlugin native bridge and a banner API. VCVLinkUtility.GetBanner fetches banner
 * JSON for the stored UID, wraps each entry in a VCVLinkBanner and hands the list to the callback.
 * Each banner can then download its image through VCDownloadUtility, or open its link through
 * VLinkPlugin together with the stored UID. The ID getters forward to VLinkPlugin and turn a null
 * or empty result into string.Empty. Every path that needs a UID logs an error and stops when none
 * is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace SolteDor
{
    public class VCVLinkBanner
    {
        private Dictionary<string, object> bannerData;
        private string imgPath = string.Empty;
        private string loadUrl = string.Empty;

        /// <summary>
        /// The dictionary is kept even when a field is missing. In that case imgPath and loadUrl
        /// stay empty, so textureUrl returns "" and Click only logs. If a list element was not a
        /// JSON object, apiResponseData is null and ContainsKey throws. A non-string value throws
        /// on the cast. GetBanner catches either exception and delivers no list.
        /// </summary>
        public VCVLinkBanner(Dictionary<string, object> apiResponseData)
        {
            bannerData = apiResponseData;

            if (!bannerData.ContainsKey("lead_img_path") || string.IsNullOrEmpty((string)bannerData["lead_img_path"]))
            {
                Debug.LogError("【SOLTEDOR】lead_img_path Not Found");
                return;
            }

            if (!bannerData.ContainsKey("lead_url") || string.IsNullOrEmpty((string)bannerData["lead_url"]))
            {
                Debug.LogError("【SOLTEDOR】lead_url Not Found");
                return;
            }

            imgPath = bannerData["lead_img_path"].ToString();
            loadUrl = bannerData["lead_url"].ToString();
        }

        /// <summary>
        /// テクスチャのURL取得
        /// </summary>
        public string textureUrl
        {
            get { return imgPath; }
        }


        /// <summary>
        /// テクスチャのダウンロード
        /// </summary>
        /// <returns>Texture2Dはnullありうる</returns>
        public IEnumerator GetTexture(Action<Texture2D> callback)
        {
            // A null callback ends the coroutine before any download starts.
            if (callback == null)
            {
                Debug.LogError("【SOLTEDOR】Action is null");
                yield break;
            }

            Texture2D ret = null;

            // Only a download that reports Success assigns ret; any other result leaves it null.
            // The enumerator is stepped once per frame, yielding null instead of its Current.
            var process = VCDownloadUtility.StartDownloadTexture2D(
                textureUrl, null,
                (ProgressInfo, texture) =>
                {
                    if (ProgressInfo.GetResult() == VCDownloadResult.Success)
                    {
                        ret = texture;
                    }
                });
            while (process.MoveNext())
            {
                yield return null;
            }

            // After the download the callback is invoked exactly once, with null on failure and
            // the texture on success.
            if (null == ret)
            {
                callback(null);
                yield break;
            }

            callback(ret);
        }


        /// <summary>
        /// 指定したキーのデータを取得(現在利用用途なし)
        /// </summary>
        public object GetData(string key)
        {
            // bannerData is null only when the banner was constructed with a null dictionary.
            if (bannerData == null)
            {
                Debug.LogError("【SOLTEDOR】bannerData is null");
                return null;
            }
            else if (!bannerData.ContainsKey(key))
            {
                return null;
            }
            return bannerData[key];
        }

        /// <summary>
        /// クリック時化呼び出し処理
        /// </summary>
        public void Click()
        {
            if (string.IsNullOrEmpty(loadUrl))
            {
                Debug.LogError("【SOLTEDOR】URL Not Found");
                return;
            }

            string p_uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
            if (string.IsNullOrEmpty(p_uid))
            {
                Debug.LogError("【SOLTEDOR】UID Not Found");
                return;
            }

            // The "9" and "242" literals are the same values that Start passes, and 242 is also
            // GetBanner's default link_id.
            VLinkPlugin.OpenStoreLink(loadUrl, "9", "242", p_uid);
        }
    }
    public class VCVLinkUtility
    {
        /// <summary>
        /// VLink処理を呼び出してUNIVERSALを取得など
        /// </summary>
        public static void Start()
        {
            string p_uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
            if (string.IsNullOrEmpty(p_uid))
            {
                Debug.LogError("【SOLTEDOR】UID Not Found");
                return;
            }

            VLinkPlugin.AccessVLinkAPI("9", "242", p_uid);
        }
        /// <summary>
        /// 端末ID取得
        /// </summary>
        public static string GetVID()
        {
            // Null and empty results are both normalised to string.Empty, so callers such as
            // InstallAchievement always send a string.
            string vid = VLinkPlugin.GetUniqueID();
            if (string.IsNullOrEmpty(vid))
            {
                return string.Empty;
            }
            return vid;
        }

        public static string GetVdaqVID()
        {
            string vid = VLinkPlugin.GetVdaqVID();
            if (string.IsNullOrEmpty(vid))
            {
                return string.Empty;
            }
            return vid;
        }


        /// <summary>
        /// 広告ID取得
        /// </summary>
        public static string GetAdID()
        {
            string accd = VLinkPlugin.GetVLinkAccd();
            if (string.IsNullOrEmpty(accd))
            {
                return string.Empty;
            }
            return accd;
        }

        /// <summary>
        /// バナー情報を呼び出す。
        /// </summary>
        /// <param name="getParam"> param have {"uid" , "link_id"} </param>
        public static IEnumerator GetBanner(Dictionary<string, object> getParam, Action<List<VCVLinkBanner>> callback)
        {
            // A null callback, or a missing UID, ends the coroutine without invoking the callback.
            // The caller's getParam is changed in place: "uid" and "link_id" are added only when
            // absent, so values supplied by the caller win.
            if (callback == null)
            {
                Debug.LogError("【SOLTEDOR】Action is null");
                yield break;
            }

            if (getParam == null)
            {
                getParam = new Dictionary<string, object>();
            }

            string uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
            if (string.IsNullOrEmpty(uid))
            {
                Debug.LogError("【SOLTEDOR】UID Not Found");
                yield break;
            }

            if (!getParam.ContainsKey("uid"))
            {
                getParam.Add("uid", uid);
            }

            if (!getParam.ContainsKey("link_id"))
            {
                getParam.Add("link_id", 242);
            }


            VCHttpWebRequest webRequest = new VCHttpWebRequest();
            webRequest.SetURL("https://banner-host.example/lead/app/get_so_lead_link.php");
            // Only query parameters are sent; there is no POST body.
            webRequest.SetRequestParam(null, getParam);

            string responseData = string.Empty;
            // On failure this handler only logs, and responseData stays empty.
            var process = webRequest.PlainConnectStartAsync((response) =>
            {
                if (response.result)
                {
                    responseData = response.data;
                }
                else
                {
                    switch (response.errorInfo.errorStatus)
                    {
                        case VCHttpWebRequest.ErrorStatus.Timeout:
                            Debug.LogError("【SOLTEDOR】AD_BANNER_API Timeout");
                            break;
                        default:
                            Debug.LogError("【SOLTEDOR】AD_BANNER_API Error");
                            break;
                    }
                }
            });

            // ダウンロード待ち
            while (process.MoveNext())
            {
                yield return null;
            }

            // 空だったら何もしない
            if (string.IsNullOrEmpty(responseData))
            {
                yield break;
            }

            // フォーマット
            List<VCVLinkBanner> bannerList = new List<VCVLinkBanner>();
            try
            {
                var jsonObj = MiniJson.Deserialize(responseData);
                // A JSON array yields one banner per element, and a single object yields a
                // one-element list. Any other value, including a null parse result, still delivers
                // an empty list to the callback.
                if (jsonObj is List<object>)
                {
                    foreach (var objChild in (jsonObj as List<object>))
                    {
                        bannerList.Add(new VCVLinkBanner(objChild as Dictionary<string, object>));
                    }
                }
                else if (jsonObj is Dictionary<string, object>)
                {
                    bannerList.Add(new VCVLinkBanner(jsonObj as Dictionary<string, object>));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("【SOLTEDOR】API Response can not Deserialize[" + e.Message + "]");
                yield break;
            }

            callback(bannerList);
        }
    }
}
