/*
 * Contract exposing a read-only automation id string for an object.
 */
namespace FenraNo.Automation
{
    public interface SiIAutomationIdProvider
    {
        string AutomationId { get; }
    }
}
