using System.Windows.Input;

namespace FenraNo.Manager
{
    /// <summary>
    /// Raises <see cref="PreviewKeyDown"/> for every key pressed on the UI thread, whichever element has the
    /// keyboard focus, so that a control can take keys without being focused.
    /// </summary>
    public class LanreLixKeyboardManager
    {
        private static LanreLixKeyboardManager _instance;

        /// <summary>
        /// Gets the one and only instance, created on first access. It must be first accessed on the UI thread.
        /// </summary>
        public static LanreLixKeyboardManager Instance
        {
            get { return _instance ?? (_instance = new LanreLixKeyboardManager()); }
        }

        private LanreLixKeyboardManager()
        {
            InputManager.Current.PreProcessInput += InputManager_PreProcessInput;
        }

        /// <summary>
        /// Occurs when a key is pressed, before the focused element receives it.
        /// </summary>
        public event KeyEventHandler PreviewKeyDown;

        private void InputManager_PreProcessInput(object sender, PreProcessInputEventArgs e)
        {
            KeyEventArgs args = e.StagingItem.Input as KeyEventArgs;
            if (args != null && args.RoutedEvent == Keyboard.PreviewKeyDownEvent)
            {
                PreviewKeyDown?.Invoke(this, args);
            }
        }
    }
}
