/*
 * Tests for the item trees: each node holds at most one parent at a time, a property change on any
 * node reaches every ancestor, and SelectedItems lists the selected nodes under a node in
 * selection order. Node records the names of the changes it hears so the tests can check where
 * they arrived.
 */
using System;
using System.Collections.Generic;
using FenraNo.Base;
using Xunit;

namespace FenraNo.Tests
{
    /// <summary>
    /// Item trees with change bubbling and selection tracking.
    /// </summary>
    public class BaseTests
    {
        /// <summary>
        /// Mono's DependencyObject.Equals throws NotImplementedException; IEquatable makes the
        /// collections compare nodes by reference, as WPF's DependencyObject.Equals does.
        /// </summary>
        internal class Node : LanreLixSelectableItemsNotifyObject<Node>, IEquatable<Node>
        {
            /// <summary>
            /// Names of item property changes this node heard, in the order they arrived.
            /// </summary>
            public readonly List<string> Seen = new List<string>();

            public bool Equals(Node other)
            {
                return ReferenceEquals(this, other);
            }

            /// <summary>
            /// The base runs first, so the bubbling and selection tracking under test still happen
            /// before the name is recorded.
            /// </summary>
            protected override void OnItemPropertyChanged(SiIChildObject item, string propertyName)
            {
                base.OnItemPropertyChanged(item, propertyName);
                Seen.Add(propertyName);
            }
        }

        [Fact]
        public void ItemsSetAndClearParentAndRejectASecondParent()
        {
            Node owner = new Node(), other = new Node(), a = new Node();
            owner.Items.Add(a);
            Assert.Same(owner, a.Parent);

            // A node that already has a parent can't be added to a second tree, and the failed add
            // must leave that collection unchanged.
            Assert.Throws<ArgumentException>(() => other.Items.Add(a));
            Assert.Empty(other.Items);

            owner.Items.Remove(a);
            Assert.Null(a.Parent);
            other.Items.Add(a);
            Assert.Same(other, a.Parent);
        }

        [Fact]
        public void ChildChangesReachEveryAncestor()
        {
            Node root = new Node(), child = new Node(), grand = new Node();
            root.Items.Add(child);
            child.Items.Add(grand);
            // Clearing drops the names recorded while the tree was built, so the asserts below
            // count only the IsVisible change.
            root.Seen.Clear();
            child.Seen.Clear();

            grand.IsVisible = false;
            Assert.Contains("IsVisible", child.Seen);
            Assert.Contains("IsVisible", root.Seen);
        }

        [Fact]
        public void SelectedItemsFollowSelectionOrderAtAnyDepth()
        {
            Node root = new Node(), a = new Node(), b = new Node(), c = new Node(), grand = new Node();
            root.Items.Add(a);
            root.Items.Add(b);
            root.Items.Add(c);
            b.Items.Add(grand);

            // The selection order is c, grand, a, which differs from tree order (a, b, c), so the
            // assert shows that order of selection is kept.
            c.IsSelected = true;
            grand.IsSelected = true;
            a.IsSelected = true;
            Assert.Equal(new[] { c, grand, a }, root.SelectedItems);
            // A node lists only the selections inside its own subtree.
            Assert.Equal(new[] { grand }, b.SelectedItems);

            c.IsSelected = false;
            Assert.Equal(new[] { grand, a }, root.SelectedItems);

            root.Items.Remove(a);
            Assert.Equal(new[] { grand }, root.SelectedItems);
            Assert.Null(a.Parent);

            root.Items.Clear();
            Assert.Empty(root.SelectedItems);
        }

        [Fact]
        public void ReplacingASelectedChildDropsItFromSelectedItems()
        {
            Node root = new Node(), a = new Node(), b = new Node();
            root.Items.Add(a);
            a.IsSelected = true;

            // Setting through the indexer replaces a with b, and a's selection must leave the list
            // as well.
            root.Items[0] = b;
            Assert.Empty(root.SelectedItems);
        }
    }
}
