using System;
using System.ComponentModel;
using System.Windows;

using FenraNo.Data;

namespace FenraNo.Base
{
	/// <summary>
	/// Basisklasse für ein Hirarchische Eigenschaften mit INotifyPropertyChanged Unterstützung
	/// </summary>
	public abstract class LanreLixItemNotifyObject : DependencyObject, INotifyPropertyChanged, SiIItemObject, SiIChildObject, SiIChildObjectInternal
	{
		/// <summary>PropIsVisible property</summary>
		public const string PropIsVisible = "IsVisible";
		private SiIItemsObject _parent;
		private object _container;

		/// <summary>
		/// ItemKey
		/// </summary>
		public virtual object ItemKey
		{
			// Null by default; classes with a key override this.
			get { return null; }
		}

		private bool _isVisible = true;
		/// <summary>
		/// IsVisible
		/// </summary>
		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				if (_isVisible != value)
				{
					_isVisible = value;
					// The virtual hook runs before PropertyChanged, so overrides can react before
					// listeners are told.
					OnIsVisibleChanged(EventArgs.Empty);
					OnPropertyChanged(PropIsVisible);
				}
			}
		}
		/// <summary>
		/// Fires on IsVisible property changed
		/// </summary>
		/// <param name="eventArgs">Args</param>
		protected virtual void OnIsVisibleChanged(EventArgs eventArgs)
		{
		}

		private bool _isEnabled = true;
		/// <summary>
		/// IsEnabled
		/// </summary>
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;
					OnIsEnabledChanged(EventArgs.Empty);
					OnPropertyChanged("IsEnabled");
				}
			}
		}
		/// <summary>
		/// Fires on IsEnabled property changed
		/// </summary>
		/// <param name="eventArgs">Args</param>
		protected virtual void OnIsEnabledChanged(EventArgs eventArgs)
		{
		}

		/// <summary>
		/// Liefert den Parent
		/// </summary>
		public SiIItemsObject Parent
		{
			get { return _parent; }
		}
		/// <summary>
		/// Set Parent property onliy from Internal Interface
		/// </summary>
		SiIItemsObject SiIChildObjectInternal.ParentInternal
		{
			get { return _parent; }
			set
			{
				// Reference comparison. _parent is assigned before OnParentChanged, so the
				// "Parent" notification bubbles to the new parent, not the old one.
				if (_parent != value)
				{
					SiIItemsObject oldParent = _parent;
					_parent = value;
					OnParentChanged(oldParent, value);
				}
			}
		}
		/// <summary>
		/// Aufgerufen wenn sich der Parent ändert
		/// </summary>
		/// <param name="oldValue">Alter Baum</param>
		/// <param name="newValue">Neuer Baum</param>
		protected virtual void OnParentChanged(SiIItemsObject oldValue, SiIItemsObject newValue)
		{
			OnPropertyChanged("Parent");
		}
		/// <summary>
		/// This is called whenever an item child property has been changed.
		/// </summary>
		/// <param name="item">Child Item</param>
		/// <param name="propertyName">What has changed</param>
		void SiIChildObjectInternal.OnItemPropertyChanged(SiIChildObject item, string propertyName)
		{
			// Yourself
			OnItemPropertyChanged(item, propertyName);

			// Parent
			SiIChildObjectInternal parent = (SiIChildObjectInternal)_parent;
			// Bubbles up to the root. A parent without SiIChildObjectInternal makes the cast
			// throw.
			if (parent != null)
				parent.OnItemPropertyChanged(item, propertyName);
		}

		/// <summary>
		/// Liefert den Container (optional)
		/// </summary>
		public object Container
		{
			get { return _container; }
		}
		/// <summary>
		/// Set Container property onliy from Internal Interface
		/// </summary>
		object SiIChildObjectInternal.ContainerInternal
		{
			get { return _container; }
			set
			{
				// Reference comparison; only a different object raises "Container".
				if (_container != value)
				{
					_container = value;
					OnPropertyChanged("Container");
				}
			}
		}

		/// <summary>
		/// INPC changed event called from GUI thread
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Hilfsmethode zum Aufruf des PropertyChanged-Events (call from UI thread)
		/// </summary>
		/// <param name="propertyName">Eigenschaftsname</param>
		protected virtual void OnPropertyChanged(String propertyName)
		{
			// The handler is copied to a local so a concurrent unsubscribe cannot cause a null
			// call.
			PropertyChangedEventHandler temp = PropertyChanged;
			if (temp != null)
				temp(this, new PropertyChangedEventArgs(propertyName));

			// Parent
			SiIChildObjectInternal parent = (SiIChildObjectInternal)_parent;
			// Every notification also goes to the parent and from there up the chain.
			if (parent != null)
				parent.OnItemPropertyChanged(this, propertyName);
		}

		/// <summary>
		/// This is called whenever an item child property has been changed.
		/// </summary>
		/// <param name="item">Child Item</param>
		/// <param name="propertyName">What has changed</param>
		/// <remarks>ACHTUNG: Kann in einem abgeleiteten Objekt überladen werden: base.OnTreeItemPropertyChanged muss aber ebenfalls aufgerufen werden</remarks>
		protected virtual void OnItemPropertyChanged(SiIChildObject item, string propertyName)
		{
		}
	}
}
