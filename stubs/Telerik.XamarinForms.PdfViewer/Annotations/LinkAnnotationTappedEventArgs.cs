// Stand-in for Telerik UI for Xamarin's LinkAnnotationTappedEventArgs (Telerik.XamarinForms.PdfViewer),
// written for this repo; not Telerik's code.
using System;

namespace Telerik.XamarinForms.PdfViewer.Annotations
{
    /// <summary>Raised by RadPdfViewer.LinkAnnotationTapped; a handler sets Handled when it deals with the link.</summary>
    public class LinkAnnotationTappedEventArgs : EventArgs
    {
        public LinkAnnotationTappedEventArgs(LinkAnnotation linkAnnotation)
        {
            LinkAnnotation = linkAnnotation;
        }

        public LinkAnnotation LinkAnnotation { get; }

        public bool Handled { get; set; }
    }
}
