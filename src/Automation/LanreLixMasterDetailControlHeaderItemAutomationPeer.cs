using System.Windows.Automation.Peers;

using FenraNo.CustomControls;

namespace FenraNo.Automation
{
    /// <summary>
    /// LanreLixMasterDetailControlHeaderItemAutomationPeer
    /// </summary>
    public class LanreLixMasterDetailControlHeaderItemAutomationPeer : ItemAutomationPeer
    {
        /// <summary>
        /// Constructor for the object LanreLixMasterDetailControlHeaderItemAutomationPeer.
        /// </summary>
        /// <param name="item">Item associated to this automation peer.</param>
        /// <param name="currentMasterDetailControlAutomationPeer">ListView Automation Peer associated to this instance.</param>
        public LanreLixMasterDetailControlHeaderItemAutomationPeer(object item, LanreLixMasterDetailControlHeaderAutomationPeer currentMasterDetailControlAutomationPeer)
            : base(item, currentMasterDetailControlAutomationPeer)
        {
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>One of the enumeration values that indicates the control type.</returns>
        /// <remarks>Called by System.Windows.Automation.Peers.AutomationPeer.GetAutomationControlType.</remarks>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Header entries are reported as list items of the header list.
            return AutomationControlType.ListItem;
        }

        /// <summary>
        /// The class name
        /// </summary>
        /// <returns>Returns the name of the class as a String.</returns>
        protected override string GetClassNameCore()
        {
            // Taken from the item type, so the class name stays in step with a rename.
            return typeof(LanreLixMasterDetailControlHeaderItem).Name;
        }
    }
}
