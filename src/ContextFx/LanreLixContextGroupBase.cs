/*
 * Base for a group of context nodes, one per registered anchor, with a single selected node.
 * Registration, removal and selection requests only raise an update reason. UpdateProperties then
 * runs the pending work from the highest reason down: node attribution, then selection, then
 * positions. Updates run inline or, in asynchronous mode, once per dispatcher pass at Render
 * priority, and subclasses decide which identifiers the group accepts, how nodes are made and how
 * attribution and selection are computed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;

namespace FenraNo.ContextFx
{
public abstract class LanreLixContextGroupBase : INotifyPropertyChanged
    {
    /// <summary>
    /// Each reason also implies every lower one, so raising InvalidateNodeAttribution later runs
    /// selection and positions too.
    /// </summary>
    protected enum EUpdateReason
        {
        None = 0,
        InvalidatePosition,
        InvalidateSelection,
        InvalidateNodeAttribution
        }
    private readonly bool _updateAsynchron;
    private LanreLixContextNode _selectedNode;
    private LanreLixContextNode _wantedAsSelected;
    private Point _selectedNodeSubPosition;
    private EUpdateReason _updateReason;
    /// <summary>
    /// True while an update is queued or running; further raises then only lift the pending reason.
    /// </summary>
    private bool _invalidateInPipeline;

    public abstract bool IsMatch(object identifier);
    protected abstract LanreLixContextNode CreateContextNode(SiIContextAnchor anchor);
    protected abstract void UpdateNodeAttribution();
    protected LanreLixContextGroupBase (ICollection<LanreLixContextNode> nodeCollection = null, bool updateAsynchron = false)
        {
        NodeList = nodeCollection ?? new List<LanreLixContextNode>();
        _updateAsynchron = updateAsynchron;
        }
    protected ICollection<LanreLixContextNode> NodeList {get; private set;}

    public LanreLixContextNode SelectedNode
        {
        get { return _selectedNode; }
        private set 
            { 
            // A node from another group throws; null clears the selection.
            value = (value == null || value.ContextGroup == this ? value : throw new ArgumentException("value is not in this NodeGroup", "value"));
            // The wish is kept even when the node is already selected, so the next UpdateSelection
            // resolves from it.
            _wantedAsSelected = value;
            if (_selectedNode == value)
                return;
            _selectedNode = value;
            // Every node's flag is rewritten, so only the chosen node reports IsSelected, or none
            // when the value is null.
            foreach (var node in NodeList)
                node.SetIsSelected (node == value);
            OnSelectedNodeChanged();
            }
        }

    public Point SelectedNodeSubPosition
        {
        get {return _selectedNodeSubPosition;}
        private set
            {
            _selectedNodeSubPosition = value;
            OnPropertyChanged("SelectedNodeSubPosition");
            }
        }
    internal void ExecuteSetSelection (LanreLixContextNode node, bool value)
        {
        // Setting IsSelected to false is ignored; a node loses selection only when another one is
        // chosen.
        if (!value)
            return;
        _wantedAsSelected = node;
        InvalidateSelection();
        }

    protected virtual void OnSelectedNodeChanged ()
        {
        OnPropertyChanged ("SelectedNode");
        }
    public LanreLixContextNode FindContextNode(object identifier)
        {
        foreach (var node in NodeList)
            {
            if (node.IsMatch(identifier))
                return node;
            }
        return null;
        }

    protected internal LanreLixContextNode RegisterAnchor (SiIContextAnchor anchor)
        {
        LanreLixContextNode node = CreateContextNode (anchor);
        node.Anchor = anchor;
        anchor.ContextNode = node;
        node.ContextGroup = this;
        NodeList.Add (node);
        InvalidateNodeAttribution();
        return node;
        }
    protected internal bool UnregisterAnchor (SiIContextAnchor anchor)
        {
        foreach (var node in NodeList)
            {
            if (node.Anchor == anchor)
                {
                // Returns straight after RemoveNode, so the list is not enumerated any further
                // after it has changed.
                if (RemoveNode (node))
                    {
                    InvalidateNodeAttribution();
                    return true;
                    }
                return false;
                }
            }
        return false;
        }
    private bool RemoveNode (LanreLixContextNode node)
        {
        bool result = NodeList.Remove (node);
        if (result)
            {
            node.ContextGroup = null;
            // A removed node can no longer be selected in this group.
            if (_wantedAsSelected == node)
                _wantedAsSelected = null;
            // Both sides of the anchor link are cleared, so neither one points at the other.
            if (node.Anchor != null)
                {
                node.Anchor.ContextNode = null;
                node.Anchor = null;
                }
            }
        return result;
        }
    internal void RemoveAllNodes(bool onlyNotInAnchorList = false)
        {
        var anchors = LanreLixContextManager.Instance.Anchors;
        // Copied to an array first because RemoveNode changes NodeList.
        LanreLixContextNode[] nodes = new LanreLixContextNode[NodeList.Count];
        int i = 0;
        foreach (var node in NodeList)
            {
            nodes[i++] = node;
            }
        i = nodes.Length -1;
        while (i >= 0)
            {
            var node = nodes[i];
            // With onlyNotInAnchorList, nodes whose anchor is still in the manager's Anchors are
            // kept.
            if (!onlyNotInAnchorList || !anchors.Contains(node.Anchor))
                RemoveNode(node);
            i--;       
            }
        }

 
    protected EUpdateReason UpdateReason
        {
        get { return _updateReason; }
        private set
            {
            // A reason at or below the pending one is already covered, so it is dropped.
            if (_updateReason >= value)
                return;
            _updateReason = value;
            if (_invalidateInPipeline)
                return;

            _invalidateInPipeline = true;
            // Async mode queues one UpdateProperties at Render priority, so several invalidations
            // in a row share one pass.
            if (_updateAsynchron)
                Dispatcher.CurrentDispatcher.BeginInvoke (new Action (UpdateProperties), DispatcherPriority.Render);
            else
                UpdateProperties();
            }
        }
    protected EUpdateReason InUpdateReason {get; private set;}

    private void UpdateProperties()
        {
        while (_updateReason > EUpdateReason.None)
            {
            InUpdateReason = _updateReason;
            // Stepping down by one runs every lower reason too. Example: InvalidateNodeAttribution
            // runs attribution, then selection, then positions. A higher reason raised meanwhile
            // lifts _updateReason again, and the loop picks it up.
            _updateReason = (EUpdateReason)(_updateReason-1); //use all invalidate flags
            switch (InUpdateReason)
                {
                case EUpdateReason.InvalidateNodeAttribution:
                    UpdateNodeAttribution();
                    break;
                case EUpdateReason.InvalidateSelection:
                    UpdateSelection();
                    break;
                case EUpdateReason.InvalidatePosition:
                    UpdateContextPositions();
                    break;
                }
            }
        // Ends at None, so InUpdateReason tells subclasses that no update is running.
        InUpdateReason = _updateReason;
        _invalidateInPipeline = false;
        }
    public void InvalidateNodeAttribution()
        {
        UpdateReason = EUpdateReason.InvalidateNodeAttribution;
        }
    public void InvalidateSelection ()
        {
        UpdateReason = EUpdateReason.InvalidateSelection;
        }
    private void InvalidatePosition()
        {
        UpdateReason = EUpdateReason.InvalidatePosition;
        }

    public void UpdateContextPositions ()
        {
	    foreach (var node in NodeList)
           {
		   node.UpdateContextPosition();
	       }
        }
    protected void UpdateSelection ()
        {
        // CalcSelectedNode may replace the wanted node, but the sub-position is still computed
        // from the wanted node.
        SelectedNode = CalcSelectedNode(_wantedAsSelected);
        SelectedNodeSubPosition = CalcSubPosition(_wantedAsSelected);
        }
    protected virtual LanreLixContextNode CalcSelectedNode (LanreLixContextNode wantedNode)
        {
        return wantedNode;
        }
    protected virtual Point CalcSubPosition (LanreLixContextNode wantedNode)
        {
        return new Point();
        }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
        {
        var handler = PropertyChanged;
        if (handler != null) 
            handler(this, new PropertyChangedEventArgs(propertyName));
        }

    /// <summary>
    /// contextNodeType must be a valid type argument for LanreLixContextGroup&lt;&gt; with a public
    /// parameterless constructor, or reflection throws.
    /// </summary>
    public static LanreLixContextGroupBase CreateContextGroup(Type contextNodeType)
        {
        var specificGroupType = typeof(LanreLixContextGroup<>).MakeGenericType(contextNodeType);
        return (LanreLixContextGroupBase)Activator.CreateInstance(specificGroupType);
        }
    }
}
