/*
 * Registers two anchors with the process-wide context manager singleton, then checks which group
 * each joins, how node selection behaves, and what anchor removal and group removal undo. Because
 * the manager is shared, the fact uses unique group names and unregisters everything in finally.
 */
using System;
using System.Windows;
using FenraNo.ContextFx;
using Xunit;

namespace FenraNo.Tests
{
    /// <summary>
    /// Context anchors registered through the context manager into its groups.
    /// </summary>
    public class ContextTests
    {
        /// <summary>
        /// The position is fixed and IsKeyMatches always returns false, so group membership rests
        /// on GroupMatcher alone.
        /// </summary>
        private class Anchor : SiIContextAnchor
        {
            private readonly Point _position;

            public Anchor(Point position)
            {
                _position = position;
            }

            public LanreLixContextNode ContextNode { get; set; }

            public Point GetAnchorPositionToRoot()
            {
                return _position;
            }

            public bool IsKeyMatches(object key, bool compareExact)
            {
                return false;
            }
        }

        [Fact]
        public void AnchorsJoinTheFirstMatchingGroupAndTrackTheSelectedNode()
        {
            var manager = LanreLixContextManager.Instance;
            // Both groups accept any Anchor; the test expects each anchor to land in the group
            // added first.
            var first = new LanreLixContextGroup<LanreLixContextNode> { GroupMatcher = id => id is Anchor };
            var second = new LanreLixContextGroup<LanreLixContextNode> { GroupMatcher = id => id is Anchor };
            manager.Groups.Add("ContextTests.First", first);
            manager.Groups.Add("ContextTests.Second", second);
            Anchor a1 = new Anchor(new Point(1, 2)), a2 = new Anchor(new Point(3, 4));
            try
            {
                manager.Anchors.Add(a1);
                manager.Anchors.Add(a2);
                LanreLixContextNode n1 = a1.ContextNode, n2 = a2.ContextNode;
                Assert.Same(a1, n1.Anchor);
                Assert.Same(first, n1.ContextGroup);
                Assert.Same(n1, first.FindContextNode(a1));

                // Selecting a node makes it the group's SelectedNode. Clearing IsSelected on the
                // selected node is ignored, and selecting another node deselects it, so exactly
                // one node stays selected.
                n2.IsSelected = true;
                Assert.Same(n2, first.SelectedNode);
                Assert.Equal(new Point(3, 4), n2.AnchorPosition);
                n2.IsSelected = false;
                Assert.True(n2.IsSelected);
                n1.IsSelected = true;
                Assert.False(n2.IsSelected);

                // Removing an anchor breaks the links in both directions. Because n1 was selected,
                // it also clears the group's SelectedNode.
                manager.Anchors.Remove(a1);
                Assert.Null(a1.ContextNode);
                Assert.Null(n1.Anchor);
                Assert.Null(n1.ContextGroup);
                Assert.Null(first.SelectedNode);

                // Removing a group detaches its nodes. Their anchors are expected to move to the
                // remaining matching group under a new node, since n2 itself is left with no
                // group.
                manager.Groups.Remove("ContextTests.First");
                Assert.Null(n2.ContextGroup);
                Assert.Same(second, a2.ContextNode.ContextGroup);
                Assert.Throws<ArgumentNullException>(() => manager.UpdateAnchorRegistration(null));
            }
            finally
            {
                // Repeating the removals here leaves the singleton clean after a failed assertion.
                // Removing entries that are already gone must not throw, or the passing path would
                // fail.
                manager.Anchors.Remove(a1);
                manager.Anchors.Remove(a2);
                manager.Groups.Remove("ContextTests.First");
                manager.Groups.Remove("ContextTests.Second");
            }
        }
    }
}
