// Stand-in for DevExpress.Xpf.Mvvm.DelegateCommand and DelegateCommand<T> (DevExpress WPF is not
// served). With useCommandManager (the default) CanExecuteChanged follows WPF's
// CommandManager.RequerySuggested, found by name so that no WPF type is named here and the view
// models still load where WPF is missing (Mono); there the command raises its own event.
using System;
using System.Reflection;
using System.Windows.Input;

namespace DevExpress.Xpf.Mvvm
{
    public class DelegateCommand<T> : ICommand
    {
        private static readonly Type CommandManagerType = Type.GetType(
            "System.Windows.Input.CommandManager, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");

        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;
        private readonly bool _useCommandManager;
        private EventHandler _canExecuteChanged;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null, null)
        {
        }

        public DelegateCommand(Action<T> executeMethod, bool useCommandManager)
            : this(executeMethod, null, useCommandManager)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod, bool? useCommandManager = null)
        {
            if (executeMethod == null)
                throw new ArgumentNullException("executeMethod");
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
            _useCommandManager = (useCommandManager ?? true) && CommandManagerType != null;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_useCommandManager)
                    CommandManagerType.GetEvent("RequerySuggested").AddEventHandler(null, value);
                else
                    _canExecuteChanged += value;
            }
            remove
            {
                if (_useCommandManager)
                    CommandManagerType.GetEvent("RequerySuggested").RemoveEventHandler(null, value);
                else
                    _canExecuteChanged -= value;
            }
        }

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                _executeMethod(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            if (_useCommandManager)
            {
                CommandManagerType.GetMethod("InvalidateRequerySuggested", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
                return;
            }
            var handler = _canExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter == null ? default(T) : (T)parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter == null ? default(T) : (T)parameter);
        }
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, null, null)
        {
        }

        public DelegateCommand(Action executeMethod, bool useCommandManager)
            : this(executeMethod, null, useCommandManager)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod, bool? useCommandManager = null)
            : base(o => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : o => canExecuteMethod(), useCommandManager)
        {
        }
    }
}
