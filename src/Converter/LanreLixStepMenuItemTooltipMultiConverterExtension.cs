/*
 * Builds a tooltip text from three bound values: a flag for showing the title, the title, and an
 * automation ID whose help text is looked up through LanreLixLanguageManager. The result is the
 * title, the help text, or both joined by a colon and a line break. If neither is available, the
 * binding gets UnsetValue.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using FenraNo.Manager;

namespace FenraNo.Converter
{
    /// <summary>
    /// Konvertiert den Tooltip eines Stepmenubuttons
    /// </summary>
    public class LanreLixStepMenuItemTooltipMultiConverterExtension : MarkupExtension, IMultiValueConverter
    {
        public LanreLixStepMenuItemTooltipMultiConverterExtension()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;


            if(values.Count() == 3)
            {
                // Any null or unset input leaves UnsetValue; values[0] must be a boxed bool, since
                // the cast throws otherwise.
                if(values[0] != null && values[0] != DependencyProperty.UnsetValue && values[1] != null && values[1] != DependencyProperty.UnsetValue && values[2] != null && values[2] != DependencyProperty.UnsetValue)
                {
                    bool showTitle = (bool)values[0];
                    string title = values[1] as string;
                    string automationId = values[2].ToString();

                    // The lookup key is built from the ID, e.g. ID Save gives
                    // IDS_Save_HelpToolTip.
                    string helpString = LanreLixLanguageManager.TranslateString(string.Format("IDS_{0}_HelpToolTip",automationId), null);

                    if(!helpString.IsNullOrEmpty() || showTitle)
                    {
                        StringBuilder sb = new StringBuilder();
                        if(showTitle)
                        {
                            sb.Append(title);
                        }
                        if(helpString != null)
                        {
                            // The colon and line break are added only when the title is shown and
                            // the help text is non-null, e.g. title Open with help X gives Open:,
                            // a line break, then X.
                            if(showTitle)
                            {
                                sb.Append(":");
                                sb.AppendLine("");
                            }
                            sb.Append(helpString);
                        }

                        convertedValue = sb.ToString();
                    }
                
                }
            
            }

            return convertedValue;
        }

        /// <summary>
        /// Konvertiert einen Wert zurück.<seealso cref="Convert"/>
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
