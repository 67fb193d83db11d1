// Stand-in for Xamarin.Essentials (device information, main thread, preferences, file system,
// connectivity, permissions): what the phone would answer, for the phone host stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>What the host (stubs/Phone) sets and reads: the data folder, the files the next picker returns, the output.</summary>
    public static class DeviceStandIn
    {
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "docscanner");
        public static string AppVersion { get; set; } = "1.0.0";
        public static Action<string> Print { get; set; } = Console.WriteLine;
        public static List<string> PendingFiles { get; } = new List<string>();

        internal static List<string> TakeFiles()
        {
            var files = new List<string>(PendingFiles);
            PendingFiles.Clear();
            return files;
        }

        public static void SetNetwork(NetworkAccess access)
        {
            Connectivity.NetworkAccess = access;
            Connectivity.Raise(access);
        }
    }

    public static class MainThread
    {
        /// <summary>Runs the action at once on the main thread, else queues it there.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Xamarin.Forms.Device.IsInvokeRequired)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
            else
                action();
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;
        private DevicePlatform(string name) => _name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string VersionString => Environment.OSVersion.Version.ToString();
        public static string Model => "Phone host stand-in";
    }

    public static class AppInfo
    {
        public static string VersionString => DeviceStandIn.AppVersion;
        public static Version Version => new Version(DeviceStandIn.AppVersion);
    }

    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                Directory.CreateDirectory(DeviceStandIn.DataDirectory);
                return DeviceStandIn.DataDirectory;
            }
        }
    }

    /// <summary>Preferences kept in a JSON file in the app data folder.</summary>
    public static class Preferences
    {
        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        private static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        private static void Save(Dictionary<string, string> values) => File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));

        public static string Get(string key, string defaultValue) => Load().TryGetValue(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) => Load().TryGetValue(key, out var value) ? bool.Parse(value) : defaultValue;

        public static void Set(string key, string value)
        {
            var values = Load();
            values[key] = value;
            Save(values);
        }

        public static void Set(string key, bool value) => Set(key, value.ToString());

        public static void Remove(string key)
        {
            var values = Load();
            if (values.Remove(key)) Save(values);
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; internal set; } = NetworkAccess.Internet;
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void Raise(NetworkAccess access) => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    /// <summary>The host grants every permission.</summary>
    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Camera : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }
        public class Photos : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);
    }
}
