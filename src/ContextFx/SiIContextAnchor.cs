/*
 * Anchor contract: anchor point relative to the root, a settable context node, and key matching
 * with an exactness flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using FenraNo.Attached;
using FenraNo.CustomControls;

namespace FenraNo.ContextFx
{
    public interface SiIContextAnchor
    {
        Point GetAnchorPositionToRoot();
        LanreLixContextNode ContextNode { get; set; }
        bool IsKeyMatches(object key, bool compareExact);
    }

}
