// Stand-in for DevExpress MVVM (DevExpress.Mvvm): the attributes, commands, message results and
// the window service contract that the view models and the custom actions use.
using System;
using System.Windows.Input;

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class POCOViewModelAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class AsyncCommandAttribute : Attribute
    {
    }
}

namespace DevExpress.Mvvm
{
    public interface ICurrentWindowService
    {
        void Close();
    }

    public enum MessageResult
    {
        Yes,
        No,
        Abort,
        Cancel
    }

    public class UICommand
    {
        public object Id { get; set; }
        public string Caption { get; set; }
        public bool IsCancel { get; set; }
        public bool IsDefault { get; set; }
        public ICommand Command { get; set; }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public DelegateCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Subscribers are dropped here, so the event is never raised, unlike DevExpress's
        /// DelegateCommand.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }
    }
}
