using System;
using System.Windows.Input;

namespace FenraNo.Commands
{
/// <summary>
/// Holds the inner command weakly, so this wrapper does not keep it alive. Once the inner command
/// is collected, it cannot execute and Execute does nothing.
/// </summary>
public class LanreLixWeakCommand : ICommand
    {
    // <summary>
    // The WeakCommand/inner command.
    // </summary>
    private WeakReference _weakCommandReference;

    // <summary>
    // Get the WeakCommand/inner command.
    // </summary>
    private ICommand WeakCommand
        {
        // Reads Target only once after IsAlive. A collection can still happen between the two
        // calls, and then the "as" cast yields null.
        get
            {
            ICommand command = null;
            if (_weakCommandReference != null && _weakCommandReference.IsAlive)
                {
                command = _weakCommandReference.Target as ICommand;
                }
            return command;
            }
        }

    // <summary>
    // Creates an instance that holds the given command weakly.
    // </summary>
    public LanreLixWeakCommand(ICommand command)
        {
        _weakCommandReference = new WeakReference(command);
        }

    public bool IsAlive()
        {
        return WeakCommand != null;
        }
    /// <summary>
    /// Also true for a null argument once the inner command has been collected.
    /// </summary>
    public bool CompareCommand(ICommand command)
        {
        return (command == WeakCommand);
        }

    // <summary>
    // Attaching/Detaching event handlers to the Command's CanExecuteChanged event.
    // </summary>
    public event EventHandler CanExecuteChanged
        {
        add
            {
            CommandManager.RequerySuggested += value;
            }
        remove
            {
            CommandManager.RequerySuggested -= value;
            }
        }

    // <summary>
    // Determines if the WeakCommand should execute.
    // </summary>
    public bool CanExecute(object parameter)
        {
        bool canExecute = false;

        ICommand command = WeakCommand;
        if (command != null)
            {
            canExecute = command.CanExecute(parameter);
            }

        return canExecute;
        }

    // <summary>
    // Executes the WeakCommand.
    // </summary>
    public void Execute(object parameter)
        {
        ICommand command = WeakCommand;
        if (command != null)
            {
            command.Execute(parameter);
            }
        }
    }
}
