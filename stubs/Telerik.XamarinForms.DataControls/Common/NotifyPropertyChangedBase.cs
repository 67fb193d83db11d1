// Stand-in for Telerik UI for Xamarin's Telerik.XamarinForms.Common.NotifyPropertyChangedBase, written
// for this repo (it sits in the Telerik.XamarinForms.DataControls stand-in); not Telerik's code.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telerik.XamarinForms.Common
{
    /// <summary>Base for model classes that tell bindings about property changes.</summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
