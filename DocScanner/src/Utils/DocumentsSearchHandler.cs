/*
 * Shell search handler that matches stored documents by name and opens the preview page for the
 * one chosen. A non-blank query keeps the documents from App.Database whose Name contains it,
 * ignoring case, and a blank query clears the results. Selection waits one second and then
 * navigates on the main thread.
 */
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace DocScanner.Utils
{
    public class DocumentsSearchHandler : SearchHandler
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

            // GetAllDocs runs now, but Where is deferred, so the filtering happens whenever
            // ItemsSource is enumerated.
            var items = App.Database.GetAllDocs().Where(document => document.Name.ToLower().Contains(newValue.ToLower()));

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
                await Shell.Current.GoToAsync($"preview?Id={((Data.Document)item).Id}");
            });
        }
    }
}
