/*
 * Opens the app-store listing of a companion app for the running platform: Android and iOS each
 * get their own store address, and any other platform does nothing.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using MvvmHelpers;
using MvvmHelpers.Commands;

namespace DocScanner.ViewModels
{
    public class KairosViewModel : BaseViewModel
	{
		private string _company;
        private string url;

        public ICommand KairosAppCommand { get; set; }

        public KairosViewModel()
        {
            // AsyncCommand without a type parameter, so any bound command parameter is not passed
            // on.
            KairosAppCommand = new AsyncCommand(OpenAppShop);
        }

		public async Task OpenAppShop()
        {
			if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
			{
				Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=com.zalririo.kairos_pro&gl=ES"));
			}
			else if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
			{
                Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://apps.apple.com/es/app/kairos-hr/id1448856617"));
			}
        }

	}
}
