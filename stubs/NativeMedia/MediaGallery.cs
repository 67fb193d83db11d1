// Stand-in for the NativeMedia package's MediaGallery: the gallery returns the files the phone
// host queued with its "files" command (none queued: the user cancelled, Files is null).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace NativeMedia
{
    public enum MediaFileType { Image, Video }

    public interface IMediaFile
    {
        Task<Stream> OpenReadAsync();
    }

    public interface IMediaPickResult
    {
        IEnumerable<IMediaFile> Files { get; }
    }

    public static class MediaGallery
    {
        private class MediaFile : IMediaFile
        {
            private readonly FileResult _file;
            public MediaFile(FileResult file) => _file = file;
            public Task<Stream> OpenReadAsync() => _file.OpenReadAsync();
        }

        private class PickResult : IMediaPickResult
        {
            public IEnumerable<IMediaFile> Files { get; set; }
        }

        public static async Task<IMediaPickResult> PickAsync(int selectionLimit, params MediaFileType[] types)
        {
            var files = (await FilePicker.PickMultipleAsync())?.Take(selectionLimit).Select(f => (IMediaFile)new MediaFile(f)).ToList();
            return new PickResult { Files = files };
        }
    }
}
