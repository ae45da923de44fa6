using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

using FenraNo.CustomControls;

namespace FenraNo.Automation
{
    /// <summary>
    /// LanreLixMasterDetailControlHeaderAutomationPeer
    /// </summary>
    public class LanreLixMasterDetailControlHeaderAutomationPeer : ItemsControlAutomationPeer
    {
        /// <summary>
        /// Constructor for the object LanreLixMasterDetailControlHeaderAutomationPeer.
        /// </summary>
        /// <param name="currentMasterDetailControlHeader">Owner object.</param>
        public LanreLixMasterDetailControlHeaderAutomationPeer(LanreLixMasterDetailControlHeader currentMasterDetailControlHeader)
            : base(currentMasterDetailControlHeader)
        {
        }

        /// <summary>
        /// Create the Item dependent automation peers.
        /// </summary>
        /// <param name="item">Item associated with the automation peer.</param>
        /// <returns>Returns the singleton instance of the Item Automation Peer.</returns>
        /// <remarks>The overridable method is called by the framework to create the Item. derived classes will return their automation peers classes.</remarks>
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // Each header item peer gets this peer as its container. Children come from the base
            // items logic, since no extra peers are added here.
            return new LanreLixMasterDetailControlHeaderItemAutomationPeer(item, this);
        }

        /// <summary>
        /// AutomationControlType
        /// </summary>
        /// <returns>Returns the List enumeration value of AutomationControlType.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // The header is reported as a list of its own.
            return AutomationControlType.List;
        }

        /// <summary>
        /// The class name
        /// </summary>
        /// <returns>Returns the name of the class as a String.</returns>
        protected override string GetClassNameCore()
        {
            // Taken from the type, so the class name stays in step with a rename.
            return typeof(LanreLixMasterDetailControlHeader).Name;
        }
    }
}
