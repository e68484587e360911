/*
 * A named value with a hint text and an observable list of child entries, forming a tree that a UI
 * can bind to.
 */
using System.Runtime.CompilerServices;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using FluentEditor2015.Startup;
using RDotNet;

namespace FluentEditor2015
{
    public class KeyValueHolder
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Hint { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<KeyValueHolder> SubItems { get; set; }

        /// <summary>
        /// SubItems is created here, so children can be added without a null check.
        /// </summary>
        public KeyValueHolder()
        {
            this.SubItems = new System.Collections.ObjectModel.ObservableCollection<KeyValueHolder>();
        }
    }

}
