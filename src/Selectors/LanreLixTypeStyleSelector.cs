/*
 * Picks a style by matching the item's exact runtime type against the Items list of type–style
 * pairs. Because of the content property, entries written inside the selector in markup land in
 * Items. Entries that are not pairs or lack a style are skipped. Null is returned when nothing
 * matches.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Collections;
using System.Windows.Markup;

namespace FenraNo.Selectors
{
	[ContentProperty("Items")]
	public class LanreLixTypeStyleSelector : StyleSelector
	{
		private ArrayList _items;
		public IList Items
		{
			get
			{
				if (_items == null)
					_items = new ArrayList();
				return _items;
			}
		}

		public LanreLixTypeStyleSelector() { }

		public override Style SelectStyle(object item, DependencyObject container)
		{
			Style resStyle = null;
			if (Items != null)
			{
				foreach (object i in Items)
				{
					LanreLixTypeStyleSelectorContainer tssc = i as LanreLixTypeStyleSelectorContainer;
					// Subclasses do not match, and because the loop keeps going, the last matching
					// entry wins.
					if (tssc != null && tssc.TargetType == item.GetType() && tssc.TargetStyle != null)
					{
						resStyle = tssc.TargetStyle;
					}
				}
			}
			return resStyle;
		}
	}
}
