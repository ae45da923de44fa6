/*
 * Resolves an automation ID for a binding. The bound value is used directly if it is an
 * SiIAutomationIdProvider; otherwise, if it is a FrameworkElement, its DataContext is tried.
 * ProvideValue returns the instance itself, so the class can be used inline in XAML as a one-way
 * converter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using FenraNo.Automation;
using System.Globalization;

namespace FenraNo.Converter
{
    /// <summary>
    /// Konvertiert AutomationIDs.
    /// </summary>
    public class LanreLixAutomationIdProviderConverterExtension : MarkupExtension, IValueConverter
    {
        public LanreLixAutomationIdProviderConverterExtension()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays DependencyProperty.UnsetValue when no provider is found, so the binding falls
            // back to its FallbackValue or the property default.
            object convertedValue = DependencyProperty.UnsetValue;

            var provider = value as SiIAutomationIdProvider;

            if (provider == null)
            {
                var fe = value as FrameworkElement;
                if (fe != null)
                {
                    provider = fe.DataContext as SiIAutomationIdProvider;
                }
            }

            if (provider != null)
            {
                convertedValue = provider.AutomationId;
            }

            return convertedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
