/*
 * Keeps each item's parent link in step with its membership in the owner passed to the
 * constructor. Inserting or setting accepts only non-null items without a parent and then points
 * them at that owner, while removing or clearing detaches them. Parent links are written only for
 * items that implement SiIChildObjectInternal.
 */
namespace FenraNo.Collection {
	using System;

	using Base;

	internal class LanreLixItemCollection<T> : LanreLixObservableCollection<T> where T : SiIChildObject {
		private SiIItemsObject _parent;

		internal LanreLixItemCollection(SiIItemsObject parent) {
			this._parent = parent;
		}

		protected override void ClearItems() {
			// Every item is checked before any is detached, so a mismatch throws with no parent
			// link changed.
			for(int i = 0; i < this.Count; i++) {
				if(this[i].Parent != this._parent) throw new InvalidOperationException(String.Format("Item[{0}] has another Parent", i));
			}
			for(int i = 0; i < this.Count; i++) {
				this.SetParent(this[i], null);
			}
			base.ClearItems();
		}

		protected override void InsertItem(int index, T item) {
			if(item == null) throw new ArgumentNullException("item");
			if(item.Parent != null) throw new ArgumentException(String.Format("Item to insert to {0} has a Parent", index));
			// The parent is set only after the base insert succeeds, so a failed insert leaves the
			// item without a parent.
			base.InsertItem(index, item);
			this.SetParent(item, this._parent);
		}

		protected override void RemoveItem(int index) {
			T item = this[index];
			if(item.Parent != this._parent) throw new InvalidOperationException(String.Format("Item[{0}] has another Parent", index));
			this.SetParent(item, null);
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, T item) {
			if(item == null) throw new ArgumentNullException("item");
			T oldItem = this[index];
			// Reassigning the same instance returns early, because its Parent is already set and
			// would fail the check below.
			if((object)item == (object)oldItem) return;
			if(item.Parent != null) throw new ArgumentException(String.Format("Item to set to {0} has a Parent", index));
			this.SetParent(oldItem, null);
			base.SetItem(index, item);
			this.SetParent(item, this._parent);
		}

		private void SetParent(T item, SiIItemsObject parent) {
			SiIChildObjectInternal childObject = item as SiIChildObjectInternal;
			if(childObject != null) childObject.ParentInternal = parent;
		}
	}
}
