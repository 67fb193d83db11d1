/*
 * WebView subclass that adds no members; only its type differs from WebView.
 */
using Xamarin.Forms;

namespace DocScanner.Utils
{
    public class CustomWebView : WebView
    {
        public CustomWebView()
        {
        }
    }
}
