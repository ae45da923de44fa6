using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

using FenraNo.Base;
using FenraNo.Collection;
using FenraNo.Data;

namespace FenraNo.Base
{
	/// <summary>
	/// Basisklasse für ein Hirarchische Eigenschaften mit INotifyPropertyChanged Unterstützung
	/// </summary>
	public abstract class LanreLixItemsNotifyObject<TItem> : LanreLixItemNotifyObject, SiIItemsObject
		where TItem : SiIChildObject
	{
		private LanreLixObservableCollection<TItem> _items;
		/// <summary>
		/// Liefert die Observable Liste der childs
		/// ACHTUNG: Erst über die publc Eigenschaft initialisiert
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LanreLixObservableCollection<TItem> Items
		{
			get
			{
				// Created on first access, which also raises "Items" from inside the getter.
				// OnItemsChanged never fires before that first access.
				if (_items == null)
				{
					LanreLixItemCollection<TItem> list = new LanreLixItemCollection<TItem>(this);
					list.CollectionChanged += (sender, e) => { OnItemsChanged(e); };
					_items = list;
					OnPropertyChanged("Items");
				}
				return _items;
			}
		}

		/// <summary>
		/// Wird aufgerufen wenn sich ein Item-Array ändert für interne Verwaltungen (z.B. State)
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{

		}
		/// <summary>
		/// Wird aufgerufen wenn sich ein Property im Objekt geändert hat.
		/// </summary>
		/// <param name="item">Child Item</param>
		/// <param name="propertyName">Name des Properties</param>
        /// <remarks>ACHTUNG: Kann in einem abgeleiteten Objekt überladen werden: base.OnTreeItemPropertyChanged muss aber ebenfalls aufgerufen werden</remarks>
		protected override void OnItemPropertyChanged(SiIChildObject item, string propertyName)
		{
			base.OnItemPropertyChanged(item, propertyName);
		}
		/// <summary>
		/// Call from UI thread
		/// </summary>
		/// <param name="propertyName">PropertyName</param>
		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
		}
		/// <summary>
		/// Liefert die Observable Liste der childs
		/// </summary>
		System.Collections.IEnumerable SiIItemsObject.Items
		{
			get { return Items; }
		}
	}

	/// <summary>
	/// Basisklasse für ein Hirarchische Eigenschaften mit INotifyPropertyChanged Unterstützung und GuiElementKey
	/// </summary>
	/// <typeparam name="TGuiElementKey">Type of the key IGuiElement</typeparam>
	/// <typeparam name="TItem">Items which should (optional use this base object</typeparam>
	public abstract class LanreLixItemsNotifyObject<TGuiElementKey, TItem> : LanreLixItemsNotifyObject<TItem>
		where TItem : SiIChildObject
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
