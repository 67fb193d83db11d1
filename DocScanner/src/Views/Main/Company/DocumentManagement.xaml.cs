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
        /// Any index other than 1 is also written to the parent page's TabIndex once the page is
        /// added to it.
        /// </summary>
        public DocumentManagement(int index)
        {
            InitializeComponent();
            this.index = index;
            if (index != 1)
            { PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Parent) && Parent is Mainpage mainpage) mainpage.TabIndex = index; }; }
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
