/*
 * Code-behind for a user control that only loads its XAML content and has no logic of its own.
 */
using Lordario.CNL;
using Lordario.CNL.EN;
using static Lordario.CNL.EN.endict;
using Lordario.CNL.DL;
using FluentEditor2015.LordarioInterop;
using OWLServices;
using System.Windows.Controls;
using System.Windows;
using CNL.NET;
using Lordario.ARS;

namespace FluentEditor2015
{
	/// <summary>
	/// Interaction logic for SWRLDebuggerView.xaml
	/// </summary>
	public partial class SWRLDebuggerView : UserControl
	{
		public SWRLDebuggerView()
		{
			this.InitializeComponent();
		}
	}
}
