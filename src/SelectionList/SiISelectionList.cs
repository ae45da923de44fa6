namespace FenraNo.SelectionList
{
    /// <summary>
    /// Marks a selection list model fed from data records of TItemData.
    /// </summary>
    public interface SiISelectionList<TItemData, TSelectionListType>
        where TSelectionListType : struct
    {
    }
}
