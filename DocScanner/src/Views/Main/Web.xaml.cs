/*
 * Code-behind for a page that loads the service's web view for the signed-in user and sends
 * download links to the device instead of loading them in the page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Web
    {
        public Web()
        {
            InitializeComponent();

            // Fills RestUrl's format placeholder with a path carrying the user's token, adding the
            // multisite code only when one is set.
            WebView.Source = App.User.MultisiteId.HasValue ? string.Format(App.Service.RestUrl, "/web-view?token="
                + App.User.Token + "&multisite_code=" + App.User.MultisiteId.Value.ToString()) : string.Format(App.Service.RestUrl, "/web-view?token=" + App.User.Token);
        }

        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Matches "download" anywhere in the URL, path or query alike; cancelling stops the
            // WebView from loading it after the OS opens it.
            if (e.Url.Contains("download"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }
    }
}
