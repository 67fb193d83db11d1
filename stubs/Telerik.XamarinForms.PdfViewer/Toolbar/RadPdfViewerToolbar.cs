// Stand-in for Telerik UI for Xamarin's RadPdfViewerToolbar and its items (Telerik.XamarinForms.PdfViewer),
// written for this repo; not Telerik's code. The items are plain elements; nothing acts on them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    /// <summary>The toolbar under a <see cref="RadPdfViewer"/>; its XAML children are its items.</summary>
    [ContentProperty(nameof(Items))]
    public class RadPdfViewerToolbar : View
    {
        public static readonly BindableProperty PdfViewerProperty =
            BindableProperty.Create(nameof(PdfViewer), typeof(RadPdfViewer), typeof(RadPdfViewerToolbar));

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadPdfViewerToolbar), default(Thickness));

        public RadPdfViewer PdfViewer
        {
            get => (RadPdfViewer)GetValue(PdfViewerProperty);
            set => SetValue(PdfViewerProperty, value);
        }

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public IList<PdfViewerToolbarItem> Items { get; } = new ObservableCollection<PdfViewerToolbarItem>();
    }

    /// <summary>Base of the PDF toolbar items.</summary>
    public abstract class PdfViewerToolbarItem : BindableObject
    {
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(PdfViewerToolbarItem), Color.Default);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }

    public class ZoomInToolbarItem : PdfViewerToolbarItem { }

    public class ZoomOutToolbarItem : PdfViewerToolbarItem { }

    public class NavigateToNextPageToolbarItem : PdfViewerToolbarItem { }

    public class NavigateToPreviousPageToolbarItem : PdfViewerToolbarItem { }

    public class NavigateToPageToolbarItem : PdfViewerToolbarItem { }

    public class FitToWidthToolbarItem : PdfViewerToolbarItem { }

    public class ToggleLayoutModeToolbarItem : PdfViewerToolbarItem { }
}
