using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every "//login" is a logout: the token, the cached data and the user are cleared.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.Service.Clear();
            App.Database.Clear();
            App.User = null;
            // Shell keeps the main tab's page stack: the next login starts at the company selector.
            Shell.Current.Items.First(item => item.Route == "main").CurrentItem.Navigation.PopToRootAsync(false);
        }
    }
}
