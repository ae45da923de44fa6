/*
 * Provides XAML debugging aids: a pass-through value converter, and two markup extensions that
 * attach a value-change watcher to the property they are set on. Each extension builds its watcher
 * in BindProperty and then defers to the base adapter extension for the value it returns. One
 * watcher breaks into the debugger on every change, or only when the value equals a chosen one.
 * The other writes each new value to the debug log. Both watchers run their change handler once
 * from OnInit with the current value, so the starting value is handled like a change.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Windows.Markup;
using FenraNo.Markup;
using System.Windows.Controls;
using System.Diagnostics;

namespace FenraNo.Diagnostics
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public class LanreLixDebugConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returns the value unchanged, so adding this converter to a binding alters nothing while
        /// exposing each value the binding transfers.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            /* This could be where you could set
             * a break point
             */
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Returning itself lets the converter be written inline as a markup extension instead of
        /// being declared as a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public class LanreLixDebugBreakOnDependencyChangedExtension : LanreLixAdapterExtension<DependencyObject, object>
    {
        /// <summary>
        /// Maps the first positional XAML argument to CmpValue.
        /// </summary>
        [ConstructorArgument("cmpValue")]
        public Object CmpValue { get; set; }

        public LanreLixDebugBreakOnDependencyChangedExtension()
        {
            this.CmpValue = DependencyProperty.UnsetValue;
        }
        public LanreLixDebugBreakOnDependencyChangedExtension(object cmpValue)
        {
            this.CmpValue = cmpValue; 
        }
        protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider) 
        {
            new LanreLixDebugBreakOnDependencyChanged(targetObject, targetProperty, CmpValue);

            return base.BindProperty(targetObject, targetProperty, serviceProvider);
        }
    }

    public class LanreLixDebugBreakOnDependencyChanged : LanreLixValueChangedExpression<DependencyObject, object>
    {
        private object cmpValue;
        public LanreLixDebugBreakOnDependencyChanged(DependencyObject targetObject, DependencyProperty targetProperty
            , object cmpValue)
            : base(targetObject, targetProperty)
        {
            this.cmpValue = cmpValue;
        }
        protected override void OnValueChanged(object newValue)
        {
            // An unset CmpValue breaks on every change; otherwise only a new value equal to
            // CmpValue by object.Equals breaks, e.g. CmpValue 5 breaks when the value becomes 5
            // but not 6.
            if( (cmpValue == DependencyProperty.UnsetValue) || object.Equals(cmpValue, newValue))
            { 
                /* This could be where you could set
                 * a break point
                 */
                System.Diagnostics.Debugger.Break();
            }
        }
        protected override void OnInit()
        {
            OnValueChanged(this.CurrentValue);
        }
    }

    public class LanreLixDebugPropertyExtension : LanreLixAdapterExtension<DependencyObject, object>
    {
        private class Expression : LanreLixValueChangedExpression<DependencyObject, object>
        {
            internal Expression(DependencyObject targetObject, DependencyProperty targetProperty)
                : base(targetObject, targetProperty) { }

            protected override void OnValueChanged(object newValue)
            {
                // Skipped entirely unless development logging is on; a null value is written as
                // "<null>".
                if (LanreLixLogger.IsDevelopmentLoggingEnabled)
                    LanreLixDebugHelper.DebugWithSource(new LanreLixCallSiteInfo(), nameof(LanreLixDebugPropertyExtension)
                        , "{0}.{1} = {2}"
                        , LanreLixWpfTools.GetName(TargetObject), TargetProperty.Name, newValue != null ? newValue : "<null>");
            }
            protected override void OnInit()
            {
                OnValueChanged(this.CurrentValue);
            }
        }

        protected override object BindProperty(DependencyObject targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider)
        {
            new Expression(targetObject, targetProperty);

            return base.BindProperty(targetObject, targetProperty, serviceProvider);
        }
    }
}
