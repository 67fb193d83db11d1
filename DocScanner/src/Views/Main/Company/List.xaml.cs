/*
 * Shows one company's document list for a chosen year. The company and year arrive as Shell query
 * parameters, which are URL-decoded and copied into the page's BindingContext, which must be a
 * DocumentListViewModel. A year picker drives the app-wide filter period and a refresh.
 */
using DocScanner.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
    [QueryProperty(nameof(SelectedYear), nameof(SelectedYear))]
    public partial class List : ContentPage
    {
        private string _selectedyear;
        private DocumentListViewModel _viewModel = new DocumentListViewModel();

        public string SelectedYear
        {
            get => _selectedyear;
            set
            {
                ((DocumentListViewModel)BindingContext).SelectedYear = Uri.UnescapeDataString(value);
                // Keeps the backing field and the picker selection on the same decoded year.
                YearPicker.SelectedItem = _selectedyear = Uri.UnescapeDataString(value);
                OnPropertyChanged(nameof(SelectedYear));
            }
        }

        public string Company
        {
            set
            {
                ((DocumentListViewModel)BindingContext).Company = Uri.UnescapeDataString(value);
                // The title lookup uses the raw, undecoded value as its key.
                Title = App.User.Companies[value];
            }
        }

        public List()
        {
            InitializeComponent();
            SelectedYear = DateTime.Now.Year.ToString();


            YearPicker.ItemsSource = new System.Collections.Generic.List<string>()
            {
                DateTime.Now.AddYears(1).Year.ToString(),
                DateTime.Now.Year.ToString(),
                DateTime.Now.AddYears(-1).Year.ToString(),
                DateTime.Now.AddYears(-2).Year.ToString(),
                DateTime.Now.AddYears(-3).Year.ToString(),
                DateTime.Now.AddYears(-4).Year.ToString(),
                DateTime.Now.AddYears(-5).Year.ToString(),
                DateTime.Now.AddYears(-6).Year.ToString(),
                DateTime.Now.AddYears(-7).Year.ToString(),
                DateTime.Now.AddYears(-8).Year.ToString(),
            };
            // Index 1 is the current year, because the list starts at next year and runs down to
            // eight years ago.
            YearPicker.SelectedIndex = 1;
        }

        private void YearPicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, so the period is cleared rather than
            // indexed.
            App.Filter.Period = YearPicker.SelectedIndex == -1 ? string.Empty : YearPicker.Items[YearPicker.SelectedIndex];
            RefreshView.Command.Execute(_viewModel.RefreshTreeListCommand);
        }
    }
}
