using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;

using FenraNo.Data;

namespace FenraNo.Base
{
	/// <summary>
	/// Basisobjekt für ein selectierbaren Bindungsobjekt mit INotifyPropertyChanged Unterstützung und Möglichkeit der Hierarchiestruktur
	/// Die SelectedItems speichern alle ausgewählten Items in der Selection-Order
	/// </summary>
    /// <typeparam name="TItem">Item object</typeparam>
	public abstract class LanreLixSelectableItemsNotifyObject<TItem> : LanreLixItemsNotifyObject<TItem>, SiISelection<TItem>, SiISelectable
		where TItem : SiIChildObject, SiISelectable
	{
		private bool _isSelected;
		private ObservableCollection<TItem> _selectedItems = new ObservableCollection<TItem>();
		/// <summary>
		/// Liefert oder setzt ob das Item selectiert ist
		/// </summary>
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;
					OnIsSelectedChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Liefert alle selektierten Items in der Reihenfolge der Selectierung
		/// </summary>
		public ObservableCollection<TItem> SelectedItems
		{
			get { return _selectedItems; }
		}

		/// <summary>
		/// Wird aufgerufen wenn sich ein Item-Array ändert für interne Verwaltungen (z.B. State)
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);

			// A Reset carries no old items, so all selection tracking is dropped.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				_selectedItems.Clear();
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
			{
				IEnumerable<TItem> deleteItems = e.OldItems.OfType<TItem>();
				foreach (TItem item in deleteItems)
				{
					// An item that was already deselected has been removed by
					// OnItemPropertyChanged, so only selected ones need removing here.
					if (item.IsSelected && _selectedItems.Contains(item))
					{
						_selectedItems.Remove(item);
					}
				}
			}
		}

        /// <summary>
        /// Wird aufgerufen wenn sich ein Property im Objekt geändert hat.
        /// </summary>
        /// <param name="item">Child Item</param>
        /// <param name="propertyName">Name des Properties</param>
        /// <remarks>ACHTUNG: Kann in einem abgeleiteten Objekt überladen werden: base.OnTreeItemPropertyChanged muss aber ebenfalls aufgerufen werden</remarks>
		protected override void OnItemPropertyChanged(SiIChildObject item, string propertyName)
		{
            // Change notifications bubble up the whole tree, so selected TItem descendants at any
            // depth land in SelectedItems, in the order they were selected.
            base.OnItemPropertyChanged(item, propertyName);
            
            if (item is TItem)
            {
                // SelectedItems aktualisieren
                TItem treeItem = (TItem)item;
                if (treeItem.IsSelected)
                {
                    // Any property change on a selected item arrives here, so the Contains check
                    // keeps entries unique.
                    if (!_selectedItems.Contains(treeItem))
                    {
                        _selectedItems.Add(treeItem);
                    }
                }
                else
				{
					// Removing an item that is not in the list does nothing.
					_selectedItems.Remove(treeItem);
				}
            }
        }

		/// <summary>
		/// Wird aufgerufen wenn sich der eigene IsSelected-Status ändert
        /// Im Base wird nur ein NotifiyPropertyChanged ausgelöst
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected virtual void OnIsSelectedChanged(EventArgs e)
		{
			OnPropertyChanged("IsSelected");
		}

        /// <summary>
        /// Wird aufgerufen wenn sich ein Gesamt-Items-IsSelected-Status ändert
        /// Im Base wird nur ein NotifiyPropertyChanged ausgelöst
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected virtual void OnSelectedItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("IsSelected");
        }
	}

	/// <summary>
	/// Basisobjekt für ein selectierbaren Bindungsobjekt mit INotifyPropertyChanged Unterstützung, Möglichkeit der Hierarchiestruktur
	/// und der Zuweisung eines ISelectorGuiElement
	/// </summary>
	/// <typeparam name="TGuiElementKey">Type of the key IGuiElement</typeparam>
    /// <typeparam name="TItem">Items depending on the IGuiElement of this object</typeparam>
	public abstract class LanreLixSelectableItemsNotifyObject<TGuiElementKey, TItem> : LanreLixSelectableItemsNotifyObject<TItem>
		where TItem : SiIChildObject, SiISelectable
	{
		private TGuiElementKey _guiElementKey;

		/// <summary>
		/// Liefert oder setzt das ISelectorGuiElement
		/// </summary>
		public TGuiElementKey GuiElementKey
		{
			get { return _guiElementKey; }
			set
			{
				// Object.Equals handles null keys. ItemKey returns the same field, so both names
				// are raised.
				if (!Object.Equals(_guiElementKey, value))
				{
					_guiElementKey = value;
					OnPropertyChanged("GuiElementKey");
					OnPropertyChanged("ItemKey");
				}
			}
		}

		/// <summary>
		/// Hilfseigenschaft für Binding (Liefert das ISelectorGuiElement)
		/// </summary>
		public override object ItemKey
		{
			get { return _guiElementKey; }
		}
	}

}
