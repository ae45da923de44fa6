using FenraNo.StepMenu;
using System.Windows.Automation.Peers;

namespace FenraNo.Automation
{
    /// <summary>
    /// LanreLixStepMenuItemAutomationPeer automation overrides for the LanreLixStepMenuItem component
    /// </summary>
    public class LanreLixStepMenuItemAutomationPeer : ItemAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LanreLixStepMenuItemAutomationPeer" /> class.
        /// </summary>
        /// <param name="item">The item</param>
        /// <param name="stepMenuAutomationPeer"></param>
        public LanreLixStepMenuItemAutomationPeer(object item, LanreLixStepMenuAutomationPeer stepMenuAutomationPeer)
            : base(item, stepMenuAutomationPeer)
        {
        }

        /// <summary>
        /// Automation control type override that returns <see cref="AutomationControlType.MenuItem" />
        /// </summary>
        /// <returns>A value of the <see cref="AutomationControlType" /> enumeration</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Pairs with the Menu type of the parent peer, so tools see a normal menu and
            // menu-item hierarchy.
            return AutomationControlType.MenuItem;
        }

        /// <summary>
        /// Reports the item control's type name, so tools can tell step menu entries apart from
        /// other menu items.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return typeof(LanreLixStepMenuItem).Name;
        }
    }
}
