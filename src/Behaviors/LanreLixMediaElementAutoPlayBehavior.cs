/*
 * Starts a LanreLixMediaElement automatically. Once attached, it listens for MediaOpened and calls
 * the element's AutoPlay method; detaching removes the handler.
 */
using FenraNo.CustomControls;
using System.Windows;
using System.Windows.Interactivity;

namespace FenraNo.Behaviors
{
    public class LanreLixMediaElementAutoPlayBehavior : Behavior<LanreLixMediaElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MediaOpened += new RoutedEventHandler(LanreLixMediaElement_AutoPlay);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // A new delegate for the same instance method compares equal to the one added in
            // OnAttached, so this removal unhooks it.
            this.AssociatedObject.MediaOpened -= new RoutedEventHandler(LanreLixMediaElement_AutoPlay);
        }

        private void LanreLixMediaElement_AutoPlay(object sender, RoutedEventArgs e)
        {
            if ((sender is LanreLixMediaElement) && (e.OriginalSource is LanreLixMediaElement))
            {
                LanreLixMediaElement lanreLixMediaElementElement = sender as LanreLixMediaElement;
                lanreLixMediaElementElement.AutoPlay();
            }
        }
    }
}
