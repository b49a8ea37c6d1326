using UnityEngine;

namespace DalriVex.Center
{
    /// <summary>
    /// The analytics facade: events go to the log.
    /// </summary>
    public static class SGAnalytics
    {
        public static void LogEvent(string category, string action, string label)
        {
            Debug.LogFormat("[Analytics] {0} / {1} / {2}", category, action, label);
        }
    }
}
