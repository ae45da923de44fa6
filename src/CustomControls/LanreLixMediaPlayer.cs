/*
 * Hosts a LanreLixMediaElement and a LanreLixSlider taken from its control template and adds
 * saving the media file, mouse-over tracking and pausing while the slider is pressed.
 * OnApplyTemplate fetches both parts, either of which may be missing, and hooks the slider's
 * preview mouse events, which the Unloaded handler detaches. A mouse-down on the slider pauses
 * playing media and the matching mouse-up resumes it, coordinated through one flag. The Save
 * command, bound for the whole class, copies the file behind Source to a place chosen in a save
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.IO;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// The attributes declare the part names and types a custom template must supply; a part of
	/// another type is treated as missing because it is fetched with as.
	/// </summary>
	[TemplatePart(Name = TemplatePartNameMediaContent, Type = typeof(LanreLixMediaElement))]
	[TemplatePart(Name = TemplatePartNameMediaSlider, Type = typeof(LanreLixSlider))]
    public class LanreLixMediaPlayer : System.Windows.Controls.Control
    {
        #region [ Constants ]
		private const string TemplatePartNameMediaContent = "PART_MediaContent";
		private const string TemplatePartNameMediaSlider = "PART_MediaSlider"; 
        #endregion [ Constants ]

        #region [ Fields ]
        private LanreLixMediaElement                         _mediaContent;
        private LanreLixSlider                               _mediaSlider;
        #endregion [ Fields ]

        #region [ Properties ]
        #region ToolBarBackground
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Background der Toolbar.")]
        public Brush                                    ToolBarBackground
        {
            get { return (Brush)GetValue(ToolBarBackgroundProperty); }
            set { SetValue(ToolBarBackgroundProperty, value); }
        }
        public static readonly DependencyProperty       ToolBarBackgroundProperty = DependencyProperty.Register("ToolBarBackground", typeof(Brush), typeof(LanreLixMediaPlayer),
                                                        new FrameworkPropertyMetadata(Brushes.Transparent));
        #endregion ToolBarBackground

        #region Source
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt oder setzt die Medienquell-Datei.")]
        public Uri                                      Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        /// <summary>
        /// No default metadata, so Source starts as null, which keeps the Save command disabled.
        /// </summary>
        public static readonly DependencyProperty       SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(LanreLixMediaPlayer));
        #endregion Source
        #region IsMouseOverMediaItem
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt oder setzt einen Wert, der festlegt, ob die Maus über dem MediaItem ist.")]
        public bool                                     IsMouseOverMediaItem
        {
            get { return (bool)GetValue(IsMouseOverMediaItemProperty); }
            set { SetValue(IsMouseOverMediaItemProperty, value); }
        }
        /// <summary>
        /// Updated from OnMouseMove, which runs only while the mouse moves over this control.
        /// </summary>
        public static readonly DependencyProperty       IsMouseOverMediaItemProperty = DependencyProperty.Register("IsMouseOverMediaItem", typeof(bool), typeof(LanreLixMediaPlayer),
                                                        new FrameworkPropertyMetadata(false));
        #endregion IsMouseOverMediaItem
        #region ShowToolBar
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob die entsprechende ToolBar angezeigt werden soll. Der Default ist True.")]
        public bool                                     ShowToolBar
        {
            get { return (bool)GetValue(ShowToolBarProperty); }
            set { SetValue(ShowToolBarProperty, value); }
        }
        public static readonly DependencyProperty       ShowToolBarProperty = DependencyProperty.Register("ShowToolBar", typeof(bool), typeof(LanreLixMediaPlayer),
                                                        new FrameworkPropertyMetadata(true));
        #endregion ShowToolBar
        #endregion [ Properties ]

        #region [ Construction ]
        /// <summary>
        /// Constructor
        /// </summary>
        public LanreLixMediaPlayer()
        {
            Unloaded += LanreLixMediaPlayer_Unloaded;
        }

        /// <summary>
        /// Static Constructor
        /// </summary>
        static LanreLixMediaPlayer()
        {
            // this.DefaultStyleKey of this Style has to be the same of this Type
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixMediaPlayer), new FrameworkPropertyMetadata(typeof(LanreLixMediaPlayer)));
            // DefaultStyleKey makes WPF look up the style keyed by this type in the theme
            // dictionaries, so the template parts come from that style unless a template is set
            // explicitly; the class binding routes Save to the instance handlers below.
            CommandManager.RegisterClassCommandBinding(typeof(LanreLixMediaPlayer), new CommandBinding(ApplicationCommands.Save, CommandExecuted, CommandCanExecute));
        }
        #endregion [ Construction ]

        #region [ Methodes ]
        /// <summary>
        /// Command-Can-Execute
        /// </summary>
        /// <param name="args"></param>
        private void CommandCanExecute(CanExecuteRoutedEventArgs args)
        {
            if (args.Command == NavigationCommands.IncreaseZoom)
            {
                args.CanExecute = false;
            }
            else if (args.Command == NavigationCommands.DecreaseZoom)
            {
                args.CanExecute = false;
            }
            else if (args.Command == ApplicationCommands.Save)
            {
                // Save is enabled whenever Source is set; whether the file exists is checked only
                // after the dialog.
                args.CanExecute = Source != null;
            }
        }

        /// <summary>
        /// Command-Execute
        /// </summary>
        /// <param name="args"></param>
        private void CommandExecuted(ExecutedRoutedEventArgs args)
        {
            if (args.Command == NavigationCommands.IncreaseZoom)
            {
            }
            else if (args.Command == NavigationCommands.DecreaseZoom)
            {
            }
            else if (args.Command == ApplicationCommands.Save)
            {
                Save();
            }
        }

        /// <summary>
        /// Speichert den Inhalt von MediaElement
        /// </summary>
        private void Save()
        {
            // Gets the given File extension
            string sourcePath = (Source.IsAbsoluteUri && Source.IsFile) ? Source.LocalPath : Source.OriginalString;
            // An absolute file URI yields its local path and anything else its original text, e.g.
            // a relative "media/clip.mp4"; its extension ".mp4" then feeds the dialog's default
            // extension and filter.
            string extension = System.IO.Path.GetExtension(sourcePath);

            string mediaFilename = System.IO.Path.GetFileName(sourcePath);
            // GetFullPath resolves a relative path against the process's current directory, so a
            // relative Source is looked up there when copying.
            string sourceFile = System.IO.Path.GetFullPath(sourcePath);

            // Save File Dialog
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.DefaultExt = string.Format("{0}", extension);
            // For ".mp4" the filter reads "MP4 (*.mp4) | *.mp4", offering only files of the
            // source's own type.
            saveFileDialog.Filter = string.Format("{0} (*{1}) | *{1}", extension.ToUpper(), extension.ToLower());
            saveFileDialog.FileName = mediaFilename;

            if (saveFileDialog.ShowDialog() == true)
            {
                // A source file that does not exist is skipped without notice after the dialog;
                // the true argument lets File.Copy overwrite an existing destination.
                if (File.Exists(sourceFile))
                {
                    string destinaionFile = saveFileDialog.FileName;
                    if(!String.IsNullOrEmpty(destinaionFile))
                    {
                        File.Copy(sourceFile, destinaionFile, true);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the template parts and hooks the slider events
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
			// A missing or differently typed part leaves its field null; the slider handlers are
			// attached only if the slider exists.
			_mediaContent = GetTemplateChild(TemplatePartNameMediaContent) as LanreLixMediaElement;
			_mediaSlider = GetTemplateChild(TemplatePartNameMediaSlider) as LanreLixSlider;
			if (_mediaSlider != null)
			{
                _mediaSlider.PreviewMouseDown += MediaSlider_PreviewMouseDown;
                _mediaSlider.PreviewMouseUp += MediaSlider_PreviewMouseUp;
			}
        }

        /// <summary>
        /// OnMouseMove - calculates if the Mouse is over the Mediaitem
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The bounds are inclusive and relative to the media part, unlike the element's own
            // one-pixel inset, e.g. on a 200×100 part the point (200,100) still counts as over it.
            Point tempPoint = Mouse.GetPosition(_mediaContent);
            if (_mediaContent != null && tempPoint.X >= 0 && tempPoint.Y >= 0 && tempPoint.X <= _mediaContent.ActualWidth && tempPoint.Y <= _mediaContent.ActualHeight)
            {
                IsMouseOverMediaItem = true;
            }
            else
            {
                IsMouseOverMediaItem = false;
            }
        }

        /// <summary>
        /// Unloaded-Event 
        /// </summary>
        /// <param name="sender">Object - (The class 'LanreLixMediaPlayer' is always definded as sender)</param>
        /// <param name="e">RoutedEventArgs</param>
        private void LanreLixMediaPlayer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here stops the slider from calling into a player that is no longer loaded.
            if (_mediaSlider != null)
            {
                _mediaSlider.PreviewMouseDown -= MediaSlider_PreviewMouseDown;
                _mediaSlider.PreviewMouseUp -= MediaSlider_PreviewMouseUp;
            }
        }

        /// <summary>
        /// Remembers that the slider, not the user, paused playback, so mouse-up resumes only
        /// playback it interrupted itself.
        /// </summary>
        private bool                                    _pausingFromSlider;
		/// <summary>
		/// Mouse-Up on Slider
		/// </summary>
		private void MediaSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (_mediaContent != null)
			{
                // The flag is cleared before Play, so each pause from a mouse-down is resumed at
                // most once.
                if (_pausingFromSlider)
                {
                    _pausingFromSlider = false;
                    _mediaContent.Play();
                }
			}
		}

		/// <summary>
		/// Mouse-Down on Slider
		/// </summary>
        private void MediaSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
            // Pausing also stops the element's refresh timer, so CurrentPosition stops following
            // playback while the button is down; paused or stopped media is left alone and the
            // flag stays false.
            if (_mediaContent != null && _mediaContent.IsPlaying)
            {
                _pausingFromSlider = true;
                _mediaContent.Pause();
            }
		}
        #endregion [ Methodes ]

        #region [ Eventhandler ]
        /// <summary>
        /// CommandCanExecute - static Handler
        /// </summary>
        /// <param name="sender">Object - (The class 'LanreLixMediaPlayer' is always definded as sender)</param>
        /// <param name="args">CanExecuteRoutedEventArgs</param>
        private static void CommandCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // A sender of another type leaves CanExecute at its default of false.
            LanreLixMediaPlayer uiElement = sender as LanreLixMediaPlayer;
            if (uiElement != null)
            {
                uiElement.CommandCanExecute(args);
            }
        }

        /// <summary>
        /// CommandExecute - static Handler
        /// </summary>
        /// <param name="sender">Object - (The class 'LanreLixMediaPlayer' is always definded as sender)</param>
        /// <param name="args">ExecutedRoutedEventArgs</param>
        private static void CommandExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            LanreLixMediaPlayer thisElement = sender as LanreLixMediaPlayer;
            if (thisElement != null)
            {
                thisElement.CommandExecuted(args);
            }
        }
        #endregion [ Eventhandler ]
    }
}
