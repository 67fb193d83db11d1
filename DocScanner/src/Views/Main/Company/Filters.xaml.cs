/*
 * Lets the user edit the shared App.Filter for one company through date, year, activity and
 * processed pickers. Navigation sets Company, which fills the pickers, and OnAppearing then
 * selects the values App.Filter holds. Filter_Clicked or Reset_Clicked writes values back to
 * App.Filter and goes back one page. Activities are shown by name but stored in the filter by id,
 * with "-1" meaning no activity.
 */
using DocScanner.Data;
using DocScanner.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [QueryProperty("Company", "Company")]
    [QueryProperty("SelectedYear", "SelectedYear")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Filters : ContentPage
    {
        private string _company;

        public Filters()
        {
            InitializeComponent();
        }

        public string Company
        {
            set
            {
                // The value is unescaped because it arrives as a navigation query parameter.
                _company = Uri.UnescapeDataString(value);
                // Ten years, newest first: next year, this year, then the eight years before it.
                this.Period.ItemsSource = new List<string>
                {
                    {DateTime.Now.AddYears(1).Year.ToString()},
                    {DateTime.Now.Year.ToString()},
                    {DateTime.Now.AddYears(-1).Year.ToString()},
                    {DateTime.Now.AddYears(-2).Year.ToString()},
                    {DateTime.Now.AddYears(-3).Year.ToString()},
                    {DateTime.Now.AddYears(-4).Year.ToString()},
                    {DateTime.Now.AddYears(-5).Year.ToString()},
                    {DateTime.Now.AddYears(-6).Year.ToString()},
                    {DateTime.Now.AddYears(-7).Year.ToString()},
                    {DateTime.Now.AddYears(-8).Year.ToString()}
                };
                this.Activity.ItemsSource = App.User.Activities[_company].Select(a => a.name).ToList();
                this.Processed.ItemsSource = new string[] { DocScanner.Properties.Resources.IncludeProcessed, DocScanner.Properties.Resources.NoIncludeProcessed };
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.From.Date = App.Filter.StartDate;
            this.To.Date = App.Filter.EndDate;
            // FirstOrDefault yields null when the stored period is not in the list, so IndexOf
            // returns -1 and the picker stays empty.
            this.Period.SelectedIndex = this.Period.Items.IndexOf(this.Period.Items.FirstOrDefault(elem => elem.Equals(App.Filter.Period)));
            this.Activity.SelectedIndex = this.Activity.Items.IndexOf(this.Activity.Items.FirstOrDefault(elem =>
            {
                try
                {
                    // First throws when no activity has the stored id, as with "-1". Catching that
                    // makes every item fail the match, so the picker stays unselected.
                    var activity = App.User.Activities[_company].First(a => a.id == App.Filter.Activity);
                    return elem.Equals(activity.name);
                }
                catch (Exception)
                {
                    return false;
                }
            }));
            // Index 0 is the include-processed entry set in the Company setter.
            this.Processed.SelectedIndex = App.Filter.Processed ? 0 : 1;
        }

        private void Filter_Clicked(object sender, EventArgs e)
        {
            App.Filter.StartDate = this.From.Date;
            App.Filter.EndDate = this.To.Date;
            // Any index other than 0, including -1 after a reset, stores false.
            App.Filter.Processed = Processed.SelectedIndex == 0 ? true : false;
            App.Filter.Period = Period.SelectedIndex == -1 ? string.Empty : Period.Items[Period.SelectedIndex];
            // Maps the chosen name back to its id. An unselected picker or a name with no matching
            // activity stores "-1".
            App.Filter.Activity = Activity.SelectedIndex != -1 ? App.User.Activities[_company].FirstOrDefault(pair => pair.name == Activity.Items[Activity.SelectedIndex])?.id ?? "-1" : "-1";
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Shell.Current.GoToAsync("..");
            });
        }

        private void Reset_Clicked(object sender, EventArgs e)
        {
            // The control reset is posted to the main thread. App.Filter is reset below to an
            // empty period, Processed false and activity "-1".
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.From.Date = DateTime.Now.AddMonths(-1);
                this.To.Date = DateTime.Now;
                Activity.SelectedIndex = -1;
                Period.SelectedIndex = -1;
                Processed.SelectedIndex = -1;
            });
            App.Filter.StartDate = this.From.Date;
            App.Filter.EndDate = this.To.Date;
            App.Filter.Period = string.Empty;
            App.Filter.Processed = false;
            App.Filter.Activity = "-1";
            Shell.Current.GoToAsync("..");
        }

        private void Period_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            var p = sender as Picker;
            // Choosing a year keeps the activity list. Clearing the year, as Reset does, empties
            // the activity picker and drops its items.
            if (p != null && p.SelectedIndex != -1)
                return;
            this.Activity.SelectedIndex = -1;
            this.Activity.ItemsSource = null;
        }
    }
}
