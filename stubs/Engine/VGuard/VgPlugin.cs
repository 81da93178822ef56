// Stand-in for the anti-cheat (VGuard) plug-in's VgPlugin: a blank stand-in that checks nothing and sends nothing.
public static class VgPlugin
{
    public static void CheckFraudInfo(string apiUrl, string errorReportUrl, string signature)
    {
    }
}
