/*
 * Declares contracts for tag updates, an environment check, MIME lookup from a file string, and
 * conversions between streams and PixelMap images.
 */
using System.IO;

namespace DocScanner.Utils
{
    public interface INotificationHub
    {
        void UpdateTags();
    }

    public interface IEnvironment
    {
        bool IsRunningInRealWorld();
    }

    public interface ISaveDocs
    {
        string GetMimeType(string file);
        Stream GetStreamFromPixelMap(Imaging.Library.Entities.PixelMap pixelMap);
        Imaging.Library.Entities.PixelMap GetPixelMapFromStream(Stream stream);
    }
}
