// Stand-in for the app's Java push-notification plug-in VCPushNotification reached through AndroidJavaObject: this
// machine has no push service to register with, so the registration token is empty.
namespace UnityEngine.AndroidReplacements
{
    public sealed class VCPushNotification
    {
        public static string getRegisterId(object activity) { return string.Empty; }
    }
}
