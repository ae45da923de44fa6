using System.Collections.Generic;
using System.Windows.Automation.Peers;

using FenraNo.CustomControls;

namespace FenraNo.Automation
{
    /// <summary>
    /// LanreLixMasterDetailControlAutomationPeer
    /// </summary>
    public class LanreLixMasterDetailControlAutomationPeer : ItemsControlAutomationPeer
    {
        /// <summary>
        /// Constructor for the object LanreLixMasterDetailControlAutomationPeer.
        /// </summary>
        /// <param name="currentMasterDetailControl">Owner object.</param>
        public LanreLixMasterDetailControlAutomationPeer(LanreLixMasterDetailControl currentMasterDetailControl)
            : base(currentMasterDetailControl)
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
            // Each item peer gets this peer as its container.
            return new LanreLixMasterDetailControlItemAutomationPeer(item, this);
        }

        /// <summary>
        /// Gets the collection of child elements of the System.Windows.Controls.ItemsControl type.
        /// </summary>
        /// <returns>A list of child System.Windows.Automation.Peers.AutomationPeer elements.</returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> children = base.GetChildrenCore();
            // The base can return null when there are no item peers; an empty list lets the header
            // and expander still be added.
            if (children == null)
            {
                children = new List<AutomationPeer>();
            }
            // Header and expander peers are appended after the item peers, so they come last in
            // the automation tree. New peers are built on every call.
            LanreLixMasterDetailControl owner = this.Owner as LanreLixMasterDetailControl;
            if (owner != null)
            {
                // Add header
                if (owner.Header != null)
                {
                    children.Add(new LanreLixMasterDetailControlHeaderAutomationPeer(owner.Header));
                }

                // Add content expander
                if (owner.ContentExpander != null)
                {
                    children.Add(new ExpanderAutomationPeer(owner.ContentExpander));
                }
            }
            return children;
        }

        /// <summary>
        /// AutomationControlType
        /// </summary>
        /// <returns>Returns the List enumeration value of AutomationControlType.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // The whole control is reported as a list.
            return AutomationControlType.List;
        }

        /// <summary>
        /// The class name
        /// </summary>
        /// <returns>Returns the name of the class as a String.</returns>
        protected override string GetClassNameCore()
        {
            // Taken from the type, so the class name stays in step with a rename.
            return typeof(LanreLixMasterDetailControl).Name;
        }
    }
}
