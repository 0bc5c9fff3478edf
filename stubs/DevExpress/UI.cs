// Stand-in for DevExpress MVVM's behaviours (DevExpress.Mvvm.UI): Interaction.Behaviors, the
// CurrentWindowService that a view registers for its view model, and EventToCommand.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.POCO;

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// A Freezable, so that bindings on a behaviour see the DataContext of the element it is
    /// attached to.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        public DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        protected abstract void OnAttached();

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public class BehaviorCollection : FreezableCollection<Behavior>
    {
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("BehaviorsCollection", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            if (!(element.GetValue(BehaviorsProperty) is BehaviorCollection behaviors))
            {
                behaviors = new BehaviorCollection();
                ((INotifyCollectionChanged)behaviors).CollectionChanged += (sender, e) =>
                {
                    // Behaviours are attached only when they are added; one removed from the
                    // collection stays hooked to its element, while DevExpress detaches it.
                    foreach (Behavior behavior in e.NewItems ?? new Behavior[0])
                    {
                        behavior.Attach(element);
                    }
                };
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }

    public class CurrentWindowService : Behavior, ICurrentWindowService
    {
        public void Close()
        {
            Window.GetWindow(AssociatedObject).Close();
        }

        protected override void OnAttached()
        {
            var element = (FrameworkElement)AssociatedObject;
            ViewModelSource.RegisterService(element.DataContext, this);
            element.DataContextChanged += (sender, e) => ViewModelSource.RegisterService(e.NewValue, this);
        }
    }

    public class EventToCommand : Behavior
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(EventToCommand));

        public string EventName { get; set; }

        public bool PassEventArgsToCommand { get; set; }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            var eventInfo = AssociatedObject.GetType().GetEvent(EventName);
            var handler = typeof(EventToCommand).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            eventInfo.AddEventHandler(AssociatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            var parameter = PassEventArgsToCommand ? e : null;
            if (Command?.CanExecute(parameter) == true)
            {
                Command.Execute(parameter);
            }
        }
    }
}
