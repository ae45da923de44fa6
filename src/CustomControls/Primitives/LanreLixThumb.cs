using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace FenraNo.CustomControls.Primitives
{
    /// <summary>
    /// A Thumb that looks up its default style by this type. It adds an IsMiniaturized flag that
    /// styles and templates can bind to.
    /// </summary>
    public class LanreLixThumb : System.Windows.Controls.Primitives.Thumb
    {
        #region DependencyProperties

        /// <summary>
        /// Identifiziert die <see cref="IsMiniaturized"/>-Dependency-Property.
        /// </summary>
        public static readonly DependencyProperty IsMiniaturizedProperty =
            DependencyProperty.Register("IsMiniaturized", typeof(bool), typeof(LanreLixThumb),
                                        new FrameworkPropertyMetadata(false));
        #endregion

        #region Properties

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der angibt ob der Thumb in einer Miniaturansicht dargestellt werden soll oder nicht.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt einen Wert, der angibt ob der Thumb in einer Miniaturansicht dargestellt werden soll oder nicht.")]
        public bool IsMiniaturized
        {
            get { return (bool)GetValue(IsMiniaturizedProperty); }
            set { SetValue(IsMiniaturizedProperty, value); }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LanreLixThumb"/>-Klasse.
        /// </summary>
        public LanreLixThumb()
        {
        }

        /// <summary>
        /// Points the default style key at this type so the theme style for LanreLixThumb is used.
        /// Without this the plain Thumb template would apply.
        /// </summary>
        static LanreLixThumb()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixThumb),
                new FrameworkPropertyMetadata(typeof(LanreLixThumb)));
        }
        #endregion Constructors
    }
}
