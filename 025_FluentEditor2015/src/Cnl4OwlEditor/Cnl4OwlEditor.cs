/*
 * WPF value converters that turn a taxonomy node into a font weight or a brush, and a bool into a
 * visibility. Each is exposed through a static Instance, so bindings can share one object.
 * HeaderToFontStyle picks its result by the requested target type, so the same converter serves
 * both a FontWeight binding and a Brush binding; any other target type gets null. Both converters
 * are one-way, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using CNL.NET;

namespace Cnl4OwlEditor
{
    public class HeaderToFontStyle : IValueConverter
    {
        public static HeaderToFontStyle Instance = new HeaderToFontStyle();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast uses as, so a value that is not a TaxonomyNode becomes null, and the member
            // reads below then throw NullReferenceException.
            var myViewModel = value as CNL.NET.TaxonomyNode; 
            if (targetType.Equals(typeof(System.Windows.FontWeight)))
            {
                // Nodes in the Lordario module are bold whatever their type; other interface nodes
                // are 600, or 10 when imported, and non-interface nodes 400.
                if (myViewModel.IsInLordarioModule)
                    return FontWeights.Bold;
                else 
                    return myViewModel.MyType != TaxonomyNode.NodeType.kInterface ? FontWeight.FromOpenTypeWeight(400) : (myViewModel.IsImported ? FontWeight.FromOpenTypeWeight(10) : FontWeight.FromOpenTypeWeight(600)); // 500 Medium, 400 Normal
            }
            if (targetType.Equals(typeof(System.Windows.Media.Brush)))
            {
                // List kinds get a fixed colour, whether or not the node is imported; every other
                // node type falls to the default branch.
                switch(myViewModel.MyType)
                {
                    case TaxonomyNode.NodeType.kValuesList:
                        return Brushes.Red;
                    case TaxonomyNode.NodeType.kCollectionList:
                        return Brushes.Black;
                    case TaxonomyNode.NodeType.kComplementList:
                        return Brushes.Gray;
                    default:
                        // Nodes that are not imported: non-interface nodes are blue and interface
                        // nodes use the system window text colour. Imported nodes use the system
                        // gray text colour, whatever their type.
                        if (!myViewModel.IsImported)
                            return myViewModel.MyType != TaxonomyNode.NodeType.kInterface ? new SolidColorBrush(System.Windows.Media.Colors.Blue) : new SolidColorBrush(System.Windows.SystemColors.WindowTextColor);
                        else
                            return new SolidColorBrush(System.Windows.SystemColors.GrayTextColor);
                }
            }
            // Reached for any target type other than FontWeight or Brush.
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }

    public class BoolToVisibilityConverter : IValueConverter
    {
        public static BoolToVisibilityConverter Instance = new BoolToVisibilityConverter();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws on null or a non-bool value. False maps to Collapsed rather
            // than Hidden, so the element also gives up its layout space.
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
