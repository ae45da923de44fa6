/*
 * Gathers Binding settings from markup on a private Binding and, once XAML evaluates it against a
 * real target, returns that binding's own ProvideValue result. When no target is known yet, it
 * returns itself so that it can be evaluated again later. When the target is a collection view
 * extension, it returns the raw Binding so that extension can attach it itself. The static Connect
 * helper binds any Binding to a hidden dependency object so that a callback runs on every value
 * change.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
	public class LanreLixBindingEx : MarkupExtension
	{
		/// <summary>
		/// Hosts a single bound Value property and relays its change notifications to the delegate
		/// passed to the constructor.
		/// </summary>
		private class BindingTarget : DependencyObject
		{
			public object Value
			{
				get
				{ return GetValue(ValueProperty); }
				set
				{ SetValue(ValueProperty, value); }
			}

			/// <summary>
			/// With a null default, a binding whose first value is null raises no callback until
			/// the value differs from null.
			/// </summary>
			public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(BindingTarget), new FrameworkPropertyMetadata(null, ValuePropertyChanged));

			private DependencyPropertyChangedEventHandler _valueChanged;

			public BindingTarget(DependencyPropertyChangedEventHandler valueChanged)
			{
				_valueChanged = valueChanged;
			}

			/// <summary>
			/// DependencyProperty metadata needs a static callback, so this one routes to the
			/// instance's delegate; a null delegate makes changes silent.
			/// </summary>
			private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
			{
				var target = (BindingTarget)sender;
				if (target._valueChanged != null)
					target._valueChanged(sender, args);
			}
		}

		/// <summary>
		/// Every public property below forwards to this one Binding, so setting them in markup
		/// configures the object that ProvideValue later evaluates.
		/// </summary>
		private readonly Binding _binding = new Binding();

		public PropertyPath Path
		{
			get
			{ return _binding.Path; }
			set
			{ _binding.Path = value; }
		}

		public string ElementName
		{
			get
			{ return _binding.ElementName; }
			set
			{ _binding.ElementName = value; }
		}

		public virtual IValueConverter Converter
		{
			get
			{ return _binding.Converter; }
			set
			{ _binding.Converter = value; }
		}

		public BindingMode Mode
		{
			get
			{ return _binding.Mode; }
			set
			{ _binding.Mode = value; }
		}

		public object FallbackValue
		{
			get
			{ return _binding.FallbackValue; }
			set
			{ _binding.FallbackValue = value; }
		}

		public object Source
		{
			get
			{ return _binding.Source; }
			set
			{ _binding.Source = value; }
		}

		public RelativeSource RelativeSource
		{
			get
			{ return _binding.RelativeSource; }
			set
			{ _binding.RelativeSource = value; }
		}

		protected Binding Binding
		{
			get
			{ return _binding; }
		}

		public LanreLixBindingEx()
		{
		}

		public LanreLixBindingEx(string path)
		{
			Path = new PropertyPath(path);
		}


		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			var pvt = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
			// Without a target service, such as when called from code, the extension returns
			// itself unevaluated.
			if (pvt == null)
				return this;

			// A missing target object, or WPF's SharedDp placeholder target, means the value is
			// being requested while a template or style is parsed; returning this defers
			// evaluation.
			if (pvt.TargetObject == null || pvt.TargetObject.GetType().FullName == "System.Windows.SharedDp")
				return this;

			if (pvt.TargetProperty == null)
				throw new NullReferenceException(GetType().FullName + ": TargetProperty is not set");

			// A collection view extension needs the Binding itself, because CreateExpression
			// attaches a BindingBase in Items to ItemsSource, so it gets the unevaluated Binding
			// instead of an expression.
			if (pvt.TargetObject is LanreLixCollectionViewExtensionBase)
			{
				return _binding;
			}

			return _binding.ProvideValue(serviceProvider);
		}

		/// <summary>
		///   Connect a binding to an action.
		/// </summary>
		/// <param name="binding"></param> Binding factory
		/// <param name="valueChanged"></param> Event handler to be executed when the value property is changed
		/// <returns>A binding expression that can be used to reinitialize the target (BindingExpressionBase.UpdateTarget)</returns>
		public static BindingExpressionBase Connect(Binding binding, DependencyPropertyChangedEventHandler valueChanged)
		{
			// Each call creates a new target object, so two Connect calls with the same binding
			// produce independent expressions, each with its own callback.
			var bindingTarget = new BindingTarget(valueChanged);
			return BindingOperations.SetBinding(bindingTarget, BindingTarget.ValueProperty, binding);
		}
	}

}
