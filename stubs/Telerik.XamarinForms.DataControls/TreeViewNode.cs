// Part of the stand-in for Telerik UI for Xamarin's Telerik.XamarinForms.DataControls assembly, written
// for this repo; not Telerik's code. This type exists for the phone host, which shows the tree as text.
namespace Telerik.XamarinForms.DataControls
{
    /// <summary>One visible row of a <see cref="RadTreeView"/>, as it was when the rows were last built.</summary>
    public sealed class TreeViewNode
    {
        internal TreeViewNode(object item, int level, string text, bool isExpanded, bool isLoading, bool isLeaf,
            bool isLoadOnDemandEnabled)
        {
            Item = item;
            Level = level;
            Text = text;
            IsExpanded = isExpanded;
            IsLoading = isLoading;
            IsLeaf = isLeaf;
            IsLoadOnDemandEnabled = isLoadOnDemandEnabled;
        }

        public object Item { get; }

        /// <summary>0 for the ItemsSource items, 1 for their children, and so on.</summary>
        public int Level { get; }

        public string Text { get; }

        public bool IsExpanded { get; }

        public bool IsLoading { get; }

        public bool IsLeaf { get; }

        /// <summary>True while expanding would first run the load-on-demand command.</summary>
        public bool IsLoadOnDemandEnabled { get; }

        public override string ToString() => Text;
    }
}
