using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenraNo.Manager;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Stellt eine XAML-Komponente dar, welche einen Tastenkürzel-Indikator/Key-Caption darstellt, der definiert, welche Tastenkombination die referenzierte Funktion anspricht.
    /// </summary>
    public class LanreLixShortcutIndicator : Control
    {
        private static List<ModifierKeys> _sortedModifiers;

        /// <summary>
        /// Sortierte Modifier, in der Reihenfolge, in der sie in einem Shortcut dargestellt werden sollen.
        /// </summary>
        static LanreLixShortcutIndicator()
        {
            _sortedModifiers = new List<ModifierKeys>() { ModifierKeys.Control, ModifierKeys.Alt, ModifierKeys.Shift, ModifierKeys.Windows };
            // Every change of ShortcutGesture recomputes DisplayText via the callback; the default
            // null leaves DisplayText null until a gesture is assigned.
            ShortcutGestureProperty = DependencyProperty.Register("ShortcutGesture", typeof(LanreLixKeyGesture), typeof(LanreLixShortcutIndicator), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ShortcutGesturePropertyChanged)));
            // DisplayText is registered read-only so only this control can set it, through
            // DisplayTextPropertyKey; callers and bindings can only read it.
            DisplayTextPropertyKey = DependencyProperty.RegisterReadOnly("DisplayText", typeof(string), typeof(LanreLixShortcutIndicator), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            DisplayTextProperty = DisplayTextPropertyKey.DependencyProperty;

            // Points the default style lookup at this type so the theme template for
            // LanreLixShortcutIndicator is applied instead of the base Control style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixShortcutIndicator), new FrameworkPropertyMetadata(typeof(LanreLixShortcutIndicator)));
        }

        /// <summary>
        /// Ruft die Tastenkombination dieses LanreLixShortcutIndicators ab oder legt diese fest.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Definiert den Shortcut, der in diesem LanreLixShortcutIndicator angezeigt werden soll.")]
        public LanreLixKeyGesture ShortcutGesture
        {
            get { return (LanreLixKeyGesture)GetValue(ShortcutGestureProperty); }
            set { SetValue(ShortcutGestureProperty, value); }
        }
        /// <summary>
        /// Stellt die zugrundeliegende DependencyProperty für <see cref="ShortcutGesture"/> dar.
        /// </summary>
        public static readonly DependencyProperty ShortcutGestureProperty;
        private static void ShortcutGesturePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var shortcutIndicator = sender as LanreLixShortcutIndicator;
            if (shortcutIndicator != null)
            {
                shortcutIndicator.UpdateDisplayText();
            }
        }

        private static readonly DependencyPropertyKey DisplayTextPropertyKey;

        /// <summary>
        /// Stellt die zugrundeliegende DependencyProperty für <see cref="DisplayText"/> dar.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty;
        /// <summary>
        /// Ruft den aktuellen Anzeigetext für diesen LanreLixShortcutIndicator ab.
        /// </summary>
        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            private set { SetValue(DisplayTextPropertyKey, value); }
        }

        private void UpdateDisplayText()
        {
            // A null gesture clears the text to null, not to an empty string, so bindings can tell
            // "no shortcut" from an empty caption.
            if (ShortcutGesture == null)
            {
                DisplayText = null;
                return;
            }

            var parts = new List<string>();
            parts.AddRange(GetModifierTexts(ShortcutGesture.Modifiers));
            parts.Add(GetKeyText(ShortcutGesture.CurrentKey));

            // Example: Modifiers Shift|Control with key S gives the parts Control, Shift, S,
            // joined as "Control+Shift+S" before translation of the modifier labels.
            DisplayText = String.Join("+", parts);
        }

        /// <summary>
        /// Richtet ein IEnumerable aus angezeigten Texten für die gegebenenen Modifier ein. Der Rückgabewert folgt der festgelegten Sortierung der Modifier.
        /// </summary>
        /// <param name="modifiers">Die Modifier, welche in Form ihrer angezeigten Texte zurückgegeben werden sollen.</param>
        private IEnumerable<string> GetModifierTexts(ModifierKeys modifiers)
        {
            var texts = new List<string>();
            // The fixed list sets the display order, so modifiers always come out as Control, Alt,
            // Shift, Windows regardless of flag value order; a modifier missing from this list is
            // never shown.
            foreach (var modifier in _sortedModifiers)
            {
                // ModifierKeys.None is zero, and HasFlag(None) is true for every value, so without
                // this skip "None" would be added to every shortcut.
                if (modifier == ModifierKeys.None) continue;
                if (modifiers.HasFlag(modifier))
                {
                    texts.Add(GetModifierText(modifier));
                }
            }
            return texts;
        }

        private string GetModifierText(ModifierKeys modifier)
        {
            // Es kommt zur Resource innerhalb von "IDS_ModifierKeys[_modifier]"
            string resolvingString = "IDS_" + typeof(ModifierKeys).Name + "_" + modifier.ToString();
            // The untranslated enum name is passed as the fallback text, e.g. "Alt" for the
            // resource key "IDS_ModifierKeys_Alt".
            return LanreLixLanguageManager.TranslateString(resolvingString, modifier.ToString());
        }

        private string GetKeyText(Key key)
        {
            // The key is shown by its enum name without translation, so for example D1 appears as
            // "D1".
            return key.ToString();
        }
    }
}
