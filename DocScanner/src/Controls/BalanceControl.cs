/*
 * A WebView subclass that adds no members; its constructor is empty.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Controls
{
    public class BalanceControl : WebView
    {
        public BalanceControl()
        {
            
        }
    }
}
