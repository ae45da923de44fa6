/*
 * Child items expose their parent items object and container; the internal variant makes both
 * settable and receives per-item property-change notifications.
 */
namespace FenraNo.Base
{
    public interface SiIChildObject
    {
        SiIItemsObject Parent { get; }
        object Container { get; }
    }

    internal interface SiIChildObjectInternal : SiIChildObject
    {
        SiIItemsObject ParentInternal { get; set; }
        object ContainerInternal { get; set; }
        void OnItemPropertyChanged(SiIChildObject item,string property);
    }
}
