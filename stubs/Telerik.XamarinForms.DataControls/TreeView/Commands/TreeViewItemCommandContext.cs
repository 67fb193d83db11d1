// Stand-in for Telerik UI for Xamarin's TreeViewItemCommandContext (Telerik.XamarinForms.DataControls),
// written for this repo; not Telerik's code.
namespace Telerik.XamarinForms.DataControls.TreeView.Commands
{
    /// <summary>The parameter of the "ItemTap"/"Tap" command: the tapped data item.</summary>
    public class TreeViewItemCommandContext
    {
        internal TreeViewItemCommandContext(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}
