using System;

namespace FenraNo.Position
{
    /// <summary>
    /// A position key that wraps any key object, for example the text of an anchor written in XAML.
    /// </summary>
    public class LanreLixPositionKey : SiIPositionKey
    {
        /// <summary>
        /// Initializes a new key for the given key object.
        /// </summary>
        public LanreLixPositionKey(object keyObject)
        {
            KeyObject = keyObject;
        }

        /// <summary>
        /// The object that identifies the key.
        /// </summary>
        public object KeyObject { get; private set; }

        #region SiIPositionKey
        /// <summary>
        /// An exact match needs a key of the same type with an equal key object. A loose match
        /// needs any <see cref="LanreLixPositionKey"/> whose key object gives the same trimmed text,
        /// so "1" matches the number 1 and " Left" matches "Left".
        /// </summary>
        public bool IsMatchTo(SiIPositionKey other, bool compareExact)
        {
            if (compareExact)
                return Equals(other);

            var key = other as LanreLixPositionKey;
            return key != null && GetText() == key.GetText();
        }
        #endregion

        #region Object
        /// <summary>
        /// Keys of the same type with equal key objects are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var key = obj as LanreLixPositionKey;
            return key != null && key.GetType() == GetType() && object.Equals(KeyObject, key.KeyObject);
        }

        public override int GetHashCode()
        {
            return KeyObject != null ? KeyObject.GetHashCode() : 0;
        }

        /// <summary>
        /// Returns the text of the key object.
        /// </summary>
        public override string ToString()
        {
            return Convert.ToString(KeyObject);
        }
        #endregion

        private string GetText()
        {
            return ToString().Trim();
        }
    }
}
