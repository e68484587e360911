/*
 * Maps a header's text to an icon. "Editor", "Rendering" and "Taxonomy" each select a packaged
 * image, and any other text falls back to the same image as "Rendering". Each call creates a new
 * BitmapImage, and ConvertBack is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Cnl4OwlEditor
{
    public class HeaderToImageConverter : IValueConverter
    {
        public static HeaderToImageConverter Instance = new HeaderToImageConverter();
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Matching compares ToString output exactly, so it is case-sensitive, and a null value
            // throws before any image is chosen.
            if ((value.ToString()) == "Editor")
                return new BitmapImage(new Uri("pack://application:,,,/Images/edit.gif"));
            if ((value.ToString()) == "Rendering")
                return new BitmapImage(new Uri("pack://application:,,,/Images/onto.png"));
            if ((value.ToString()) == "Taxonomy")
                return new BitmapImage(new Uri("pack://application:,,,/Images/folder.png"));
            else 
                return new BitmapImage(new Uri("pack://application:,,,/Images/onto.png")); 
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }


        #endregion
    }
}
