/*
 * Shows one stored document, picked by the Shell query parameter named Id, which the File setter
 * uses to load the record from the local database before the page appears. On first appearance the
 * page downloads the document's bytes from the service and saves them under the documents folder.
 * It then shows an image view, a PDF viewer with toolbar, or an unsupported-file message,
 * depending on the record's MIME type. Tapped PDF links open only after the user confirms. Sharing
 * works only once a download has set the saved file path.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocScanner.Properties;
using Telerik.Windows.Documents.Fixed.Model.Actions;
using Telerik.XamarinForms.PdfViewer.Annotations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(File), nameof(DocScanner.Data.Document.Id))]
    public partial class Preview : ContentPage
    {
        private DocScanner.Data.Document _file;
        private bool _loaded;
        private string _filePath;

        public string File
        {
            set
            {
                // int.Parse throws on a non-numeric id; a null lookup result is handled later in
                // OnAppearing, which shows an error and pops the page.
                _file = App.Database.GetDocById(int.Parse(Uri.UnescapeDataString(value)));
            }
        }

        public Preview()
        {
            InitializeComponent();

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Preview");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The page can appear again, for example after the share sheet closes; this flag stops
            // a second download and re-render.
            if (_loaded)
            {
                return;
            }

            if (_file == null)
            {
                await Shell.Current.DisplayAlert(Properties.Resources.Error, Properties.Resources.ErrorGettingFile, Properties.Resources.OK);
                await Shell.Current.Navigation.PopAsync();
                return;
            }

            await ObtainFile();


            MainThread.BeginInvokeOnMainThread(() =>
            {
                Title = _file.Name;
            });

            // Set even when ObtainFile failed, because ObtainFile catches its own exceptions.
            _loaded = true;
        }

        private async Task ObtainFile()
        {
            try
            {
                var id = _file.Id.ToString();

                // The response is treated as a byte sequence; null is turned into an exception so
                // the shared catch block reports it.
                var file = await App.Service.GetImageRequest("/documents/get?Document_id=" + id);

                if (file != null)
                {
                    var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    // An empty special-folder path falls back to the current directory, so
                    // GetFullPath always gets a usable base.
                    var baseFolder = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                    var targetPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFolder, _file.Name));
                    // The trailing separator keeps the prefix check exact: with base /data/docs,
                    // the name a.pdf gives /data/docs/a.pdf and passes, while ../x or a sibling
                    // folder such as /data/docs2 does not start with /data/docs/ and is rejected.
                    var basePrefix = baseFolder.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;

                    if (!targetPath.StartsWith(basePrefix, StringComparison.Ordinal))
                    {
                        throw new Exception("Invalid document name");
                    }

                    _filePath = targetPath;

                    if (System.IO.File.Exists(_filePath))
                    {
                        System.IO.File.Delete(_filePath);
                    }

                    System.IO.File.WriteAllBytes(_filePath, file.ToArray());

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Image types are tested first; a PDF is recognized by its MIME type or,
                        // failing that, by its name. Anything else shows the unsupported-file
                        // text.
                        if (_file.Mime.Contains("image"))
                        {
                            Image.Source = ImageSource.FromFile(_filePath);

                            Image.IsVisible = true;

                            Image.IsEnabled = true;

                            Image.Focus();
                        }
                        else if (_file.Mime.Contains("pdf") || _file.Name.Contains("pdf"))
                        {
                            PdfViewer.Source = _filePath;

                            PdfViewerToolbar.IsEnabled = true;

                            PdfViewerToolbar.IsVisible = true;

                            PdfViewer.IsEnabled = true;

                            PdfViewer.IsVisible = true;

                            PdfViewer.Focus();
                        }
                        else
                        {
                            Error.Text = Properties.Resources.NotSupportedFile;

                            Error.IsEnabled = true;

                            Error.IsVisible = true;
                        }

                    });
                }
                else
                {
                    throw new Exception("Null Doc");
                }
            }
            catch (Exception e)
            {
                // Every failure in the download, path check or write ends here: it is logged with
                // a category tag, the user is alerted, and the page is popped.
                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    {
                        "Category", "ObtainFile"
                    }
                });

                await Shell.Current.DisplayAlert(Properties.Resources.Error, Properties.Resources.ErrorGettingFile, Properties.Resources.OK);
                await Shell.Current.Navigation.PopAsync();
            }
        }

        private void LinkTapped(object sender, LinkAnnotationTappedEventArgs e)
        {
            var action = e.LinkAnnotation.Action;
            // Only URI links are intercepted; other link actions are left unhandled for the viewer
            // to process.
            var uriAction = action as UriAction;

            if (uriAction == null)
            {
                return;
            }

            // Marks the tap as handled so the viewer does not follow the link itself while the
            // confirmation is pending.
            e.Handled = true;

            Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.FollowLink, Properties.Resources.OK, Properties.Resources.No)
                .ContinueWith(t =>
                {
                    // The link opens only if the dialog completed and the user chose the accept
                    // button, which makes the result true.
                    if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && t.Result)
                    {
                        // The continuation may run off the UI thread, so the launcher call is sent
                        // back to the main thread.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Launcher.TryOpenAsync(uriAction.Uri);
                        });
                    }
                });
        }

        private void ShareItem_OnClicked(object sender, EventArgs e)
        {
            // _filePath is assigned only after a successful download, so a null value means there
            // is no file to share.
            if (_filePath == null)
            {
                Shell.Current.DisplayAlert(Properties.Resources.Error, Properties.Resources.ErrorSharingFile, Properties.Resources.OK);
                return;
            }

            var request = new ShareFileRequest
            {
                Title = Title,
                File = new ShareFile(_filePath)
            };

            // Not awaited, so the analytics event is recorded as soon as the share request starts.
            Share.RequestAsync(request);

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("ShareDocumentButton");
        }
    }
}
