/*
 * Shell search handler that filters the signed-in user's companies by display name and navigates
 * to the main page for the company picked. A non-blank query keeps the App.User.Companies entries
 * whose value contains it, ignoring case. A blank query clears the results. Results are assigned
 * on the main thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace DocScanner.Utils
{
    public class CompaniesSearchHandler : SearchHandler
    {
        protected override void OnQueryChanged(string oldValue, string newValue)
        {
            base.OnQueryChanged(oldValue, newValue);

            if (string.IsNullOrWhiteSpace(newValue))
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ItemsSource = null;
                });

                return;
            }

            var items = App.User.Companies.Where(company => company.Value.ToLower().Contains(newValue.ToLower())).ToDictionary(x => x.Key, x => x.Value);

            MainThread.BeginInvokeOnMainThread(() =>
            {
                ItemsSource = items;
            });
        }

        protected async override void OnItemSelected(object item)
        {
            base.OnItemSelected(item);

            await Task.Delay(1000);

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Items are company key/value pairs, so the key rather than the display name goes
                // into the Company route parameter, alongside the user's Rol.
                var key = ((System.Collections.Generic.KeyValuePair<string, string>)item).Key;

                await Shell.Current.GoToAsync($"mainpage?Company={key}&Rol={App.User.Rol}");
            });
        }
    }
}
