using System;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using Lordario.CNLClientUtils.Model;
using Lordario.LogManagement;
using CNLPluginDatatypes;
using Drasatro.FluentEditor2014;
using Drasatro.OwlApi.Net.ReasonerInterface.MetamodelInterface;
using Drasatro.OwlApi.Net.ReasonerInterface.Internalization;
using FluentEditorKeyMakerLibrary;
using FluentEditor2014.OltPlugins;
using System.Windows.Threading;
using System.Collections.Concurrent;

namespace FluentEditor2014
{
    /// <summary>
    /// Interaction logic for ReferenceExplorerView.xaml
    /// </summary>
    public partial class ReferenceExplorerView : UserControl
    {
        public event EventHandler<LoadAnnotationsArgs> LoadAnnotations;

        /// <summary>
        /// InitializeComponent builds assertedRefElementView from the XAML, so it must run before
        /// that tree is touched.
        /// </summary>
        public ReferenceExplorerView()
        {
            this.InitializeComponent();
        }
    }
}
