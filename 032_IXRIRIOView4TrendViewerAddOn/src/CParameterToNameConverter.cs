/*
 * Two one-way WPF converters that turn a tree item into display text: the first gives its name,
 * the second its shortName, or its name when shortName is null or empty. Any value that is not an
 * ITreeItem, including null, yields Binding.DoNothing, so the bound target keeps its current value
 * instead of being cleared. ConvertBack throws in both.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>A parameter to its name (the curve's name).</summary>
    internal class CParameterToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ITreeItem item = value as ITreeItem;
            return item == null ? Binding.DoNothing : item.name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>A parameter to its short name, or its name where it has none.</summary>
    internal class CParameterToShortNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ITreeItem item = value as ITreeItem;
            if (item == null)
                return Binding.DoNothing;
            return string.IsNullOrEmpty(item.shortName) ? item.name : item.shortName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
