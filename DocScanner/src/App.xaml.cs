using DocScanner.Data;
using DocScanner.Utils;
using DocScanner.Views;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>The signed-in user; null until login and again after logout.</summary>
        public static User User { get; set; }
        public static RestService Service { get; set; }
        public static SqLiteDatabase Database { get; set; }
        public static Filter Filter { get; set; }

        public App()
        {
            InitializeComponent();

            Service = new RestService();
            Database = new SqLiteDatabase();
            Filter = new Filter();

            MainPage = new AppShell();
        }

        protected override void OnStart()
        {
            Connectivity.ConnectivityChanged += ConnectivityStatus.NotifyOnConnectivityChanges;
            Analytics.SetEnabledAsync(Preferences.Get("stats", true));
        }
    }
}
