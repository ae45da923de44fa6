/*
 * Arrow repeat button that is also a drag-and-drop target, so a drag held over it keeps firing its
 * Command. Drag enter sets IsDragMouseOver and starts a 500 ms timer. Each tick executes the
 * command while the left mouse button stays pressed; otherwise the tick clears the flag and
 * discards the timer. CanDrop restarts the timer and always refuses the drop, and drag leave
 * clears the flag and discards the timer.
 */
using System;
using System.ComponentModel;
using FenraNo.DragDrop;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;

namespace FenraNo
{
    public class LanreLixScrollViewerButtonSmall : LanreLixScrollViewerButtonBase, SiIDragDropTarget
    {
        /// <summary>
        /// Interval in milliseconds, so a held drag fires the command at most about twice a second.
        /// </summary>
        private const int DragScrollingRefreshTime = 500;
        private DispatcherTimer _dragScrollingTimer;

        /// <summary>
        /// Identifiziert das <see cref="IsDragMouseOver"/>-Abhängigkeitseigenschaft
        /// </summary>
        public static readonly DependencyProperty IsDragMouseOverProperty =
            DependencyProperty.Register("IsDragMouseOver", typeof(bool), typeof(LanreLixScrollViewerButtonSmall), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt zurück oder setzt (private) einen Wert, der bestimmt, ob die Maus während eines Drag-Vorganges über diesem Element liegt.
        /// </summary>
        [Description("Gibt zurück oder setzt (private) einen Wert, der bestimmt, ob die Maus während eines Drag-Vorganges über diesem Element liegt.")]
        [System.ComponentModel.Browsable(true)]
        public bool IsDragMouseOver
        {
            get
            {
                return (bool)GetValue(IsDragMouseOverProperty);
            }
            set
            {
                SetValue(IsDragMouseOverProperty, value);
            }
        }

        static LanreLixScrollViewerButtonSmall()
        {
            DefaultStyleKeyProperty.OverrideMetadata
                (typeof(LanreLixScrollViewerButtonSmall), new FrameworkPropertyMetadata(typeof(LanreLixScrollViewerButtonSmall)));
        }

        private void StartDragScrollingTimer()
        {
            if (_dragScrollingTimer == null)
            {
                // This DispatcherTimer constructor overload with a callback starts the timer at
                // once, so only a reused timer needs an explicit Start.
                _dragScrollingTimer = new DispatcherTimer(
                    new TimeSpan(0, 0, 0, 0, DragScrollingRefreshTime), DispatcherPriority.Send,
                    DragScrollingTimerTick, Dispatcher);
            }
            else
            {
                _dragScrollingTimer.Start();
            }
        }

        private void StopDragScrollingTimer()
        {
            if (_dragScrollingTimer != null)
            {
                _dragScrollingTimer.Stop();
                // Dropping the reference means the next start builds a fresh timer.
                _dragScrollingTimer = null;
            }
        }

        /// <summary>
        /// Stopping and then starting resets the interval, so the next tick comes a full 500 ms
        /// after the latest call. An existing timer is reused rather than replaced.
        /// </summary>
        private void RestartDragScrollingTimer()
        {
            if (_dragScrollingTimer != null)
            {
                _dragScrollingTimer.Stop();
            }

            StartDragScrollingTimer();
        }

        private void DragScrollingTimerTick(object sender, EventArgs args)
        {
            // Focuses the button before executing. CanExecute is checked on every tick, so a
            // command that cannot run skips that tick while the timer keeps running.
            if (Command != null && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Focus();
                if (Command.CanExecute(null))
                {
                    Command.Execute(null);
                }
            }
            else
            {
                // Maus ist nicht mehr gedrückt -> Timer beenden
                IsDragMouseOver = false;
                StopDragScrollingTimer();
            }
        }

        #region SiIDragDropTarget

        public bool CanDrop(object dragData)
        {
            RestartDragScrollingTimer();
            // Returns false, so this button is never a drop target; the call is used only to
            // restart the timer.
            return false;
        }

        public void OnDragEnter()
        {
            IsDragMouseOver = true;
            StartDragScrollingTimer();
        }

        public void OnDragLeave()
        {
            IsDragMouseOver = false;
            StopDragScrollingTimer();
        }

        #endregion SiIDragDropTarget
    }
}
