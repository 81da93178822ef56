// Stand-in for the deep-link / launch-parameter SDK's Java class VLinkManager reached through AndroidJavaObject: the app
// was started from the home screen, so there is no link code; the SDK's device IDs are made once and kept in the
// activity's files folder; calls to the SDK's own server are logged, as no address for it is configured.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.AndroidReplacements
{
    public static class VLinkManager
    {
        const string StoreFile = "vlink.dat";
        const string UniqueId = "unique_id", Accd = "accd", Vid = "vid", VidV3 = "vid_v3", StorageId = "storage_id";
        static Dictionary<string, string> _store;
        static string _storePath;
        static readonly object _lock = new object();

        // ---- server calls ----
        public static void accessGetUniqueID(object activity, string platformID, string contentID)
        {
            Debug.Log("[VLinkManager] unique ID request not sent (no link server here): platform " + platformID + ", content " + contentID);
        }

        public static void accessVLinkAPI(object activity, string platformID, string contentID, string appliUID)
        {
            Debug.Log("[VLinkManager] link request not sent (no link server here): platform " + platformID + ", content " + contentID + ", uid " + appliUID);
        }

        public static void accessResultAPI(object activity, string platformID, string contentID, string appliUID)
        {
            Debug.Log("[VLinkManager] result report not sent (no link server here): platform " + platformID + ", content " + contentID + ", uid " + appliUID);
        }

        public static void openStoreLink(object activity, string url, string platformID, string contentID, string appliUID)
        {
            Application.OpenURL(url);
        }

        // ---- stored values ----
        // Given by the link server; none has been reached, so none is stored.
        public static string getUniqueID(object activity) { return Read(activity, UniqueId); }

        // The code of the link the app was opened from; opened from the home screen, there is none.
        public static string getVLinkAccd(object activity) { return Read(activity, Accd); }

        public static string getVID(object activity) { return ReadOrMake(activity, Vid); }

        // The device's own key: the one the engine keeps for this device.
        public static string getTerminalKey(object activity) { return SystemInfo.deviceUniqueIdentifier; }

        public static string getVIDv3(object activity) { return ReadOrMake(activity, VidV3); }

        // No advertising service runs on this machine, so there is no advertising ID.
        public static string getGooglePlayAdID(object activity) { return string.Empty; }

        public static string getStorageID(object activity) { return ReadOrMake(activity, StorageId); }

        public static void deleteAccessVLinkAPIResult(object activity) { Remove(activity, UniqueId); Remove(activity, Accd); }

        public static void deleteVLinkAccd(object activity) { Remove(activity, Accd); }

        // ---- the SDK's small key/value file ----
        static Dictionary<string, string> Store(object activity)
        {
            string dir = (activity as UnityPlayerActivity ?? UnityPlayer.currentActivity).getFilesDir().getAbsolutePath();
            string path = Path.Combine(dir, StoreFile);
            if (_store != null && _storePath == path && System.IO.File.Exists(path)) return _store;
            _storePath = path;
            _store = new Dictionary<string, string>();
            try
            {
                if (System.IO.File.Exists(path))
                    foreach (var line in System.IO.File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) _store[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
            }
            catch (IOException e) { Debug.LogWarning("[VLinkManager] cannot read " + path + ": " + e.Message); }
            return _store;
        }

        static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in _store) lines.Add(pair.Key + "\t" + pair.Value);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_storePath));
                System.IO.File.WriteAllLines(_storePath, lines);
            }
            catch (IOException e) { Debug.LogWarning("[VLinkManager] cannot write " + _storePath + ": " + e.Message); }
        }

        static string Read(object activity, string key)
        {
            lock (_lock)
                return Store(activity).TryGetValue(key, out var value) ? value : string.Empty;
        }

        static string ReadOrMake(object activity, string key)
        {
            lock (_lock)
            {
                var store = Store(activity);
                if (!store.TryGetValue(key, out var value) || value.Length == 0)
                {
                    store[key] = value = Guid.NewGuid().ToString();
                    Save();
                }
                return value;
            }
        }

        static void Remove(object activity, string key)
        {
            lock (_lock)
                if (Store(activity).Remove(key)) Save();
        }
    }
}
