// Stand-in for the Unity engine's AndroidJavaClass with the device's notification plugin behind
// it: it keeps the notifications that CallStatic sets, sets repeating and cancels, by id, so a
// run can read what is scheduled.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        /// <summary>
        /// Scheduled notifications by id: the plugin method that set it and its arguments.
        /// </summary>
        public static readonly Dictionary<int, KeyValuePair<string, object[]>> Notifications = new Dictionary<int, KeyValuePair<string, object[]>>();

        public AndroidJavaClass(string className)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
            int id = (int)args[0];
            if (methodName == "CancelNotification")
            {
                Notifications.Remove(id);
            }
            else
            {
                Notifications[id] = new KeyValuePair<string, object[]>(methodName, args);
            }
        }
    }
}
