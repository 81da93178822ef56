// Stand-in for the app's Java local-notification sender AlertSender reached through AndroidJavaObject: reserved
// notifications are kept in a list with their due time, and logged.
using System;
using System.Collections.Generic;

namespace UnityEngine.AndroidReplacements
{
    public sealed class AlertSender
    {
        public sealed class LocalPush
        {
            public int tag;
            public string title;
            public string ticker;
            public string message;
            public DateTime dueUtc;
        }

        static readonly List<LocalPush> _reserved = new List<LocalPush>();

        // The notifications still waiting to be shown, in the order they were reserved; one whose time has come has been shown.
        public static IReadOnlyList<LocalPush> reserved
        {
            get
            {
                lock (_reserved)
                {
                    _reserved.RemoveAll(p => p.dueUtc <= DateTime.UtcNow);
                    return _reserved.ToArray();
                }
            }
        }

        public void localPushInJava(object activity, string packageName, string text, string title, string iconName,
            string ticker, string message, long delayMillis, int tag, string extra, bool option)
        {
            var push = new LocalPush { tag = tag, title = title, ticker = ticker, message = message, dueUtc = DateTime.UtcNow.AddMilliseconds(delayMillis) };
            lock (_reserved) _reserved.Add(push);
            Debug.Log("[AlertSender] local push " + tag + " reserved for " + push.dueUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + ": " + message);
        }

        public void localPushCancelInJava(object activity, int tag)
        {
            int removed;
            lock (_reserved) removed = _reserved.RemoveAll(p => p.tag == tag);
            if (removed > 0) Debug.Log("[AlertSender] local push " + tag + " cancelled");
        }
    }
}
