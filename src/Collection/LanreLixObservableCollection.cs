/*
 * Extends ObservableCollection so that CollectionChanged can be switched off while many items
 * change, then replaced by a single Reset notification. The SuppressCollectionChangedEvent setter
 * and the OnCollectionChanged override share one flag. While the flag is set, every
 * collection-change notification is dropped. Turning it off raises Reset so listeners rebuild from
 * the full contents. AddRange uses this to add a batch behind one Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FenraNo.Collection
{
  /// <summary>
  /// Unterstuetzt das unterdruecken von Eventcallbacks.
  /// </summary>
  public class LanreLixObservableCollection<T> : ObservableCollection<T>
  {
    #region Private Fields

    /// <summary>
    /// Read directly by OnCollectionChanged. Writes go through the property so that the Reset on
    /// switching off is not lost.
    /// </summary>
    private bool _suppressCollectionChangedEvent = false;

    #endregion Private Fields

    #region Public Properties

    /// <summary>
    /// Unterdrückt Callbacks des <see cref="LanreLixObservableCollection{T}"/>.
    /// </summary>
    public bool SuppressCollectionChangedEvent
    {
      get { return _suppressCollectionChangedEvent; }
      set
      {
        // A Reset is raised only on a true-to-false change. Setting true, or setting false when
        // already false, raises nothing.
        bool raiseResetNotification = false;
        if (_suppressCollectionChangedEvent && !value)
        {
          raiseResetNotification = true;
        }
        // The flag must be cleared before the Reset is raised, otherwise the override would drop
        // that Reset as well.
        _suppressCollectionChangedEvent = value;
        if (raiseResetNotification)
        {
          OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
      }
    }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Fügt mehrere Elemente hinzu.
    /// </summary>
    /// <param name="list"></param>
    public void AddRange(IEnumerable<T> list)
    {
      //Argumentsüberprüfung
      if (list == null) throw new ArgumentNullException("list");

      // Set only when this call turned suppression on. A caller that already suppressed keeps
      // control and gets no early Reset; its own later switch-off sends it.
      bool raiseComplexAddNotification = false;
      if (!SuppressCollectionChangedEvent)
      {
        //Unterdrueckung des Callbacks einschalten, wenn dieser noch nicht unterdrückt ist.
        SuppressCollectionChangedEvent = raiseComplexAddNotification = true;
      }

      foreach (T item in list)
      {
        // Each Add still raises its per-item collection notification, which the override drops.
        // Property-change notifications for Count and the indexer do not pass through this flag.
        Add(item);
      }

      if (raiseComplexAddNotification)
      {
        //Unterdrueckung des Callbacks ausschalten.
        SuppressCollectionChangedEvent = raiseComplexAddNotification = false;
      }
    }

    /// <summary>
    /// Single gate for every collection-change notification of this class, including the Reset
    /// raised by the property setter.
    /// </summary>
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      if (!_suppressCollectionChangedEvent) base.OnCollectionChanged(e);
    }

    #endregion Public Methods
  }
}
