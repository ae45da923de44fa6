/*
 * Provides the base for repeat buttons whose template shows either a left or a right arrow. The
 * arrow is chosen from the ButtonDirection property through visual states when the template is
 * applied.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace FenraNo
{
    public abstract class LanreLixScrollViewerButtonBase : RepeatButton
    {
        #region enums

        public enum SiEButtonDirections
        {
            Left = 0,
            Right = 1,
        }
        #endregion enums

        public static readonly DependencyProperty ButtonDirectionPropery = DependencyProperty.Register("ButtonDirection", typeof(SiEButtonDirections), typeof(LanreLixScrollViewerButtonBase));

        public SiEButtonDirections ButtonDirection
        {
            get { return (SiEButtonDirections)GetValue(ButtonDirectionPropery); }
            set { SetValue(ButtonDirectionPropery, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Goes to Normal first and then to the arrow state, both without transitions. This
            // runs only in OnApplyTemplate, so changing ButtonDirection later does not switch the
            // arrow by itself.
            VisualStateManager.GoToState(this, "Normal", false);

            switch (ButtonDirection)
            {
                case SiEButtonDirections.Left:
                    VisualStateManager.GoToState(this, "ToLeftArrow", false);
                    break;

                case SiEButtonDirections.Right:
                    VisualStateManager.GoToState(this, "ToRightArrow", false);
                    break;

                // Throws for any value other than Left and Right, such as an integer 2 cast to the
                // enum.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
