using FenraNo.StepMenu;
using System.Windows;
using System.Windows.Automation.Peers;

namespace FenraNo.Automation
{
    /// <summary>
    /// LanreLixStatebarAutomationPeer automation overrides for the LanreLixStatebar component
    /// </summary>
    public class LanreLixStatebarAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LanreLixStatebarAutomationPeer" /> class.
        /// </summary>
        /// <param name="statebar">The statebar</param>
        public LanreLixStatebarAutomationPeer(LanreLixStatebar statebar)
            : base(statebar)
        {
        }
        /// <summary>
        /// Automation control type override that returns <see cref="AutomationControlType.Custom" />
        /// </summary>
        /// <returns>A value of the <see cref="AutomationControlType" /> enumeration</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Custom is used because no built-in control type describes a state bar, so the class
            // name is what identifies it.
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// The class name is what separates this element from other custom elements in the
        /// automation tree.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return typeof(LanreLixStatebar).Name;
        }
    }
}
