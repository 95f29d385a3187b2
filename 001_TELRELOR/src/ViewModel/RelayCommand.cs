/*
 * Wraps a view model delegate as a WPF command: Execute passes the binding's parameter to the
 * delegate, and CanExecute asks the optional predicate, with no predicate meaning always enabled.
 */
using System;
using System.Windows.Input;

namespace TELRELOR.ViewModel
{
    /// <summary>
    /// A command that runs the view model's delegate, when its condition (if any) allows.
    /// </summary>
    public class RelayCommand : ICommand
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
            // WPF asks CanExecute again whenever the command manager suggests a requery, so bound
            // controls update without this command raising the event itself.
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
