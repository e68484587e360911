/*
 * User control wrapping a taxonomy list view, exposing that list view and highlighting its
 * asserted taxonomy tree with a background colour.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace FluentEditor2015
{
	/// <summary>
	/// Interaction logic for TaxonomyTreeControl.xaml
	/// </summary>
	public partial class TaxonomyTreeControl : UserControl
	{
		public TaxonomyTreeControl()
		{
			InitializeComponent();
		}

        bool _highlighted;

        public ListView ListView
        {
            get { return this.listView1; }
        }

		public bool Highlighted
		{
			get
			{
				return _highlighted;
			}
			set
			{
				_highlighted = value;
				// Highlighted uses a light goldenrod yellow background; otherwise it reverts to
				// white.
				listView1.assertedTaxonomyTreeView.Background = _highlighted ? Brushes.LightGoldenrodYellow : Brushes.White;
			}
		}
	}
}
