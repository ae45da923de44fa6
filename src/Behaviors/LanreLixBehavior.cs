/*
 * Records which dependency object a behavior instance is attached to; a static property-changed
 * callback moves the behavior between objects, and OnAttachedObjectChanged lets subclasses react
 * to each move.
 */
namespace FenraNo.Behaviors
{
  using System.Windows;

  public class LanreLixBehavior<TAttachedObject> : LanreLixBindableObject
    where TAttachedObject : DependencyObject
  {

    private TAttachedObject attachedObject;
    public TAttachedObject AttachedObject
    {
      get
      {
        return this.attachedObject;
      }
    }

    protected static void BehaviorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      // attachedObject
      TAttachedObject childObject = sender as TAttachedObject;

      var oldBehaviorBase = args.OldValue as LanreLixBehavior<TAttachedObject>;
      // The old behavior is cleared only while it still points at this sender, so a behavior since
      // moved to another object keeps that object.
      if (oldBehaviorBase != null && oldBehaviorBase.attachedObject == childObject)
        oldBehaviorBase.SetAttachedObject(null);

      var newBehaviorBase = args.NewValue as LanreLixBehavior<TAttachedObject>;
      if (newBehaviorBase != null)
        newBehaviorBase.SetAttachedObject(childObject);
    }

    private void SetAttachedObject(TAttachedObject newObject)
    {
      TAttachedObject currentObject = this.attachedObject;
      this.attachedObject = newObject;
      // The field is updated before the hook runs, so overrides already see the new object through
      // AttachedObject.
      this.OnAttachedObjectChanged(currentObject, newObject);
    }

    protected virtual void OnAttachedObjectChanged(object oldObject, object newObject)
    {
    }
  }
}
