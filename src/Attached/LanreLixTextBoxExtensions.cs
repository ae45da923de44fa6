/*
 * Attached bool properties that give a TextBox three behaviours. SelectsAllOnFocus hooks focus,
 * mouse and unload events, so entering the box selects its text and leaving it collapses the
 * selection to the end. UpdatesBindingSourceOnEnterKey hooks key and unload events, so Return
 * pushes the Text binding to its source and then selects the text. Both unhook on Unloaded and arm
 * a one-shot Loaded handler that hooks again only if the property is still true. SelectAllText
 * hooks nothing; each change of its value queues one SelectAll on the dispatcher. Elements that
 * are not a TextBox can hold these values but get no behaviour.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Threading;

namespace FenraNo.Attached
{
    /// <summary>
    /// Extensions for <see cref="TextBox"/> objects.
    /// </summary>
    public static class LanreLixTextBoxExtensions
    {
        #region Properties

        #region SelectsAllOnFocus

        /// <summary>
        /// Select all text in a <see cref="TextBox"/> if it receives focus.
        /// </summary>
        public static readonly DependencyProperty SelectsAllOnFocusProperty =
            DependencyProperty.RegisterAttached("SelectsAllOnFocus", typeof(bool), typeof(LanreLixTextBoxExtensions), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(SelectsAllOnFocusPropertyChanged)));

        [AttachedPropertyBrowsableForChildren]
        public static bool GetSelectsAllOnFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(SelectsAllOnFocusProperty);
        }
        public static void SetSelectsAllOnFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectsAllOnFocusProperty, value);
        }
        /// <summary>
        /// The callback runs only when the value actually changes, so setting true twice does not
        /// subscribe twice. True hooks the events and false unhooks them.
        /// </summary>
        private static void SelectsAllOnFocusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var selectAllTextBox = sender as TextBox;
            if (selectAllTextBox != null && args.NewValue != null)
            {
                var enableSelectAll = (bool)args.NewValue;
                if (enableSelectAll)
                {
                    RegisterSelectAllEvents(selectAllTextBox);
                }
                else
                {
                    UnregisterSelectAllEvents(selectAllTextBox);
                }
            }
        }
        /// <summary>
        /// Must not be called while the events are already hooked, or each handler would run twice;
        /// selectAllTextBox_Loaded unhooks first for that reason.
        /// </summary>
        private static void RegisterSelectAllEvents(TextBox selectAllTextBox)
        {
            if (selectAllTextBox != null)
            {
                selectAllTextBox.Unloaded += new RoutedEventHandler(selectAllTextBox_Unloaded);
                selectAllTextBox.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(selectAllTextBox_GotKeyboardFocus);
                selectAllTextBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(selectAllTextBox_LostKeyboardFocus);
                selectAllTextBox.GotFocus += new RoutedEventHandler(SelectAll);
                selectAllTextBox.PreviewMouseDown += new MouseButtonEventHandler(IgnoreMouseButton);
            }
        }
        private static void UnregisterSelectAllEvents(TextBox selectAllTextBox)
        {
            if (selectAllTextBox != null)
            {
                // A fresh delegate still removes the earlier one, because delegates to the same
                // static method compare equal. Removing a handler that was never added does
                // nothing.
                selectAllTextBox.Unloaded -= new RoutedEventHandler(selectAllTextBox_Unloaded);
                selectAllTextBox.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(selectAllTextBox_GotKeyboardFocus);
                selectAllTextBox.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(selectAllTextBox_LostKeyboardFocus);
                selectAllTextBox.GotFocus -= new RoutedEventHandler(SelectAll);
                selectAllTextBox.PreviewMouseDown -= new MouseButtonEventHandler(IgnoreMouseButton);
            }
        }
        /// <summary>
        /// After unload the handlers are gone; they come back when the box is loaded again and
        /// the property is still true.
        /// </summary>
        private static void selectAllTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            var selectAllTextBox = sender as TextBox;
            UnregisterSelectAllEvents(selectAllTextBox);
            if (selectAllTextBox != null)
            {
                // Removing before adding keeps at most one Loaded handler, even if the box is
                // unloaded several times before it loads again.
                selectAllTextBox.Loaded -= selectAllTextBox_Loaded;
                selectAllTextBox.Loaded += selectAllTextBox_Loaded;
            }
        }
        private static void selectAllTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            var selectAllTextBox = sender as TextBox;
            if (selectAllTextBox == null)
                return;
            // Detaching itself first makes this handler run once per unload.
            selectAllTextBox.Loaded -= selectAllTextBox_Loaded;
            if (GetSelectsAllOnFocus(selectAllTextBox))
            {
                // If the property was set back to true while the box was unloaded, the changed
                // callback has already hooked the events; unhooking first leaves exactly one of
                // each.
                UnregisterSelectAllEvents(selectAllTextBox);
                RegisterSelectAllEvents(selectAllTextBox);
            }
        }
        private static void selectAllTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var selectAllTextBox = sender as TextBox;
            if (selectAllTextBox != null)
            {
                // Acts only when the box itself is the new focus, not when the event reaches it
                // from another element.
                if (selectAllTextBox == e.NewFocus)
                {
                    // True when the left, right or middle button is down. Tabbing in with no
                    // button down selects everything here. A click skips this path and relies on
                    // GotFocus, which is raised when IgnoreMouseButton calls Focus.
                    bool isMouseButtonPressed = !(Mouse.LeftButton != MouseButtonState.Pressed && Mouse.RightButton != MouseButtonState.Pressed) ||
                        Mouse.MiddleButton == MouseButtonState.Pressed;

                    if (!isMouseButtonPressed)
                    {
                        selectAllTextBox.SelectAll();
                    }
                }
            }
        }
        private static void selectAllTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var selectAllTextBox = sender as TextBox;
            if (selectAllTextBox != null)
            {
                if (selectAllTextBox == e.OldFocus)
                {
                    // Puts the caret after the last character with an empty selection, so the
                    // highlight does not stay after focus leaves.
                    selectAllTextBox.Select(selectAllTextBox.Text.Length, 0);
                }
            }
        }
        private static void SelectAll(object sender, RoutedEventArgs e)
        {
            // Uses OriginalSource, so a GotFocus that reaches the box from an element that is not
            // a TextBox is ignored.
            var textBox = e.OriginalSource as TextBox;
            if (textBox == null)
                return;

            textBox.SelectAll();
        }
        private static void IgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;
            // Only the first press on an unfocused box is swallowed. Once focus is inside, clicks
            // reach the TextBox, so the caret can be placed or text dragged.
            if (textBox == null || textBox.IsKeyboardFocusWithin)
                return;

            // Marking the press handled keeps the TextBox from placing the caret, which would undo
            // the selection made when Focus below raises GotFocus.
            e.Handled = true;

            textBox.Focus();
        }
        #endregion

        #region UpdatesBindingSourceOnEnterKey

        /// <summary>
        /// Update the binding of a <see cref="TextBox"/> when the enter key is pressed.
        /// </summary>
        public static readonly DependencyProperty UpdatesBindingSourceOnEnterKeyProperty =
            DependencyProperty.RegisterAttached("UpdatesBindingSourceOnEnterKey", typeof(bool), typeof(LanreLixTextBoxExtensions), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(UpdatesBindingSourceOnEnterKeyPropertyChanged)));

        [AttachedPropertyBrowsableForChildren]
        public static bool GetUpdatesBindingSourceOnEnterKey(DependencyObject obj)
        {
            return (bool)obj.GetValue(UpdatesBindingSourceOnEnterKeyProperty);
        }
        public static void SetUpdatesBindingSourceOnEnterKey(DependencyObject obj, bool value)
        {
            obj.SetValue(UpdatesBindingSourceOnEnterKeyProperty, value);
        }
        private static void UpdatesBindingSourceOnEnterKeyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var enterKeyTextBox = sender as TextBox;
            if (enterKeyTextBox != null && args.NewValue != null)
            {
                var enableEnterKey = (bool)args.NewValue;
                if (enableEnterKey)
                {
                    RegisterEnterKeyEvents(enterKeyTextBox);
                }
                else
                {
                    UnregisterEnterKeyEvents(enterKeyTextBox);
                }
            }
        }
        /// <summary>
        /// Callers pass a non-null TextBox; unlike the select-all pair, these methods do not check
        /// for null.
        /// </summary>
        private static void RegisterEnterKeyEvents(TextBox enterKeyTextBox)
        {
            enterKeyTextBox.PreviewKeyUp += new KeyEventHandler(enterKeyTextBox_PreviewKeyUp);
            enterKeyTextBox.KeyUp += enterKeyTextBox_KeyUp;
            enterKeyTextBox.Unloaded += new RoutedEventHandler(enterKeyTextBox_Unloaded);
        }
        private static void UnregisterEnterKeyEvents(TextBox enterKeyTextBox)
        {
            enterKeyTextBox.PreviewKeyUp -= new KeyEventHandler(enterKeyTextBox_PreviewKeyUp);
            enterKeyTextBox.KeyUp -= enterKeyTextBox_KeyUp;
            enterKeyTextBox.Unloaded -= new RoutedEventHandler(enterKeyTextBox_Unloaded);
        }
        private static void enterKeyTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            var enterKeyTextBox = sender as TextBox;
            UnregisterEnterKeyEvents(enterKeyTextBox);
            enterKeyTextBox.Loaded -= enterKeyTextBox_Loaded;
            enterKeyTextBox.Loaded += enterKeyTextBox_Loaded;
        }
        private static void enterKeyTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            var enterKeyTextBox = sender as TextBox;
            if (enterKeyTextBox == null)
                return;
            enterKeyTextBox.Loaded -= enterKeyTextBox_Loaded;
            if (GetUpdatesBindingSourceOnEnterKey(enterKeyTextBox))
            {
                UnregisterEnterKeyEvents(enterKeyTextBox);
                RegisterEnterKeyEvents(enterKeyTextBox);
            }
        }
        /// <summary>
        /// PreviewKeyUp tunnels and runs before KeyUp, so the source is updated before
        /// enterKeyTextBox_KeyUp selects the text. Key.Return and Key.Enter are the same value.
        /// </summary>
        private static void enterKeyTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var maskedTextBox = sender as TextBox;
                if (maskedTextBox != null)
                {
                    // UpdateSource pushes the current Text even when the binding's
                    // UpdateSourceTrigger is LostFocus, so the value commits without leaving the
                    // box. A box with no Text binding is left alone.
                    BindingExpression be = BindingOperations.GetBindingExpression(maskedTextBox, TextBox.TextProperty);
                    if (be != null)
                    {
                        be.UpdateSource();
                    }
                }
            }
        }
        private static void enterKeyTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var textBox = sender as TextBox;

                if (textBox != null)
                {
                    // Selecting after the commit lets the next typing replace the committed value.
                    textBox.SelectAll();
                }
            }
        }
        #endregion

        #region SelectAllText

        /// <summary>
        /// Selects all text in a <see cref="TextBox"/> when this property changes.
        /// </summary>
        public static readonly DependencyProperty SelectAllTextProperty =
            DependencyProperty.RegisterAttached("SelectAllText", typeof(bool), typeof(LanreLixTextBoxExtensions), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(onLanreLixSelectAllTextBehaviorChanged)));

        /// <summary>
        /// Runs on every change of the value in either direction, so switching from true to false
        /// also selects. Setting the same value again does nothing, because no change is raised.
        /// </summary>
        private static void onLanreLixSelectAllTextBehaviorChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            TextBox target = element as TextBox;

            if (target == null)
                return;

            // Queued at Input priority, which is below Normal, DataBind, Render and Loaded, so
            // higher-priority work already queued, such as pending binding updates, runs first.
            target.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A box that cannot take focus is skipped.
                if (target.Focusable)
                {
                    // Any exception from SelectAll is swallowed, and the selection stays as it
                    // was.
                    try
                    {
                        target.SelectAll();
                    }
                    catch
                    {
                    }
                }
            }), DispatcherPriority.Input);
        }


        public static bool GetSelectAllText(DependencyObject element)
        {
            // A null element reads as false and a null set is ignored, instead of throwing.
            if (element != null)
            {
                return (bool)element.GetValue(SelectAllTextProperty);
            }
            return false;
        }

        public static void SetSelectAllText(DependencyObject element, bool value)
        {
            if (element != null)
            {
                element.SetValue(SelectAllTextProperty, value);
            }
        }
        #endregion


        #endregion Properties
    }
}
