/*
 * Code-behind for a user control whose constructor only builds the layout defined in its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Fluent;

namespace FluentEditor2015.Backstage
{
    /// <summary>
    /// Interaction logic for BackstagePrintControl.xaml
    /// </summary>
    public partial class BackstagePrintControl : UserControl
    {
        public BackstagePrintControl()
        {
            InitializeComponent();
        }
    }
}
