using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace SiEffects
{
    /// <summary>
    /// One element that an effect layer paints behind its own content, at the element's place on the
    /// screen. The element may live in another window of the same thread.
    /// </summary>
    public class LanreLixEffectSource : INotifyPropertyChanged
    {
        #region Fields

        private FrameworkElement _sourceFrameworkElement;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LanreLixEffectSource"/> Klasse.
        /// </summary>
        /// <param name="sourceFrameworkElement">The element whose look is painted.</param>
        /// <param name="opacity">Opacity of the painted element, 0 to 1.</param>
        /// <param name="opacityMask">Opacity mask over the painted element, or null for none.</param>
        /// <param name="visibility">Only a visible source is painted.</param>
        public LanreLixEffectSource(FrameworkElement sourceFrameworkElement, double opacity, Brush opacityMask, Visibility visibility)
        {
            _sourceFrameworkElement = sourceFrameworkElement;
            Opacity = opacity;
            OpacityMask = opacityMask;
            Visibility = visibility;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The element whose look is painted. Setting it to null before the source is removed lets
        /// the layer drop the picture at once.
        /// </summary>
        public FrameworkElement SourceFrameworkElement
        {
            get { return _sourceFrameworkElement; }
            set
            {
                if (_sourceFrameworkElement != value)
                {
                    _sourceFrameworkElement = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SourceFrameworkElement"));
                }
            }
        }

        /// <summary>
        /// Opacity of the painted element.
        /// </summary>
        public double Opacity { get; private set; }

        /// <summary>
        /// Opacity mask over the painted element, or null.
        /// </summary>
        public Brush OpacityMask { get; private set; }

        /// <summary>
        /// Only a visible source is painted.
        /// </summary>
        public Visibility Visibility { get; private set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised when <see cref="SourceFrameworkElement"/> changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
