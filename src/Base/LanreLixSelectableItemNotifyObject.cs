using System;

namespace FenraNo.Base
{
	/// <summary>
	/// Basisklasse für ein selectierbaren Bindungsobjekt mit INotifyPropertyChanged Unterstützung
	/// </summary>
	public abstract class LanreLixSelectableItemNotifyObject : LanreLixItemNotifyObject, SiISelectable
	{
		/// <summary>IsSelected property</summary>
		public const string IsSelectedPropertyName = "IsSelected";
		private bool _isSelected;
		/// <summary>
		/// Liefert oder setzt ob das Objekt ausgewählt ist
		/// </summary>
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// Only real changes notify. The notification also bubbles to the parent, which is
				// how a parent's SelectedItems learns about this item.
				if (_isSelected != value)
				{
					_isSelected = value;
					OnIsSelectedChanged(EventArgs.Empty);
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
			OnPropertyChanged(IsSelectedPropertyName);
		}
	}
}
