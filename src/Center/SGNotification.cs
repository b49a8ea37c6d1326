/*
 * Starts OneSignal push and forwards its opened and received notifications to static events. It
 * schedules, repeats and cancels local notifications by calling static methods on a Java class
 * through AndroidJavaClass. UpdateNotification keeps one pending notification per PlayerPrefs key
 * by storing the last id it used.
 */
using System;
using UnityEngine;
using OneSignalPush.MiniJSON;

namespace DalriVex.Center
{
    public class SGNotification : MonoBehaviour
    {
        static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
        static string UnityClass = "com.prime31.UnityPlayerNativeActivity";

		public static event OneSignal.NotificationOpened OnNotificationOpened;
		public static event OneSignal.NotificationReceived OnNotificationReceived;
        
        void Start()
        {
			OneSignal.StartInit(SGCenter.instance.notificationSettings.oneSignalAppId, SGCenter.instance.notificationSettings.googleProjectId)
				.HandleNotificationOpened(HandleNotificationOpened)
					.HandleNotificationReceived(HandleNotificationReceived)
					.EndInit();
        }

		/// <summary>
		/// Replaces the notification tracked under key. With defaultIndex 0, the first call reads
		/// 0, cancels nothing and sends id 1. The next call reads 1, cancels 1 and sends id 2.
		/// </summary>
		public static void UpdateNotification(string key, string text, TimeSpan delay, int defaultIndex = 0)
		{
            int notificationIndex = PlayerPrefs.GetInt(key, defaultIndex);
            if (notificationIndex != defaultIndex)
            {
                CancelNotification(notificationIndex);
            }
			notificationIndex ++;

            SendNotification(notificationIndex, delay, Application.productName, text, Color.gray,
                    true, true, true, "app_icon");

			PlayerPrefs.SetInt(key, notificationIndex);
            PlayerPrefs.Save();
		}

		public static void IdsAvailable(OneSignal.IdsAvailableCallback callback)
		{
			OneSignal.IdsAvailable(callback);
		}

		private static void HandleNotificationOpened(OSNotificationOpenedResult result)
		{
			if (OnNotificationOpened != null)
				OnNotificationOpened(result);
		}

		private static void HandleNotificationReceived(OSNotification result)
		{
			if (OnNotificationReceived != null)
				OnNotificationReceived(result);
		}

        /// <summary>
        /// The delay is truncated to whole seconds, so 1.9 seconds becomes 1.
        /// </summary>
        public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            SendNotification(id, (int)delay.TotalSeconds, title, message, bgColor, sound, vibrate, lights, bigIcon);
        }

        public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
            if (notificationManager != null)
            {
                // The delay goes to Java in milliseconds: a TimeSpan of 90 minutes becomes 5400
                // seconds, then 5400000. The message is passed twice. The color is packed as
                // 0xRRGGBB: r=1, g=2, b=3 gives 65536+512+3=66051.
                notificationManager.CallStatic("SetNotification", id
                    , UnityClass
                    , delay * 1000
                    , title
                    , message
                    , message
                    , sound ? 1 : 0
                    , vibrate ? 1 : 0
                    , lights ? 1 : 0
                    , bigIcon
                    , "ic_stat_onesignal_default"
                    , bgColor.r * 65536 + bgColor.g * 256 + bgColor.b);
            }
        }

        public static void SendRepeatingNotification(int id, TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, 
            bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            // The delay and timeout are each truncated to whole seconds, like the delay in
            // SendNotification.
            SendRepeatingNotification(id, (int)delay.TotalSeconds, (int)timeout.TotalSeconds, title, message, bgColor,
                sound, vibrate, lights, bigIcon);
        }

        public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, 
            bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
            if (notificationManager != null)
            {
                // Uses the same argument layout as SetNotification, with timeout in milliseconds
                // inserted after the second message.
                notificationManager.CallStatic("SetRepeatingNotification", id
                    , UnityClass
                    , delay * 1000
                    , title
                    , message
                    , message
                    , timeout * 1000
                    , sound ? 1 : 0
                    , vibrate ? 1 : 0
                    , lights ? 1 : 0
                    , bigIcon
                    , "ic_stat_onesignal_default"
                    , bgColor.r * 65536 + bgColor.g * 256 + bgColor.b);
            }
        }

        public static void CancelNotification(int id)
        {
            AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
            if (notificationManager != null)
            {
                // Takes the same id that was given to SendNotification or
                // SendRepeatingNotification.
                notificationManager.CallStatic("CancelNotification", id);
            }
        }
    }
}
