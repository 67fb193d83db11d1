// Stand-in for Telerik UI for Xamarin's TreeViewDescriptor (Telerik.XamarinForms.DataControls), written
// for this repo; not Telerik's code.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    /// <summary>
    /// Tells a <see cref="RadTreeView"/> how to show items of <see cref="TargetType"/>: the property
    /// giving the node text (DisplayMemberPath), the property holding its children (ItemsSourcePath;
    /// none for a leaf type) and the template of a node.
    /// </summary>
    public class TreeViewDescriptor
    {
        public string DisplayMemberPath { get; set; }

        public string ItemsSourcePath { get; set; }

        public Type TargetType { get; set; }

        public DataTemplate ItemTemplate { get; set; }
    }
}
