/*
 * Handler for Xamarin.Essentials connectivity changes that shows a Shell alert with resource
 * strings matching the new access level. Full internet access gives an info alert. No access,
 * local-only access and constrained internet all count as no connection and give an error. Unknown
 * or any other value gives a warning.
 */
using DocScanner.Properties;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace DocScanner.Utils
{
    public static class ConnectivityStatus
    {
        public static void NotifyOnConnectivityChanges(object sender, ConnectivityChangedEventArgs args)
        {
            switch (args.NetworkAccess) 
            {
                case NetworkAccess.Internet:
                    Shell.Current.DisplayAlert(Resources.Info, Resources.InternetConnection, Resources.OK);
                    break;

                //sin conexion
                case NetworkAccess.None:
                case NetworkAccess.Local:
                case NetworkAccess.ConstrainedInternet:
                    Shell.Current.DisplayAlert(Resources.Error, Resources.NoConnection, Resources.OK);
                    break;

                case NetworkAccess.Unknown:
                default:
                    Shell.Current.DisplayAlert(Resources.Warn, Resources.UnknownConnection, Resources.OK);
                    break;
            }
        }
    }
}
