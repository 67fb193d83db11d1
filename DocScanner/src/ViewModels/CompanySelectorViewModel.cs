/*
 * Drives the company picker. Companies mirrors App.User.Companies as id–name pairs, and picking
 * one routes to mainpage with the id and the user's role, then clears the selection so the same
 * company can be picked again. Refresh reloads the list from /companies/list, replaces both
 * App.User.Companies and the bound collection, and then chains into GetList to rebuild the stored
 * document categories. Responses are ResponseWs envelopes: Status "OK" means use Data, Code 2
 * means show the server's message, and exceptions go to Crashes.TrackError.
 */
using DocScanner.Properties;
using DocScanner.Utils;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using DocScanner.Data;

namespace DocScanner.ViewModels
{
    public class CompanySelectorViewModel : BaseViewModel
    {            
        public KeyValuePair<string, string>? _selectedCompany = null;
        public KeyValuePair<string, string>? _userRol = null;
        

        /// <summary>
        /// Selecting a pair starts navigation without awaiting it, using the pair's Key as the
        /// company id; for example, key "5" with role "admin" gives
        /// "mainpage?Company=5&amp;Rol=admin".
        /// </summary>
        public KeyValuePair<string, string>? SelectedCompany
        {
            get { return _selectedCompany; }
            set
            {
                if (value != null)
                {
                    Shell.Current.GoToAsync("mainpage?Company=" + value?.Key + $"&Rol={App.User.Rol}");
                }

                // This setter never stores the chosen value, so the field is normally already null
                // and SetProperty returns false. Raising PropertyChanged by hand still makes
                // bindings re-read null and clear the bound selection.
                if (!SetProperty(ref _selectedCompany, null))
                {
                    OnPropertyChanged(nameof(SelectedCompany));
                }

            }
        }

        public ObservableRangeCollection<KeyValuePair<string, string>> Companies { get; set; }

        public ICommand RefreshCommand { get; set; }


        public ICommand LogoutCommand { get; set; }

        public ICommand SettingsCommand { get; set; }

        public ICommand WebCommand { get; set; }


        public CompanySelectorViewModel()
        {
            RefreshCommand = new AsyncCommand(Refresh);
            LogoutCommand = new AsyncCommand(Logout);
            SettingsCommand = new AsyncCommand(Settings);
            WebCommand = new AsyncCommand(Web);
            // Copies the entries present at construction; later changes reach this collection only
            // through Refresh, which updates both.
            Companies = new ObservableRangeCollection<KeyValuePair<string, string>>(App.User.Companies);
        }

        /// <summary>
        /// The inner try turns any request, parse or alert failure into a tracked error plus a
        /// connection alert. The outer finally clears IsBusy on every path, including when Refresh
        /// is the caller.
        /// </summary>
        public async Task GetList()
        {
            try
            {
                string jsonActual;
                try
                {
                    jsonActual = await App.Service.GetRequest($"/document-types/list", null);
                    ResponseWs<ObservableRangeCollection<Category>> response = JsonConvert.DeserializeObject<ResponseWs<ObservableRangeCollection<Category>>>(jsonActual);

                    if (response != null)
                    {
                        if (response.Status.Equals("OK"))
                        {
                            // The rewrite is only queued on the main thread, so it may not have
                            // run when GetList returns. Categories and docs are deleted before the
                            // new categories are added, so nothing from the previous list remains.
                            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                            {
                                App.Database.DeleteAllCategories();
                                App.Database.DeleteAllDocs();
                                App.Database.AddAllCategories(response.Data);
                            });
                        }
                        else if (response.Code == 2)
                        {
                            // Code 2 here only shows the server message; unlike Refresh, it does
                            // not route to login.
                            await Shell.Current.DisplayAlert(Resources.Alert, response.Message, Resources.OK);
                        }
                    }
                }
                catch(Exception e)
                {
                    Crashes.TrackError(e, new Dictionary<string, string>
                    {
                        { "Category", "GetCategoriesError" },

                    });
                    await Shell.Current.DisplayAlert(Resources.Error, Resources.ConnectionError, Resources.OK);                
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Statuses other than OK with a code other than 2 are ignored silently, and exceptions are
        /// tracked without any alert.
        /// </summary>
        async Task Refresh()
        {
            IsBusy = true;
            try
            {
                string jsonActual = await App.Service.GetRequest($"/companies/list", null);
                
                ResponseWs<Dictionary<string, string>> response = JsonConvert.DeserializeObject<ResponseWs<Dictionary<string, string>>>(jsonActual);

                if (response != null)
                {
                    if (response.Status.Equals("OK"))
                    {
                        // Companies are cleared before the null check, so an OK response with null
                        // Data leaves the user with an empty set of companies.
                        App.User.Companies = new Dictionary<string, string>();
                        Companies.Clear();
                        if (response.Data != null)
                        {
                            App.User.Companies = response.Data;
                            Companies.AddRange(response.Data);
                        }
                        // Categories are reloaded only after a successful company refresh; GetList
                        // clears IsBusy before the finally below clears it again.
                        await GetList();
                    }
                    else if (response.Code == 2)
                    {
                        await Shell.Current.DisplayAlert(Resources.Alert, response.Message, Resources.OK);                       
                        // The absolute route "//login" replaces the navigation stack instead of
                        // pushing onto it.
                        await Shell.Current.GoToAsync($"//login");
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Category", "GetUserCompanies" },

                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task Logout()
        {
            try
            {
                await Shell.Current.GoToAsync($"//login");
            }
            catch (Exception e)
            {
                // Navigation failed.
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Category", "Navigation" },
                    { "Route", "login" },
                });
            }
        }
         async Task Settings()
        {
            try
            {
                // Relative route, so the settings page is pushed over the company picker.
                await Shell.Current.GoToAsync($"settings");
            }
            catch (Exception e)
            {
                // Navigation failed.
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Category", "Navigation" },
                    { "Route", "settings" },
                });
            }
        }

        async Task Web()
        {
            try
            {
                await Shell.Current.GoToAsync($"web");
            }
            catch (Exception e)
            {
                // Navigation failed.
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Category", "Navigation" },
                    { "Route", "web" },
                });
            }
        }


    }
}
