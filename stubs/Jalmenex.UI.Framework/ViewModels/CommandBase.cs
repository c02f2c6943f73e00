// Stand-in for the maker's WPF framework: a command that runs an action.
using System;
using System.Windows.Input;

namespace Jalmenex.UI.Framework.ViewModels
{
    public class CommandBase : ICommand
    {
        private readonly Action _execute;

        public CommandBase(Action execute)
        {
            _execute = execute;
        }

        // Always executable, so the state never changes.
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
            _execute();
        }
    }
}
