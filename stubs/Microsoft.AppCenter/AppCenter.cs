// Stand-in for the App Center SDK's Crashes and Analytics: each report is appended to
// appcenter.log in the app data folder and printed, instead of being sent to the service.
// While analytics are disabled, events are not recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Microsoft.AppCenter
{
    internal static class Log
    {
        internal static void Write(string kind, string text, IDictionary<string, string> properties)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {kind} {text}" +
                (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)));
            File.AppendAllText(Path.Combine(FileSystem.AppDataDirectory, "appcenter.log"), line + Environment.NewLine);
            DeviceStandIn.Print(line);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Log.Write("error", exception.GetType().Name + ": " + exception.Message, properties);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        static bool _enabled = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
            return Task.CompletedTask;
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (_enabled)
                Log.Write("event", name, properties);
        }
    }
}
