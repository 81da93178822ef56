// Stand-in for the app's Java platform plug-in SolteDorPlugin reached through AndroidJavaObject: app version, time zone,
// network carrier and the keep-screen-on switch, answered from this process and machine.
using System;

namespace UnityEngine.AndroidReplacements
{
    public sealed class SolteDorPlugin
    {
        // Whether the screen is kept on (the plug-in sets the window's keep-screen-on flag).
        public static bool lightingUp { get; private set; }

        public static string getAppliVersion() { return Application.version; }

        public static string getTimeZone() { return TimeZoneInfo.Local.Id; }

        // The mobile network operator's name; this machine has no SIM, so it is empty as on a phone without one.
        public static string getNetworkCarrier() { return string.Empty; }

        public static void setLightingUp(bool isLightingUp) { lightingUp = isLightingUp; }
    }
}
