// Stand-in for Telerik UI for Xamarin's ExpandCollapseIndicator (Telerik.XamarinForms.DataControls),
// written for this repo; not Telerik's code.
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.TreeView
{
    /// <summary>
    /// A label in a tree item template that shows the node's state: nothing for a leaf, "…" while
    /// loading, "▾" when expanded and "▸" when collapsed.
    /// </summary>
    public class ExpandCollapseIndicator : Label
    {
        public static readonly BindableProperty IsLoadingProperty = StateProperty(nameof(IsLoading));
        public static readonly BindableProperty IsLoadOnDemandEnabledProperty = StateProperty(nameof(IsLoadOnDemandEnabled));
        public static readonly BindableProperty IsExpandedProperty = StateProperty(nameof(IsExpanded));
        public static readonly BindableProperty IsLeafProperty = StateProperty(nameof(IsLeaf));

        public ExpandCollapseIndicator()
        {
            UpdateText();
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public bool IsLoadOnDemandEnabled
        {
            get => (bool)GetValue(IsLoadOnDemandEnabledProperty);
            set => SetValue(IsLoadOnDemandEnabledProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public bool IsLeaf
        {
            get => (bool)GetValue(IsLeafProperty);
            set => SetValue(IsLeafProperty, value);
        }

        private static BindableProperty StateProperty(string name)
        {
            return BindableProperty.Create(name, typeof(bool), typeof(ExpandCollapseIndicator), false,
                propertyChanged: (b, o, n) => ((ExpandCollapseIndicator)b).UpdateText());
        }

        private void UpdateText()
        {
            Text = IsLoading ? "…" : IsLeaf ? "" : IsExpanded ? "▾" : "▸";
        }
    }
}
