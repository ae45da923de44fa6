using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Button with extra options for icon geometry, text placement, square content and a style
    /// pattern; the look itself comes from the default style keyed to this type.
    /// </summary>
    public class LanreLixButton : Button
    {
        /// <summary>
        /// Zugriff auf die Dependency Property IsContentTextOutside setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty IsContentTextOutsideProperty;

        /// <summary>
        /// Zugriff auf die Dependency Property IsOutsideContentHitTestVisible setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty IsOutsideContentHitTestVisibleProperty;

        /// <summary>
        /// Zugriff auf die Dependency Property IsContentQuadratic setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty IsContentQuadraticProperty;

        /// <summary>
        /// Zugriff auf die Dependency Property ShowContentGeometry setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty ShowContentGeometryProperty;

        /// <summary>
        /// Zugriff auf die Dependency Property ContentGeometry setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty ContentGeometryProperty;

        /// <summary>
        /// Zugriff auf die Dependency Property ContentGeometryWidth setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty ContentGeometryWidthProperty;

        /// <summary>
        /// Zugriff auf die Dependency Property ContentGeometryHeight setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty ContentGeometryHeightProperty;

        /// <summary>
        /// Zugriff auf die Dependency Property ContentText setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty ContentTextProperty;

        /// <summary>
        /// Zugriff auf die Dependency Property StylePattern setzen oder lesen.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty;
        
        static LanreLixButton()
        {
            // Default false: ContentText is drawn inside the button.
            IsContentTextOutsideProperty = DependencyProperty.Register("IsContentTextOutside", typeof(bool), typeof(LanreLixButton), new FrameworkPropertyMetadata(false));
            // Default true: text drawn outside still takes clicks and presses the button.
            IsOutsideContentHitTestVisibleProperty = DependencyProperty.Register("IsOutsideContentHitTestVisible", typeof(bool), typeof(LanreLixButton), new FrameworkPropertyMetadata(true));
            IsContentQuadraticProperty = DependencyProperty.Register("IsContentQuadratic", typeof(bool), typeof(LanreLixButton), new FrameworkPropertyMetadata(false));
            ShowContentGeometryProperty = DependencyProperty.Register("ShowContentGeometry", typeof(bool), typeof(LanreLixButton), new FrameworkPropertyMetadata(false));
            ContentGeometryProperty = DependencyProperty.Register("ContentGeometry", typeof(Geometry), typeof(LanreLixButton));
            // The geometry is sized 15 by 15 unless width or height is set.
            ContentGeometryWidthProperty = DependencyProperty.Register("ContentGeometryWidth", typeof(double), typeof(LanreLixButton), new FrameworkPropertyMetadata(15.0));
            ContentGeometryHeightProperty = DependencyProperty.Register("ContentGeometryHeight", typeof(double), typeof(LanreLixButton), new FrameworkPropertyMetadata(15.0));
            ContentTextProperty = DependencyProperty.Register("ContentText", typeof(string), typeof(LanreLixButton));
            // The default pattern is SiEStylePatternButton.Default.
            StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternButton), typeof(LanreLixButton), new FrameworkPropertyMetadata(SiEStylePatternButton.Default));
            // Makes WPF look up the default style keyed on LanreLixButton instead of reusing the Button
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixButton), new FrameworkPropertyMetadata(typeof(LanreLixButton)));
        }

        /// <summary>
        /// Setzt oder gibt einen Wert zurück, mit der festgelegt werden kann, ob der ContentText innerhalb des Buttons oder außerhalb dargestellt wird.  Wenn dieser außerhalb dargestellt wird, kann man trotzdem noch auf den Text klicken und den Button damit betätigen.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit der festgelegt werden kann, ob der ContentText innerhalb des Buttons oder außerhalb dargestellt wird.  Wenn dieser außerhalb dargestellt wird, kann man trotzdem noch auf den Text klicken und den Button damit betätigen.")]
        public bool IsContentTextOutside
        {
            get { return (bool)GetValue(LanreLixButton.IsContentTextOutsideProperty); }
            set { SetValue(LanreLixButton.IsContentTextOutsideProperty, value); }
        }

        /// <summary>
        /// Setzt oder gibt einen Wert zurück, mit dem festgelegt werden kann, ob der ContentText, sollte dieser außerhalb dargestellt werden, auf HitTests reagiert oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der ContentText, sollte dieser außerhalb dargestellt werden, auf HitTests reagiert oder nicht.")]
        public bool IsOutsideContentHitTestVisible
        {
            get { return (bool)GetValue(LanreLixButton.IsOutsideContentHitTestVisibleProperty); }
            set { SetValue(LanreLixButton.IsOutsideContentHitTestVisibleProperty, value); }
        }

        /// <summary>
        /// Setzt oder gibt einen Wert zurück, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.")]
        public bool IsContentQuadratic
        {
            get { return (bool)GetValue(LanreLixButton.IsContentQuadraticProperty); }
            set { SetValue(LanreLixButton.IsContentQuadraticProperty, value); }
        }

        /// <summary>
        /// Setzt oder gibt einen Wert zurück, mit dem festgelegt werden kann, ob die ContentGeometry angezeigt werden soll oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.")]
        public bool ShowContentGeometry
        {
            get { return (bool)GetValue(LanreLixButton.ShowContentGeometryProperty); }
            set { SetValue(LanreLixButton.ShowContentGeometryProperty, value); }
        }

        /// <summary>
        /// Setzt oder gibt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property Content leer ist.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property Content leer ist.")]
        public Geometry ContentGeometry
        {
            get { return (Geometry)GetValue(LanreLixButton.ContentGeometryProperty); }
            set { SetValue(LanreLixButton.ContentGeometryProperty, value); }
        }

        /// <summary>
        /// Setzt oder gibt die entsprechende Breite für die ContentGeometry.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die entsprechende Breite für die ContentGeometry.")]
        public double ContentGeometryWidth
        {
            get { return (double)GetValue(LanreLixButton.ContentGeometryWidthProperty); }
            set { SetValue(LanreLixButton.ContentGeometryWidthProperty, value); }
        }

        /// <summary>
        /// Setzt oder gibt die entsprechende Höhe für die ContentGeometry.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die entsprechende Höhe für die ContentGeometry.")]
        public double ContentGeometryHeight
        {
            get { return (double)GetValue(LanreLixButton.ContentGeometryHeightProperty); }
            set { SetValue(LanreLixButton.ContentGeometryHeightProperty, value); }
        }

        /// <summary>
        /// Setzt oder gibt einen Text, der neben der ContentGeometry dargestellt werden soll.  Diese Geometry wird nur angezeigt wenn die Property Content leer ist. 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Text, der neben der ContentGeometry dargestellt werden soll.  Diese Geometry wird nur angezeigt wenn die Property Content leer ist. ")]
        public string ContentText
        {
            get { return (string)GetValue(LanreLixButton.ContentTextProperty); }
            set { SetValue(LanreLixButton.ContentTextProperty, value); }
        }
        
        /// <summary>
        /// Setzt oder gibt das visuelle Pattern welches dieser LanreLixButton annehmen soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das visuelle Pattern welches dieser LanreLixButton annehmen soll.")]
        public SiEStylePatternButton StylePattern
        {
            get { return (SiEStylePatternButton)GetValue(LanreLixButton.StylePatternProperty); }
            set { SetValue(LanreLixButton.StylePatternProperty, value); }
        }
    }
}
