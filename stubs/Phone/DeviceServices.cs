// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// the platform services the app asks DependencyService for, as the Android head would register them.
using System;
using System.IO;
using DocScanner.Utils;

namespace Phone
{
    /// <summary>ISaveDocs: the MIME type from the file name's extension; the PixelMap methods are never called.</summary>
    internal sealed class PhoneSaveDocs : ISaveDocs
    {
        public string GetMimeType(string file)
        {
            switch (Path.GetExtension(file ?? "").TrimStart('.').ToLowerInvariant())
            {
                case "pdf": return "application/pdf";
                case "png": return "image/png";
                case "jpg":
                case "jpeg": return "image/jpeg";
                case "txt": return "text/plain";
                default: return "application/octet-stream";
            }
        }

        public Stream GetStreamFromPixelMap(Imaging.Library.Entities.PixelMap pixelMap) =>
            throw new NotSupportedException("The phone host stand-in does not convert PixelMaps.");

        public Imaging.Library.Entities.PixelMap GetPixelMapFromStream(Stream stream) =>
            throw new NotSupportedException("The phone host stand-in does not convert PixelMaps.");
    }

    /// <summary>INotificationHub: the hub registration of this device is Constants.Tags at the last UpdateTags.</summary>
    internal sealed class PhoneNotificationHub : INotificationHub
    {
        private readonly PhoneHost _host;

        public PhoneNotificationHub(PhoneHost host) => _host = host;

        public void UpdateTags()
        {
            var tags = (string[])(Constants.Tags ?? new string[0]).Clone();
            _host.SetRegisteredTags(tags);
            _host.Print("notification tags: " + string.Join(", ", tags));
        }
    }
}
