/*
 * Shows the OWL/XML form of the statement selected in the owner window's editor. It refreshes on
 * selection change while visible, when it becomes visible, and when the radio or combo choices
 * change. When rb1 is checked only one inner element is shown; otherwise XML comments are removed
 * first.
 */
using Drasatro;
using Lordario.CNL.DL;
using static Lordario.CNLClientUtils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using Paragraph = Lordario.CNL.DL.Paragraph;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for XmlPreviewControl.xaml
    /// </summary>
    public partial class XmlPreviewControl : UserControl
    {
        /// <summary>
        /// Set by Initialize; until then refreshContent does nothing and the control shows no XML.
        /// </summary>
        private FluentEditor2Window fluentWnd = null;
        public XmlPreviewControl()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Must be called once with the owning window before the preview can show anything, because
        /// it supplies both the editor and the event subscription.
        /// </summary>
        public void Initialize(FluentEditor2Window owner)
        {
            this.fluentWnd = owner;
            this.fluentWnd.CnlEditorControl.SelectedDLChanged += CnlEditorControl_SelectedDLChanged;
        }

        /// <summary>
        /// A hidden control skips the work; UserControl_IsVisibleChanged refreshes the preview once
        /// it is shown again.
        /// </summary>
        void CnlEditorControl_SelectedDLChanged(object sender, CnlEditorControl.SelectedDLEventArgs e)
        {
            if (!this.IsVisible)
            {
                return;
            }
            this.refreshContent();
        }

        private void refreshContent()
        {
            if (this.fluentWnd == null)
            {
                return;
            }
            // A null selection is treated as empty, which yields no paragraph and clears the
            // viewer.
            string SelectedDL = this.fluentWnd.CnlEditorControl.SelectedDL ?? "";

            bool forProtege = this.rb1.IsChecked == true ? true : false;
            Paragraph parag = SelectedDL.Length > 0 ? this.fluentWnd.tools.GetDLAst(SelectedDL) : null;
            if (parag != null)
            {
                // Converts the parsed statement using the window's inverse OWL mapping, its
                // default namespace and its prefix-to-namespace manager.
                string xml = Lordario.OwlIntegration.OWLConverter.GetOWLXML(parag, null, forProtege, "", this.fluentWnd.GetInvOwlMapping(), this.fluentWnd.GetDefaultNamespace(), this.fluentWnd.getFEpfx2nsManager(false, null, true));

                try
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.LoadXml(xml);

                    if (forProtege)
                    {
                        // Reparses the document so that only the outer XML of the last child of
                        // its second top-level node is displayed.
                        xDoc.LoadXml(xDoc.ChildNodes[1].LastChild.OuterXml);
                    }
                    else
                    {
                        // remove comments from the xml codes
                        foreach (XmlNode cmt_node in xDoc.SelectNodes("//comment()"))
                        {
                            cmt_node.ParentNode.RemoveChild(cmt_node);
                        }
                    }

                    this.xmlViewer.XmlDocument = xDoc;
                }
                catch (Exception ex)
                {
                    // Parse errors go to the owner window's notification, and the viewer keeps
                    // whatever document it showed before.
                    fluentWnd.NotifyException(ex.Message);
                }
            }
            else
            {
                this.xmlViewer.XmlDocument = null;
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            refreshContent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                refreshContent();
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            refreshContent();
        }
    }
}
