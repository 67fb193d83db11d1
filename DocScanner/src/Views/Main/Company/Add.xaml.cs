/*
 * Shell page code-behind that collects upload details for stored PDF archives and posts them as
 * form fields to the server's document upload endpoint. When the Company query value arrives, the
 * setter fills the year picker and starts two unawaited requests: one refreshes the local category
 * table and the other loads cost centres. The constructor separately reads upload-able categories
 * from the local database and blocks on a ticket-type request. Picker choices drive visibility:
 * the document type decides whether expense type and cost centre are shown, and the year decides
 * which activities a freelance company can pick. Whether the stored archive with id 1 exists
 * decides if the view and send buttons stay visible, and the send handler validates the pickers
 * before Send uploads what sql.GetPDF() returns.
 */
using DocScanner.Utils;
using MvvmHelpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocScanner.Data;
using System.Threading.Tasks;
using DocScanner.ViewModels;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Telerik.XamarinForms.ImageEditor;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.PdfViewer;
using Telerik.XamarinForms.PdfViewer.Annotations;
using Telerik.Windows.Documents.Fixed.Model.Actions;

namespace DocScanner.Views.Main.Company
{
    [QueryProperty(nameof(Company), nameof(Company))]
    [QueryProperty(nameof(PdfId), nameof(PdfId))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Add
    {

        /// <summary>
        /// Local store used by every archive lookup on this page; each handler queries it again
        /// instead of caching the result.
        /// </summary>
        SqLiteDatabase sql = new SqLiteDatabase();
        /// <summary>
        /// Receives the resolved file name from the PdfId setter.
        /// </summary>
        public DocumentListViewModel _documentListViewModel = new DocumentListViewModel();
        private List<Archive> _pdf;
        private FileType _fileType = FileType.None;
        private IEnumerable<Category> _categories;
        private string _company;

        /// <summary>
        /// Static, so the value is shared by all instances of this page and survives after a page
        /// is closed.
        /// </summary>
        public static string _pdfid = null;
        /// <summary>
        /// A field initializer, so it copies the static value once at construction and does not
        /// follow later PdfId changes.
        /// </summary>
        public string PDF = _pdfid;
        public string PdfId
        {
            get => _pdfid;
            set
            {
                // A null query value is ignored, which leaves the previous shared value in place.
                if (value != null)
                {
                    _pdfid = Uri.UnescapeDataString(value);
                    // Only numeric values are looked up as archive ids; a non-numeric value is
                    // just stored.
                    if (int.TryParse(_pdfid, out int id))
                    {
                        _tempPdf = sql.GetPDFById(id);
                        if (_tempPdf?.FileName != null)
                        {
                            // Assigning PdfId inside the posted action runs this setter again with
                            // the file name, which then becomes _pdfid and is copied to the view
                            // model. Example: query "7" finds archive 7 with FileName "a.pdf", so
                            // _pdfid ends up as "a.pdf".
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                PdfId = _tempPdf.FileName;
                                _documentListViewModel.PDF = _pdfid; 
                                isPDF = true;
                                ViewPDF.IsVisible = false;
                            });
                                                         
                          
                           
                        }
                        else
                        {
                            // Runs when the numeric id has no archive or the archive has no file
                            // name.
                            ViewPDF.IsVisible = false;
                        }


                       
                    }
                }
            }
        }
        private Archive _tempPdf;
        /// <summary>
        /// Maps ticket type ids to display names; Send turns the chosen display name back into its
        /// key.
        /// </summary>
        private Dictionary<int, string> _ticketType;
        public string Company
        {
            get => _company;
            set
            {
                // Shell applies the query again when the page shows after "..": fill the pickers once.
                if (_company == Uri.UnescapeDataString(value)) return;
                _company = Uri.UnescapeDataString(value);
                // Ten year strings, newest first. For a current year Y the items are Y+1, Y, Y-1
                // and so on down to Y-8.
                YearPicker.ItemsSource = new List<String>() { DateTime.Now.AddYears(1).Year.ToString(), DateTime.Now.Year.ToString(), DateTime.Now.AddYears(-1).Year.ToString(), DateTime.Now.AddYears(-2).Year.ToString(), DateTime.Now.AddYears(-3).Year.ToString(), DateTime.Now.AddYears(-4).Year.ToString(), DateTime.Now.AddYears(-5).Year.ToString(), DateTime.Now.AddYears(-6).Year.ToString(), DateTime.Now.AddYears(-7).Year.ToString(), DateTime.Now.AddYears(-8).Year.ToString() };
                var period = DocScanner.App.Filter.Period;
                // Preselects the app-wide filter period, which has to equal one of these year
                // strings to match an item.
                YearPicker.SelectedItem = period;
                // Neither call is awaited, so the setter returns while both requests run; their
                // results reach the UI later through main-thread posts.
                GetList();
                GetCostCentres();
            }
        }
        /// <summary>
        /// Chains to the main constructor without a company, so Company is only filled later
        /// through its query property.
        /// </summary>
        public Add() : this(null)
        {
        }

        public Add(string company)
        {

            InitializeComponent();

            // With a company given, the setter fills the pickers and starts its requests before
            // the categories below are read.
            if (company != null)
            {
                Company = company;
            }
            // The stored archive with id 1 counts as a pending PDF here; if it exists, the view
            // and send controls are shown.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _tempPdf = sql.GetPDFById(1);
                if (_tempPdf != null)
                {

                    ViewPDF.IsVisible = true;
                    PDFIndicator.IsVisible = true;
                    AttachAndSend.IsVisible = true;
                }
            });


            _categories = App.Database.ListAllCategories();
            // Only categories with CanUpload are offered. The picker holds translations, so
            // handlers map a choice back to a category by its first matching Translation.
            TypePicker.ItemsSource = _categories.Where(x => x.CanUpload).Select(category => category.Translation).ToList();
            // Blocks the constructor until the ticket-type request finishes. Task.Run keeps the
            // awaits off the blocked UI thread, and the picker items that request posts to the
            // main thread are added only after the constructor returns.
            Task.Run(GetTicketTypes).Wait();
            // Attached after ItemsSource is set, so filling the picker does not raise this
            // handler.
            TypePicker.SelectedIndexChanged += TypePicker_OnSelectedIndexChanged;
            _images = new List<Stream>();
        }




        /// <summary>
        /// Refreshes the local category table from the server. Failures show an alert, and IsBusy
        /// is cleared in every case.
        /// </summary>
        public async Task GetList()
        {

            try
            {
                var response = await App.Service.GetRequest($"/document-types/list");
                var list = JsonConvert.DeserializeObject<ResponseWs<ObservableRangeCollection<Category>>>(response);
                // Deserializing an empty or "null" body gives null, and then nothing is changed.
                if (list == null)
                {               
                    return;
                }

                if (list.Status.Equals("OK"))
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Replaces the stored categories and deletes stored docs on the main
                        // thread; the _categories list this page already read is not reloaded.
                        App.Database.DeleteAllCategories();
                        App.Database.DeleteAllDocs();
                        App.Database.AddAllCategories(list.Data);
                    });
                }
                else
                {
                    // Code 2 only shows the message here, while GetTicketTypes and Send also
                    // navigate to login for it.
                    if (list.Code == 2)
                    {
                       await Shell.Current.DisplayAlert(Properties.Resources.Alert, list.Message, Properties.Resources.OK);  
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "Category", "GetCategoriesError" } });
               await Shell.Current.DisplayAlert(Properties.Resources.Error, Properties.Resources.ConnectionError, Properties.Resources.OK);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shows or hides the expense type and cost centre pickers based on the name of the chosen
        /// category.
        /// </summary>
        private void TypePicker_OnSelectedIndexChanged(object sender, EventArgs args)
        {
            var categorySelected = _categories.First(category => category.Translation == TypePicker.Items[TypePicker.SelectedIndex]);
            // Regex.Escape on a literal makes this a case-insensitive substring test. "Ticket" is
            // tested first, so a name containing both words takes this branch.
            if (Regex.IsMatch(categorySelected.Name, Regex.Escape("Ticket"), RegexOptions.IgnoreCase))
            { 
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ExpenseType.IsVisible = ExpenseTypeTitle.IsVisible = true;
                    // The cost centre picker appears only if centres are already loaded; if
                    // GetCostCentres is still running, it stays hidden until the type changes
                    // again.
                    if (_costCentre != null && _costCentre.Count > 0)
                    {
                        CostCenter.IsVisible = CostCenterTitle.IsVisible = true;
                    }
                });
     
            }
            else if (Regex.IsMatch(categorySelected.Name, Regex.Escape("Invoice"), RegexOptions.IgnoreCase))
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Hidden without clearing its selection; Send checks IsVisible, so a hidden
                    // expense type is sent as "-1".
                    ExpenseType.IsVisible = ExpenseTypeTitle.IsVisible = false;
                    if (_costCentre != null && _costCentre.Count > 0)
                    {
                        CostCenter.IsVisible = CostCenterTitle.IsVisible = true;
                    }
                });
               
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ExpenseType.IsVisible = ExpenseTypeTitle.IsVisible = false;
                    CostCenter.IsVisible = CostCenterTitle.IsVisible = false;
                    // Clears the expense choice so it does not carry over when a ticket type is
                    // picked again.
                    ExpenseType.SelectedIndex = -1;
                });
               
            }
        }

        /// <summary>
        /// Loads the ticket type map and adds its names to the expense type picker. A non-OK status
        /// shows the server message.
        /// </summary>
        private async Task GetTicketTypes()
        {
            try
            {
                // Uses the signed-in user's company id, not this page's Company value.
                var response = await App.Service.GetRequest($"/documents/categories?DocType=tickets&Company_id={App.User.CompanyId}");
                var jObject = JsonConvert.DeserializeObject<ResponseWs<Dictionary<int, string>>>(response);
                if (jObject == null)
                    return;

                if (jObject.Status.Equals("OK"))
                {
                    _ticketType = jObject.Data;
                    // Each name is posted separately, and the picker order follows the
                    // dictionary's enumeration order.
                    foreach (var type in _ticketType)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            ExpenseType.Items.Add(type.Value);
                        });
                        
                    }
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(Properties.Resources.Error, jObject.Message, Properties.Resources.OK);
                    });
                    
                    
                    // After the message is posted, code 2 also sends the app to the login route.
                    if (jObject.Code == 2)
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Shell.Current.GoToAsync("//login");
                        });   
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "Category", "ObtainTicketTypeError" } });
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(Properties.Resources.Error, Properties.Resources.ConnectionError, Properties.Resources.OK);
                });
            }
        }

        /// <summary>
        /// JSON shape of one cost centre. The picker shows CostCentreDescription, and Send posts
        /// Id.
        /// </summary>
        public class CostCentreData
        {
            [JsonProperty("company_id")]
            public string CompanyId { get; set; }
            [JsonProperty("cost_center_id")]
            public string CostCentreId { get; set; }
            [JsonProperty("cost_center_description")]
            public string CostCentreDescription { get; set; }
            [JsonProperty("obsolete")]
            public int Obsolete { get; set; }
            [JsonProperty("level_1")]  
            public string Level1 { get; set; }
            [JsonProperty("level_2")]
            public string Level2 { get; set; }
            [JsonProperty("level_3")]
            public string Level3 { get; set; }
            [JsonProperty("level_4")]
            public string Level4 { get; set; }
            [JsonProperty("id")]
            public int Id { get; set; }
        }
        private List<CostCentreData> _costCentre;
        private List<FileResult> _documents;
        private List<Stream> _images;
        private Stream _originalImage;
        public bool isPDF = false;
        private Archive pdfaux;

        /// <summary>
        /// Loads cost centres for this page's company into _costCentre and the cost centre picker.
        /// </summary>
        private async Task GetCostCentres()
        {
            try
            {
                var response = await App.Service.GetRequest($"/documents/costCenters?Company_id={Company}");
                var jObject = JsonConvert.DeserializeObject<ResponseWs<List<CostCentreData>>>(response);
                if (jObject == null)
                    return;

                if (jObject.Status.Equals("OK"))
                {
                    // Stored before the picker items are posted, in the same order, so a picker
                    // index points at the same centre in this list; Send relies on this.
                    _costCentre = jObject.Data;
                    foreach (var centre in jObject.Data)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                CostCenter.Items.Add(centre.CostCentreDescription);
                            });
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only logged. No alert is shown, the list stays null and the cost
                // centre picker stays hidden.
                Crashes.TrackError(e, new Dictionary<string, string> { { "Category", "ObtainCostCentreError" } });
            }
        }

        /// <summary>
        /// Send button handler: checks that the archive with id 1 exists, then validates the
        /// pickers before starting the upload.
        /// </summary>
        private void Button_OnClicked(object sender, EventArgs e)
        {

            pdfaux = sql.GetPDFById(1);

            if (pdfaux == null)
            {
                // The alert is not awaited; the three controls are hidden at once.
                DisplayAlert(DocScanner.Properties.Resources.Alert, DocScanner.Properties.Resources.NoPDF, DocScanner.Properties.Resources.OK);
                ViewPDF.IsVisible = false;
                PDFIndicator.IsVisible = false;
                AttachAndSend.IsVisible = false;
                
            }
            else
            {
                // Checks run in order and the first failure shows its error and stops. Activity
                // and expense type are checked only when visible, and cost centre is never
                // required.
                if (TypePicker.SelectedIndex == -1)
                {
                    Shell.Current.DisplayAlert(Properties.Resources.Error,
                        Properties.Resources.CategoryNotSelected, Properties.Resources.OK);
                    return;
                }

                if (YearPicker.SelectedIndex == -1)
                {
                    Shell.Current.DisplayAlert(Properties.Resources.Error,
                        Properties.Resources.YearNotSelected, Properties.Resources.OK);
                    return;
                }

                if (ActivityPicker.IsVisible && ActivityPicker.SelectedIndex == -1)
                {
                    Shell.Current.DisplayAlert(Properties.Resources.Error,
                        Properties.Resources.ActivityNotSelected, Properties.Resources.OK);
                    return;
                }

                if (ExpenseType.IsVisible && ExpenseType.SelectedIndex == -1)
                {
                    Shell.Current.DisplayAlert(Properties.Resources.Error,
                        Properties.Resources.ExpenseTypeNotSelected, Properties.Resources.OK);
                    return;
                }

                // Disabling the button stops repeated sends until Send re-enables it.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    AttachAndSend.IsEnabled = false;
                    ActivityIndicator.IsRunning = true;
                    ActivityIndicator.Focus();
                });

                // Not awaited. Send catches its own exceptions and restores the button on both
                // success and failure.
                Send();
            }


        }



        /// <summary>
        /// Builds the form fields, uploads the stored archives, reports the result and, after an OK
        /// reply, clears the local PDFs.
        /// </summary>
        private async Task Send()
        {
            try
            {
             
                // "-1" marks a hidden expense type or a cost centre that is hidden or unselected.
                // If the chosen expense name is not in _ticketType, FirstOrDefault yields the
                // default pair and "0" is sent.
                var pars = new Dictionary<string, string>()
                {
                    { "Companyid", _company },
                    { "OCR", "0" },
                    { "DocType", _categories.First(category => category.Translation == TypePicker.Items[TypePicker.SelectedIndex]).Id.ToString() },
                    { "Year", YearPicker.Items[YearPicker.SelectedIndex] },
                    { "Categoryid", ExpenseType.IsVisible ? _ticketType.FirstOrDefault(x => x.Value == ExpenseType.Items[ExpenseType.SelectedIndex]).Key.ToString() : "-1" },
                    { "CostCenter", CostCenter.IsVisible && CostCenter.SelectedIndex >= 0 ? _costCentre[CostCenter.SelectedIndex].Id.ToString() : "-1" }
                };
                // Activity_id stays empty unless the year text is set, the user has activities for
                // this company and the selected name exists among them. The match is by name only,
                // so the first activity with that name, from any year, supplies the id.
                if (string.IsNullOrWhiteSpace(YearPicker.Items[YearPicker.SelectedIndex]) || !App.User.Activities.ContainsKey(_company) || ActivityPicker.SelectedIndex == -1 || !App.User.Activities[_company].Any(a => a.name == ActivityPicker.Items[ActivityPicker.SelectedIndex]))
                {
                    pars.Add("Activity_id", "");
                }
                else
                {
                    pars.Add("Activity_id", App.User.Activities[_company].FirstOrDefault(x => x.name == ActivityPicker.Items[ActivityPicker.SelectedIndex]).id);
                }

                _pdf = new List<Archive>();
                // The empty list built just above is replaced by the stored archives, and that
                // array is what gets uploaded.
                _pdf = sql.GetPDF();

                var json = await App.Service.FileUploader(pars, _pdf.ToArray(), "/documents/upload");

                // The UI is restored as soon as the upload returns, before parsing, so an early
                // return on a null reply still leaves the button usable.
                MainThread.BeginInvokeOnMainThread(() =>
                    {
                        
                        AttachAndSend.IsEnabled = true;
                        ActivityIndicator.Unfocus();
                        ActivityIndicator.IsRunning = false;
                    }
                );
                try
                {
                    
                    var jObject = JsonConvert.DeserializeObject<ResponseWs<string>>(json);
                    if (jObject == null)
                        return;

                    if (jObject.Status.Equals("OK"))
                    {
                        // The cleanup inside runs only after the user dismisses the success alert,
                        // while the analytics event below is logged right away.
                        MainThread.BeginInvokeOnMainThread(async () =>
                            {                     
                                await DisplayAlert(Properties.Resources.Correct, jObject.Message, Properties.Resources.OK);
                                _pdf = null;
                                PDFIndicator.IsVisible = false;
                                // Stored PDFs are deleted only after the server answers OK; on any
                                // failure they stay for another attempt.
                                sql.DeleteAllPDFs();
                           
                                AttachAndSend.IsVisible = false;
                                ViewPDF.IsVisible = false;
                            }

                           
                        );
                      
                        Analytics.TrackEvent("Add", new Dictionary<string, string>
                        {
                            {"Result", "Correct"}
                        });
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert(Properties.Resources.Error, jObject.Message, Properties.Resources.OK);
                            }
                        );
                        
                        // Code 2 leads to the login route after the error message is posted.
                        if (jObject.Code == 2)
                        {
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await Shell.Current.GoToAsync("//login");
                            });
                        }

                        Analytics.TrackEvent("Add", new Dictionary<string, string>
                        {
                            {"Result", "Fail - ko"}
                        });
                    }
                }
                catch (Exception e)
                {
                    // Handles failures while parsing or handling the reply, after the upload
                    // itself has completed.
                    Crashes.TrackError(e);
                    await Shell.Current.DisplayAlert(Properties.Resources.Error, Properties.Resources.IncompleteResponse, Properties.Resources.OK);
                    Analytics.TrackEvent("Add", new Dictionary<string, string>
                    {
                        {"Result", "Fail - exception"}
                    });
                }
            }
            catch (Exception e)
            {
                // Handles failures while building the fields or uploading: the UI is restored and
                // the event is logged, with no alert shown.
                Crashes.TrackError(e, new Dictionary<string, string> {{"Category", "SendDocs"}});

                MainThread.BeginInvokeOnMainThread(() =>
                    {
                        AttachAndSend.IsEnabled = true;
                        ActivityIndicator.Unfocus();
                        ActivityIndicator.IsRunning = false;
                    }
                );

                Analytics.TrackEvent("Add", new Dictionary<string, string>
                {
                    {"Result", "Fail - Request creation"}
                });
            }
        }

        /// <summary>
        /// Fills the activity picker for the selected year when the user is freelance for this
        /// company.
        /// </summary>
        private void YearPicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // An empty selection falls back to the app-wide filter period.
                if (YearPicker.SelectedItem == null)
                {
                    YearPicker.SelectedItem = DocScanner.App.Filter.Period;
                    
                }

                string selected = YearPicker.SelectedItem.ToString();

                var company = Company;
                // Activities are offered only when the user is marked freelance for this company
                // and has activities recorded for it.
                if (App.User.Freelance.ContainsKey(company) && App.User.Freelance[company] &&
                    App.User.Activities.ContainsKey(company))
                {



                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Lists the names of activities whose year string equals the selected
                        // year.
                        ActivityPicker.ItemsSource =
                                            App.User.Activities[company].Where(a => a.year == selected)
                                                .Select(a => a.name).ToArray();
                       


                        ActivityPickerLabel.IsVisible = ActivityPicker.IsVisible = true;
                        if (App.User.Activities[company].Count(i => i.year == selected) == 1)
                        {

                            ActivityPicker.SelectedIndex = 1;
                        }
                        // With no activities for that year the picker is hidden again, so the send
                        // handler skips the activity check.
                        if (App.User.Activities[company].Where(i => i.year == selected).Count() == 0)
                        {

                            ActivityPickerLabel.IsVisible = ActivityPicker.IsVisible = false;
                        }

                        

                    });

                }
                else
                {

                    // Hidden for non-freelance companies, which also removes the activity check
                    // from the send handler.
                    ActivityPickerLabel.IsVisible = ActivityPicker.IsVisible = false;

                }


            }
            catch (Exception)
            {

                throw;
            }


        }

        /// <summary>
        /// Asks before opening web links tapped inside the PDF viewer.
        /// </summary>
        private void LinkTapped(object sender, LinkAnnotationTappedEventArgs e)
        {
            var action = e.LinkAnnotation.Action;
            // Only URI actions are intercepted; other link actions stay unhandled, so the viewer
            // deals with them itself.
            if (!(action is UriAction uriAction))
            {
                return;
            }

            // Marked handled before asking, so the viewer does not follow the link on its own.
            e.Handled = true;

            // The continuation may run off the UI thread, so the launch is posted back to it, and
            // it happens only if the alert completed and the accept button was chosen.
            Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.FollowLink, Properties.Resources.OK, Properties.Resources.No).ContinueWith(t =>
            {
                if (t.Status == TaskStatus.RanToCompletion && t.Result)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Launcher.TryOpenAsync(uriAction.Uri);
                    });
                }
            });
        }

        /// <summary>
        /// Opens the preview route for the archive with id 1 if it exists; otherwise it hides the
        /// PDF controls.
        /// </summary>
        private void ViewPDF_OnClicked(object sender, EventArgs e)
        {
            pdfaux = sql.GetPDFById(1);

            if (pdfaux == null)
            {
                DisplayAlert(DocScanner.Properties.Resources.Alert, DocScanner.Properties.Resources.NoPDF, DocScanner.Properties.Resources.OK);
                ViewPDF.IsVisible = false;
                PDFIndicator.IsVisible = false;
                AttachAndSend.IsVisible = false;

            }
            else
            {
                try
                {

                    // GoToAsync is not awaited, so this catch sees only exceptions thrown before
                    // the task is returned.
                    Shell.Current.GoToAsync("previewPDF?Id=" + 1);
                    PDFIndicator.IsVisible = true;
                    AttachAndSend.IsVisible = true;
                }
                catch (Exception ex)
                {

                    Crashes.TrackError(ex, new Dictionary<string, string> { { "Category", "navigation" } });
                }
            }

        }

        /// <summary>
        /// Shows the controls without checking storage; the view and send handlers look up the
        /// archive again and hide them if it is missing.
        /// </summary>
        private void ButtonAdd_OnClicked(object sender, EventArgs e)
        { 
            ViewPDF.IsVisible = true; 
            AttachAndSend.IsVisible = true;
        }
    }
}
