using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Base of the library's windows: decides what Alt+F4 does and tells whether the window has
    /// been closed.
    /// </summary>
    public class LanreLixWindow : Window
    {
        #region DependencyProperties

        /// <summary>
        /// Identifiziert die <see cref="AllowClosingWithAltF4"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty AllowClosingWithAltF4Property = DependencyProperty.Register(
            "AllowClosingWithAltF4", typeof(bool), typeof(LanreLixWindow), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Identifiziert die <see cref="ClosesMainWindowOnAltF4"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty ClosesMainWindowOnAltF4Property = DependencyProperty.Register(
            "ClosesMainWindowOnAltF4", typeof(bool), typeof(LanreLixWindow), new FrameworkPropertyMetadata(false));

        #endregion

        #region Properties

        /// <summary>
        /// Bestimmt, ob Alt+F4 dieses Fenster schließt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        public bool AllowClosingWithAltF4
        {
            get { return (bool)GetValue(AllowClosingWithAltF4Property); }
            set { SetValue(AllowClosingWithAltF4Property, value); }
        }

        /// <summary>
        /// Bestimmt, ob Alt+F4 in diesem Fenster das Hauptfenster der Anwendung schließt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        public bool ClosesMainWindowOnAltF4
        {
            get { return (bool)GetValue(ClosesMainWindowOnAltF4Property); }
            set { SetValue(ClosesMainWindowOnAltF4Property, value); }
        }

        /// <summary>
        /// True once the window has been closed; a closed window cannot be shown again.
        /// </summary>
        public bool HasBeenClosed { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Alt+F4 arrives as a system key. Handling it keeps it from the default window procedure,
        /// so the window does not close.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                if (!AllowClosingWithAltF4)
                {
                    e.Handled = true;
                }

                if (ClosesMainWindowOnAltF4)
                {
                    Window mainWindow = Application.Current != null ? Application.Current.MainWindow : null;

                    if (mainWindow != null && mainWindow != this)
                    {
                        e.Handled = true;
                        mainWindow.Close();
                    }
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            HasBeenClosed = true;
        }

        #endregion
    }
}
