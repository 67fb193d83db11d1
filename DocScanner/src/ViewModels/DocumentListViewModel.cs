/*
 * Backs the document tree. GetList fetches document types as Category nodes, shows them in
 * TreeViewList and queues a rewrite of the local category and document tables. Expanding a
 * category lazily fetches its documents for the current Company plus the shared App.Filter text,
 * and tapping a document opens its preview. AddItem opens the add page only once the queued
 * category save has finished, which _categoriesSaved tracks. On each response, Status "OK" applies
 * Data, Code 2 shows the server message and returns to login, and exceptions are tracked and
 * reported as a connection error.
 */
using DocScanner.Data;
using DocScanner.Properties;
using DocScanner.Utils;
using Microsoft.AppCenter.Crashes;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.DataControls.TreeView.Commands;
using Xamarin.Forms;


namespace DocScanner.ViewModels
{
    public class DocumentListViewModel : BaseViewModel
    {
        private ObservableRangeCollection<Category> _source;

        string _pdf;
        /// <summary>
        /// Reset to false at the start of the main-thread action that stores categories and set to
        /// true at its end; AddItem refuses to navigate while it is false.
        /// </summary>
        bool _categoriesSaved;
        bool _PDFindicator;

        string _company;
        string _selectedyear;


        public bool PDFindicator
        {
            get { return _PDFindicator; }
            set { SetProperty(ref _PDFindicator, value); }
        }



        /// <summary>
        /// The extra OnPropertyChanged makes every set raise a notification, even when the value is
        /// unchanged and SetProperty raised nothing.
        /// </summary>
        public string PDF
        {

            get
            {
                return _pdf;
            }
            set
            {
                SetProperty(ref _pdf, value);
                OnPropertyChanged(nameof(PDF));

            }
        }

        /// <summary>
        /// Raises the same double notification as PDF.
        /// </summary>
        public string SelectedYear
        {

            get
            {
                return _selectedyear;
            }
            set
            {
                SetProperty(ref _selectedyear, value);
                OnPropertyChanged(nameof(SelectedYear));

            }
        }

        public ObservableRangeCollection<Category> TreeViewList
        {
            get
            {
                return _source;
            }
            set
            {
                SetProperty(ref _source, value);
            }


        }

        /// <summary>
        /// The company id used by Filter, AddItem and the documents query; it must be a key of
        /// App.User.Companies because the setter reads the title from there.
        /// </summary>
        public string Company
        {
            get
            {
                return _company;
            }
            set
            {
                SetProperty(ref _company, value);
                Title = App.User.Companies[_company];
                IsBusy = true;
            }
        }

        public ICommand ImageEditor { get; set; }
        public ICommand RefreshTreeListCommand { get; }
        public ICommand AddItemCommand { get; }
        public ICommand LoadOnDemandCommand { get; }
        public ICommand FilterCommand { get; }
        public ICommand ItemTapCommand { get; }
        public ICommand GoToAdd { get; }


        public DocumentListViewModel()
        {
            
            TreeViewList = new ObservableRangeCollection<Category>();            
            RefreshTreeListCommand = new AsyncCommand(GetList);
            AddItemCommand = new AsyncCommand(AddItem);
            FilterCommand = new AsyncCommand(Filter);
            ImageEditor = new AsyncCommand<string>(async (Company) => await GoToIe(Company));
            ItemTapCommand = new AsyncCommand<TreeViewItemCommandContext>(OnItemTap);
            // Load on demand runs only when CheckIsLoadOnDemandEnabled accepts the item, that is,
            // for Category nodes.
            LoadOnDemandCommand = new AsyncCommand<object>(LoadOnDemandExecute, CheckIsLoadOnDemandEnabled);
            GoToAdd = new AsyncCommand<string>(async (Company) => await GoToA(Company));
           
            // App.Filter is shared app state interpolated into every documents query, so it is
            // created here if no earlier code has set it.
            if (App.Filter == null)
            {
                App.Filter= new DocScanner.Data.Filter();
            }


        }
        /// <summary>
        /// Uses the command parameter, not the Company property, as the company id.
        /// </summary>
        public async Task GoToIe(string Company)
        {
            string ap_query = $"imageeditor?Company={Company}";
            await Shell.Current.GoToAsync(ap_query);
        }

        public async Task GoToA(string Company)
        {
            string ap_query = $"add?Company={Company}";
            await Shell.Current.GoToAsync(ap_query);
        }

        public async Task GetList()
        {
            try
            {
                string jsonActual = await App.Service.GetRequest($"/document-types/list", null);

                ResponseWs<ObservableRangeCollection<Category>> response = JsonConvert.DeserializeObject<ResponseWs<ObservableRangeCollection<Category>>>(jsonActual);
                if (response != null)
                {
                    if (response.Status.Equals("OK"))
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            _categoriesSaved = false;
                            App.Database.DeleteAllCategories();
                            App.Database.DeleteAllDocs();
                            App.Database.AddAllCategories(response.Data);
                            _categoriesSaved = true;
                        });
                        // The tree is replaced right away, before the queued database writes run,
                        // so the view can show categories that are not stored yet.
                        TreeViewList = response.Data;
                    }
                    else if (response.Code == 2)
                    {
                        await Shell.Current.DisplayAlert(Resources.Alert, response.Message, Resources.OK);
                        await Shell.Current.GoToAsync($"//login");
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
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Casts without a type test, so the parameter has to be a
        /// TreeViewLoadOnDemandCommandContext. Only Category items qualify, so document leaves
        /// never trigger a request.
        /// </summary>
        private bool CheckIsLoadOnDemandEnabled(object p)
        {
            return ((TreeViewLoadOnDemandCommandContext)p).Item is Category;
        }

        private async Task LoadOnDemandExecute(object p)
        {
            TreeViewLoadOnDemandCommandContext context = (TreeViewLoadOnDemandCommandContext)p;

            if (context.Item is Category category)
            {
                try
                {
                    // For Company "7" and category Id 3, the path starts
                    // "/documents/list?Company_id=7&DocType=3", followed directly by whatever text
                    // App.Filter produces.
                    string responseMessage = await App.Service.GetRequest($"/documents/list?Company_id={Company}" +
                        $"&DocType={category.Id.ToString()}{App.Filter}", null);

                    ResponseWs<ObservableRangeCollection<Document>> response = JsonConvert.DeserializeObject<ResponseWs<ObservableRangeCollection<Document>>>(responseMessage);
                    
                    if (response != null)
                    {
                        if (response.Status.Equals("OK"))
                        {
                            // Docs receives the fetched documents for this category, and the same
                            // list is also saved to the local database.
                            category.Docs = response.Data;
                            App.Database.AddAllDocs(response.Data);
                        }
                        else if (response.Code == 2)
                        {
                            await Shell.Current.DisplayAlert(Resources.Alert, response.Message, Resources.OK);
                            await Shell.Current.GoToAsync($"//login");
                        }
                    }
                }
                catch(Exception e)
                {
                    Crashes.TrackError(e, new Dictionary<string, string>
                    {
                        { "Category", "GetCategoryDetailError" },

                    });
                    await Shell.Current.DisplayAlert(Resources.Error, Resources.ConnectionError, Resources.OK);
                }
                finally
                {
                    // Finish runs after success, a non-OK response and failure alike, ending the
                    // tree view's load-on-demand operation for this node.
                    context.Finish();
                }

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
                // Navigation failed.
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Category", "navigation" },

                });
            }

        }

        /// <summary>
        /// Only Document items navigate; null items and categories return early.
        /// </summary>
        private async Task OnItemTap(TreeViewItemCommandContext e)
        {
            if (e.Item == null || e.Item.GetType() == typeof(Category) || !(e.Item is Document item))
            {
                return;
            }

            try
            {
                // For a document with Id 12 the route is "preview?Id=12"; no company is passed.
                await Shell.Current.GoToAsync($"preview?Id={item.Id}");
            }
            catch (Exception ex)
            {
                // Navigation failed.
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Category", "navigation" },

                });
            }
        }

        private async Task AddItem()
        {
            // Blocks the add page until the category save queued by GetList has completed, which
            // also covers the cases where GetList has not run or got a non-OK status.
            if (_categoriesSaved)
            {
                try
                {
                    await Shell.Current.GoToAsync($"add?Company={Company}");
                }
                catch (Exception e)
                {
                    // Navigation failed.
                    Crashes.TrackError(e, new Dictionary<string, string>
                    {
                        { "Category", "navigation" },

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
