using FenraNo.Animation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace FenraNo
{
    /// <summary>
    /// Stellt einen animierte zeitliche Fortschritts-Indikator bereit
    /// </summary>
    [TemplatePart(Name = "PART_SceneControl", Type = typeof(LanreLixSceneControl))]
    public class LanreLixSpinningWheel : Control
    {
        /// <summary>
        /// Ruft einen Wert ab, der anzeigt, ob der Wert groß oder klein ist.
        /// </summary>
        public static readonly DependencyProperty isBigProperty =
          DependencyProperty.Register("isBig", typeof(bool), typeof(LanreLixSpinningWheel), new PropertyMetadata(false));

        /// <summary>
        /// Ruft einen Wert ab, der anzeigt, ob der Wert groß oder klein ist.
        /// </summary>
        public bool isBig
        {
            get { return (bool)GetValue(isBigProperty); }
            set { SetValue(isBigProperty, value); }
        }

        /// <summary>For stopgap measure to prevent re-creating bitmaps</summary>
        private static Dictionary<Uri, BitmapImage> _cachedImages = new Dictionary<Uri, BitmapImage>();
        /// <summary>
        /// The cache is static and can be reached from several dispatchers, so every access takes
        /// this lock.
        /// </summary>
        private static readonly object _cachedImagesLock = new object();

        static LanreLixSpinningWheel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixSpinningWheel), new FrameworkPropertyMetadata(typeof(LanreLixSpinningWheel)));
        }

        /// <summary>
        /// Legt die URIs der Bilder fest, die vom SpinningWheel angezeigt werden sollen.
        /// </summary>
        [Description("Legt die URIs der Bilder fest, die vom SpinningWheel angezeigt werden sollen.")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public List<Uri> FrameUris
        {
            get { return (List<Uri>)GetValue(FrameUrisProperty); }
            set { SetValue(FrameUrisProperty, value); }
        }

        public static readonly DependencyProperty FrameUrisProperty =
          DependencyProperty.Register
        (
            "FrameUris",
            typeof(List<Uri>),
            typeof(LanreLixSpinningWheel),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null)
        );

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template without PART_SceneControl is tolerated, and no frames are set.
            LanreLixSceneControl sceneControl = Template.FindName("PART_SceneControl", this) as LanreLixSceneControl;
            if (sceneControl != null)
            {
                List<BitmapImage> images = new List<BitmapImage>();
                // A null FrameUris gives the scene an empty frame list.
                if (FrameUris != null)
                {
                    foreach (var uri in FrameUris)
                    {
                        BitmapImage cachedImage;
                        lock (_cachedImagesLock)
                        {
                            if (!_cachedImages.TryGetValue(uri, out cachedImage))
                            {
                                cachedImage = new BitmapImage(uri);
                                // Frozen images are immutable, so one instance can be shared
                                // across controls and threads.
                                cachedImage.Freeze();
                                _cachedImages.Add(uri, cachedImage);
                            }
                        }
                        // Frame order follows FrameUris. Repeated URIs reuse the same cached
                        // image.
                        images.Add(cachedImage);
                    }
                }

                var scene = new LanreLixSceneFrames()
                {
                    Frames = images
                };
                sceneControl.LanreLixSceneImages = scene;
            }
        }
    }

    // Represents a list of Uris that can be bound through the designer
    public class UriList : List<Uri>
    {
    }
}
