/*
 * Static settings for notification hub registration: the listen connection string, the hub name,
 * FCM and APNs template bodies carrying a $(messageParam) placeholder, and a settable tag list.
 */
namespace DocScanner.Utils
{
    public class Constants
    {
        public Constants()
        {
        }

        public static string ListenConnectionString { get; } = "Endpoint=sb://<your-namespace>.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<your-shared-access-key>";
        public static string NotificationHubName { get; } = "JalmeVexNotificationHub";
        public static string FCMTemplateBody { get; } = "{\"data\":{\"message\":\"$(messageParam)\"}}";
        // iOS template body
        public static string APNTemplateBody { get; } = "{\"aps\":{\"alert\":\"$(messageParam)\"}}";
        /// <summary>
        /// Replaced wholesale by Functions.RegisterForNotifications before the hub's tags are
        /// updated.
        /// </summary>
        public static string[] Tags { get; set; } = { "" };
    }
}
