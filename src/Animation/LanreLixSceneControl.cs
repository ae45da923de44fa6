/*
 * Shows a sequence of bitmaps in an Image by animating its Source property with one key-frame
 * animation. Setting LanreLixSceneImages builds that animation, with one DiscreteObjectKeyFrame
 * per frame. Delay re-times the existing key frames, and CurrentRepeatBehavior changes how often
 * the cycle runs. Each change handler stops the control's private storyboard, adjusts it and
 * begins it again, with the control as the containing object. If Delay or the repeat behavior is
 * set before the frames, the values are only stored, because the frame handler reads both
 * properties when it builds the animation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace FenraNo.Animation
{
  /// <summary>
  /// Image that cycles through the frames of LanreLixSceneFrames at a fixed interval, using one reusable
  /// storyboard.
  /// </summary>
  public class LanreLixSceneControl : Image
  {
    #region [rgn] Variables (2)

    /// <summary>
    /// Defaults to RepeatBehavior.Forever, so the frames loop until this is changed.
    /// </summary>
    public static readonly DependencyProperty CurrentRepeatBehaviorProperty = DependencyProperty.Register("CurrentRepeatBehavior", typeof(RepeatBehavior), typeof(LanreLixSceneControl), new FrameworkPropertyMetadata(RepeatBehavior.Forever, RepeatBehaviorProperyChanged));

    /// <summary>
    /// The interval between frames, in seconds, with a default of 1.0; frame i is shown at i *
    /// Delay.
    /// </summary>
    public static readonly DependencyProperty DelayProperty = DependencyProperty.Register("Delay", typeof(double), typeof(LanreLixSceneControl), new FrameworkPropertyMetadata(1.0, DelayPropertyChanged));

    #endregion
    #region [rgn] Binding Properties

    #region CurrentRepeatBehavior

    /// <summary>
    /// Gibt das Repeat-Verhalten der Animation zurück oder setzt es.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt zurück oder setzt das Repeat-Verhalten für den Wechsel der Bilder. Default ist Forever.")]
    public RepeatBehavior CurrentRepeatBehavior
    {
      get { return (RepeatBehavior)GetValue(CurrentRepeatBehaviorProperty); }
      set { SetValue(CurrentRepeatBehaviorProperty, value); }
    }

    /// <summary>
    /// Stop, then Begin, restarts the cycle from its first frame; the new behavior takes effect
    /// only on that restart.
    /// </summary>
    private static void RepeatBehaviorProperyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LanreLixSceneControl sceneControl = d as LanreLixSceneControl;
      if (sceneControl != null && e.NewValue is RepeatBehavior)
      {
        Storyboard sb = sceneControl._imageChangeStoryBoard;
        sb.Stop();
        sb.RepeatBehavior = (RepeatBehavior)e.NewValue;
        sb.Begin(sceneControl, true);
      }
    }

    #endregion

    #region Delay

    /// <summary>
    /// Gibt das Delay zurück oder setzt es.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt zurück oder setzt die Verzögerung (Delay) für den Wechsel der Bilder in s. Default ist 1.")]
    public double Delay
    {
      get { return (double)GetValue(DelayProperty); }
      set { SetValue(DelayProperty, value); }
    }

    /// <summary>
    /// Re-times the key frames in place instead of rebuilding them: 3 frames with Delay 0.5 get key
    /// times 0, 0.5 and 1.0 and a duration of 1.5.
    /// </summary>
    private static void DelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LanreLixSceneControl sceneControl = d as LanreLixSceneControl;
      if (sceneControl != null && e.NewValue is double)
      {
        Storyboard sb = sceneControl._imageChangeStoryBoard;
        sb.Stop();
        foreach (Timeline animation in sb.Children)
        {
          if (animation is ObjectAnimationUsingKeyFrames)
          {
            ObjectAnimationUsingKeyFrames objAni = (ObjectAnimationUsingKeyFrames)animation;
            int count = 0;
            foreach (Object frame in objAni.KeyFrames)
            {
              if (frame is DiscreteObjectKeyFrame)
              {
                DiscreteObjectKeyFrame keyFrame = (DiscreteObjectKeyFrame)frame;
                // The post-increment puts the first frame at time 0.
                keyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(count++ * sceneControl.Delay));
              }
            }
            // Using count rather than count - 1 gives the last frame a full Delay on screen before
            // the cycle repeats.
            sb.Duration = new Duration(TimeSpan.FromSeconds(count * sceneControl.Delay));
          }
        }
        sb.Begin(sceneControl, true);
      }
    }

    #endregion

    #region SceneImages

    /// <summary>Gibt die anzuzeigenden Grafiken zurück oder setzt sie.</summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Evvovik")]
    [System.ComponentModel.Description("Gibt zurück oder setzt Bilder, die abwechselnd animiert dargestellt werden sollen.")]
    public LanreLixSceneFrames LanreLixSceneImages
    {
      get { return (LanreLixSceneFrames)GetValue(SceneImagesProperty); }
      set { SetValue(SceneImagesProperty, value); }
    }
    
    public static readonly DependencyProperty SceneImagesProperty = DependencyProperty.Register("LanreLixSceneImages", typeof(LanreLixSceneFrames), typeof(LanreLixSceneControl), new FrameworkPropertyMetadata(null, SceneImagesPropertyChanged));

    /// <summary>
    /// Rebuilds the animation from the new frames. Only a non-null LanreLixSceneFrames value is handled.
    /// The target is resolved through Name, so the control needs a Name for the storyboard to find
    /// it.
    /// </summary>
    private static void SceneImagesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LanreLixSceneControl sceneControl = d as LanreLixSceneControl;
      if (sceneControl != null && e.NewValue is LanreLixSceneFrames)
      {
        Storyboard sb = sceneControl._imageChangeStoryBoard;
        // The old frames are cleared so the storyboard never holds two animations on Source at
        // once.
        sb.Children.Clear();
        ObjectAnimationUsingKeyFrames objAniKeyFrames = new ObjectAnimationUsingKeyFrames();
        Storyboard.SetTargetName(objAniKeyFrames, sceneControl.Name);
        Storyboard.SetTargetProperty(objAniKeyFrames, new PropertyPath(Image.SourceProperty));
        int count = 0;
        foreach (BitmapImage src in ((LanreLixSceneFrames)e.NewValue).Frames)
        {
          // Each key frame holds its frame until the next key time, so there is no blending
          // between images.
          objAniKeyFrames.KeyFrames.Add(new DiscreteObjectKeyFrame { Value = src, KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(count++ * sceneControl.Delay)) });
        }
        // With an empty Frames list, no key frames are added and the duration is zero.
        sb.Duration = new Duration(TimeSpan.FromSeconds(count * sceneControl.Delay));
        sb.Children.Add(objAniKeyFrames);
        // The repeat behavior is copied here because a rebuild does not go through the
        // repeat-behavior handler.
        sb.RepeatBehavior = sceneControl.CurrentRepeatBehavior;
        sb.Begin(sceneControl, true);
      }
    }

    #endregion

    #endregion

    public LanreLixSceneControl()
    {
      // The change handlers use this storyboard without a null check, so it must exist before any
      // property is set.
      _imageChangeStoryBoard = new Storyboard();
    }

    #region [rgn] Fields (1)

    private readonly Storyboard _imageChangeStoryBoard;

    #endregion
  }

  /// <summary>
  /// Holds the frame list for LanreLixSceneControl. The control reads Frames only when the
  /// LanreLixSceneImages value itself is replaced, so adding to an assigned list does not rebuild
  /// the animation.
  /// </summary>
  public class LanreLixSceneFrames
  {
    public List<BitmapImage> Frames { get; set; }

    public LanreLixSceneFrames()
    {
      Frames = new List<BitmapImage>();
    }

  }

}
