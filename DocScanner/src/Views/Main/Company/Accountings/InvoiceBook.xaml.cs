/*
 * Page reached through Shell navigation that takes a Company query value, passes it unescaped to
 * its view model and sets its title from App.User.Companies.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company.Accountings
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  [QueryProperty(nameof(Company), nameof(Company))]
  public partial class InvoiceBook : ContentPage
  {
    public string Company
    {
      // Shell assigns this from the query string, and BindingContext must already hold an
      // InvoiceBookViewModel for the cast to succeed.
      set
      {
        (BindingContext as ViewModels.AccountingViewModels.InvoiceBookViewModel).Company = Uri.UnescapeDataString(value);
        Title = App.User.Companies[value];
      }
    }
    public InvoiceBook()
    {
      InitializeComponent();
    }
  }
}
