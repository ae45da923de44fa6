namespace FenraNo.CustomControls
{
    /// <summary>
    /// Item of a master-detail view; the collection of <see cref="SiIMasterDetailControl.Items"/> is typed on it.
    /// </summary>
    public interface SiIMasterDetailControlItem
    {
    }
}
