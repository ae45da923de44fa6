using FenraNo.StepMenu;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FenraNo.Automation
{
    /// <summary>
    /// LanreLixStepMenuAutomationPeer automation overrides for the LanreLixStepMenu component
    /// </summary>
    public class LanreLixStepMenuAutomationPeer : ItemsControlAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LanreLixStepMenuAutomationPeer" /> class.
        /// </summary>
        /// <param name="stepMenu">The step menu</param>
        public LanreLixStepMenuAutomationPeer(LanreLixStepMenu stepMenu)
            : base(stepMenu)
        {
        }
        /// <summary>
        /// Creates a new AutomationPeer for an item of this LanreLixStepMenu component
        /// </summary>
        /// <param name="item">The item</param>
        /// <returns>A new LanreLixStepMenuItemAutomationPeer instance</returns>
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // Every item gets a menu-item peer, whatever object the items source holds, so the
            // parent peer and item peers stay paired.
            return new LanreLixStepMenuItemAutomationPeer(item, this);
        }

        /// <summary>
        /// Automation control type override that returns <see cref="AutomationControlType.Menu" />
        /// </summary>
        /// <returns>A value of the <see cref="AutomationControlType" /> enumeration</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reporting Menu makes tools expect menu-item children, which CreateItemAutomationPeer
            // provides.
            return AutomationControlType.Menu;
        }

        /// <summary>
        /// Automation clients can find the step menu by this class name, as well as by its control
        /// type.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return typeof(LanreLixStepMenu).Name;
        }
    }
}
