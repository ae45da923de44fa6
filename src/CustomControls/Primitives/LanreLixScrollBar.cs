using System.Windows;
using System.Windows.Controls.Primitives;

namespace FenraNo.CustomControls.Primitives
{
    /// <summary>
    /// Das <see cref="LanreLixScrollBar" />-Steuerelement stellt einen ScrollBar-Bereich bereit, der vertikal oder horizontal ausgerichtet werden kann. 
    /// Es kann auch einen Bereich darstellen, wobei das <see cref="P:LanreLixScrollBar.Track" />-Element die Schieberegler-Position in Bezug auf den Bereich anzeigt.
    /// </summary>
    public class LanreLixScrollBar : System.Windows.Controls.Primitives.ScrollBar
    {
        #region Constructors
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LanreLixScrollBar" />-Klasse.
        /// </summary>
        public LanreLixScrollBar()
        {

        }

        /// <summary>
        /// Points the default style key at this type so themes supply the LanreLixScrollBar template.
        /// Without this the base ScrollBar style applies.
        /// </summary>
        static LanreLixScrollBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixScrollBar), new FrameworkPropertyMetadata(typeof(LanreLixScrollBar)));
        }
        #endregion
    }
}
