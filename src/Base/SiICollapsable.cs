/*
 * Contract exposing a read-only flag telling whether an object can collapse.
 */
namespace FenraNo.Base
{
    public interface SiICollapsable
    {
        bool CanCollapse { get; }
    }
}
