/*
 * Adjust SDK environment: Sandbox (0) for testing, Production (1) for live.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox = 0,
        Production = 1,
    }
}
