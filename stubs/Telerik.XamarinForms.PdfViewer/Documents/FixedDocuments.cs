// Stand-in for the Telerik.Windows.Documents fixed-document types the app names (here in the
// Telerik.XamarinForms.PdfViewer stand-in), written for this repo; not Telerik's code. The app reaches
// them only from ImageEditor.SaveRadPdf, which nothing calls, so exporting is not implemented.
using System;
using System.IO;
using Telerik.Windows.Documents.Fixed.Model;

namespace Telerik.Windows.Documents.Fixed.Model
{
    public class RadFixedDocument
    {
    }
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        public void Export(RadFixedDocument document, Stream output) =>
            throw new NotSupportedException("PDF export of a RadFixedDocument is not used by the app.");

        public byte[] Export(RadFixedDocument document) =>
            throw new NotSupportedException("PDF export of a RadFixedDocument is not used by the app.");
    }
}
