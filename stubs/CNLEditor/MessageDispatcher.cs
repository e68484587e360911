// Part of the maker's editor control library CNLEditor (see CnlEditorControl.cs), not in the
// sources: the base class of the editor's R plug-ins (023 RPlugin), written from its caller.
using System;
using System.Windows;

namespace Drasatro.CNLEditor.UI
{
    /// <summary>Lets work running off the UI thread tell the user something in a window.</summary>
    public class MessageDispatcher
    {
        /// <summary>Shows the message in a message box over the window, on the window's thread.</summary>
        protected void DispatchMessage(Window owner, string message, string caption)
        {
            owner.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(owner, message, caption)));
        }
    }
}
