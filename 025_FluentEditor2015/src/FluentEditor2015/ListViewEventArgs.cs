using System;
using System.Collections.Generic;
using Lordario.ARS;

namespace FluentEditor2015
{
    /// <summary>
    /// The names selected, or unselected, in a taxonomy list or in the server view, all of one kind.
    /// </summary>
    public class ListViewEventArgs : EventArgs
    {
        public HashSet<string> selections;
        public EntityKind kind;
    }

    public delegate void SelectionsEventHandler(object sender, ListViewEventArgs e);
}
