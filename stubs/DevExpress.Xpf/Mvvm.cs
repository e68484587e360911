// Stand-in for the DevExpress MVVM behaviours (namespaces DevExpress.Mvvm.UI.Interactivity and
// DevExpress.Mvvm.UI), which are not served: Interaction.Behaviors attaches behaviours to an
// element, and EventToCommand runs a bound command when the element raises the named event.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace DevExpress.Mvvm.UI.Interactivity
{
    /// <summary>A behaviour: attached to one element, it takes that element's data context.</summary>
    public abstract class Behavior : FrameworkElement
    {
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject element)
        {
            AssociatedObject = element;
            SetBinding(DataContextProperty, new Binding("DataContext") { Source = element });
            OnAttached();
        }

        protected abstract void OnAttached();
    }

    public class BehaviorCollection : ObservableCollection<Behavior>
    {
        readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            // Removed behaviours are never detached in this stub, so their event handlers stay on
            // the element; DevExpress detaches a behaviour taken out of the collection.
            if (e.NewItems != null)
                foreach (Behavior b in e.NewItems)
                    b.Attach(_owner);
        }
    }

    public static class Interaction
    {
        static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "BehaviorsInternal", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorCollection)element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(element);
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}

namespace DevExpress.Mvvm.UI
{
    using DevExpress.Mvvm.UI.Interactivity;

    /// <summary>Runs Command when the element raises EventName, with the event args if asked.</summary>
    public class EventToCommand : Behavior
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(EventToCommand));

        public string EventName { get; set; }

        public bool PassEventArgsToCommand { get; set; }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            var ev = AssociatedObject.GetType().GetEvent(EventName)
                ?? throw new ArgumentException("No event " + EventName + " on " + AssociatedObject.GetType().Name);
            var handler = Delegate.CreateDelegate(ev.EventHandlerType, this,
                typeof(EventToCommand).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            ev.AddEventHandler(AssociatedObject, handler);
        }

        void OnEvent(object sender, EventArgs e)
        {
            // With PassEventArgsToCommand off, the command gets null in this stub, which has no
            // CommandParameter or EventArgsConverter; DevExpress passes CommandParameter instead.
            var parameter = PassEventArgsToCommand ? e : null;
            var command = Command;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
