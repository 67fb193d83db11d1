/*
 * Handles the privacy policy prompt. The deny command warns the user and sends them back to the
 * login route. The accept command tells the server that the policy was accepted, then routes the
 * user according to the reply. Accept holds IsBusy for its whole run, and the finally block clears
 * it on every exit, including the early returns.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using DocScanner.Properties;
using DocScanner.Utils;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DocScanner.ViewModels
{
    public class PrivacyPolicyViewModel : BaseViewModel
    {
        public ICommand DenyCommand { get; }
        public ICommand AcceptCommand { get; }
        
        public PrivacyPolicyViewModel()
        {
            DenyCommand = new AsyncCommand(Deny);
            AcceptCommand = new AsyncCommand(Accept);
        }

        private static async Task Deny()
        {
            await Shell.Current.DisplayAlert(Resources.Error, Resources.AcceptPrivacyError, Resources.OK);
            await Shell.Current.GoToAsync("//login");

            Analytics.TrackEvent("PrivacyPolicyDeny");
        }

        private async Task Accept()
        {
            IsBusy = true;

            try
            {
                // Any failure here or in the response handling is reported under the
                // "Accept-Privacy-Policy" category and shown to the user as a connection error.
                var responseMessage = await App.Service.GetRequest("/privacy-policy/accept");
                var response = JsonConvert.DeserializeObject<ResponseWs<string>>(responseMessage);
                // An empty body or a JSON null deserializes to null, and the method then leaves
                // quietly without showing anything.
                if (response == null)
                    return;

                // Only a KO status counts as a failure, so any other status, not just OK, falls
                // through to the main route. A null Status throws here and ends in the catch
                // below.
                if (response.Status.Equals("KO"))
                {
                    // Code 90003 shows the server's own message and forces a return to login. Any
                    // other KO code shows the generic privacy error and leaves the user on this
                    // page.
                    if (response.Code == 90003)
                    {
                        await Shell.Current.DisplayAlert(Resources.Error, response.Message, Resources.OK);
                        await Shell.Current.GoToAsync("//login");
                        return;
                    }

                    await Shell.Current.DisplayAlert(Resources.Error, Resources.PrivacyPolicyError, Resources.OK);
                    return;
                }
                
                await Shell.Current.GoToAsync("//main?Refresh=true");

                Analytics.TrackEvent("PrivacyPolicyAccept");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Category", "Accept-Privacy-Policy"}
                });
                await Shell.Current.DisplayAlert(Resources.Error, Resources.ConnectionError, Resources.OK);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
