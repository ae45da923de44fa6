/*
 * A WPF text box that accepts only floating-point input in the current culture and mirrors a
 * bindable DataText property into its Text. Typed text and pastes are filtered through
 * validateInputText, with an extra rule that allows one decimal separator. When DataText changes
 * to a numerically different value, Text is replaced while _dataTextChange is set. OnTextChanged
 * uses that flag to put the caret back where it was after the last user edit.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenraNo.InputControls
{
    public class LanreLixFloatOnlyTextBox : LanreLixIntOnlyTextBox
    {
        /// <summary>
        /// True only during the Text update made from DataText, so OnTextChanged can tell that
        /// update apart from user edits.
        /// </summary>
        private bool _dataTextChange = false;

        /// <summary>
        /// Caret position recorded after each user edit and restored after a DataText update.
        /// </summary>
        private int _carretIndex = 0;

        public static readonly DependencyProperty DataTextProperty =
            DependencyProperty.RegisterAttached("DataText", typeof(string), typeof(LanreLixFloatOnlyTextBox),
                            new FrameworkPropertyMetadata(string.Empty, DataTextPropertyChanged, DataTextCoerceValue));

        /// <summary>
        /// Invokes when the text has changed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            // For DataText-driven updates base.OnTextChanged is skipped, so the TextChanged event
            // is not raised for them, and the caret returns to where the user last left it.
            if (_dataTextChange)
            {
                CaretIndex = _carretIndex;
            }
            else
            {
                base.OnTextChanged(e);
                _carretIndex = this.CaretIndex;
            }
        }

        [AttachedPropertyBrowsableForChildren]
        public static string GetDataText(DependencyObject obj)
        {
            return (string)obj.GetValue(DataTextProperty);
        }

        private static void DataTextPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            var textBox = sender as LanreLixFloatOnlyTextBox;
            if (textBox != null && args.NewValue != null)
            {
                var inputText = (string)args.NewValue;
                float dataTextFloatValue = 0;
                float currentTextfloatValue = 0;
                // Both strings are parsed with NumberStyles.Any in the current culture, and equal
                // floats leave Text untouched: with a '.' separator, DataText "1.5" keeps a typed
                // "1.50" as it is. If either string fails to parse, Text is replaced.
                if (float.TryParse(inputText, NumberStyles.Any, CultureInfo.CurrentCulture, out dataTextFloatValue)
                    && float.TryParse(textBox.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out currentTextfloatValue))
                {
                    if (dataTextFloatValue.Equals(currentTextfloatValue))
                    {
                        return;
                    }
                }

                // The flag is set around the update so the OnTextChanged it triggers restores the
                // caret instead of recording a new position.
                textBox._dataTextChange = true;
                textBox.SetCurrentValue(TextProperty, inputText);
                textBox._dataTextChange = false;
            }
        }

        public static void SetDataText(DependencyObject obj, string value)
        {
            obj.SetValue(DataTextProperty, value);
        }

        private static object DataTextCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }

        protected override bool validateInputText(string inputText)
        {
            bool resultValue = false;

            float floatCondition;
            resultValue = float.TryParse(inputText, NumberStyles.Any, CultureInfo.CurrentCulture, out floatCondition);
            return resultValue;
        }

        protected override void HandleTextInput(TextCompositionEventArgs e)
        {
            // A lone separator does not parse as a float, so it is checked separately and accepted
            // only when Text has neither ',' nor '.'.
            if (e.Text.Equals(",") || e.Text.Equals("."))
            {
                if (this.Text.Contains(",") || this.Text.Contains("."))
                {
                    e.Handled = true;
                }
                else
                {
                }
            }
            else if (!validateInputText(e.Text))
            {
                e.Handled = true;
            }
        }

        protected override void checkPastedInput(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = e.DataObject.GetData(typeof(string)).ToString();

                // Each pasted character must parse as a float on its own, and unlike the base
                // class no MaxLength check is made here.
                foreach (char c in text)
                {
                    if (!validateInputText(c.ToString()))
                    {
                        e.CancelCommand();
                        return;
                    }
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        public bool HasDecimalSeparatorOnIndex(int index)
        {
            var resultValue = false;
            // Empty or whitespace Text returns false without indexing; otherwise index must lie
            // within Text.
            if (!String.IsNullOrWhiteSpace(this.Text))
            {
                // Convert.ToChar throws unless the culture's decimal separator is exactly one
                // character.
                var decimalSeparatorChar = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                if (this.Text[index].Equals(decimalSeparatorChar))
                {
                    resultValue = true;
                }
            }
            return resultValue;
        }
    }
}
