namespace FenraNo
{
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows;
	using System.Windows.Media;
	using System.Collections.Generic;

	/// <summary>
	/// The peer reports the control as a menu and flattens group peers into the items inside them.
	/// </summary>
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

		protected override List<AutomationPeer> GetChildrenCore()
		{
			var list1 = base.GetChildrenCore();
			// A null from the base means there are no children, which is passed through.
			if (list1 == null)
				return null;
			var list2 = new List<AutomationPeer>();

			foreach (var item in list1) {
				var group = item as GroupItemAutomationPeer;
				if (group != null) {
					// The first ItemsPresenter or items-host panel in pre-order under each group
					// is used, and the search stops there.
					foreach (var v in LanreLixVisualTreeTools.GetChildrenRecursive(group.Owner)) {
						var itemsPresenter = v as ItemsPresenter;
						if (itemsPresenter != null) {
							AddChild(list2, itemsPresenter);
							break;
						}
						// A group without an ItemsPresenter still contributes its items through
						// its items host panel.
						if (v is Panel && ((Panel)v).IsItemsHost) {
							AddChild(list2, (Panel)v);
							break;
						}
					}
				}
				else {
					list2.Add(item);
				}
			}
			return list2;
		}

		private static void AddChild(List<AutomationPeer> list, UIElement uie)
		{
			// An element with no peer of its own is replaced by its descendants' peers, so nested
			// items are not lost.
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
