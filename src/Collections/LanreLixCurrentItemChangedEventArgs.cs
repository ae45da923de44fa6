/*
 * Carries the previous and new current item, with their position indexes, for a current-item
 * change. The shown class sets these values only in its constructor.
 */
namespace FenraNo.Collections {
	using System;

	public class LanreLixCurrentItemChangedEventArgs<TCurrentType>: EventArgs {
		public TCurrentType OldCurrentItem { get; private set; }
		public TCurrentType CurrentItem { get; private set; }
		public int OldCurrentPositionIndex { get; private set; }
		public int CurrentPositionIndex { get; private set; }

		public LanreLixCurrentItemChangedEventArgs(TCurrentType oldItem, TCurrentType newItem, int oldIndex, int newIndex) {
			this.OldCurrentItem = oldItem;
			this.CurrentItem = newItem;
			this.OldCurrentPositionIndex = oldIndex;
			this.CurrentPositionIndex = newIndex;
		}
	}
}
