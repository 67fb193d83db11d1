using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KairosHRLink : ContentPage
    {
        public KairosHRLink()
        {
            InitializeComponent();
        }
    }
}
