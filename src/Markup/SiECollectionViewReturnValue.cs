namespace FenraNo.Markup
{
    #region Enum

    /// <summary>
    /// What a collection view extension returns from its filtered view.
    /// </summary>
    public enum SiECollectionViewReturnValue
    {
        /// <summary>
        /// The collection view itself (with a ValuePath, the list of the items' values).
        /// </summary>
        Enumeration,
        /// <summary>
        /// A list copied from the view, or of the items' values with a ValuePath.
        /// </summary>
        List,
        /// <summary>
        /// The number of items in the view.
        /// </summary>
        Count,
        /// <summary>
        /// The view's current item.
        /// </summary>
        CurrentItem,
        /// <summary>
        /// The first item of the view, or null when it is empty.
        /// </summary>
        FirstItem
    }
    #endregion
}
