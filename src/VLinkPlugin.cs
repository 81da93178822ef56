/*
 * Bridges Unity to one Android Java manager class. Every method builds an AndroidJavaClass for
 * that manager, reads UnityPlayer.currentActivity, and calls a static Java method with the
 * Activity first and any strings after it. Methods returning string hand back whatever the Java
 * side gives, and the void methods return nothing to C#. VCPlugin reads GetTerminalKey and
 * GetVdaqVID and caches them. The class derives from MonoBehaviour, but all of its methods except
 * the empty Start are static, so callers need no instance in a scene.
 */
using UnityEngine;

public class VLinkPlugin : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// VLinkサーバにGET通信してUniqueIDを取得、格納する.
    /// </summary>
    /// <param name="platformID">外部送客識別用IDのプラットフォーム値.</param>
    /// <param name="contentID">外部送客識別用IDのコンテンツ値.</param>
    public static void AccessGetUniqueIdAPI(string platformID = "", string contentID = "")
    {
        // Both IDs default to empty strings and are passed unchanged, so a call with no arguments
        // still sends two empty strings. A new Java class reference is built on each call, and
        // nothing is kept between calls.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        classInfo.CallStatic("accessGetUniqueID", cActivityAJO, platformID, contentID);
        classInfo.Dispose();
    }

    /// <summary>
    /// 指定したURLへ遷移する.
    /// </summary>
    /// <param name="url">指定URL</param>
    /// <param name="platformID">外部送客識別用IDのプラットフォーム値</param>
    /// <param name="contentID">外部送客識別用IDのコンテンツ</param>
    public static void OpenStoreLink(string url, string platformID, string contentID, string appliUID)
    {
        // The Java side receives the activity, url, platformID, contentID and appliUID, in that
        // order.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        classInfo.CallStatic("openStoreLink", cActivityAJO, url, platformID, contentID, appliUID);
        classInfo.Dispose();
    }

    /// <summary>
    /// VLinkサーバにGET通信してUniqueIDとvlinkaccdを取得、格納する.
    /// </summary>
    /// <param name="platformID">外部送客識別用IDのプラットフォーム値</param>
    /// <param name="contentID">外部送客識別用IDのコンテンツ</param>
    /// <param name="appliUID">ゲームサーバーから取得している uid</param>
    public static void AccessVLinkAPI(string platformID, string contentID, string appliUID)
    {
        // Has the same call shape as AccessResultAPI but targets a different Java method; nothing
        // is returned to C#.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        classInfo.CallStatic("accessVLinkAPI", cActivityAJO, platformID, contentID, appliUID);
        classInfo.Dispose();
    }

    /// <summary>
    /// VLinkサーバのresult APIにアクセスする.
    /// </summary>
    /// <param name="platformID">外部送客識別用IDのプラットフォーム値</param>
    /// <param name="contentID">外部送客識別用IDのコンテンツ</param>
    /// <param name="appliUID">ゲームサーバーから取得している uid</param>
    public static void AccessResultAPI(string platformID, string contentID, string appliUID)
    {
        // Passes the activity and the three strings in declaration order to the Java result
        // method.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        classInfo.CallStatic("accessResultAPI", cActivityAJO, platformID, contentID, appliUID);
        classInfo.Dispose();
    }

    /// <summary>
    /// 永続化されたユーザID（vlinkuid）を返す.
    /// </summary>
    public static string GetUniqueID()
    {
        // Returns the Java string as is, so callers must handle whatever the Java side gives
        // before any Access call has stored a value, including null or empty.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        string uid = classInfo.CallStatic<string>("getUniqueID", cActivityAJO);
        classInfo.Dispose();
        return uid;
    }

    /// <summary>
    /// 永続化されたユーザID（vlinkaccd）を返す.
    /// </summary>
    public static string GetVLinkAccd()
    {
        // Each call crosses the JNI bridge, since nothing is cached on the C# side here.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        string VLinkAccd = classInfo.CallStatic<string>("getVLinkAccd", cActivityAJO);
        classInfo.Dispose();
        return VLinkAccd;
    }

    /// <summary>
    /// 永続化されたユーザID（VID）を返す.
    /// </summary>
    /// <returns>永続化されたユーザID（VID）</returns>
    public static string GetVID()
    {
        // Like the other getters, passes only the Activity and returns the Java string unchanged.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        string vid = classInfo.CallStatic<string>("getVID", cActivityAJO);
        classInfo.Dispose();
        return vid;
    }

    /// <summary>
    /// 永続化されたユーザID（ターミナルキー）を返す.
    /// </summary>
    public static string GetTerminalKey()
    {
        // VCPlugin.GetOldVID caches this value under OldVID, so a change on the Java side shows
        // there only after a refresh with isUpdateCache true.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        string key = classInfo.CallStatic<string>("getTerminalKey", cActivityAJO);
        classInfo.Dispose();
        return key;
    }

    /// <summary>
    /// 永続化されたユーザID（VIDv3）を返す.
    /// </summary>
    public static string GetVIDv3()
    {
        // Also reached through GetVdaqVID, whose result VCPlugin caches under VdaqVID.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        string vidv3 = classInfo.CallStatic<string>("getVIDv3", cActivityAJO);
        classInfo.Dispose();
        return vidv3;
    }

    /// <summary>
    /// 永続化されたユーザID（Advertising ID）を返す.
    /// </summary>
    /// <returns>永続化されたユーザID（Advertising ID）</returns>
    public static string GetGooglePlayAdID()
    {
        // Returns the Java string unchanged; no C# caching or validation happens here.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        string gpaid = classInfo.CallStatic<string>("getGooglePlayAdID", cActivityAJO);
        classInfo.Dispose();
        return gpaid;
    }

    /// <summary>
    /// ストレージ保持ID（StorageID）を返す.
    /// </summary>
    /// <returns>ストレージ保持ID</returns>
    public static string GetStorageID()
    {
        // Takes only the Activity, like the other getters, and returns the Java string unchanged.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        string storageID = classInfo.CallStatic<string>("getStorageID", cActivityAJO);
        classInfo.Dispose();
        return storageID;
    }

    /// <summary>
    /// 永続化されたユーザID（vlinkaccdのresultを削除する）.
    /// </summary>
    public static void DeleteAccessVLinkAPIResult()
    {
        // Takes only the Activity and returns nothing to C#.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        classInfo.CallStatic("deleteAccessVLinkAPIResult", cActivityAJO);
        classInfo.Dispose();
    }

    /// <summary>
    /// 永続化されたユーザID（vlinkaccd）を削除する.
    /// </summary>
    public static void DeleteVLinkAccd()
    {
        // Same shape as DeleteAccessVLinkAPIResult but calls a different Java method.
        AndroidJavaClass classInfo = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject cActivityAJO = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        classInfo.CallStatic("deleteVLinkAccd", cActivityAJO);
        classInfo.Dispose();
    }

    /// <summary>
    /// VIDv3 を返す.
    /// </summary>
    public static string GetVdaqVID()
    {
        // Has no logic of its own and returns exactly what GetVIDv3 returns.
        return GetVIDv3();
    }
}
