using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    ///     A custom Control that offers the option to display a special AddOn within a Control.
    ///     For example it can be used to display the necessary asterisk to indicate required fields.
    /// </summary>
    public class LanreLixAddOn : Control
    {
        #region DependencyProperties

        #region CurrentAddOn

        /// <summary>
        ///     Dependency Property for holding the CurrentAddOn value.
        /// </summary>
        public static readonly DependencyProperty CurrentAddOnProperty =
            DependencyProperty.Register(
                "CurrentAddOn",
                typeof (SiEAddOn),
                typeof (LanreLixAddOn),
                new FrameworkPropertyMetadata(SiEAddOn.None));

        /// <summary>
        ///     Gets or sets the currently used AddOn
        ///     <para>
        ///         <see cref="CurrentAddOnProperty" />
        ///     </para>
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das AddOn, welches zusätzlich an diesem Control dargestellt werden soll.")]
        public SiEAddOn CurrentAddOn
        {
            // The cast is unchecked because the property is registered with type SiEAddOn, so WPF
            // rejects values of any other type.
            get { return (SiEAddOn) GetValue(CurrentAddOnProperty); }
            set
            {
                SetValue(CurrentAddOnProperty, value);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Overriding the default style key makes WPF look up the theme style keyed by LanreLixAddOn
        /// instead of the plain Control style, so the AddOn visuals come from that style.
        /// </summary>
        static LanreLixAddOn()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (LanreLixAddOn),
                new FrameworkPropertyMetadata(typeof (LanreLixAddOn)));
        }
    }
}
