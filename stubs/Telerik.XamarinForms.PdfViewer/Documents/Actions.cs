// Stand-in for the Telerik.Windows.Documents link action types (here in the Telerik.XamarinForms.PdfViewer
// stand-in), written for this repo; not Telerik's code.
using System;

namespace Telerik.Windows.Documents.Fixed.Model.Actions
{
    /// <summary>What following a PDF link does.</summary>
    public abstract class ActionBase
    {
    }

    /// <summary>A link that opens a URI.</summary>
    public class UriAction : ActionBase
    {
        public UriAction(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }
}
