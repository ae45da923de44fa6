/*
 * Carries a mutable Handled flag through an event so handlers can mark it as processed; the
 * generic subclass adds a read-only Data payload that is fixed at construction.
 */
using System;

namespace FenraNo
{
    /// <summary>
    /// Event-Argument, das anzeigt, ob das Ereignis <see cref="LanreLixHandledEventArgs.Handled"/> behandelt wurde.
    /// </summary>
    public class LanreLixHandledEventArgs : EventArgs
    {
        private bool handled;

        public LanreLixHandledEventArgs(bool handled)
        {
            this.handled = handled;
        }

        public LanreLixHandledEventArgs()
        {
        }

        public bool Handled
        {
            get { return handled; }
            set { handled = value; }
        }
    }

    public class LanreLixHandledEventArgs<TData> : LanreLixHandledEventArgs
    {
        private TData data;

        public LanreLixHandledEventArgs(TData data, bool handled)
            : base(handled)
        {
            this.data = data;
        }

        /// <summary>
        /// Leaves Handled at false, because the base parameterless constructor does not set the
        /// field.
        /// </summary>
        public LanreLixHandledEventArgs(TData data)
        {
            this.data = data;
        }

        public TData Data
        {
            get { return data; }
        }
    }
}
