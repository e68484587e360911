/*
 * User control that shows an XmlDocument as a tree. Setting XmlDocument rebinds the xmlTree items
 * to the document's child nodes through an XmlDataProvider, and setting it to null empties the
 * tree. The Copy menu item puts the document's full markup on the clipboard as text.
 */
using System.Windows.Controls;
using System.Xml;
using System.Windows.Data;
using System.Windows;

namespace Drasatro
{
    /// <summary>
    /// Interaction logic for DebuggerViewer.xaml
    /// </summary>
    public partial class DebuggerViewer : UserControl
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
                // Every assignment rebinds, even when the same document is assigned again.
                BindXMLDocument();
            }
        }

        public DebuggerViewer()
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

            // The XPath child::node() is evaluated against the provider's document, so the top
            // level of the tree lists every kind of child node, not only elements.
            var binding = new Binding { Source = xmlDataProvider, XPath = "child::node()" };
            xmlTree.SetBinding(ItemsControl.ItemsSourceProperty, binding);
        }

        private void MenuItem_Copy_Click(object sender, RoutedEventArgs e)
        {
            // With no document set, the clipboard receives an empty string rather than being left
            // unchanged.
            Clipboard.SetText(this.XmlDocument != null ? this.XmlDocument.OuterXml : "", TextDataFormat.Text);
        }
    }
}
