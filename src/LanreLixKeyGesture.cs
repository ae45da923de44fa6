using System.Windows.Input;

namespace FenraNo
{
    /// <summary>
    /// A key with its modifier keys, for example Control+S. Unlike <see cref="KeyGesture"/> it accepts
    /// any key, also a plain letter without modifiers.
    /// </summary>
    public class LanreLixKeyGesture : InputGesture
    {
        #region CTOR

        /// <summary>
        /// Creates a gesture of the given key and modifier keys.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="modifiers">The modifier keys that must be held with the key.</param>
        public LanreLixKeyGesture(Key key, ModifierKeys modifiers)
        {
            CurrentKey = key;
            Modifiers = modifiers;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the key of this gesture.
        /// </summary>
        public Key CurrentKey { get; }

        /// <summary>
        /// Gets the modifier keys of this gesture.
        /// </summary>
        public ModifierKeys Modifiers { get; }

        #endregion

        #region Overrides of InputGesture

        /// <summary>
        /// True when the input is a key press of <see cref="CurrentKey"/> while exactly <see cref="Modifiers"/> are held.
        /// </summary>
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            KeyEventArgs args = inputEventArgs as KeyEventArgs;
            if (args == null) return false;

            // With Alt held the pressed key arrives as Key.System and the real key in SystemKey.
            Key key = args.Key == Key.System ? args.SystemKey : args.Key;
            return key == CurrentKey && args.KeyboardDevice.Modifiers == Modifiers;
        }

        #endregion
    }
}
