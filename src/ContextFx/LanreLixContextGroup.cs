/*
 * Supplies a context group that builds each node by constructing a new TContextNode, ignoring the
 * anchor, and matches identifiers through an optional GroupMatcher delegate.
 */
using System;

namespace FenraNo.ContextFx
{
    public class LanreLixContextGroup<TContextNode> : LanreLixContextGroupBase where TContextNode : LanreLixContextNode, new()
    {
        public LanreLixContextGroup()
            : base(null, false)
        {
        }

        protected override LanreLixContextNode CreateContextNode(SiIContextAnchor anchor)
        {
            return new TContextNode();
        }

        #region Matching

        public Func<object, bool> GroupMatcher { get; set; }
        public override bool IsMatch(object identifier)
        {
            // With no GroupMatcher set, every identifier matches.
            if (GroupMatcher != null) return GroupMatcher(identifier);
            return true;
        }

        #endregion

        protected override void UpdateNodeAttribution()
        {
        }

    }
}
