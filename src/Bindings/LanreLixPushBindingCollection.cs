/*
 * Holds LanreLixPushBinding objects tied to one FrameworkElement. It listens to its own change
 * notifications and passes that element to SetupTargetBinding for each added binding. Only Add
 * actions are handled.
 */
using System.Collections.Specialized;
using System.Windows;

namespace FenraNo.Bindings
{
    public class LanreLixPushBindingCollection : FreezableCollection<LanreLixPushBinding>
    {
        public FrameworkElement TargetObject { get; private set; }

        public LanreLixPushBindingCollection(FrameworkElement targetObject)
        {
            TargetObject = targetObject;

            ((INotifyCollectionChanged)this).CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (LanreLixPushBinding binding in e.NewItems)
                {
                    binding.SetupTargetBinding(TargetObject);
                }
            }
        }
    }
}
