using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using DocScanner.Data;
using DocScanner.Properties;
using DocScanner.Utils;
using Microsoft.AppCenter.Crashes;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DocScanner.ViewModels
{
    /// <summary>
    /// Sends the firm code, NIF and hashed password; on success the user's token is kept and the
    /// privacy policy, the password reset or the company selector comes next.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        public User User { get; } = new User();

        public ICommand LoginCommand { get; }
        public ICommand RecoverPassCommand { get; }

        public LoginViewModel()
        {
            LoginCommand = new AsyncCommand(Login);
            RecoverPassCommand = new AsyncCommand(() => Shell.Current.GoToAsync("recover-pass"));
        }

        private async Task Login()
        {
            if (User.CompanyId == null || string.IsNullOrWhiteSpace(User.Nif) || string.IsNullOrEmpty(User.Password))
            {
                await Shell.Current.DisplayAlert(Resources.Error, Resources.NullOrEmpty, Resources.OK);
                return;
            }

            IsBusy = true;
            try
            {
                var login = new User { CompanyId = User.CompanyId, Nif = User.Nif.Trim(), Password = User.Password };
                login.HashPass();
                var content = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
                var response = JsonConvert.DeserializeObject<ResponseWs<User>>(await App.Service.PostRequest(content, "/login"));

                if (!response.Status.Equals("OK"))
                {
                    await Shell.Current.DisplayAlert(Resources.Error, response.Message, Resources.OK);
                    return;
                }

                App.User = response.Data;
                User.Password = null;
                OnPropertyChanged(nameof(User));
                App.Service.InsertToken(App.User.Token);
                Functions.RegisterForNotifications(App.User.CompanyId.ToString());

                if (!App.User.PrivacyPolicy)
                    await Shell.Current.GoToAsync("//privacy-policy");
                else if (App.User.InsecurePass)
                {
                    await Shell.Current.DisplayAlert(Resources.Alert, Resources.InsecurePass, Resources.OK);
                    await Shell.Current.GoToAsync("reset-pass");
                }
                else
                    await Shell.Current.GoToAsync("//main?Refresh=true");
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
