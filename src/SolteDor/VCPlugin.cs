/*
 * Bridges Unity C# code to Android-side helper classes through AndroidJavaObject and
 * AndroidJavaClass calls. It covers app and device details, the internal files path and free
 * space, memory figures, local notifications, runtime permissions and a lighting flag. Most public
 * getters call a private lowercase helper that makes the JNI call, then keep the string in a
 * static dictionary keyed by CACHE_KEY. Later calls skip the native round trip unless the caller
 * passes isUpdateCache. Two identifiers come from VLinkPlugin rather than from a Java class named
 * here. Permission results come back in through OnRequestPermissionResult, which raises the
 * onRequestPermissionResult event.
 */
using System.IO;
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;


namespace SolteDor
{
    public class VCPlugin
    {
        /// <summary>
        /// These are fully qualified Java class names resolved at run time, so each must match a
        /// class packaged in the Android build for the constructor calls below to succeed.
        /// </summary>
        private const string MEMORY_PLUGIN = "com.voltage.soltedor.MemoryPlugin";
        private const string PLUGIN_PACKAGE = "com.voltage.soltedor.SolteDorPlugin";
        private const string FCM_PUSH_PLUGIN = "com.voltage.soltedor.fcm.VCPushNotification";
        /// <summary>
        /// The static currentActivity field of UnityPlayer is read wherever a Java method needs the
        /// running Activity as its first argument.
        /// </summary>
        private const string UNITY_PACKAGE = "com.unity3d.player.UnityPlayer";
        private const string UNITY_ACTIVITY_NAME = "currentActivity";

        private const string PERMISSION_PLUGIN = "com.voltage.soltedor.PermissionPlugin";
        private const string NOTIFICATION_CLASS = "com.voltage.soltedor.localpush.AlertSender";

        /// <summary>
        /// Member names are spelled exactly like the Android permission constants because
        /// GetPermissionStr builds the permission string from the enum name, so renaming a member
        /// changes the string sent to the Java side.
        /// </summary>
        public enum AndroidPermission
        {
            ACCESS_COARSE_LOCATION,
            ACCESS_FINE_LOCATION,
            ADD_VOICEMAIL,
            BODY_SENSORS,
            CALL_PHONE,
            CAMERA,
            GET_ACCOUNTS,
            PROCESS_OUTGOING_CALLS,
            READ_CALENDAR,
            READ_CALL_LOG,
            READ_CONTACTS,
            READ_EXTERNAL_STORAGE,
            READ_PHONE_STATE,
            READ_SMS,
            RECEIVE_MMS,
            RECEIVE_SMS,
            RECEIVE_WAP_PUSH,
            RECORD_AUDIO,
            SEND_SMS,
            USE_SIP,
            WRITE_CALENDAR,
            WRITE_CALL_LOG,
            WRITE_CONTACTS,
            WRITE_EXTERNAL_STORAGE


        }

        /// <summary>
        /// Subscribers receive whatever permission string is passed to OnRequestPermissionResult;
        /// the explicit accessors simply add to and remove from the private delegate field.
        /// </summary>
        public static event Action<string> onRequestPermissionResult
        {
            add
            {
                _onRequestPermissionResult += value;
            }
            remove
            {
                _onRequestPermissionResult -= value;
            }
        }
        private static Action<string> _onRequestPermissionResult;

        /// <summary>
        /// Each cached getter below uses its own key, and all values are stored as strings, so the
        /// screen size entries hold formatted numbers.
        /// </summary>
        private enum CACHE_KEY
        {
            AppliVersion,
            AppliVersionCode,
            Model,
            Device,
            OsVersion,
            NetworkCarrier,
            TimeZone,
            PushToken,
            ScreenWidth,
            ScreenHeight,
            SecureUDID,
            Idfv,
            OldVID,
            VdaqVID
        }

        /// <summary>
        /// This cache is static and shared by every cached getter for the life of the app domain;
        /// this class only overwrites entries through the indexer and never removes them.
        /// </summary>
        private static Dictionary<CACHE_KEY, string> cacheDic = new Dictionary<CACHE_KEY, string>();
        /// <summary>
        /// Holds the last lighting state sent to the Java side; because it starts false, a first
        /// call of SetLightingUp(false) is skipped as a no-op.
        /// </summary>
        private static bool _isLightingUp = false;

        /// <summary>
        /// Reports a hit only when the key exists and its value is non-empty, so a null or empty
        /// result fetched earlier counts as a miss and the getter asks the Java side again on the
        /// next call.
        /// </summary>
        private static bool GetCache(CACHE_KEY key, out string value)
        {
            if (cacheDic != null && cacheDic.ContainsKey(key))
            {
                value = cacheDic[key];
                return !string.IsNullOrEmpty(value);
            }
            else
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Overwrites any earlier value for the key, even with null or empty, which GetCache later
        /// treats as a miss.
        /// </summary>
        private static void SetCache(CACHE_KEY key, string value)
        {
            if (cacheDic != null)
            {
                cacheDic[key] = value;
            }
        }

        /// <summary>
        /// Memory figures copied out of the Java object that getMemoryInfo returns; the fields
        /// mirror Java fields that are read by name.
        /// </summary>
        public struct MemoryData
        {
            public float TotalUse;
            public float Threshold;
            public float VmMemoryTotal;
            public float VmMemoryKeep;
            public bool IsMemoryOver;
            public bool IsVmOver;
        }

        /// <summary>
        /// Creates a fresh plugin instance for each call, passes the three arguments straight
        /// through, and copies six fields from the returned Java object by exact field name and
        /// type.
        /// </summary>
        private static MemoryData getMemoryInfo(int bufferSize, float useRatio, float vmRatio)
        {
            using (AndroidJavaObject androidJavaObject = new AndroidJavaObject(MEMORY_PLUGIN))
            {
                AndroidJavaObject inObj = androidJavaObject.Call<AndroidJavaObject>("getMemoryInfo", bufferSize, useRatio, vmRatio);
                MemoryData data;
                data.TotalUse = inObj.Get<float>("totalUse");
                data.Threshold = inObj.Get<float>("threshold");
                data.VmMemoryTotal = inObj.Get<float>("vmMemoryTotal");
                data.VmMemoryKeep = inObj.Get<float>("vmMemoryKeep");
                data.IsMemoryOver = inObj.Get<bool>("isMemoryOver");
                data.IsVmOver = inObj.Get<bool>("isVmOver");
                return data;
            }
        }

        /// <summary>
        /// Asks the Java plugin to output its memory report for allocSize; nothing is returned to
        /// C#.
        /// </summary>
        private static void outputMemoryInfo(int allocSize)
        {
            using (AndroidJavaObject androidJavaObject = new AndroidJavaObject(MEMORY_PLUGIN))
            {
                androidJavaObject.Call("outputMemoryinfo", allocSize);
            }
        }

        private static string getAppliVersion()
        {
            using (AndroidJavaObject androidJavaObject = new AndroidJavaObject(PLUGIN_PACKAGE))
            {
                string text = androidJavaObject.CallStatic<string>("getAppliVersion");
                return text;
            }
        }

        private static string getTimeZone()
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass(PLUGIN_PACKAGE))
            {
                string text = androidJavaClass.CallStatic<string>("getTimeZone");
                return text;
            }
        }

        private static string getNetworkCarrier()
        {
            using (AndroidJavaObject androidJavaObject = new AndroidJavaObject(PLUGIN_PACKAGE))
            {
                string text = androidJavaObject.CallStatic<string>("getNetworkCarrier");
                return text;
            }
        }

        /// <summary>
        /// Walks from UnityPlayer.currentActivity to getFilesDir() and then to getAbsolutePath() on
        /// the returned File, giving the absolute path of the app's internal files directory; the
        /// nested using blocks release each Java reference in reverse order.
        /// </summary>
        private static string getPersistentDataPath()
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass(UNITY_PACKAGE))
            {
                using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>(UNITY_ACTIVITY_NAME))
                {
                    using (AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>("getFilesDir", new object[0]))
                    {
                        string result = androidJavaObject2.Call<string>("getAbsolutePath", new object[0]);
                        return result;
                    }
                }
            }
        }

        private static string getModel()
        {
            return GetString("ro.product.model");
        }

        private static string getOsVersion()
        {
            return GetString("ro.build.version.release");
        }

        /// <summary>
        /// Calls android.os.SystemProperties.get(key, default). When the property is unset the
        /// default comes back, so callers see "unknown" rather than an empty string, and GetCache
        /// treats that value as a hit.
        /// </summary>
        private static string GetString(string key)
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("android.os.SystemProperties"))
            {
                var args = new object[] { key, "unknown" };
                string text = androidJavaClass.CallStatic<string>("get", args);
                return text;
            }
        }

        /// <summary>
        /// Wraps the path in a java.io.File and returns getFreeSpace(), the byte count for the
        /// partition that holds that path.
        /// </summary>
        private static long getFreeSpace(string path)
        {
            using (AndroidJavaObject androidJavaObject = new AndroidJavaObject("java.io.File", path))
            {
                return androidJavaObject.Call<long>("getFreeSpace", new object[0]);
            }
        }

        /// <summary>
        /// Returns Unity's pixel width, widened from int to float.
        /// </summary>
        private static float getScreenWidth()
        {
            return Screen.width;
        }

        private static float getScreenHeight()
        {
            return Screen.height;
        }

        private static void doNotBackupDownloadDirectory()
        {
        }

        /// <summary>
        /// Passes the current Activity to the push plugin's static getRegisterId and returns its
        /// string; the plugin object is created only to reach that static method.
        /// </summary>
        private static string getPushToken()
        {
            using (AndroidJavaObject androidJavaObject = new AndroidJavaObject(FCM_PUSH_PLUGIN))
            {
                using (AndroidJavaClass androidJavaClass = new AndroidJavaClass(UNITY_PACKAGE))
                {
                    using (AndroidJavaObject androidJavaObject2 = androidJavaClass.GetStatic<AndroidJavaObject>(UNITY_ACTIVITY_NAME))
                    {
                        string text = androidJavaObject.CallStatic<string>("getRegisterId", new object[]
                        {
                        androidJavaObject2
                        });
                        return text;
                    }
                }
            }
        }

        /// <summary>
        /// Hands the notification to the Java sender in a fixed argument order: activity, a fixed
        /// package string, an empty string, title, an icon resource name, ticker text, message,
        /// time times 1000, tag, another empty string and true. The multiplication is done in long
        /// arithmetic, so a time of 3,000,000 becomes 3,000,000,000 instead of overflowing int.
        /// </summary>
        private static void reserveLocalPush(string message, int time, int tag, string tickerMessages, string title)
        {
            using (AndroidJavaObject androidJavaObject = new AndroidJavaObject(NOTIFICATION_CLASS))
            {
                using (AndroidJavaClass androidJavaClass = new AndroidJavaClass(UNITY_PACKAGE))
                {
                    using (AndroidJavaObject androidJavaObject2 = androidJavaClass.GetStatic<AndroidJavaObject>(UNITY_ACTIVITY_NAME))
                    {
                        androidJavaObject.Call("localPushInJava", androidJavaObject2
                        , "com.voltage.quaritro", string.Empty, title
                        , "app_icon", tickerMessages, message, time * 1000L, tag
                        , string.Empty, true);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels through the same Java class and Activity, using tag as the only key, so it must
        /// match the tag used when reserving.
        /// </summary>
        private static void cancelLocalPush(int tag)
        {
            using (AndroidJavaObject androidJavaObject = new AndroidJavaObject(NOTIFICATION_CLASS))
            {
                using (AndroidJavaClass androidJavaClass = new AndroidJavaClass(UNITY_PACKAGE))
                {
                    using (AndroidJavaObject androidJavaObject2 = androidJavaClass.GetStatic<AndroidJavaObject>(UNITY_ACTIVITY_NAME))
                    {
                        androidJavaObject.Call("localPushCancelInJava", androidJavaObject2, tag);
                    }
                }
            }
        }

        /// <summary>
        /// The identifier cached as OldVID is VLinkPlugin's terminal key.
        /// </summary>
        private static string getOldVID()
        {
            return VLinkPlugin.GetTerminalKey();
        }

        /// <summary>
        /// The identifier cached as VdaqVID is VLinkPlugin.GetVdaqVID, which returns GetVIDv3.
        /// </summary>
        private static string getVdaqVID()
        {
            return VLinkPlugin.GetVdaqVID();
        }

        /// <summary>
        /// Sends the flag to Java on every call; SetLightingUp is the gate that skips repeated
        /// values.
        /// </summary>
        private static void setLightingUp(bool isLightingUp)
        {
            using (AndroidJavaObject androidJavaObject = new AndroidJavaObject(PLUGIN_PACKAGE))
            {
                androidJavaObject.CallStatic("setLightingUp", isLightingUp);
            }
        }

        /// <summary>
        /// Builds the full permission string, so CAMERA is sent as "android.permission.CAMERA", and
        /// returns the Java plugin's answer.
        /// </summary>
        public static bool IsPermissionGranted(AndroidPermission permission) //权限是否获取授权
        {
            using (AndroidJavaObject androidJavaObjectPC = new AndroidJavaObject(PERMISSION_PLUGIN))
            {
                return androidJavaObjectPC.CallStatic<bool>("isPermissionGranted", GetPermissionStr(permission));
            }
        }

        public static bool IsPermissionDisplayed(AndroidPermission permission) //权限是否显示
        {
            using (AndroidJavaObject androidJavaObjectPC = new AndroidJavaObject(PERMISSION_PLUGIN))
            {
                return androidJavaObjectPC.CallStatic<bool>("isPermissionDisplayed", GetPermissionStr(permission));
            }
        }

        /// <summary>
        /// This call returns nothing, so any outcome has to reach C# by another path such as
        /// OnRequestPermissionResult.
        /// </summary>
        public static void ShowDialogToRequestPermission(AndroidPermission permission)
        {
            using (AndroidJavaObject androidJavaObjectPC = new AndroidJavaObject(PERMISSION_PLUGIN))
            {
                androidJavaObjectPC.CallStatic("requestPermission", GetPermissionStr(permission));
            }
        }

        public static void LaunchSettingsToRequestPermission() //引导到设置页
        {
            using (AndroidJavaObject androidJavaObjectPC = new AndroidJavaObject(PERMISSION_PLUGIN))
            {
                androidJavaObjectPC.CallStatic("launchSettingsToRequestPermissions");
            }
        }


        /// <summary>
        /// Relies on the enum's ToString giving the member name, so ACCESS_FINE_LOCATION becomes
        /// "android.permission.ACCESS_FINE_LOCATION".
        /// </summary>
        private static string GetPermissionStr(AndroidPermission permission) => "android.permission." + permission;



        /// <summary>
        /// Reverses GetPermissionStr for plain strings: "android.permission.CAMERA" becomes
        /// "CAMERA", which Enum.Parse can map back to AndroidPermission. Replace strips every
        /// occurrence of the prefix, not just a leading one, and a string without the prefix comes
        /// back unchanged; a null argument throws because Contains is called on it.
        /// </summary>
        public static string RemoveAndroidPermissionStr(string permissionStr)
        {
            string prefix = "android.permission.";
            if (permissionStr.Contains(prefix))
            {
                return permissionStr.Replace(prefix, string.Empty);
            }
            else
            {
                return permissionStr;
            }
        }



        /// <summary>
        /// Forwards the string to every subscriber; with no subscribers, the null-conditional call
        /// does nothing.
        /// </summary>
        public static void OnRequestPermissionResult(string permissionStr)
        {
            _onRequestPermissionResult?.Invoke(permissionStr);
        }

        /// <summary>
        /// Every cached getter below follows this pattern. Without isUpdateCache, a non-empty
        /// cached value is returned directly; otherwise, or on a miss, the Java side is queried and
        /// its answer overwrites the cache. For example, the first call fetches and stores the
        /// version, the second returns the stored string, and a call with true fetches again and
        /// replaces it.
        /// </summary>
        public static string GetAppliVersion(bool isUpdateCache = false)
        {
            string result = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.AppliVersion, out result))
                {
                    return result;
                }
            }
            result = getAppliVersion();
            SetCache(CACHE_KEY.AppliVersion, result);
            return result;
        }

        public static string GetModel(bool isUpdateCache = false)
        {
            string result = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.Model, out result))
                {
                    return result;
                }
            }
            result = getModel();
            SetCache(CACHE_KEY.Model, result);
            return result;
        }

        public static string GetOSVersion(bool isUpdateCache = false)
        {
            string result = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.OsVersion, out result))
                {
                    return result;
                }
            }
            result = getOsVersion();
            SetCache(CACHE_KEY.OsVersion, result);
            return result;
        }

        public static string GetNetworkCarrier(bool isUpdateCache = false)
        {
            string result = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.NetworkCarrier, out result))
                {
                    return result;
                }
            }
            result = getNetworkCarrier();
            SetCache(CACHE_KEY.NetworkCarrier, result);
            return result;
        }

        public static string GetTimeZone(bool isUpdateCache = false)
        {
            string result = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.TimeZone, out result))
                {
                    return result;
                }
            }
            result = getTimeZone();
            SetCache(CACHE_KEY.TimeZone, result);
            return result;
        }

        public static void SetPushToken()
        {
        }

        /// <summary>
        /// The token is cached like the other values, so a changed token is seen only when
        /// isUpdateCache is true or the stored value is empty.
        /// </summary>
        public static string GetPushToken(bool isUpdateCache = false)
        {
            string result = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.PushToken, out result))
                {
                    return result;
                }
            }
            result = getPushToken();
            SetCache(CACHE_KEY.PushToken, result);
            return result;
        }

        /// <summary>
        /// Stores the width as a string and parses it back on every call, so a Screen.width of 1080
        /// is cached as "1080" and returned as 1080f. The value is read once, so a later rotation
        /// or resize shows up only when isUpdateCache is true.
        /// </summary>
        public static float GetScreenWidth(bool isUpdateCache = false)
        {
            string value = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.ScreenWidth, out value))
                {
                    return float.Parse(value);
                }
            }
            value = getScreenWidth().ToString();
            SetCache(CACHE_KEY.ScreenWidth, value);
            return float.Parse(value);
        }

        /// <summary>
        /// Uses the same string round trip as GetScreenWidth, under the ScreenHeight key.
        /// </summary>
        public static float GetScreenHeight(bool isUpdateCache = false)
        {
            string value = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.ScreenHeight, out value))
                {
                    return float.Parse(value);
                }
            }
            value = getScreenHeight().ToString();
            SetCache(CACHE_KEY.ScreenHeight, value);
            return float.Parse(value);
        }

        public static string GetOldVID(bool isUpdateCache = false)
        {
            string result = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.OldVID, out result))
                {
                    return result;
                }
            }
            result = getOldVID();
            SetCache(CACHE_KEY.OldVID, result);
            return result;
        }

        public static string GetVdaqVID(bool isUpdateCache = false)
        {
            string result = string.Empty;
            if (!isUpdateCache)
            {
                if (GetCache(CACHE_KEY.VdaqVID, out result))
                {
                    return result;
                }
            }
            result = getVdaqVID();
            SetCache(CACHE_KEY.VdaqVID, result);
            return result;
        }

        /// <summary>
        /// Cancels any reservation with the same tag before reserving, so a second call with tag 5
        /// first removes the earlier tag 5 reservation through the Java cancel call.
        /// </summary>
        public static void ReserveLocalPush(string message, int time, int tag, string tickerMessages = "", string title = "")
        {
            cancelLocalPush(tag);
            reserveLocalPush(message, time, tag, tickerMessages, title);
        }

        public static void CancelLocalPush(int tag)
        {
            cancelLocalPush(tag);
        }

        public static string GetPersistentDataPath()
        {
            return getPersistentDataPath();
        }

        public static MemoryData GetMemoryInfo(int bufferSize, float useRatio, float vmRatio)
        {
            return getMemoryInfo(bufferSize, useRatio, vmRatio);
        }

        public static void OutputMemoryInfo(int allocSize)
        {
            outputMemoryInfo(allocSize);
        }

        public static void DoNotBackupDownloadDirectory()
        {
            doNotBackupDownloadDirectory();
        }

        /// <summary>
        /// Not cached: every call asks java.io.File for the current byte count.
        /// </summary>
        public static long GetFreeSpace(string path)
        {
            return getFreeSpace(path);
        }

        /// <summary>
        /// Compares against _isLightingUp before calling Java, so only state changes cross the
        /// bridge; the sequence true, true, false sends true once and false once.
        /// </summary>
        public static void SetLightingUp(bool isLightingUp)
        {
            if (_isLightingUp == isLightingUp)
            {
                return;
            }

            _isLightingUp = isLightingUp;
            setLightingUp(isLightingUp);
            UnityEngine.Debug.Log("Lighting state:" + isLightingUp);
        }
    }
}
