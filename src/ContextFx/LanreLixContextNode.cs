/*
 * Per-anchor node inside a context group, exposing its selection state and the anchor's position
 * relative to the root, with change notifications. The group sets ContextGroup and Anchor when it
 * registers or removes the anchor. Selection requests go up to the group, which later writes the
 * flag back through SetIsSelected.
 */
using System.ComponentModel;
using System.Windows;
using FenraNo.Markup;

namespace FenraNo.ContextFx
{
[LanreLixTranformBindingSourceVisual(SiETranformBindingSourceVisual.RootVisual)]
public class LanreLixContextNode : INotifyPropertyChanged
    {
    private LanreLixContextGroupBase _contextGroup;
    private bool _isSelected;
    private Point _anchorPosition;
    private SiIContextAnchor _anchor;

    public LanreLixContextGroupBase ContextGroup
        {
        get 
            {
            return _contextGroup;
            }
        set 
            {
            if (_contextGroup == value)
                return;
            var oldValue = _contextGroup;
            _contextGroup = value;
            OnContextGroupChanged (oldValue, value);
            }
        }
    protected virtual void OnContextGroupChanged(LanreLixContextGroupBase oldValue, LanreLixContextGroupBase newValue)
        {
        OnPropertyChanged ("ContextGroup");
        }

    public bool IsViewSelected {get; set;}

    public bool IsSelected 
        {
        get 
            {
            return _isSelected;
            }
        set 
            {
            // Does not change _isSelected itself: the group resolves the request and then calls
            // SetIsSelected. Without a group the set is ignored.
            if (ContextGroup != null)
                ContextGroup.ExecuteSetSelection (this, value);
            }
        }
    internal void SetIsSelected (bool value)
        {
        // Notifies only on a real change; the group calls this for every node on each selection
        // change.
        if (_isSelected != value)
            {
            _isSelected = value;
            OnPropertyChanged("IsSelected");
            }
        }

    public Point AnchorPosition
        {
        get 
            { 
            return _anchorPosition;
            }
        private set
            {
            if (_anchorPosition != value)
                {
                _anchorPosition = value;
                OnPropertyChanged ("AnchorPosition");
                }
            }
        }
    public SiIContextAnchor Anchor
        {
        get { return _anchor; }
        internal set 
            {
            if (_anchor == value)
                return;
            var oldValue = _anchor;
            _anchor = value;
            OnAnchorChanged (oldValue, value);
            }
        }
    protected virtual void OnAnchorChanged (SiIContextAnchor oldValue, SiIContextAnchor newValue)
        {
        OnPropertyChanged ("Anchor");
        }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
        {
        var handler = PropertyChanged;
        if (handler != null) 
            handler(this, new PropertyChangedEventArgs(propertyName));
        }

    public virtual bool IsMatch (object identifier)
        {
        // Matches the node itself, its anchor, or any identifier that the anchor's key test
        // accepts.
        if (identifier == this)
            return true;
        if (identifier == Anchor)
            return true;
        return Anchor.IsKeyMatches (identifier, false);
        }

    internal void UpdateContextPosition()
        {
        // Run by the group's position update; AnchorPosition notifies only when the point has
        // changed.
        AnchorPosition = CalcAnchorPosition();
        }
    protected virtual Point CalcAnchorPosition()
        {
        // A node without an anchor gets (NaN, NaN) instead of a position.
        return Anchor != null ? Anchor.GetAnchorPositionToRoot() : new Point(double.NaN, double.NaN);
        }
    }
}
