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
    /// Asks the portal for a new password for the firm code and NIF; the portal sends it by mail.
    /// </summary>
    public class RecoverPassViewModel : BaseViewModel
    {
        public ResetPass Pass { get; } = new ResetPass();

        public bool BusinessVisible { get; } = true;

        public ICommand RecoverPassCommand { get; }

        public RecoverPassViewModel()
        {
            RecoverPassCommand = new AsyncCommand(RecoverPass);
        }

        private async Task RecoverPass()
        {
            if (Pass.Company_id == null || string.IsNullOrWhiteSpace(Pass.Nif))
            {
                await Shell.Current.DisplayAlert(Resources.Error, Resources.NullOrEmpty, Resources.OK);
                return;
            }

            IsBusy = true;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(Pass), Encoding.UTF8, "application/json");
                var response = JsonConvert.DeserializeObject<ResponseWs<string>>(await App.Service.PostRequest(content, "/password/recover"));

                await Shell.Current.DisplayAlert(response.Status.Equals("OK") ? Resources.Correct : Resources.Error, response.Message, Resources.OK);
                if (response.Status.Equals("OK"))
                    await Shell.Current.GoToAsync("..");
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
