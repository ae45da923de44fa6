using System.Windows;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Specialized;
using FenraNo.Collections;
using FenraNo.ContextFx;
namespace FenraNo.Position
{
    /// <summary>
    /// A group that follows the anchor positions, registered as <see cref="LanreLixPositionAnchor"/> to the <see cref="LanreLixContextManager"/>.
    /// </summary>
    public class LanreLixPositionFollowerGroup : LanreLixContextGroupBase
    {
        private class PositionFollowerNode : LanreLixContextNode
        {
            protected override Point CalcAnchorPosition()
            {
                return base.CalcAnchorPosition();
            }
        }

        /// <summary>
        /// Explicit implement a dictionary as item container.
        /// </summary>
        private class NodeCollection : LanreLixWritableDictionaryValuesCollection<string, LanreLixContextNode>
        {
            private int _keyCount;

            public NodeCollection(IDictionary<string, LanreLixContextNode> dictionary)
                : base(dictionary)
            {
            }

            public override void Add(LanreLixContextNode item)
            {
                LanreLixPositionAnchor anchor = item.Anchor as LanreLixPositionAnchor;
                string key = null;
                if (anchor != null)
                {
                    LanreLixPositionKey pk = anchor.KeyPattern as LanreLixPositionKey;
                    if (pk != null)
                    {
                        // Nodes are keyed by their trimmed key text; a key text that is already
                        // in use falls back to a generated key below.
                        key = Convert.ToString(pk.KeyObject).Trim();
                    }
                }
                // Anchors without a usable key get a generated unique key from a counter. For
                // example, the first two become "_Key_0" and "_Key_1".
                if (String.IsNullOrEmpty(key) || Dictionary.ContainsKey(key)) key = "_Key_" + _keyCount++;
                Dictionary.Add(key, item);
            }

            public override bool Remove(LanreLixContextNode item)
            {
                foreach (KeyValuePair<string, LanreLixContextNode> kv in Dictionary)
                {
                    if (kv.Value == item)
                    {
                        // Returning from inside the loop means the enumeration is never continued
                        // after the dictionary has been changed.
                        return Dictionary.Remove(kv);
                    }
                }
                return false;
            }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanreLixPositionFollowerGroup"/> class.
        /// </summary>
        public LanreLixPositionFollowerGroup()
            : base(new NodeCollection(new LanreLixObservableDictionary<string, LanreLixContextNode>()), false)
        {
            ((INotifyCollectionChanged)Followers).CollectionChanged += (sender, e) => OnPropertyChanged("Item[]");
        }

        internal IDictionary<string, LanreLixContextNode> Followers
        {
            get { return ((NodeCollection)NodeList).Dictionary; }
        }

        /// <summary>
        /// Gets with the specified key.
        /// </summary>
        /// <value>
        /// The <see cref="LanreLixContextNode"/>.
        /// </value>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public LanreLixContextNode this[string key]
        {
            // An unknown key throws, following the dictionary indexer.
            get { return Followers[key]; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="anchor"/> is match.
        /// </summary>
        /// <remarks>
        /// The specified <see cref="anchor"/> will be match to all <see cref="LanreLixPositionKey"/> keys or the full Anchor.
        /// </remarks>
        /// <param name="identifier">The identifier.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="anchor"/> is match; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsMatch(object identifier)
        {
            if (identifier == this) return true;
            else
            {
                LanreLixPositionAnchor anchor = identifier as LanreLixPositionAnchor;
                LanreLixPositionKey positionKey;
                if (anchor != null)
                {
                    positionKey = anchor.KeyPattern as LanreLixPositionKey;
                }
                else
                {
                    positionKey = identifier as LanreLixPositionKey;
                }
                // Any anchor with a position key matches, whatever that key contains.
                if (positionKey != null)
                {
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Creates the context node.
        /// </summary>
        /// <param name="anchor">The anchor.</param>
        /// <returns></returns>
        protected override LanreLixContextNode CreateContextNode(SiIContextAnchor anchor)
        {
            return new PositionFollowerNode();
        }

        /// <summary>
        /// Updates the node attribution.
        /// </summary>
        protected override void UpdateNodeAttribution()
        {
            List<LanreLixContextNode> found = new List<LanreLixContextNode>();
            foreach (SiIContextAnchor c in LanreLixContextManager.Instance.Anchors)
            {
                if (IsMatch(c))
                {
                    LanreLixContextNode node = FindContextNode(c);
                    // Anchors that match but have no node yet are registered on the fly.
                    if (node == null) node = RegisterAnchor(c);
                    found.Add(node);
                        if (node.IsViewSelected)
                        {
                            node.IsSelected = true;
                        }
                }
            }

            // The node list is iterated over a copy, because nodes are removed from it inside the
            // loop.
            foreach (LanreLixContextNode node in new List<LanreLixContextNode>(NodeList))
            {
                // Nodes whose anchor no longer matches or no longer exists are dropped.
                if(!found.Contains(node)) NodeList.Remove(node);
            }
        }

        /// <summary>
        /// Calcs the selected node.
        /// </summary>
        /// <param name="wantedNode">The wanted node.</param>
        /// <returns></returns>
        protected override LanreLixContextNode CalcSelectedNode(LanreLixContextNode wantedNode)
        {
            return wantedNode;
        }

        /// <summary>
        /// Calcs the sub position.
        /// </summary>
        /// <param name="wantedNode">The wanted node.</param>
        /// <returns></returns>
        protected override Point CalcSubPosition(LanreLixContextNode wantedNode)
        {
            if (wantedNode != null)
            {
                LanreLixPositionAnchor anchor = wantedNode.Anchor as LanreLixPositionAnchor;
                if (anchor != null)
                {
                    return anchor.SelectionPosition;
                }
            }
            // Non-position anchors yield the origin (0,0).
            return default(Point);
        }
    }
}
