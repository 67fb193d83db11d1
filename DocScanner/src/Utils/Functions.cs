/*
 * Sets the notification tags for a company and the current user, then has the platform hub update
 * them.
 */
using Xamarin.Forms;

namespace DocScanner.Utils
{
    public class Functions
    { 
        public static void RegisterForNotifications(string company)
        {
            // For company "7" and user Id 12 this gives default, company7, user12_7.
            Constants.Tags = new string[] { "default", "company" + company, "user" + App.User.Id.ToString() + "_" + company };

            INotificationHub hub = DependencyService.Get<INotificationHub>();
            
            hub.UpdateTags();
        }
    }
}
