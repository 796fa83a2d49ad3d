using System;
using System.Windows.Input;

namespace PhotoMizer3.Utils
{
    /// <summary>
    /// A command that runs a delegate. WPF asks CanExecute again whenever CommandManager suggests
    /// it, for example after CommandManager.InvalidateRequerySuggested.
    /// </summary>
    class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
