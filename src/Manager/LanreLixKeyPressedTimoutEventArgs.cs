/*
 * Keyboard event arguments that also carry the keys reported as pressed. The constructor copies
 * the keys into a private list, and PressedKeys exposes that list read-only.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;    

namespace FenraNo.Manager
{
    /// <summary>
    /// Event arguments for LanreLixTouchScreenMonitor.KeyPressedTimoutEvent
    /// </summary>
    public class LanreLixKeyPressedTimoutEventArgs : KeyboardEventArgs
    {

        /// <summary>
        /// The keys which were detected as pressed.
        /// </summary>
        private List<Key> _pressedKeys;
        public ReadOnlyCollection<Key> PressedKeys
        {
            get 
            {
                // This stays null only if the list was never set. The constructor always sets it,
                // so passing no keys gives an empty collection.
                ReadOnlyCollection<Key> keys = null;
                if (_pressedKeys != null)
                {
                    keys = _pressedKeys.AsReadOnly();
                }
                return keys; 
            }
        }

        public LanreLixKeyPressedTimoutEventArgs(KeyboardDevice keyboard, int timestamp, params Key[] keys)
            : base(keyboard, timestamp)
        {
            // Copying into a new list keeps later edits to the caller's array out of PressedKeys.
            // An explicitly passed null array makes this throw.
            _pressedKeys = new List<Key>(keys);
        }
    }
}
