// Stand-in for Telerik UI for Xamarin's tree view ItemText (Telerik.XamarinForms.DataControls), written
// for this repo; not Telerik's code.
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.TreeView
{
    /// <summary>The text of a node in a tree item template: a plain label.</summary>
    public class ItemText : Label
    {
    }
}
