/*
 * Resets the user's password. The form binds the new password inside Pass and its confirmation in
 * RepeatPass. The command checks them locally before posting Pass as JSON to the reset endpoint.
 * The server reply then decides between success, a forced return to login, or an error alert.
 */
using System.Net.Http;
using System.Text;
using DocScanner.Data;
using DocScanner.Properties;
using DocScanner.Utils;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;

namespace DocScanner.ViewModels
{
    public class ResetPassViewModel : BaseViewModel
    {
        private ResetPass _pass;
        
        private string _repeatPass;
        
        public ResetPass Pass
        {
            get => _pass;
            set => SetProperty(ref _pass, value);
        }

        public string RepeatPass
        {
            get => _repeatPass;
            set => SetProperty(ref _repeatPass, value);
        }
        
        public ICommand ResetPassCommand { get; }
        
        public ResetPassViewModel()
        {
            // Pass starts with the current user's company id, so the id is serialized along with
            // the new password.
            Pass = new ResetPass
            {
                Company_id = App.User.CompanyId
            };

            ResetPassCommand = new AsyncCommand(ResetPass);
        }

        private async Task ResetPass()
        {
            
            // Rejects a blank new password or a mismatch. The comparison is exact and
            // case-sensitive, so NewPass abc against a RepeatPass of Abc, or against a null
            // RepeatPass, shows the PassDifferent alert and sends nothing.
            if (string.IsNullOrWhiteSpace(Pass.NewPass) || !Pass.NewPass.Equals(RepeatPass))
            {
                await Shell.Current.DisplayAlert(Resources.Error, Resources.PassDifferent, Resources.OK);
                return;
            }
           
            IsBusy = true;
            
            var stringContent = new StringContent(JsonConvert.SerializeObject(Pass), Encoding.UTF8, "application/json");
            var responseMessage = await App.Service.PostRequest(stringContent, "/password/reset");
            try
            {
                
                var response = JsonConvert.DeserializeObject<ResponseWs<string>>(responseMessage);
                if (response == null)
                    return;

                // OK confirms the reset and sends the user back to login. The event is tracked
                // only after navigation.
                if (response.Status.Equals("OK"))
                {
                    await Shell.Current.DisplayAlert(Resources.Correct, Resources.PassReset, Resources.OK);
                    await Shell.Current.GoToAsync("//login");

                    Analytics.TrackEvent("ResetPass");
                    return;
                }
                
                // Code 90003 also ends at the login route, but shows the server's message. Any
                // other failure shows that message and stays on this page.
                if (response.Code == 90003)
                {
                    await Shell.Current.DisplayAlert(Resources.Error, response.Message, Resources.OK);
                    await Shell.Current.GoToAsync("//login");
                    return;
                }
                
                await Shell.Current.DisplayAlert(Resources.Error, response.Message, Resources.OK);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);

                await Shell.Current.DisplayAlert(Resources.Error, Resources.ConnectionError, Resources.OK);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
