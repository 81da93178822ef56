/*
 * Builds resource download URLs and local storage paths from format strings. Both methods format
 * the id into the pattern and force a leading slash. GetDownloadURL then adds the download root
 * and flush_date and resource_version query parameters, taken from the loaded resource data or, if
 * none has loaded, from values saved in PlayerPrefs.
 */
using Quaritro;
using System;
using SolteDor;

namespace RALDATOR.ResourceLoader
{
    public static class ResourcePathResolver
    {
        public static string GetDownloadURL(string format, object id = null)
        {
            string targetStr;
            // A null id uses the format as-is, so any {0} in it stays literal.
            if (id == null)
            {
                targetStr = format;
            }
            else
            {
                targetStr = string.Format(format, id);
            }

            // An empty formatted string throws here, because [0] is read before any length check.
            if (targetStr[0] != '/')
            {
                targetStr = "/" + targetStr;
            }

            var resourceData = ContentsDataManager.Instance.resourceData;

            var flushDate = resourceData != null
                ? resourceData.flush_date
                : UnityEngine.PlayerPrefs.GetString("last_flush_date", DateTime.MinValue.ToString());
            var resourceVersion = resourceData != null
                ? resourceData.resource_version
                : UnityEngine.PlayerPrefs.GetInt("resource_version");
            
            // For example, "/appli/img/{0}" with "a.png" gives root +
            // "/appli/img/a.png?flush_date=...&resource_version=...".
            var url = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT + targetStr + "?" + "flush_date=" + flushDate + "&" + "resource_version=" + resourceVersion;

            return url;
        }

        public static string GetLocalFilePath(string format, object id)
        {
            string targetStr = string.Format(format, id);

            if (targetStr[0] != '/')
            {
                targetStr = "/" + targetStr;
            }

            // The path sits under the persistent data root, with the same leading-slash rule as
            // the URL.
            var path = VCPlugin.GetPersistentDataPath() + targetStr;

            return path;
        }
    }
}
