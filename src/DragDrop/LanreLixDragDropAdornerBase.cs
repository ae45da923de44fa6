using System.Windows;
using System.Windows.Controls;

namespace FenraNo.DragDrop
{
    /// <summary>
    /// Base of the picture that <see cref="LanreLixDragDropHelper"/> moves with the pointer during a drag.
    /// Its Resources may hold the storyboards "canDrop" and "cannotDrop" that run on release.
    /// </summary>
    public class LanreLixDragDropAdornerBase : UserControl
    {
        #region AdornerDropState

        /// <summary>
        /// Identifies the <see cref="AdornerDropState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AdornerDropStateProperty =
            DependencyProperty.Register("AdornerDropState", typeof(SiEDropState), typeof(LanreLixDragDropAdornerBase),
            new FrameworkPropertyMetadata(SiEDropState.CannotDrop));

        /// <summary>
        /// Gets or sets whether the data can be dropped where the pointer is; CannotDrop until a target accepts it.
        /// </summary>
        public SiEDropState AdornerDropState
        {
            get { return (SiEDropState)GetValue(AdornerDropStateProperty); }
            set { SetValue(AdornerDropStateProperty, value); }
        }

        #endregion
    }
}
