// The editor's own collection helpers (namespace Lordario.Collections):
// what the window and the taxonomy browser call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lordario.Collections
{
    /// <summary>Runs an action on its owner's thread (the main window queues it).</summary>
    public interface IInvokable
    {
        void Invoke(Action act);
    }

    public interface IInvokableProvider
    {
        IInvokable GetInvokable();
    }

    /// <summary>An observable collection that keeps its items in order as they are added.</summary>
    public class SortedObservableCollection<T> : ObservableCollection<T>
    {
        readonly IComparer<T> comparer;

        public SortedObservableCollection() : this(Comparer<T>.Default) { }

        public SortedObservableCollection(IComparer<T> comparer)
        {
            this.comparer = comparer;
        }

        protected override void InsertItem(int index, T item)
        {
            int i = 0;
            while (i < Count && comparer.Compare(this[i], item) <= 0) i++;
            base.InsertItem(i, item);
        }
    }
}
