/*
 * Picks the tree icon for a taxonomy node in a WPF binding, returning a BitmapImage loaded from a
 * pack URI inside the application. The node's MyType is tested before its Kind, so a Class,
 * Attribute or TaggedRole node gets its general icon whatever its Kind. Only when MyType matches
 * none of those three is Kind used to choose between concept, role and individual icons. A node
 * matching nothing gets the general instance icon. The static Instance lets bindings share one
 * converter.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace FluentEditor2014
{
    class ConverterForTaxonomyTree : IValueConverter
    {
        /// <summary>
        /// One shared converter is enough because Convert keeps no state between calls.
        /// </summary>
        public static ConverterForTaxonomyTree Instance = new ConverterForTaxonomyTree();

        /// <summary>
        /// Each branch builds a fresh BitmapImage, so every node bound to the same icon loads its
        /// own image object.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CNL.NET.TaxonomyNode node = value as CNL.NET.TaxonomyNode;

            if (node.MyType == CNL.NET.TaxonomyNode.NodeType.Class)
            {
                Uri uri = new Uri("pack://application:,,,/Images/2014/entity_class_general.png");
                BitmapImage bitmapImage = new BitmapImage(uri);

                return bitmapImage;
            }
            else if (node.MyType == CNL.NET.TaxonomyNode.NodeType.Attribute)
            {
                Uri uri = new Uri("pack://application:,,,/Images/2014/entity_attribute_general.png");
                BitmapImage bitmapImage = new BitmapImage(uri);

                return bitmapImage;
            }
            else if (node.MyType == CNL.NET.TaxonomyNode.NodeType.TaggedRole)
            {
                Uri uri = new Uri("pack://application:,,,/Images/2014/entity_roles_general.png");
                BitmapImage bitmapImage = new BitmapImage(uri);

                return bitmapImage;
            }
            else if (node.Kind == Lordario.ARS.EntityKind.Concept)
            {
                Uri uri = new Uri("pack://application:,,,/Images/2014/entity_class.png");
                BitmapImage bitmapImage = new BitmapImage(uri);

                return bitmapImage;
            }
            else if (node.Kind == Lordario.ARS.EntityKind.Role)
            {
                Uri uri = new Uri("pack://application:,,,/Images/2014/entity_role.png");
                BitmapImage bitmapImage = new BitmapImage(uri);

                return bitmapImage;
            }
            else if (node.Kind == Lordario.ARS.EntityKind.Individual)
            {
                Uri uri = new Uri("pack://application:,,,/Images/2014/entity_instance.png");
                BitmapImage bitmapImage = new BitmapImage(uri);

                return bitmapImage;
            }
            else
            {
                // Reached for any Kind other than Concept, Role or Individual.
                Uri uri = new Uri("pack://application:,,,/Images/2014/entity_instance_general.png");
                BitmapImage bitmapImage = new BitmapImage(uri);

                return bitmapImage;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The icon is display-only, so binding back from image to node is refused.
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
