using System.Collections;
using System.ComponentModel;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Base of the comparers set as a column's CurrentColumnComparer. The data grid hands it the
    /// property to compare and the direction before it installs it as the view's CustomSort, which
    /// ignores SortDescriptions, so the comparer applies the direction itself.
    /// </summary>
    public abstract class LanreLixComparatorBase : IComparer
    {
        #region Properties

        /// <summary>
        /// Name or dotted path of the property of each item that is compared; when empty the items
        /// themselves are compared.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Descending reverses the order that <see cref="CompareValues"/> gives.
        /// </summary>
        public ListSortDirection SortDirection { get; set; }

        #endregion

        #region Methods

        public int Compare(object x, object y)
        {
            int result = CompareValues(GetPropertyValue(x), GetPropertyValue(y));
            return SortDirection == ListSortDirection.Descending ? -result : result;
        }

        /// <summary>
        /// Compares the values of the two items in ascending order.
        /// </summary>
        protected abstract int CompareValues(object x, object y);

        /// <summary>
        /// Follows PropertyName from the item; a missing property or a null on the way gives null.
        /// </summary>
        private object GetPropertyValue(object item)
        {
            if (string.IsNullOrEmpty(PropertyName))
            {
                return item;
            }
            object value = item;
            foreach (string name in PropertyName.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                PropertyDescriptor property = TypeDescriptor.GetProperties(value).Find(name, false);
                value = property != null ? property.GetValue(value) : null;
            }
            return value;
        }

        #endregion
    }
}
