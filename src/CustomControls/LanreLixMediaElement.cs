/*
 * Wraps the WPF MediaElement so playback can be driven through the standard MediaCommands and
 * observed through dependency properties. Play, Pause, Stop, Rewind and Forward keep the IsPlaying
 * and IsPausing flags in step with the underlying media. They also start or stop a DispatcherTimer
 * that exists only between Loaded and Unloaded. Each timer tick writes the playback fraction (0 to
 * 1) into CurrentPosition under a lock flag, while any other write to CurrentPosition seeks the
 * media through the change callback. Because Play and Pause do nothing while the timer is null,
 * the first-frame preview and all command-driven playback work only after Loaded has run.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// The public Play and Pause here hide the non-virtual MediaElement methods, so a caller
    /// holding a plain MediaElement reference reaches the base methods and bypasses the flag, timer
    /// and event handling of this class.
    /// </summary>
    public class LanreLixMediaElement : System.Windows.Controls.MediaElement
    {
        #region [ Constants ]
        // Der jeweilige Wert gibt einen Anteil von x-Prozent einer Medien-Datei wieder, bei dem positiv gesehen eine Forwärts-Aktivität oder negativ gesehen eine Rückwärts-Aktivität bezogen auf die MediaItem-Wiedergabe ausgeführt wird.
        private const double ForwardValue = 0.05;
        /// <summary>
        /// With a 10-minute medium a step of 0.05 moves 30 seconds; Forward and Rewind add or
        /// subtract it from the position fraction, not from a time span.
        /// </summary>
        private const double RewindValue = 0.05;
        #endregion [ Constants ]

        #region [ Properties ]
        #region RefreshTime
        /// <summary>
        /// The value is read once, in the Loaded handler, to build the timer interval, so a change
        /// after loading takes effect only on the next load; the metadata also forbids using it as
        /// a binding target.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Bestimmt die Zeit in Millisekunden in der Werte wie z.B. die Position aktualisiert werden sollen. Der Default ist 500ms.")]
        public int                                      RefreshTime
        {
            get { return (int)GetValue(RefreshTimeProperty); } 
            set { SetValue(RefreshTimeProperty, value); }
        }
        public static readonly DependencyProperty       RefreshTimeProperty = DependencyProperty.Register("RefreshTime", typeof(int), typeof(LanreLixMediaElement),
                                                        new FrameworkPropertyMetadata(500, FrameworkPropertyMetadataOptions.NotDataBindable));
        #endregion RefreshTime
        #region CurrentPosition
        /// <summary>
        /// A fraction of the natural duration, 0 at the start and 1 at the end; it binds two-way by
        /// default so a bound control both follows playback and seeks it.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Setzt oder gibt die aktuelle prozentuale Position bei einer Wiedergabe zurück.")]
        public double                                   CurrentPosition
        {
            get { return (double)GetValue(CurrentPositionProperty); }
            set { SetValue(CurrentPositionProperty, value); }
        }
        public static readonly DependencyProperty       CurrentPositionProperty = DependencyProperty.Register("CurrentPosition", typeof(double), typeof(LanreLixMediaElement),
                                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CurrentPositionChanged));
        /// <summary>
        /// Converts the new fraction to ticks of the natural duration and seeks there, e.g. 0.25 of
        /// a 10-minute medium (6,000,000,000 ticks) sets Position to 1,500,000,000 ticks, i.e.
        /// 2:30. It is skipped while the timer tick holds the lock, so reporting the position does
        /// not seek back to it, and also while the duration is not yet known.
        /// </summary>
        private static void                             CurrentPositionChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var uiElement = sender as LanreLixMediaElement;
            if (uiElement != null && !uiElement._lockCurrentPositionChanged && uiElement.NaturalDuration.HasTimeSpan)
            {
                uiElement.Position = new TimeSpan((long)((double)args.NewValue * uiElement.NaturalDuration.TimeSpan.Ticks));
            }
        }
        /// <summary>
        /// True only around the timer tick's own write, so that write reports the position instead
        /// of seeking.
        /// </summary>
        private bool                                    _lockCurrentPositionChanged;
        #endregion CurrentPosition
        #region IsPlaying
        /// <summary>
        /// The setter is private, so only this class changes the flag, and none of its methods sets
        /// IsPlaying and IsPausing to true together.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Setzt oder gibt einen Wert zurück, der angibt, ob gerade eine Media-Datei abgespielt wird oder nicht.")]
        public bool                                     IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            private set { SetValue(IsPlayingProperty, value); }
        }
        public static readonly DependencyProperty       IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(LanreLixMediaElement),
                                                        new FrameworkPropertyMetadata(false));
        #endregion IsPlaying
        #region IsPausing
        /// <summary>
        /// Unlike IsPlaying this has a public setter; SetFirstFrame reads it, so an element already
        /// paused does not replay its first frame.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Setzt oder gibt einen Wert zurück, der angibt, ob gerade eine Media-Datei pausiert wird oder nicht.")]
        public bool                                     IsPausing
        {
            get { return (bool)GetValue(IsPausingProperty); }
            set { SetValue(IsPausingProperty, value); }
        }
        public static readonly DependencyProperty       IsPausingProperty = DependencyProperty.Register("IsPausing", typeof(bool), typeof(LanreLixMediaElement),
                                                        new FrameworkPropertyMetadata(false));
        #endregion IsPausing
        #region ShowFirstFrame
        /// <summary>
        /// Has an effect only when ScrubbingEnabled is also true, because SetFirstFrame checks
        /// both.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt oder setzt einen Wert, der festlegt, ob beim Laden einer Medien-Datei das erste Bild direkt angezeigt werden soll.")]
        public bool                                     ShowFirstFrame
        {
            get { return (bool)GetValue(ShowFirstFrameProperty); }
            set { SetValue(ShowFirstFrameProperty, value); }
        }
        public static readonly DependencyProperty       ShowFirstFrameProperty = DependencyProperty.Register("ShowFirstFrame", typeof(bool), typeof(LanreLixMediaElement),
                                                        new FrameworkPropertyMetadata(true));
        #endregion ShowFirstFrame
        #region IsMouseOverMediaElement
        /// <summary>
        /// Kept up to date by ParentWindow_MouseMove from the parent window's mouse moves, not from
        /// this element's own mouse events.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt oder setzt einen Wert, der festlegt, ob die Maus über dem MediaItem ist.")]
        public bool                                     IsMouseOverMediaElement
        {
            get { return (bool)GetValue(IsMouseOverMediaElementProperty); }
            set { SetValue(IsMouseOverMediaElementProperty, value); }
        }
        public static readonly DependencyProperty       IsMouseOverMediaElementProperty = DependencyProperty.Register("IsMouseOverMediaElement", typeof(bool), typeof(LanreLixMediaElement),
                                                        new FrameworkPropertyMetadata(false));
        #endregion IsMouseOverMediaElement
        #region IsAutoPlayActive
        /// <summary>
        /// Gates AutoPlay: while false, AutoPlay does nothing.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Zur Nachrichten-gesteuerten Aktivierung der AutoPlayBehavior (LanreLixMediaElementAutoPlayBehavior.cs)")]
        public bool IsAutoPlayActive
        {
            get { return (bool)GetValue(IsAutoPlayActiveProperty); }
            set { SetValue(IsAutoPlayActiveProperty, value); }
        }
        public static readonly DependencyProperty IsAutoPlayActiveProperty = DependencyProperty.Register("IsAutoPlayActive", typeof(bool), typeof(LanreLixMediaElement),
                                                    new FrameworkPropertyMetadata(false));
        #endregion IsAutoPlayActive
        #endregion [ Properties ]

        #region [ Events ]
        /// <summary>
        /// Each event is raised after the matching base call and only when the action actually ran,
        /// e.g. PlayExecuted not before Loaded and StopExecuted only when the media was playing or
        /// paused.
        /// </summary>
        public event EventHandler                       PlayExecuted;
        public event EventHandler                       PauseExecuted;
        public event EventHandler                       StopExecuted;
        public event EventHandler                       RewindExecuted;
        public event EventHandler                       ForwardExecuted;
        #endregion [ Events ]

        #region [ Construction ]
        /// <summary>
        /// Loaded creates the refresh timer and Unloaded discards it, so an element that is
        /// unloaded and loaded again gets a new timer built from the current RefreshTime.
        /// </summary>
        public LanreLixMediaElement()
        {
            Loaded += LanreLixMediaElement_Loaded;
            Unloaded += LanreLixMediaElement_Unloaded;
            MediaOpened += LanreLixMediaElement_MediaOpened;
        }

        /// <summary>
        /// Class command bindings make every instance handle the five media commands routed to it
        /// without per-instance CommandBindings; the static handlers below forward to the instance
        /// methods of the sender.
        /// </summary>
        static LanreLixMediaElement()
        {
            CommandManager.RegisterClassCommandBinding(typeof(LanreLixMediaElement), new CommandBinding(MediaCommands.Play, CommandExecuted, CommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(LanreLixMediaElement), new CommandBinding(MediaCommands.Stop, CommandExecuted, CommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(LanreLixMediaElement), new CommandBinding(MediaCommands.Pause, CommandExecuted, CommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(LanreLixMediaElement), new CommandBinding(MediaCommands.Rewind, CommandExecuted, CommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(LanreLixMediaElement), new CommandBinding(MediaCommands.FastForward, CommandExecuted, CommandCanExecute));
        }
        #endregion [ Construction ]

        #region [ Methodes ]
        /// <summary>
        /// Command-Can-Execute
        /// </summary>
        /// <param name="args"></param>
        private void CommandCanExecute(CanExecuteRoutedEventArgs args)
        {
            // Play is enabled whenever not playing, including while paused; Stop and Pause need
            // IsPlaying, so a paused element cannot be stopped by command; Rewind and FastForward
            // need only a Source.
            if (args.Command == MediaCommands.Play)
            {
                args.CanExecute = !IsPlaying && Source != null;
            }
            else if (args.Command == MediaCommands.Stop)
            {
                args.CanExecute = IsPlaying && Source != null;
            }
            else if (args.Command == MediaCommands.Pause)
            {
                args.CanExecute = IsPlaying && Source != null && CanPause;
            }
            else if (args.Command == MediaCommands.Rewind)
            {
                args.CanExecute = Source != null;
            }
            else if (args.Command == MediaCommands.FastForward)
            {
                args.CanExecute = Source != null;
            }
        }

        /// <summary>
        /// Command-Execute
        /// </summary>
        /// <param name="args"></param>
        private void CommandExecuted(ExecutedRoutedEventArgs args)
        {
            // Each command goes to the public method of this class, not to the MediaElement base
            // method, so flags, timer and events are handled.
            if (args.Command == MediaCommands.Play)
            {
                Play();
            }
            else if (args.Command == MediaCommands.Stop)
            {
                Stop();
            }
            else if (args.Command == MediaCommands.Pause)
            {
                Pause();
            }
            else if (args.Command == MediaCommands.Rewind)
            {
                Rewind();
            }
            else if (args.Command == MediaCommands.FastForward)
            {
                Forward();
            }
        }

        /// <summary>
        /// Starts the Media Play-Back on first Frame. 
        /// </summary>
        private void SetFirstFrame()
        {
            //Workaround: Play/Pause for Loading the first Frame
            if (ShowFirstFrame && ScrubbingEnabled && Source != null && !IsPlaying && !IsPausing)
            {
                // Playing and at once pausing loads and shows the first frame; the Pause leaves
                // IsPausing true, so later property changes do not repeat it until Play or Stop
                // clears the flag. Both calls do nothing before Loaded, which is why the Loaded
                // handler calls this method again.
                Play();
                Pause();
            }
        }

        /// <summary>
        /// Do not confuse this method with the native wpf method called "Play()"!!!
        /// The method calls the native Play() method and handles other stuff around a play.
        /// </summary>
        public void Play()
        {
            // A null timer means the element is not loaded, and the whole call is then ignored
            // without raising PlayExecuted.
            if (_positionRefreshTimer != null)
            {
                IsPlaying = true;
                IsPausing = false;
                // Starting the timer makes CurrentPosition follow playback at RefreshTime
                // intervals.
                _positionRefreshTimer.Start();
                base.Play();
                // Raise PlayExecuted
                if (PlayExecuted != null)
                {
                    PlayExecuted(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Is only necessary for the properties IsAutoPlayActive (Detection by Message)
        /// </summary>
        public void AutoPlay()
        {
            // Lets a message-driven caller request playback that only happens while
            // IsAutoPlayActive is set; otherwise it behaves exactly like Play.
            if (IsAutoPlayActive)
            {
                Play();
            }
        }

        /// <summary>
        /// Do not confuse this method with the native wpf method called "Pause()"!!!
        /// The method calls the native Pause() method and handles other stuff around a pause.
        /// </summary>
        public void Pause()
        {
            if (_positionRefreshTimer != null)
            {
                IsPlaying = false;
                IsPausing = true;
                // Stopping the timer freezes CurrentPosition at its last reported fraction while
                // paused.
                _positionRefreshTimer.Stop();
                base.Pause();
                if (PauseExecuted != null)
                {
                    PauseExecuted(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Moves the current position backwards by a fixed share of the media duration.
        /// </summary>
        public void Rewind()
        {
            // Nothing happens, not even RewindExecuted, until the duration is known and non-zero,
            // which also keeps the division below from dividing by zero.
            if (NaturalDuration.HasTimeSpan && NaturalDuration.TimeSpan.Ticks != 0)
            {
                // Pausing
                bool tempIsPlaying = IsPlaying;
                // Playback is paused around the seek without touching IsPlaying or IsPausing, and
                // resumed afterwards only if it was playing before.
                if (tempIsPlaying)
                {
                    if (_positionRefreshTimer != null) _positionRefreshTimer.Stop();
                    base.Pause();
                }
                // Calculation
                double tempCurrentPosition = (double)Position.Ticks / NaturalDuration.TimeSpan.Ticks;
                tempCurrentPosition -= RewindValue;
                // Clamped at the start: from 0.03, 0.03 − 0.05 = −0.02 becomes 0.
                if (tempCurrentPosition < 0)
                {
                    tempCurrentPosition = 0;
                }
                // Assigning CurrentPosition seeks through CurrentPositionChanged, because the lock
                // is false outside the timer tick; if CurrentPosition already holds this value, no
                // change callback runs and no seek happens.
                CurrentPosition = tempCurrentPosition;
                // Restire Playing
                if (tempIsPlaying)
                {
                    if (_positionRefreshTimer != null) _positionRefreshTimer.Start();
                    base.Play();
                }
                // Raise Rewind-Event
                if (RewindExecuted != null)
                {
                    RewindExecuted(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Mirror of Rewind that moves 0.05 of the duration forward, with the same pause, seek,
        /// resume and event order.
        /// </summary>
        public void Forward()
        {
            if (NaturalDuration.HasTimeSpan && NaturalDuration.TimeSpan.Ticks != 0)
            {
                // Pausing
                bool tempIsPlaying = IsPlaying;
                if (tempIsPlaying)
                {
                    if (_positionRefreshTimer != null) _positionRefreshTimer.Stop();
                    base.Pause();
                }
                // Calculation
                double tempCurrentPosition = (double)Position.Ticks / NaturalDuration.TimeSpan.Ticks;
                tempCurrentPosition += ForwardValue;
                // Running past the end wraps to the start instead of clamping: from 0.97, 0.97 +
                // 0.05 = 1.02 becomes 0.
                if (tempCurrentPosition >= 1)
                {
                    tempCurrentPosition = 0;
                }
                CurrentPosition = tempCurrentPosition;
                // Restire Playing
                if (tempIsPlaying)
                {
                    if (_positionRefreshTimer != null) _positionRefreshTimer.Start();
                    base.Play();
                }
                // Raise Forward-Event
                if (ForwardExecuted != null)
                {
                    ForwardExecuted(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Stops the Playback (Overload)
        /// </summary>
        public void Stop()
        {
            // Raises StopExecuted whenever the media was playing or paused.
            Stop(true);
        }

        /// <summary>
        /// Stops the Playback
        /// </summary>
        /// <param name="sendEvent"></param>
        public void Stop(bool sendEvent)
        {
            // The flags are captured before being cleared because they decide below whether the
            // base media is stopped and the event raised.
            bool tempIsPlaying = IsPlaying;
            bool tempIsPausing = IsPausing;
            IsPlaying = false;
            IsPausing = false;
            if (_positionRefreshTimer != null)
            {
                _positionRefreshTimer.Stop();
            }
            // Resets the reported position; outside the timer tick this also seeks the media to
            // the start through CurrentPositionChanged.
            CurrentPosition = 0;
            // An element that was neither playing nor paused only has its flags, timer and
            // position reset, and base.Stop and StopExecuted are skipped; sendEvent false
            // suppresses only the event, not the stop.
            if (tempIsPlaying || tempIsPausing)
            {
                base.Stop();
                // Raise StopExecuted
                if (StopExecuted != null && sendEvent)
                {
                    StopExecuted(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// On Property-Changed.
        /// </summary>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // A new Source or a change of ScrubbingEnabled retries the first-frame preview,
            // subject to the conditions in SetFirstFrame.
            if (e.Property == SourceProperty || e.Property == ScrubbingEnabledProperty)
            {
                SetFirstFrame();
            }
        }

        /// <summary>
        /// CommandCanExecute - Static Handler
        /// </summary>
        /// <param name="sender">Object(LanreLixMediaElement is sender)</param>
        /// <param name="args"></param>
        private static void CommandCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // A sender of another type leaves CanExecute at its default of false.
            LanreLixMediaElement uiElement = sender as LanreLixMediaElement;
            if (uiElement != null)
            {
                uiElement.CommandCanExecute(args);
            }
        }

        /// <summary>
        /// CommandExecuted - Static Handler
        /// </summary>
        /// <param name="sender">Object(LanreLixMediaElement is sender)</param>
        /// <param name="args"></param>
        private static void CommandExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            LanreLixMediaElement thisElement = sender as LanreLixMediaElement;
            if (thisElement != null)
            {
                thisElement.CommandExecuted(args);
            }
        }

        /// <summary>
        /// LanreLixMediaElement is loaded!
        /// </summary>
        private void LanreLixMediaElement_Loaded(object sender, RoutedEventArgs e)
        {
            // The window is held weakly so this element does not keep it alive; outside a window
            // GetWindow yields null, TryGetTarget then fails and no handler is attached.
            _parentWindow = new WeakReference<Window>(Window.GetWindow(this));
            Window parentWindow;
            if (_parentWindow != null && _parentWindow.TryGetTarget(out parentWindow))
            {
                parentWindow.MouseMove += ParentWindow_MouseMove;
            }
            // This DispatcherTimer constructor starts the timer at once, so the Stop right after
            // keeps it idle until Play; Send priority runs ticks ahead of other queued dispatcher
            // work.
            _positionRefreshTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, RefreshTime), DispatcherPriority.Send, PositionRefreshTimerTick, Dispatcher);
            _positionRefreshTimer.Stop();
            // This is the first point where Play and Pause can act, so the first-frame preview for
            // a Source set before loading happens here.
            SetFirstFrame();

        }

        private WeakReference<Window> _parentWindow;
        /// <summary>
        /// LanreLixMediaElement is unloaded!
        /// </summary>
        private void LanreLixMediaElement_Unloaded(object sender, RoutedEventArgs e)
        {
            Window parentWindow;
            if (_parentWindow != null && _parentWindow.TryGetTarget(out parentWindow))
            {
                parentWindow.MouseMove -= ParentWindow_MouseMove;
            }
            // Dropping the timer makes Play and Pause no-ops again until the next Loaded.
            _parentWindow = null;
            _positionRefreshTimer.Stop();
            _positionRefreshTimer = null;
        }

        private DispatcherTimer                         _positionRefreshTimer;
        /// <summary>
        /// Tick of the position refresh timer
        /// </summary>
        private void PositionRefreshTimerTick(object sender, EventArgs args)
        {
            // Milliseconds are compared as a fraction, e.g. 90,000 ms of 600,000 ms gives 0.15;
            // the lock keeps this write from seeking back.
            if (NaturalDuration.HasTimeSpan && NaturalDuration.TimeSpan.TotalMilliseconds != 0)
            {
                _lockCurrentPositionChanged = true;
                CurrentPosition = Position.TotalMilliseconds / NaturalDuration.TimeSpan.TotalMilliseconds;
                // Reaching or passing the end stops playback and clears the flags;
                // InvalidateRequerySuggested makes WPF query CanExecute again so command sources
                // such as a Play button update.
                if (CurrentPosition >= 1.0)
                {
                    Stop();
                    CommandManager.InvalidateRequerySuggested();
                }
                _lockCurrentPositionChanged = false;
            }
            else
            {
                // While no non-zero duration is known, the first tick calls Stop and likewise
                // refreshes command states.
                Stop();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Updates IsPlaying and IsPausing according to the LoadedBehavior after the media has been opened.
        /// </summary>
        private void LanreLixMediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Manual, the LoadedBehavior that MediaElement needs for Play and Pause calls, matches
            // none of these branches and leaves the flags as those calls set them.
            if (LoadedBehavior == MediaState.Pause)
            {
                IsPlaying = false;
                IsPausing = true;
            }
            else if (LoadedBehavior == MediaState.Play)
            {
                IsPlaying = true;
                IsPausing = false;
            }
            else if(LoadedBehavior == MediaState.Close || LoadedBehavior == MediaState.Stop)
            {
                IsPlaying = false;
                IsPausing = false;
            }
        }

        /// <summary>
        /// Needed to update the IsMouseOverMediaElement Property
        /// </summary>
        private void ParentWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Listening on the window keeps the flag updating even when another element lies over
            // the media; the one-pixel inset counts the outer edge as outside, e.g. on a 200×100
            // element X must lie in 1..199 and Y in 1..99.
            Point tempPoint = Mouse.GetPosition(this);
            if (tempPoint.X >= 1 && tempPoint.Y >= 1 && tempPoint.X <= (ActualWidth - 1) && tempPoint.Y <= (ActualHeight - 1))
            {
                IsMouseOverMediaElement = true;
            }
            else
            {
                IsMouseOverMediaElement = false;
            }
        }
        #endregion [ Methodes ]
    }
}
