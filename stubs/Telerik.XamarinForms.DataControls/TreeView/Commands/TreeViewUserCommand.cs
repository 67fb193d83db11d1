// Stand-in for Telerik UI for Xamarin's TreeViewUserCommand (Telerik.XamarinForms.DataControls), written
// for this repo; not Telerik's code.
using System.Windows.Input;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.TreeView.Commands
{
    /// <summary>
    /// A command the page hands to a <see cref="RadTreeView"/>. Id names the tree action it answers:
    /// "LoadChildren"/"LoadOnDemand" (expanding a node whose children are not loaded) or
    /// "ItemTap"/"Tap" (tapping a node). The tree gives it its own BindingContext.
    /// </summary>
    public class TreeViewUserCommand : BindableObject
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TreeViewUserCommand));

        public string Id { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>False (the default): the tree's own action (expand/collapse on tap) runs too.</summary>
        public bool SuppressDefaultCommand { get; set; }
    }
}
