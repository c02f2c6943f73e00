// Stand-in for the DevExpress MVVM/XAML surface used by the parts: commands for binding.
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public interface IDelegateCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Runs an action when its condition (if any) allows. With useCommandManager (the default) the
    /// condition is also re-queried whenever WPF's CommandManager suggests it; without WPF loaded
    /// only RaiseCanExecuteChanged re-queries it.
    /// </summary>
    public class DelegateCommand : IDelegateCommand
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;
        private readonly bool _useCommandManager;
        private EventHandler _canExecuteChanged;
        // Kept here because the CommandManager holds its handlers only weakly.
        private EventHandler _requeryHandler;

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null, bool? useCommandManager = null)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
            _useCommandManager = useCommandManager ?? true;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                if (_useCommandManager && _requeryHandler == null)
                {
                    _requeryHandler = CommandManagerRequery.Subscribe(RaiseCanExecuteChanged);
                }
            }
            remove { _canExecuteChanged -= value; }
        }

        public virtual bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod();
        }

        public virtual void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _executeMethod?.Invoke();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A command whose action is asynchronous. Unless multiple execution is allowed, it cannot run
    /// again while a run is in progress.
    /// </summary>
    public class AsyncCommand : DelegateCommand
    {
        private readonly Func<Task> _executeMethod;
        private readonly bool _allowMultipleExecution;

        public AsyncCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod = null, bool allowMultipleExecution = false,
            bool? useCommandManager = null)
            : base(null, canExecuteMethod, useCommandManager)
        {
            _executeMethod = executeMethod;
            _allowMultipleExecution = allowMultipleExecution;
        }

        public bool IsExecuting { get; private set; }

        public override bool CanExecute(object parameter)
        {
            return (_allowMultipleExecution || !IsExecuting) && base.CanExecute(parameter);
        }

        /// <summary>
        /// Starts the action and returns at its first await; a failure stays in the discarded task.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _ = ExecuteCoreAsync();
            }
        }

        private async Task ExecuteCoreAsync()
        {
            IsExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                await _executeMethod();
            }
            finally
            {
                IsExecuting = false;
                RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// Hooks WPF's CommandManager.RequerySuggested by reflection, so the commands work (without the
    /// automatic re-query) where WPF is not loaded.
    /// </summary>
    internal static class CommandManagerRequery
    {
        private static readonly EventInfo RequerySuggested =
            Type.GetType("System.Windows.Input.CommandManager, PresentationCore", false)?.GetEvent("RequerySuggested");

        public static EventHandler Subscribe(Action requery)
        {
            if (RequerySuggested == null)
            {
                return null;
            }

            EventHandler handler = (sender, args) => requery();
            RequerySuggested.AddEventHandler(null, handler);
            return handler;
        }
    }
}
