/*
 * Drives the worker documents tree. GetList downloads the document categories, replaces the local
 * database copy and shows them. Expanding a category fetches that category's documents for the
 * chosen company, with the shared App.Filter appended to the request. Setting Company sets the
 * page title and raises IsBusy, which GetList clears when it finishes. The _categoriesSaved flag
 * links the refresh to AddItem, which opens the add page only after the categories are stored.
 * Server code 2 on either request sends the user back to login.
 */
using DocScanner.Data;
using DocScanner.Properties;
using DocScanner.Utils;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Telerik.XamarinForms.DataControls.TreeView.Commands;
using Xamarin.Forms;

namespace DocScanner.ViewModels
{
    public class WorkerDocManagementViewModel : BaseViewModel
    {
        private ObservableRangeCollection<Category> _source;

        /// <summary>
        /// True only after the last category refresh has fully rewritten the local database. It is
        /// false while a refresh runs, or if a refresh threw midway.
        /// </summary>
        private bool _categoriesSaved;
        
        private string _company;
        
        
        public ObservableRangeCollection<Category> TreeViewList
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        public string Company
        {
            get => _company;
            set
            {
                SetProperty(ref _company, value);
                Title = App.User.Companies[_company];
                IsBusy = true;
            }
        }
        
        public ICommand RefreshTreeListCommand { get; }
        public ICommand AddItemCommand { get; }
        public ICommand LoadOnDemandCommand { get; }
        public ICommand FilterCommand { get; }
        public ICommand ItemTapCommand { get; }

        public WorkerDocManagementViewModel()
        {
            TreeViewList = new ObservableRangeCollection<Category>();
            RefreshTreeListCommand = new AsyncCommand(GetList);
            AddItemCommand = new AsyncCommand(AddItem);
            FilterCommand = new AsyncCommand(Filter);
            ItemTapCommand = new AsyncCommand<TreeViewItemCommandContext>(OnItemTap);
            LoadOnDemandCommand = new AsyncCommand<object>(LoadOnDemandExecute, CheckIsLoadOnDemandEnabled);
            // Each new instance starts with a fresh filter, which later document requests append
            // to their query.
            App.Filter = new Filter();
        }

        public async Task GetList()
        {
            try
            {
                var responseMessage = await App.Service.GetRequest("/worker-documents-types/list");
                var response =
                    JsonConvert.DeserializeObject<ResponseWs<ObservableRangeCollection<Category>>>(responseMessage);
                if (response == null)
                    return;

                if (response.Status.Equals("OK"))
                {
                    // The flag drops before the local rewrite, so a failure in any database call
                    // leaves AddItem refusing. Stored documents are deleted too, and they are
                    // saved again only as categories are expanded.
                    _categoriesSaved = false;
                    App.Database.DeleteAllCategories();
                    App.Database.DeleteAllDocs();
                    App.Database.AddAllCategories(response.Data);
                    _categoriesSaved = true;

                    TreeViewList = response.Data;
                }
                else
                {
                    // Only code 2 gets a reaction, an alert and the login route. Any other failure
                    // code leaves the list unchanged without notice.
                    if (response.Code == 2)
                    {
                        await Shell.Current.DisplayAlert(Resources.Alert, response.Message, Resources.OK);
                        await Shell.Current.GoToAsync("//login");
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Category", "GetCategoriesError"}
                });
                await Shell.Current.DisplayAlert(Resources.Error, Resources.ConnectionError, Resources.OK);
            }
            finally
            {
                // Clears the busy state on every path, including a null response.
                IsBusy = false;
            }
        }
        private bool CheckIsLoadOnDemandEnabled(object p)
        {
            // Only category nodes load children. The cast assumes that the parameter is a
            // load-on-demand context.
            return ((TreeViewLoadOnDemandCommandContext) p).Item is Category;
        }

        private async Task LoadOnDemandExecute(object p)
        {
            var context = (TreeViewLoadOnDemandCommandContext) p;

            if (!(context.Item is Category category))
                return;

            try
            {
                // Example: Company 12 and category Id 5 request
                // /worker-documents/list?Company_id=12&DocType=5, followed by whatever text
                // App.Filter converts to.
                var responseMessage = await App.Service.GetRequest($"/worker-documents/list?Company_id={Company}" +
                                                                   $"&DocType={category.Id.ToString()}{App.Filter}");
                var response =
                    JsonConvert.DeserializeObject<ResponseWs<ObservableRangeCollection<Document>>>(responseMessage);
                if (response == null)
                    return;

                if (response.Status.Equals("OK"))
                {
                    // The fetched documents replace the category's children and are also saved
                    // locally.
                    category.Docs = response.Data;
                    App.Database.AddAllDocs(response.Data);
                }
                else
                {
                    if (response.Code == 2)
                    {
                        await Shell.Current.DisplayAlert(Resources.Alert, response.Message, Resources.OK);
                        await Shell.Current.GoToAsync("//login");
                    }
                }
            }
            catch (Exception e)
            {
                // Failures here are only tracked; unlike in GetList, no alert is shown.
                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Category", "GetCategoryDetailError"}
                });
            }
            finally
            {
                // Finish runs on every path inside the try, so the tree is told that the load has
                // ended even after an error or a null response.
                context.Finish();
            }
        }
        private async Task Filter()
        {
            try
            {
                await Shell.Current.GoToAsync($"filter?Company={Company}");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Category", "navigation"}
                });
            }
        }   
        
        private async Task OnItemTap(TreeViewItemCommandContext e)
        {
            // Only Document items open a preview; category nodes and anything else are ignored.
            if (e.Item == null || e.Item.GetType() == typeof(Category) || !(e.Item is Document doc))
                return;

            try
            {
                await Shell.Current.GoToAsync($"preview?Id={doc.Id}");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Category", "navigation"}
                });
            }
        }

        private async Task AddItem()
        {
            // Blocks the add page until GetList has stored the categories, and shows
            // CategoriesNotLoaded instead.
            if (_categoriesSaved)
            {
                try
                {
                    await Shell.Current.GoToAsync($"add?Company={Company}");
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"Category", "navigation"}
                    });
                }
            }
            else
            {
                await Shell.Current.DisplayAlert(Resources.Alert, Resources.CategoriesNotLoaded, Resources.OK);
            }

        }
    }
}
