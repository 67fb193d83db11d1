// Stand-in for Telerik UI for Xamarin's TreeViewLoadOnDemandCommandContext
// (Telerik.XamarinForms.DataControls), written for this repo; not Telerik's code.
using System;

namespace Telerik.XamarinForms.DataControls.TreeView.Commands
{
    /// <summary>
    /// The parameter of the "LoadChildren"/"LoadOnDemand" command. The node stays in its loading
    /// state until the app calls <see cref="Finish"/>; then it is expanded and shows the item's
    /// children as they are at that moment.
    /// </summary>
    public class TreeViewLoadOnDemandCommandContext
    {
        private Action _finish;

        internal TreeViewLoadOnDemandCommandContext(object item, Action finish)
        {
            Item = item;
            _finish = finish;
        }

        public object Item { get; }

        public void Finish()
        {
            var finish = _finish;
            _finish = null;
            finish?.Invoke();
        }
    }
}
