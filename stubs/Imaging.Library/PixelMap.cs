// Stand-in for the Imaging.Library package: the app only names PixelMap as a type in ISaveDocs,
// whose two PixelMap methods nothing calls.
namespace Imaging.Library.Entities
{
    public class PixelMap
    {
    }
}
