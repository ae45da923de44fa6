using FenraNo.CustomControls;
using System.Windows.Automation.Peers;

namespace FenraNo.Automation
{
    /// <summary>
    /// LanreLixMasterDetailControlItemAutomationPeer automation overrides for the LanreLixMasterDetailControlItem component
    /// </summary>
    public class LanreLixMasterDetailControlItemAutomationPeer : ItemAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LanreLixMasterDetailControlItemAutomationPeer" /> class.
        /// </summary>
        /// <param name="item">The item</param>
        /// <param name="currentMasterDetailControlAutomationPeer"></param>
        public LanreLixMasterDetailControlItemAutomationPeer(object item, LanreLixMasterDetailControlAutomationPeer currentMasterDetailControlAutomationPeer)
            : base(item, currentMasterDetailControlAutomationPeer)
        {
        }

        /// <summary>
        /// Automation control type override that returns <see cref="AutomationControlType.ListItem" />
        /// </summary>
        /// <returns>A value of the <see cref="AutomationControlType" /> enumeration</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Screen readers and UI test tools see each master-detail item as a list item,
            // whatever object the items source holds.
            return AutomationControlType.ListItem;
        }

        /// <summary>
        /// Returns the control's type name, so UI test tools can tell these items apart from other
        /// list items.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return typeof(LanreLixMasterDetailControlItem).Name;
        }
    }
}
