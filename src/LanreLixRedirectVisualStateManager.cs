/*
 * Extends visual state changes to a second control. After applying a state to its own control, it
 * also asks the control named by TargetName, found through FindName on that control, to go to the
 * state of the same name.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
	public class LanreLixRedirectVisualStateManager : VisualStateManager
	{
		public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register(
			"TargetName",
			typeof(string),
			typeof(LanreLixRedirectVisualStateManager), new PropertyMetadata(null));

		public string TargetName
		{
			get { return (string)GetValue(TargetNameProperty); }
			set { SetValue(TargetNameProperty, value); }
		}

		protected override bool GoToStateCore(FrameworkElement control, FrameworkElement templateRoot, string stateName, VisualStateGroup group, VisualState state, bool useTransitions)
		{
			if(stateName == null) return false;

			bool status = state != null && base.GoToStateCore(control, templateRoot, stateName, group, state, useTransitions);

			var target = GetTargetControl(control);
			if(target != null)
			{
				// GoToState runs before the ||, so the target is switched even when the control's
				// own transition already succeeded, and the result is true if either one did.
				return GoToState(target, stateName, useTransitions) || status;
            }

			return status;
		}

		private Control GetTargetControl(FrameworkElement control)
		{
			string target = TargetName;
			if(String.IsNullOrEmpty(target)) return null;

			return control.FindName(target) as Control;
		}
	}
}
