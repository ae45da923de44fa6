using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

using FenraNo.Base;
using FenraNo.Collection;
using FenraNo.Data;

namespace FenraNo.Base
{
	/// <summary>
	/// Hirarchical Dependency Object which is used as a gui element
	/// </summary>
	/// <remarks>Es kann sich auch die Hierarchie geändert haben</remarks>
	public abstract class LanreLixItemsDependencyObject<TGuiElementKey, TItem> : LanreLixItemDependencyObject, SiIItemsObject
		where TItem : SiIChildObject
	{
		/// <summary>
		/// Dependency property for GuiElementKey
		/// </summary>
		public static readonly DependencyProperty GuiElementKeyProperty = DependencyProperty.Register("GuiElementKey", typeof(TGuiElementKey), typeof(LanreLixItemsDependencyObject<TGuiElementKey, TItem>), new FrameworkPropertyMetadata(default(TGuiElementKey), (sender, args) => ((LanreLixItemsDependencyObject<TGuiElementKey, TItem>)sender).ItemKey = args.NewValue));
		/// <summary>
		/// GuiElementKey
		/// </summary>
		public TGuiElementKey GuiElementKey
		{
			get { return (TGuiElementKey)GetValue(GuiElementKeyProperty); }
			// The change callback copies the key into ItemKey. It does not run for the default
			// value, so ItemKey stays null until a key is set.
			set { SetValue(GuiElementKeyProperty, value); }
		}

        /// <summary>
        /// Dependency property key
        /// </summary>
		private static readonly DependencyPropertyKey ItemsPropertyKey = DependencyProperty.RegisterReadOnly("Items", typeof(IList<TItem>), typeof(LanreLixItemsDependencyObject<TGuiElementKey, TItem>), new PropertyMetadata());
        /// <summary>
        /// Dependency property for Items
        /// </summary>
		public static readonly DependencyProperty ItemsProperty = ItemsPropertyKey.DependencyProperty;
        /// <summary>
        /// Items
        /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public IList<TItem> Items
		{
			get { return (IList<TItem>)GetValue(ItemsPropertyKey.DependencyProperty); }
			// Set once in the constructor, so Items always holds the same collection.
			private set { SetValue(ItemsPropertyKey, value); }
		}
		/// <summary>
		/// Items
		/// </summary>
		System.Collections.IEnumerable SiIItemsObject.Items
		{
			get { return Items; }
		}

		/// <summary>
		/// Wird aufgerufen wenn sich ein Item-Array ändert für interne Verwaltungen (z.B. State)
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{

		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		public LanreLixItemsDependencyObject()
		{
			// The collection gets this object as owner. Its changes reach OnItemsChanged through
			// this handler.
			LanreLixItemCollection<TItem> list = new LanreLixItemCollection<TItem>(this);
			list.CollectionChanged += (sender, e) => { OnItemsChanged(e); };
			Items = list;
		}
	}
}
