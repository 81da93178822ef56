// Stand-in for the app's Java permission plug-in PermissionPlugin reached through AndroidJavaObject: every permission is
// granted, so no explanation is due; a request answers through the player's message to the game's receiver object.
namespace UnityEngine.AndroidReplacements
{
    public sealed class PermissionPlugin
    {
        // The game object the Java side sends request results to, and the method it calls there.
        const string Receiver = "RequestPermissionResultReceiver";
        const string ResultMethod = "OnRequestPermissionResult";

        public static bool isPermissionGranted(string permission) { return true; }

        // Whether Android would show a rationale before asking again: not for a granted permission.
        public static bool isPermissionDisplayed(string permission) { return false; }

        // The system dialog would be shown and answered; the result names the permission, as the Java side passes it.
        public static void requestPermission(string permission)
        {
            UnityPlayer.UnitySendMessage(Receiver, ResultMethod, permission);
        }

        // Opening the app's settings screen sends the app to the background; coming back resumes it.
        public static void launchSettingsToRequestPermissions()
        {
            Debug.Log("[PermissionPlugin] app settings opened");
            UnityPlayer.SendApplicationPause(true);
            UnityPlayer.SendApplicationPause(false);
        }
    }
}
