// Stand-in for the OneSignal push plugin: it keeps the handlers it is given and calls them when a
// push is delivered to it (a run's or a test's Deliver or Open call).
using System.Collections.Generic;

public class OSNotification
{
    public string body;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public static class OneSignal
{
    public enum LOG_LEVEL
    {
        NONE,
        ERROR,
        WARN,
        INFO,
        DEBUG,
        VERBOSE
    }

    public delegate void NotificationReceived(OSNotification notification);

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    private static NotificationReceived received;
    private static NotificationOpened opened;

    public static string AppId { get; private set; }

    public static string PlayerId = "local-push-player";
    public static string PushToken = "local-push-token";

    public class UnityBuilder
    {
        private NotificationReceived onReceived;
        private NotificationOpened onOpened;

        public UnityBuilder HandleNotificationReceived(NotificationReceived handler)
        {
            onReceived = handler;
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            onOpened = handler;
            return this;
        }

        public void EndInit()
        {
            received = onReceived;
            opened = onOpened;
        }
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber)
    {
        AppId = appID;
        return new UnityBuilder();
    }

    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        callback(PlayerId, PushToken);
    }

    /// <summary>
    /// A push arrives while the app runs.
    /// </summary>
    public static void Deliver(OSNotification notification)
    {
        if (received != null)
        {
            received(notification);
        }
    }

    /// <summary>
    /// The player opens a push.
    /// </summary>
    public static void Open(OSNotification notification)
    {
        if (opened != null)
        {
            opened(new OSNotificationOpenedResult { notification = notification });
        }
    }
}

namespace OneSignalPush.MiniJSON
{
}
