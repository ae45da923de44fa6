/*
 * Moves a TextBox's caret to the end of its text whenever it gains focus, hooking GotFocus on
 * attach and unhooking it on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace FenraNo.Behaviors
{
    public class LanreLixSetCursorToEndTextBoxBehavior : Behavior<UIElement>
    {
        private TextBox _textBox;
        protected override void OnAttached()
        {
            base.OnAttached();

            // Attaching to any other UIElement is allowed but does nothing, since no handler is
            // hooked.
            _textBox = this.AssociatedObject as System.Windows.Controls.TextBox;

            if (_textBox != null)
            {
                _textBox.GotFocus += OnTextBoxGotFocus;
            }
        }
        protected override void OnDetaching()
        {
            if (_textBox != null)
            {
                _textBox.GotFocus -= OnTextBoxGotFocus;

            }

            base.OnDetaching();
        }

        private void OnTextBoxGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // For text "abc" the index becomes 3, just after the last character.
            _textBox.CaretIndex = _textBox.Text.Length;
        }
    }

}
