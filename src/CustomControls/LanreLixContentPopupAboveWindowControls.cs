/*
 * Describes the buttons, check boxes and radio buttons of a popup as plain data objects. Each
 * definition carries its own click command, and the command routes clicks to the delegates that
 * are set on that definition.
 */
using System;
using System.Windows;
using System.Windows.Input;
using FenraNo.Commands;

namespace FenraNo.CustomControls
{
  public abstract class LanreLixControlDefinition
  {
    public object Identifier { get; set; }
    public string Content { get; set; }

    public Action<object> ClickAction { get; set; }
    public Predicate<object> CanClickActionBeExecuted { get; set; }
    public bool ClosesOnClick { get; set; }

    private ICommand _clickCommand;
    public ICommand ClickCommand
    {
      get
      {
        // The command is built on first read unless the setter supplied one earlier. It hands this
        // definition to ClickAction and CanClickActionBeExecuted, never the command parameter.
        if (_clickCommand == null)
          _clickCommand = new LanreLixRelayCommand(ExecuteClickCommand, CanExecuteClickCommand);
        return _clickCommand;
      }
      set { _clickCommand = value; }
    }

    private bool CanExecuteClickCommand(object obj)
    {
      bool result = true;
      // With no predicate set, the command is always executable. With no ClickAction set,
      // executing it does nothing.
      if (CanClickActionBeExecuted != null)
        result = CanClickActionBeExecuted(this);
      return result;
    }
    void ExecuteClickCommand(object obj)
    {
      if (ClickAction != null)
        ClickAction(this);
    }
  }

  public class LanreLixButtonDefinition : LanreLixControlDefinition
  {
    public bool IsDefault { get; set; }

    public LanreLixButtonDefinition()
      : base()
    {
      // Buttons close the popup by default, while check boxes and radio buttons keep the bool
      // default false unless a caller sets it.
      ClosesOnClick = true;
    }
  }

  public abstract class LanreLixToggleButtonDefinition : LanreLixControlDefinition
  {
    public bool IsChecked { get; set; }
  }

  public class LanreLixCheckBoxDefinition : LanreLixToggleButtonDefinition
  {
  }

  public class LanreLixRadioButtonDefinition : LanreLixToggleButtonDefinition
  {
  }
}
