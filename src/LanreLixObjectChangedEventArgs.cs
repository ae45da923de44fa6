using System;

namespace FenraNo
{
    /// <summary>
    /// Stellt die Daten für ein Ereignis bereit, bei dem sich ein Element geändert hat.
    /// </summary>
    /// <typeparam name="TObject">Typ des Elementes.</typeparam>
    public class LanreLixObjectChangedEventArgs<TObject> : EventArgs
    {
        /// <summary>
        /// Vorheriges Element.
        /// </summary>
        public TObject OldElement { get; private set; }

        /// <summary>
        /// Neues Element.
        /// </summary>
        public TObject NewElement { get; private set; }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public LanreLixObjectChangedEventArgs(TObject oldElement, TObject newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }
    }
}
