// Stand-in for Xamarin.Android's Android.Runtime.ResourceIdManager: there is no Android
// resource table here, so there are no id values to update.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
