// Stand-in for Telerik UI for Xamarin's RadImageEditorToolbar and its items (Telerik.XamarinForms.ImageEditor),
// written for this repo; not Telerik's code. The items are plain elements; nothing acts on them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Telerik.XamarinForms.ImageEditor
{
    /// <summary>The toolbar of a <see cref="RadImageEditor"/>; its XAML children are its items.</summary>
    [ContentProperty(nameof(Items))]
    public class RadImageEditorToolbar : View
    {
        public static readonly BindableProperty ImageEditorProperty =
            BindableProperty.Create(nameof(ImageEditor), typeof(RadImageEditor), typeof(RadImageEditorToolbar));

        public static readonly BindableProperty AutoGenerateItemsProperty =
            BindableProperty.Create(nameof(AutoGenerateItems), typeof(bool), typeof(RadImageEditorToolbar), true);

        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(RadImageEditorToolbar), default(Thickness));

        public RadImageEditor ImageEditor
        {
            get => (RadImageEditor)GetValue(ImageEditorProperty);
            set => SetValue(ImageEditorProperty, value);
        }

        public bool AutoGenerateItems
        {
            get => (bool)GetValue(AutoGenerateItemsProperty);
            set => SetValue(AutoGenerateItemsProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public IList<ImageEditorToolbarItem> Items { get; } = new ObservableCollection<ImageEditorToolbarItem>();
    }

    /// <summary>Base of the image editor toolbar items.</summary>
    public abstract class ImageEditorToolbarItem : BindableObject
    {
    }

    public class CropToolbarItem : ImageEditorToolbarItem { }

    public class RotateLeftToolbarItem : ImageEditorToolbarItem { }

    public class RotateRightToolbarItem : ImageEditorToolbarItem { }

    public class UndoToolbarItem : ImageEditorToolbarItem { }

    public class ApplyToolbarItem : ImageEditorToolbarItem { }

    public class ContrastToolbarItem : ImageEditorToolbarItem
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }
    }
}
