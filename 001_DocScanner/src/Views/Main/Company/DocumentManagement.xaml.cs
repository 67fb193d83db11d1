using DocScanner.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty("Company", "Company")]
    [QueryProperty("Index", "Index")]
    public partial class DocumentManagement : ContentPage
    {
        int index;
        /// <summary>
        /// Any index other than 1 is also written to the parent page's TabIndex.
        /// </summary>
        public DocumentManagement(int index)
        {
            InitializeComponent();
            this.index = index;
            if (index != 1)
            { ((Mainpage)Parent).TabIndex = index; }
        }
        /// <summary>
        /// Leaves index at 0 and never changes the parent's TabIndex.
        /// </summary>
        public DocumentManagement()
        {
            InitializeComponent();

        }
    }
}
