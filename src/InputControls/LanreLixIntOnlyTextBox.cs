/*
 * A WPF text box that admits only characters that parse as integers. Typed text is checked in
 * OnPreviewTextInput through the virtual HandleTextInput, and pastes go through checkPastedInput,
 * which the constructor registers. Both use the virtual validateInputText, which subclasses
 * override to change the accepted format.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFLocalizeExtension.Engine;

namespace FenraNo.InputControls
{
    public class LanreLixIntOnlyTextBox : TextBox
    {
        public LanreLixIntOnlyTextBox()
        {
            // Registered per instance so every paste into this box goes through the virtual
            // checkPastedInput.
            DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler(checkPastedInput));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Space is marked handled during preview so it never reaches the box.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        protected override void OnPreviewTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            HandleTextInput(e);
        }

        protected virtual void HandleTextInput(TextCompositionEventArgs e)
        {
            if (!validateInputText(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Überprüft Paste Events und unterbindet eine Eingabe im Falle von
        /// ungültigem Text.
        /// Aufrufer: klassenintern
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void checkPastedInput(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = e.DataObject.GetData(typeof(string)).ToString();

                // A MaxLength of 0 means no limit, so only a positive limit rejects an over-long
                // paste.
                if (MaxLength > 0 && text.Length > MaxLength)
                    e.CancelCommand();
                else
                {
                    foreach (char c in text)
                    {
                        if (!validateInputText(c.ToString()))
                        {
                            e.CancelCommand();
                            return;
                        }
                    }
                }
            }
            else
            {
                // Clipboard data that is not a string is rejected.
                e.CancelCommand();
            }
        }

        protected virtual bool validateInputText(string inputText)
        {
            bool resultValue = false;

            int intCondition;
            // Called with one character or one composition at a time, so digits pass while '-' or
            // a letter fails.
            resultValue = int.TryParse(inputText, out intCondition);
            return resultValue;
        }
    }
}
