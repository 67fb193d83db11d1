// Stand-in for Xamarin.Essentials' camera, file picker, launcher and share: the phone host's
// "files" command queues what the next picker returns; opening and sharing are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }
        public string FileName { get; set; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        public static bool IsCaptureSupported => true;

        /// <summary>The photo is the first queued file; null when none is queued (the user cancelled).</summary>
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) =>
            Task.FromResult(DeviceStandIn.TakeFiles().Select(f => new FileResult(f)).FirstOrDefault());
    }

    public class FilePickerFileType
    {
        public static FilePickerFileType Pdf { get; } = new FilePickerFileType();
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>The queued files; null when none is queued (the user cancelled).</summary>
        public static Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            var files = DeviceStandIn.TakeFiles();
            return Task.FromResult(files.Count == 0 ? null : files.Select(f => new FileResult(f)));
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri) => TryOpenAsync(uri);

        public static Task<bool> TryOpenAsync(Uri uri) => TryOpenAsync(uri.ToString());

        public static Task<bool> TryOpenAsync(string uri)
        {
            DeviceStandIn.Print("opened " + uri);
            return Task.FromResult(true);
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            DeviceStandIn.Print("shared " + request.File.FullPath + (request.Title == null ? "" : " (" + request.Title + ")"));
            return Task.CompletedTask;
        }
    }
}
