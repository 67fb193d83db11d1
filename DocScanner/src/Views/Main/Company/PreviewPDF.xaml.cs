/*
 * Shows a stored PDF archive in a Telerik PDF viewer on a Shell page reached with an "Id" query
 * value. The query setter parses the id and looks the archive up in the app database. OnAppearing
 * then either alerts and pops back when no archive was set, or hands the archive bytes to the
 * viewer on the main thread and titles the page with the file name. Tapped web links are confirmed
 * with the user before opening outside the app.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DocScanner.Data;
using DocScanner.Properties;
using Microsoft.AppCenter.Analytics;
using Telerik.Windows.Documents.Fixed.Model.Actions;
using Telerik.XamarinForms.PdfViewer.Annotations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    [QueryProperty( nameof( File ), "Id" )]
    public partial class PreviewPDF : ContentPage
    {
        private Archive _file;
        /// <summary>
        /// Set after the first successful load so that later OnAppearing calls, such as returning
        /// from a launched link, skip reloading.
        /// </summary>
        private bool _loaded;
        private string _filePath;

        public string File
        {
            // A non-numeric value such as "abc" leaves _file null, which OnAppearing reports as an
            // error.
            set => _file = int.TryParse( value, out var id ) ? App.Database.GetPDFById( id ) : null;
        }

        public PreviewPDF()
        {
            InitializeComponent();
            Analytics.TrackEvent( "PreviewPDF" );
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if( _loaded )
            {
                return;
            }

            if( _file is null )
            {
                await Shell.Current.DisplayAlert( Properties.Resources.Error, Properties.Resources.ErrorGettingFile, Properties.Resources.OK );
                await Shell.Current.Navigation.PopAsync();
                return;
            }

            await ObtainFile();

            MainThread.BeginInvokeOnMainThread( () => { Title = _file.FileName; } );
            _loaded = true;
        }

        private async Task ObtainFile()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread( () =>
                {
                    // The viewer takes the raw bytes directly; toolbar and viewer are enabled and
                    // shown only once the source is assigned.
                    PdfViewer.Source = _file.ByteArray;

                    PdfViewerToolbar.IsEnabled = true;
                    PdfViewerToolbar.IsVisible = true;

                    PdfViewer.IsEnabled = true;
                    PdfViewer.IsVisible = true;

                    PdfViewer.Focus();
                } );
            }
            catch( Exception ex )
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError( ex, new Dictionary<string, string> {{"Category", nameof( ObtainFile )}} );
                await Shell.Current.DisplayAlert( Properties.Resources.Error, Properties.Resources.ErrorGettingFile, Properties.Resources.OK );
                await Shell.Current.Navigation.PopAsync();
            }
        }

        private void LinkTapped( object sender, LinkAnnotationTappedEventArgs e )
        {
            // Only URI actions are intercepted; other link actions keep the viewer's own handling
            // because Handled stays false.
            if( e.LinkAnnotation.Action is not UriAction uriAction )
            {
                return;
            }

            // Marking the tap handled stops the viewer from following the link before the user
            // answers.
            e.Handled = true;

            Shell.Current.DisplayAlert( Properties.Resources.Alert, Properties.Resources.FollowLink, Properties.Resources.OK, Properties.Resources.No ).
                  ContinueWith( t =>
                  {
                      // True means the user chose OK; a faulted or cancelled prompt opens nothing.
                      if( t.Status == TaskStatus.RanToCompletion && t.Result )
                      {
                          // The continuation may run off the UI thread, so the launch is posted
                          // back to the main thread.
                          MainThread.BeginInvokeOnMainThread( async () =>
                          {
                              await Launcher.TryOpenAsync( uriAction.Uri );
                          } );
                      }
                  } );
        }
    }
}
