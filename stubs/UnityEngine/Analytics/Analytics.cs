// Stand-in for the Unity engine (UnityEngine.Analytics): Analytics, which records nothing and sends nothing.

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
        NotInitialized = 1,
        AnalyticsDisabled = 2
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return AnalyticsResult.AnalyticsDisabled;
        }
    }
}
