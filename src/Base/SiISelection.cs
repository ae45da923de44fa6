namespace FenraNo.Base
{
    /// <summary>
    /// Marks an items object that tracks the selected items among its descendants.
    /// </summary>
    /// <typeparam name="TItem">Item object</typeparam>
    public interface SiISelection<TItem>
    {
    }
}
