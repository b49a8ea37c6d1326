// Stand-in for the Unity engine's Application and SystemInfo: plain values of this machine.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's read-only properties, these are plain static fields, so a run can set the
    /// platform, language or reachability itself.
    /// </summary>
    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Russian = 30,
        Spanish = 34
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string productName = "Game";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        internal static void OnLog(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            if (logMessageReceived != null)
            {
                logMessageReceived(condition, stackTrace, type);
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = Environment.MachineName;
        public static string deviceModel = "PC";
        public static string operatingSystem = Environment.OSVersion.ToString();
        public static bool supportsImageEffects = true;
    }
}
