/*
 * Exposes an ItemsControl to UI Automation as a menu. Grouped items would appear under group
 * peers; instead, each group is replaced by the peers of the elements inside it, which flattens
 * the children into a single list.
 */
namespace FenraNo
{
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows;
	using System.Windows.Media;
	using System.Collections.Generic;

	public class LanreLixItemsControlAutomationPeer : FrameworkElementAutomationPeer
	{
		public LanreLixItemsControlAutomationPeer(ItemsControl itemsControl)
			: base(itemsControl)
		{
		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Menu;
		}

		/// <summary>
		/// Non-group peers are kept in place. For each group, a depth-first pre-order walk of its
		/// visual tree stops at the first ItemsPresenter or items-host Panel, and the peers under
		/// that element take the group's place.
		/// </summary>
		protected override List<AutomationPeer> GetChildrenCore()
		{
			var baseChildren = base.GetChildrenCore();
			if (baseChildren == null)
				return null;
			var children = new List<AutomationPeer>();

			foreach (var item in baseChildren) {
				var group = item as GroupItemAutomationPeer;
				if (group != null) {
					// ItemsPresenter is tested before the Panel check at each node, so if both
					// occur, whichever comes first in pre-order wins.
					foreach (var v in LanreLixVisualTreeTools.GetChildrenRecursive(group.Owner)) {
						var itemsPresenter = v as ItemsPresenter;
						if (itemsPresenter != null) {
							AddChild(children, itemsPresenter);
							break;
						}
						if (v is Panel && ((Panel)v).IsItemsHost) {
							AddChild(children, (Panel)v);
							break;
						}
					}
				}
				else {
					children.Add(item);
				}
			}
			return children;
		}

		/// <summary>
		/// If an element has no peer of its own, the search descends into its visual children,
		/// recursively, until elements that do have peers are found and added in child order.
		/// </summary>
		private static void AddChild(List<AutomationPeer> list, UIElement uie)
		{
			var peer = UIElementAutomationPeer.CreatePeerForElement(uie);
			if (peer != null)
				list.Add(peer);
			else {
				for (int i = 0, n = VisualTreeHelper.GetChildrenCount(uie); i < n; i ++) {
					var ch = VisualTreeHelper.GetChild(uie, i) as UIElement;
					if (ch != null) AddChild(list, ch);
				}
			}
		}
	}
}
