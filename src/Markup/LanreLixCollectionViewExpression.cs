/*
 * Wraps a source collection in a ListCollectionView, filters it by a single value and turns the
 * filtered view into the result its extension asks for. Setting or binding ItemsSource rebuilds
 * CollectionView, and that change moves the filter delegate from the old view to the new one.
 * UpdateSelection stores the filter value and refreshes the view, and GetResult then reads the
 * view according to the extension's ReturnValue and ValuePath. SearchPath, ValuePath and
 * ReturnValue are read from the owning extension on each call, not copied.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.ComponentModel;

namespace FenraNo.Markup
{
   internal class LanreLixCollectionViewExpression : DependencyObject
   {
      /// <summary>
      /// Both are dependency properties so that a Binding can target ItemsSource and every change
      /// arrives through the static callbacks below.
      /// </summary>
      public static readonly DependencyProperty CollectionViewProperty = DependencyProperty.Register("CollectionView", typeof(ListCollectionView), typeof(LanreLixCollectionViewExpression), new FrameworkPropertyMetadata(null, CollectionViewPropertyChanged));
      public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(LanreLixCollectionViewExpression), new FrameworkPropertyMetadata(null, ItemsSourcePropertyChanged));

      /// <summary>
      /// The value each item is compared against; DependencyProperty.UnsetValue turns filtering
      /// off. It starts as null, so until UpdateSelection is called only items whose searched value
      /// equals null pass.
      /// </summary>
      private object _filterValue;

      protected LanreLixCollectionViewExtensionBase CollectionViewExtension { get; private set; }

      public ListCollectionView CollectionView { get { return (ListCollectionView)GetValue(CollectionViewProperty); } set { SetValue(CollectionViewProperty, value); } }
      private static void CollectionViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
      {
         ((LanreLixCollectionViewExpression)sender).OnCollectionViewChanged((ListCollectionView)args.OldValue, (ListCollectionView)args.NewValue);
      }

      /// <summary>
      /// The old view has its filter cleared so it stops calling FilterItem on this expression; the
      /// new view receives FilterItem immediately, so it is already filtered when first read.
      /// </summary>
      protected virtual void OnCollectionViewChanged(ListCollectionView oldValue, ListCollectionView newValue)
      {
         if (oldValue != null)
            oldValue.Filter = null;
         if (newValue != null)
            newValue.Filter = FilterItem;
      }


      public object ItemsSource { get { return GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
      private static void ItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
      {
         ((LanreLixCollectionViewExpression)sender).OnItemsSourceChanged(args.OldValue, args.NewValue);
      }
      private void OnItemsSourceChanged(object oldValue, object newValue)
      {
         // A new source always gets a new view, so sorting or the current position of the previous
         // view is not carried over.
         CollectionView = newValue == null ? null : CreateListCollectionView(newValue);
      }


      public LanreLixCollectionViewExpression(LanreLixCollectionViewExtensionBase collectionViewConverterExtension)
      {
         CollectionViewExtension = collectionViewConverterExtension;
      }

      /// <summary>
      /// For an item whose Name is "A", with SearchPath "Name" and a filter value of "A",
      /// Equals("A", "A") keeps the item. With an empty SearchPath, the item itself is compared.
      /// </summary>
      private bool FilterItem(object item)
      {
         if (_filterValue == DependencyProperty.UnsetValue)
            return true;

         var searchPath = CollectionViewExtension.SearchPath;
         var value = string.IsNullOrEmpty(searchPath) ? item : LanreLixWpfTools.GetValue(item, searchPath);
         return Equals(value, _filterValue);
      }

      /// <summary>
      /// Uses the source's own IList when it has one, then the list of an IListSource, and only as
      /// a last resort copies an IEnumerable into an ArrayList snapshot that does not see later
      /// changes to the source; anything else throws.
      /// </summary>
      private ListCollectionView CreateListCollectionView(object items)
      {
         var list = items as IList;
         if (list == null)
         {
            var listSource = items as IListSource;
            if (listSource != null)
               list = listSource.GetList();
         }
         if (list == null)
         {
            if (items is IEnumerable)
            {
               list = new ArrayList();
               foreach (var item in (IEnumerable)items)
                  list.Add(item);
            }
         }
         if (list == null)
            throw new InvalidOperationException(string.Format("{0}: {1} is not Supported for Items", GetType().FullName, items.GetType().FullName));
         return new ListCollectionView(list);
      }

      internal protected void UpdateSelection(object filterValue)
      {
         // This is reference comparison on object, so an equal but distinct boxed value, such as a
         // second boxed 5, still counts as a change and triggers a refresh.
         if (_filterValue == filterValue)
            return;
         _filterValue = filterValue;
         var collectionView = CollectionView;
         if (collectionView != null)
            collectionView.Refresh();
      }

      internal object GetResult(object filterValue)
      {
         var collectionView = CollectionView;
         // Returns null until ItemsSource has produced a view.
         if (collectionView == null)
            return null;

         object result;
         var path = CollectionViewExtension.ValuePath;
         var queryPath = !string.IsNullOrEmpty(path);
         switch (CollectionViewExtension.ReturnValue)
         {
            case SiECollectionViewReturnValue.Enumeration:
               // Enumeration with a ValuePath is handled as List, because projecting the values
               // requires building a new list.
               if (queryPath) goto case SiECollectionViewReturnValue.List;
               result = collectionView;
               break;
            case SiECollectionViewReturnValue.List:
               var itemsContainer = new ArrayList(collectionView.Count);
               if (queryPath)
               {
                  // PropertyGroupDescription serves here as a path evaluator: GroupNameFromItem
                  // returns the value at the path, so with ValuePath "Name" a view of two people
                  // yields a list of their two names. Null items stay as null entries, so the list
                  // has the same count as the view.
                  var groupDescription = new PropertyGroupDescription(path);
                  foreach (var item in collectionView)
                     itemsContainer.Add(item == null ? null : groupDescription.GroupNameFromItem(item, 0, null));
               }
               else
               {
                  foreach (var item in collectionView)
                     itemsContainer.Add(item);
               }
               // List returns early, so the ValuePath step at the end is not applied a second time
               // to the projected list.
               return itemsContainer;
            case SiECollectionViewReturnValue.Count:
               // Count is the number of items that pass the filter; ValuePath is ignored.
               return collectionView.Count;
            case SiECollectionViewReturnValue.CurrentItem:
               result = collectionView.CurrentItem;
               break;
            case SiECollectionViewReturnValue.FirstItem:
               // Takes the first item that passes the filter, regardless of the view's current
               // position; an empty view gives null.
               var enumerator = ((IEnumerable)collectionView).GetEnumerator();
               result = enumerator.MoveNext() ? enumerator.Current : null;
               break;
            default:
               throw new IndexOutOfRangeException(string.Format("{0}: ReturnValue out of range ({1})", CollectionViewExtension.GetType().FullName, CollectionViewExtension.ReturnValue));
         }
         if (result == null)
            return null;
         // For CurrentItem and FirstItem, a ValuePath is applied to the single result; for
         // Enumeration it is always empty at this point, because a set path has already been
         // routed to List.
         return queryPath ? LanreLixWpfTools.GetValue(result, path) : result;
      }

   }
}
