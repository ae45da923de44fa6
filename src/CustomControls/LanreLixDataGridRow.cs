/*
 * Shows a data grid row that can play a one-shot fade-out on a rectangle from its template and
 * runs a bound command on double-click. Setting SetFadingSwitch to true starts the fade at once if
 * the row is loaded. Otherwise the request is stored in _startFadingOnLoaded, and the Loaded
 * handler queues the fade on the dispatcher. In both cases the switch is put back to false on the
 * dispatcher, so it works like a push button that a binding can press again. IsHighlighted is a
 * plain bindable flag with no logic in this class.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Stellt <c>DataGridRow</c>-Elemente dar.
    /// </summary>
    [TemplatePart(Name = TemplatePartNameFadingRectangle, Type = typeof(Rectangle))]
    public class LanreLixDataGridRow : DataGridRow
    {
        #region Template Part Names
        /// <summary>
        /// The template must contain a Rectangle with this name. If it has none, _fadingRectangle
        /// stays null and every fade request quietly does nothing.
        /// </summary>
        private const string TemplatePartNameFadingRectangle = "PART_FadingRectangle";
        #endregion

        #region Private Consts

        /// <summary>
        /// Duration in milliseconds, passed to TimeSpan.FromMilliseconds when the animation is
        /// built.
        /// </summary>
        private const double FadingAnimationDuration = 750;
        #endregion

        #region Template Part Members

        private Rectangle _fadingRectangle;
        #endregion

        #region Private Members
        /// <summary>
        /// True only between a switch-on that came before Loaded and the Loaded handler that
        /// consumes it and clears it.
        /// </summary>
        private bool _startFadingOnLoaded;
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Wird benutzt als Property um das Fading zu starten. Da ein Fading nur im Loaded-Event starten kann,
        /// wird eine Fading Animation im Loaded-Event ausgelöst, wenn der Switch vorher per Binding (bspw. in einer
        /// AutoGeneratingColumn) aktiviert wurde.
        /// </summary>
        public static readonly DependencyProperty SetFadingSwitchProperty =
            DependencyProperty.Register("SetFadingSwitch",
                                        typeof(bool),
                                        typeof(LanreLixDataGridRow),
                                        new FrameworkPropertyMetadata(false,
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      SetFadingSwitchPropertyChanged));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description(
            "Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf <c>True</c> bewirkt das animierte Fading der Selektions-Border.")]
        public bool SetFadingSwitch
        {
            get { return (bool)GetValue(SetFadingSwitchProperty); }
            set { SetValue(SetFadingSwitchProperty, value); }
        }

        /// <summary>
        /// Only a change to true has any effect. A change to false, including the automatic reset
        /// below, falls through without doing anything.
        /// </summary>
        private static void SetFadingSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) 
        {
            var element = sender as LanreLixDataGridRow;
            if (element != null && args.NewValue != null)
            {
                var value = (bool) args.NewValue;
                // SetCurrentValue changes the effective value without replacing a local value or
                // binding, and the two-way default sends false back to the source. Without this
                // reset, a second true would be no change and would not call this callback again.
                // Send priority runs the reset ahead of other queued dispatcher work.
                if (value)
                {
                    if (element.IsLoaded)
                    {
                        element.Fading();
                    }
                    else
                    {
                        // The row is not in the tree yet, so the fade is deferred to
                        // LanreLixDataGridRow_Loaded.
                        element._startFadingOnLoaded = true;
                    }
                    // reset Switch anyhow
                    element.Dispatcher
                        .BeginInvoke(
                            new Action(() => element.SetCurrentValue(SetFadingSwitchProperty, false)),
                            System.Windows.Threading.DispatcherPriority.Send);
                }
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt ein Command welches für die Row ausgeführt wird, sobald man doppelt darauf klickt.")]
        public ICommand MouseDoubleClickCommand
        {
            get { return (ICommand)GetValue(MouseDoubleClickCommandProperty); }
            set { SetValue(MouseDoubleClickCommandProperty, value); }
        }

        public static readonly DependencyProperty MouseDoubleClickCommandProperty =
            DependencyProperty.Register("MouseDoubleClickCommand",
                                        typeof(ICommand),
                                        typeof(LanreLixDataGridRow));

        /// <summary>
        /// There is no change callback here; setting it has an effect only where a style or
        /// template reads it.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Property mit dem die Zelle per Binding gehighlighted werden kann indem der Mouseover aktiviert wird.")]
        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }
        
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register("IsHighlighted",
                                        typeof(bool),
                                        typeof(LanreLixDataGridRow),
                                        new FrameworkPropertyMetadata(false));
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LanreLixDataGridRow"/>-Klasse.
        /// </summary>
        public LanreLixDataGridRow()
        {
            // The handler is attached per instance so that a fade requested before loading can
            // start once the row is loaded.
            Loaded += LanreLixDataGridRow_Loaded;
        }

        static LanreLixDataGridRow()
        {
            // Makes WPF look up a default style keyed by this type instead of inheriting the
            // DataGridRow style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof (LanreLixDataGridRow),
                new FrameworkPropertyMetadata(typeof (LanreLixDataGridRow)));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds a new storyboard on each call, so repeated requests each get their own animation.
        /// The rectangle is made visible before the animation starts so the fade can be seen.
        /// </summary>
        private void Fading()
        {
            if (_fadingRectangle != null)
            {
                _fadingRectangle.Visibility = Visibility.Visible;
                var fadeStoryBoard = new Storyboard();
                // With Stop, the animation releases Opacity when it ends, and the value snaps back
                // to its base. The Completed handler collapses the rectangle for that reason, and
                // the next fade starts from full base opacity again.
                fadeStoryBoard.FillBehavior = FillBehavior.Stop;
                fadeStoryBoard.Completed += FadeOutAnimationStoryboard_Completed;
                // Starts from the rectangle's current Opacity, not from 1. A rectangle styled at
                // 0.5 fades from 0.5 to 0 over 750 ms.
                var fadeOutAnimation = new DoubleAnimation(_fadingRectangle.Opacity, 0, new Duration(TimeSpan.FromMilliseconds(FadingAnimationDuration)));
                Storyboard.SetTarget(fadeOutAnimation, _fadingRectangle);
                Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath(OpacityProperty));
                fadeStoryBoard.Children.Add(fadeOutAnimation);
                fadeStoryBoard.Begin();
            }
        }

        private void RaiseMouseDoubleClickCommand()
        {
            // The command always receives null as its parameter, and it runs only when
            // CanExecute(null) allows it.
            if (MouseDoubleClickCommand != null && MouseDoubleClickCommand.CanExecute(null))
            {
                MouseDoubleClickCommand.Execute(null);
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Hier wird ausgewählt, welches Template(Style) verwendet wird.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // muss ganz am Anfang stehen
            base.OnApplyTemplate();

            // hole das FadingRect
            _fadingRectangle = GetTemplateChild(TemplatePartNameFadingRectangle) as Rectangle;
        }

        /// <summary>
        /// Wird ausgeführt, wenn auf die Row doppelgeklickt wird. 
        /// </summary>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // The command runs from the tunneling preview event and leaves e.Handled untouched, so
            // the normal double-click handling still follows.
            base.OnPreviewMouseDoubleClick(e);

            RaiseMouseDoubleClickCommand();
        }
        #endregion

        #region Event Handler
        private void FadeOutAnimationStoryboard_Completed(object sender, EventArgs e)
        {
            if (_fadingRectangle != null)
            {
                _fadingRectangle.Visibility = Visibility.Collapsed;
            }
            var s = sender as Storyboard;
            if (s != null)
            {
                s.Completed -= FadeOutAnimationStoryboard_Completed;
            }
        }

        /// <summary>
        /// Loaded can fire again when the row re-enters the visual tree. The flag is cleared here,
        /// so one request produces one fade.
        /// </summary>
        private void LanreLixDataGridRow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_startFadingOnLoaded)
            {
                // Background priority delays the fade until higher-priority work such as layout
                // has run, after which the template part should be available.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Fading();

                }), System.Windows.Threading.DispatcherPriority.Background);
                _startFadingOnLoaded = false;
            }
        }
        #endregion
    }
}
