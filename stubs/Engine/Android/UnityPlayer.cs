// Stand-in for the Java classes UnityPlayer and its activity reached through AndroidJavaObject: the current activity,
// and the player's messages to game objects, delivered on the frame thread as the real player does.
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace UnityEngine.AndroidReplacements
{
    public static class UnityPlayer
    {
        public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();

        static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();

        static UnityPlayer() { Runtime.onUpdate += RunPosted; }

        // Work from plug-in threads (results, logs) runs on the next frame, one queued batch a frame.
        internal static void Post(Action action) { _posted.Enqueue(action); }

        // As the Java side's UnitySendMessage: the named object's method gets the string on the next frame.
        internal static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            Post(() =>
            {
                var target = GameObject.Find(gameObjectName);
                if (target == null) Debug.LogWarning("UnitySendMessage: object " + gameObjectName + " not found");
                else target.SendMessage(methodName, message);
            });
        }

        // What the player sends every script when the activity goes to the background (true) and comes back (false).
        internal static void SendApplicationPause(bool paused)
        {
            Post(() =>
            {
                foreach (var go in Runtime.AllObjects(false).ToList())
                    foreach (var mb in go.GetComponents<MonoBehaviour>())
                        if (mb.isActiveAndEnabled) Runtime.CallMessage(mb, "OnApplicationPause", paused);
            });
        }

        static void RunPosted()
        {
            for (int n = _posted.Count; n > 0 && _posted.TryDequeue(out var action); n--)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public sealed class UnityPlayerActivity
    {
        // The app's private files folder, which for this player is Application.persistentDataPath.
        public File getFilesDir() { return new File(Application.persistentDataPath); }
    }
}
