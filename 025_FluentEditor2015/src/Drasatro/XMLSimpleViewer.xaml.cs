/*
 * User control that renders an XmlDocument in the xmlTree items control. Assigning XmlDocument
 * binds the tree to the document's child nodes through a fresh XmlDataProvider, and assigning null
 * clears it. The Copy menu item places the whole document's OuterXml on the clipboard.
 */
using System.Windows.Controls;
using System.Xml;
using System.Windows.Data;
using System.Windows;

namespace Drasatro
{
    /// <summary>
    /// Interaction logic for XMLSimpleViewer.xaml
    /// </summary>
    public partial class XmlSimpleViewer : UserControl
    {
        private XmlDocument _xmldocument;
        public XmlDocument XmlDocument
        {
            get
            {
                return _xmldocument;
            }
            set
            {
                _xmldocument = value;
                // Rebinding happens on every set, not only when the document changes.
                BindXMLDocument();
            }
        }

        public XmlSimpleViewer()
        {
            InitializeComponent();
        }

        private void BindXMLDocument()
        {
            if (_xmldocument == null)
            {
                xmlTree.ItemsSource = null;
                return;
            }

            var xmlDataProvider = new XmlDataProvider
            {
                Document = _xmldocument
            };

            // The binding's source is the provider, and child::node() yields all top-level node
            // types, including comments, not only elements.
            var binding = new Binding { Source = xmlDataProvider, XPath = "child::node()" };
            xmlTree.SetBinding(ItemsControl.ItemsSourceProperty, binding);
        }

        private void MenuItem_Copy_Click(object sender, RoutedEventArgs e)
        {
            // Copies an empty string when no document is loaded.
            Clipboard.SetText(this.XmlDocument != null ? this.XmlDocument.OuterXml : "", TextDataFormat.Text);
        }
    }
}
