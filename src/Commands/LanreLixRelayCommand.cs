/*
 * Adapts an execute delegate and an optional can-execute predicate to ICommand.
 */
using System;
using System.Windows.Input;

namespace FenraNo.Commands
{
public class LanreLixRelayCommand : ICommand
    {
    public Action<object> ExecuteHandler {get; private set;}
    public Predicate<object> CanExecuteHandler {get; private set;}

    public LanreLixRelayCommand (Action<object> execute, Predicate<object> canExecute = null)
        {
        if (execute == null)
            throw new System.ArgumentNullException("execute");
        ExecuteHandler = execute;
        CanExecuteHandler = canExecute;
        }

    public event EventHandler CanExecuteChanged
        {
        // Handlers go straight to CommandManager.RequerySuggested, so they fire whenever WPF
        // re-queries commands.
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
        }

    public bool CanExecute(object parameter)
        {
        // A missing predicate means the command can always execute.
        return CanExecuteHandler == null || CanExecuteHandler (parameter);
        }
    public void Execute(object parameter)
        {
        ExecuteHandler (parameter);
        }
    }
}
