/*
 * Contract reporting through a read-only flag whether an element is unloaded.
 */
namespace FenraNo
{
    public interface SiIFrameworkElementUnloaded
    {
        bool IsUnloaded { get; }
    }
}
