// Stand-in for Telerik UI for Xamarin's RadPdfViewer (Telerik.XamarinForms.PdfViewer), written for this
// repo; not Telerik's code.
using System;
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Telerik.Windows.Documents.Fixed.Model.Actions;
using Telerik.XamarinForms.PdfViewer.Annotations;
using Telerik.XamarinForms.PdfViewer.Data;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    /// <summary>
    /// Shows a PDF. Nothing is drawn: when Source is set the document is opened with PDFsharp and the
    /// viewer knows its <see cref="PageCount"/> and its URI <see cref="Links"/>, or the
    /// <see cref="LoadError"/> when it could not be read. <see cref="TapLink"/> acts as a touch on a link.
    /// </summary>
    public class RadPdfViewer : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(DocumentSource), typeof(RadPdfViewer),
                propertyChanged: (b, o, n) => ((RadPdfViewer)b).Load((DocumentSource)n));

        public static readonly BindableProperty BusyIndicatorTemplateProperty =
            BindableProperty.Create(nameof(BusyIndicatorTemplate), typeof(DataTemplate), typeof(RadPdfViewer));

        private int _pageCount;
        private string _sourceDescription;
        private string _loadError;
        private IReadOnlyList<Uri> _links = new Uri[0];

        public DocumentSource Source
        {
            get => (DocumentSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public DataTemplate BusyIndicatorTemplate
        {
            get => (DataTemplate)GetValue(BusyIndicatorTemplateProperty);
            set => SetValue(BusyIndicatorTemplateProperty, value);
        }

        public event EventHandler<LinkAnnotationTappedEventArgs> LinkAnnotationTapped;

        /// <summary>Pages of the loaded document; 0 when none is loaded.</summary>
        public int PageCount
        {
            get => _pageCount;
            private set { _pageCount = value; OnPropertyChanged(); }
        }

        /// <summary>The source's file path, or "bytes (N)"; null when there is no source.</summary>
        public string SourceDescription
        {
            get => _sourceDescription;
            private set { _sourceDescription = value; OnPropertyChanged(); }
        }

        /// <summary>Why the source could not be read; null when it loaded (or there is none).</summary>
        public string LoadError
        {
            get => _loadError;
            private set { _loadError = value; OnPropertyChanged(); }
        }

        /// <summary>The URIs of the document's link annotations, page by page.</summary>
        public IReadOnlyList<Uri> Links
        {
            get => _links;
            private set { _links = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Raises LinkAnnotationTapped for a link to the URI, as a tap on it would, and returns whether
        /// a handler handled it (if not, a device would follow the link itself).
        /// </summary>
        public bool TapLink(Uri uri)
        {
            var args = new LinkAnnotationTappedEventArgs(new LinkAnnotation(new UriAction(uri)));
            LinkAnnotationTapped?.Invoke(this, args);
            return args.Handled;
        }

        private void Load(DocumentSource source)
        {
            var pageCount = 0;
            var links = new List<Uri>();
            string error = null;
            if (source != null)
            {
                try
                {
                    using (var stream = source.Open())
                    using (var document = PdfReader.Open(stream, PdfDocumentOpenMode.Import))
                    {
                        pageCount = document.PageCount;
                        foreach (var page in document.Pages)
                            AddLinks(page, links);
                    }
                }
                catch (Exception ex)
                {
                    pageCount = 0;
                    links.Clear();
                    error = ex.Message;
                }
            }

            SourceDescription = source?.ToString();
            PageCount = pageCount;
            Links = links;
            LoadError = error;
        }

        private static void AddLinks(PdfPage page, List<Uri> links)
        {
            var annotations = page.Elements.GetArray("/Annots");
            if (annotations == null)
                return;
            for (var i = 0; i < annotations.Elements.Count; i++)
            {
                var annotation = annotations.Elements.GetDictionary(i);
                var action = annotation?.Elements.GetDictionary("/A");
                if (annotation?.Elements.GetName("/Subtype") != "/Link" || action?.Elements.GetName("/S") != "/URI")
                    continue;
                if (Uri.TryCreate(action.Elements.GetString("/URI"), UriKind.Absolute, out var uri))
                    links.Add(uri);
            }
        }
    }
}
