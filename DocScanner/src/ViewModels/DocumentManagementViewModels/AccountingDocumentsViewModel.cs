/*
 * Empty view model; every member comes from BaseViewModel.
 */
using MvvmHelpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.ViewModels.DocumentManagementViewModels
{
    public class AccountingDocumentsViewModel : BaseViewModel
    {
    }
}
