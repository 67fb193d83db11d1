// Stand-in for Telerik UI for Xamarin's LevelToMarginConverter (Telerik.XamarinForms.DataControls),
// written for this repo; not Telerik's code.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.TreeView
{
    /// <summary>Turns a node's level (0 for top-level nodes) into a left indent.</summary>
    public class LevelToMarginConverter : IValueConverter
    {
        private const double IndentPerLevel = 20;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int level ? new Thickness(level * IndentPerLevel, 0, 0, 0) : new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("LevelToMarginConverter only converts one way.");
        }
    }
}
