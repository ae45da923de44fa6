using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Check box with a square content option and a style pattern; the look itself comes from the
    /// default style keyed to this type.
    /// </summary>
    public class LanreLixCheckBox : CheckBox
    {
        /// <summary>
        /// Zugriff auf die Dependency Property IsContentQuadratic setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty IsContentQuadraticProperty;

        /// <summary>
        /// Zugriff auf die Dependency Property StylePattern setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty;

        static LanreLixCheckBox()
        {
            IsContentQuadraticProperty = DependencyProperty.Register("IsContentQuadratic", typeof(bool), typeof(LanreLixCheckBox), new FrameworkPropertyMetadata(false));
            StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternCheckBox), typeof(LanreLixCheckBox), new FrameworkPropertyMetadata(SiEStylePatternCheckBox.Default));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixCheckBox), new FrameworkPropertyMetadata(typeof(LanreLixCheckBox)));
        }

        /// <summary>
        /// Setzt oder gibt einen Wert zurück, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.")]
        public bool IsContentQuadratic
        {
            get { return (bool)GetValue(IsContentQuadraticProperty); }
            set { SetValue(IsContentQuadraticProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt das visuelle Pattern welches diese LanreLixCheckBox annehmen soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das visuelle Pattern welches diese LanreLixCheckBox annehmen soll.")]
        public SiEStylePatternCheckBox StylePattern
        {
            get { return (SiEStylePatternCheckBox)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }
    }
}
