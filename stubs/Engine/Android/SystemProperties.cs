// Stand-in for the Java class SystemProperties reached through AndroidJavaObject: the device's build properties,
// matching what SystemInfo reports for this player.
using System.Text.RegularExpressions;

namespace UnityEngine.AndroidReplacements
{
    public static class SystemProperties
    {
        public static string get(string key, string def)
        {
            switch (key)
            {
                case "ro.product.model":
                    return SystemInfo.deviceModel;
                case "ro.build.version.release":
                    var m = Regex.Match(SystemInfo.operatingSystem, @"Android OS ([^ /]+)");
                    return m.Success ? m.Groups[1].Value : def;
                default:
                    return def;
            }
        }
    }
}
