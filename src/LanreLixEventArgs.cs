using System;

namespace FenraNo
{
    /// <summary>
    /// Event argument with a payload. Handlers may overwrite <see cref="Data"/>; the raiser
    /// reads it back afterwards.
    /// </summary>
    public class LanreLixEventArgs<T> : EventArgs
    {
        private T data;

        public LanreLixEventArgs(T data)
        {
            this.data = data;
        }

        public T Data
        {
            get { return data; }
            set { data = value; }
        }
    }
}
