using System;
using System.Windows;
using System.Windows.Interactivity;
using Microsoft.Expression.Interactivity;

namespace FenraNo.Behaviors
{
  /// <summary>
  /// A TargetedTriggerAction that can be used to set a target control,
  /// a VisualState, and a boolean indicating whether to use Transitions or 
  /// not to transition to that VisualState.
  ///  
  /// This is similar to the default GoToAction class found in Microsoft.Expression.Interactions
  /// </summary> 
  public class LanreLixGoToParameterStateAction : TargetedTriggerAction<FrameworkElement>
  {
    public static readonly DependencyProperty UseTransitionsProperty = DependencyProperty.Register("UseTransitions", typeof(bool), typeof(LanreLixGoToParameterStateAction), new PropertyMetadata(true));
    public static readonly DependencyProperty StateNameProperty = DependencyProperty.Register("StateName", typeof(string), typeof(LanreLixGoToParameterStateAction), new PropertyMetadata(string.Empty));

    /// <summary>
    /// If true, use Transitions when changing state.
    /// </summary>
    public bool UseTransitions
    {
      get
      {
        return (bool)GetValue(UseTransitionsProperty);
      }
      set
      {
        SetValue(UseTransitionsProperty, value);
      }
    }

    /// <summary>
    /// The name of the state to go to when invoked.
    /// </summary>
    public string DefaultStateName
    {
      get
      {
        return (string)GetValue(StateNameProperty);
      }
      set
      {
        SetValue(StateNameProperty, value);
      }
    }

    /// <summary>
    /// Gets the target of the action.
    /// </summary>
    protected FrameworkElement StateTarget
    {
      get; private set;
    }

    private bool IsTargetObjectSet
    {
      get
      {
        return ReadLocalValue(TargetObjectProperty) != DependencyProperty.UnsetValue;
      }
    }

    #region Events

    /// OnTargetChanged()
    protected override void OnTargetChanged(FrameworkElement oldTarget, FrameworkElement newTarget)
    {
      base.OnTargetChanged(oldTarget, newTarget);
      FrameworkElement target;
      // With neither TargetName nor TargetObject given, the nearest ancestor with visual state
      // groups becomes the target.
      if (string.IsNullOrEmpty(TargetName) && !IsTargetObjectSet)
      {
        if (!VisualStateUtilities.TryFindNearestStatefulControl(AssociatedObject as FrameworkElement, out target))
          if (target != null)
            throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "GoToStateActionTarget {0} has no StateGroups", target.Name));
      }
      else
        target = Target;

      StateTarget = target;
    }

    /// Invoke(object parameter)
    ///   parameter: if it carries property change arguments, their new value names the state
    protected override void Invoke(object parameter)
    {
      if (AssociatedObject == null)
        return;

      FrameworkElement target = StateTarget;

      if (target == null)
        return;
      // get Value from parameter of the action-trigger (optional)
      string stateName = null;
      // With a property-changed trigger the new value's text is the state name, so a bound enum or
      // string chooses the state directly.
      if ( parameter is DependencyPropertyChangedEventArgs)
      {
        stateName = Convert.ToString(((DependencyPropertyChangedEventArgs)parameter).NewValue);
      }
     
      // An empty or null parameter value falls back to DefaultStateName; if that is empty too,
      // nothing happens.
      if (string.IsNullOrEmpty(stateName)) stateName = DefaultStateName;
      if (!string.IsNullOrEmpty(stateName)) VisualStateUtilities.GoToState(target, stateName, UseTransitions);
    }
    #endregion
  }


}
