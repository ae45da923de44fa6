using System.Windows.Media;
using System.Windows.Media.Effects;

namespace SiEffects.Behavior
{
    /// <summary>
    /// A managed effect layer presenter that blurs what it shows, for a frosted-glass background.
    /// It uses WPF's own <see cref="BlurEffect"/>.
    /// </summary>
    public class LanreLixManagedEffectLayerPresenterCrystalBlurEffect : LanreLixManagedEffectLayerPresenter
    {
        #region Constants

        private const double BlurRadius = 20;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LanreLixManagedEffectLayerPresenterCrystalBlurEffect"/> Klasse.
        /// </summary>
        public LanreLixManagedEffectLayerPresenterCrystalBlurEffect()
        {
            if (IsCrystalBlurEffectEnabled)
            {
                Effect = new BlurEffect { Radius = BlurRadius };
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The global switch for the blur: on where the graphics hardware renders effects (render
        /// tier 2), off where they would be drawn in software.
        /// </summary>
        public static bool IsCrystalBlurEffectEnabled
        {
            get { return (RenderCapability.Tier >> 16) >= 2; }
        }

        #endregion
    }
}
