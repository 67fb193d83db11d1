// Stand-in for Telerik UI for Xamarin's PDF document source (Telerik.XamarinForms.PdfViewer), written for
// this repo; not Telerik's code.
using System.IO;

namespace Telerik.XamarinForms.PdfViewer.Data
{
    /// <summary>
    /// What a <see cref="RadPdfViewer"/> shows: a PDF file path or the bytes of a PDF. The app assigns
    /// a string or a byte[] to RadPdfViewer.Source; the implicit conversions make that a source.
    /// </summary>
    public sealed class DocumentSource
    {
        private readonly byte[] _bytes;

        private DocumentSource(string filePath, byte[] bytes)
        {
            FilePath = filePath;
            _bytes = bytes;
        }

        /// <summary>The file path, or null when the source is bytes.</summary>
        public string FilePath { get; }

        public static implicit operator DocumentSource(string filePath)
        {
            return filePath == null ? null : new DocumentSource(filePath, null);
        }

        public static implicit operator DocumentSource(byte[] bytes)
        {
            return bytes == null ? null : new DocumentSource(null, bytes);
        }

        internal Stream Open()
        {
            return FilePath != null ? (Stream)File.OpenRead(FilePath) : new MemoryStream(_bytes, false);
        }

        public override string ToString()
        {
            return FilePath ?? $"bytes ({_bytes.Length})";
        }
    }
}
