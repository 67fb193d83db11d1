// Stand-in for Telerik UI for Xamarin's PDF link annotation (Telerik.XamarinForms.PdfViewer), written for
// this repo; not Telerik's code.
using Telerik.Windows.Documents.Fixed.Model.Actions;

namespace Telerik.XamarinForms.PdfViewer.Annotations
{
    /// <summary>A link on a PDF page; its Action says what following it does.</summary>
    public class LinkAnnotation
    {
        public LinkAnnotation(ActionBase action)
        {
            Action = action;
        }

        public ActionBase Action { get; }
    }
}
