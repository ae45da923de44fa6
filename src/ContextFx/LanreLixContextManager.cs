/*
 * Single shared registry that maps context anchors to context groups. An added anchor is
 * registered with the first group whose IsMatch accepts it. Adding or removing a group runs that
 * matching again for all anchors, and a removed group drops all its nodes first. The follower
 * group is added on demand under the key "Followers".
 */
using System;
using System.Windows;
using System.Collections.Generic;
using FenraNo.Collections;
using System.Collections.ObjectModel;
using FenraNo.Position;

namespace FenraNo.ContextFx
{
public class LanreLixContextManager
    {
    public static readonly LanreLixContextManager Instance = new LanreLixContextManager();

    private LanreLixPositionFollowerGroup _followers;

    private LanreLixContextManager()
        {
        Anchors = new ObservableCollection<SiIContextAnchor>();
        // The last callback checks every group again, removing nodes whose anchor left Anchors,
        // then matches the remaining anchors again.
        LanreLixCollectionHelper.RegisterItemHelper (Anchors, anc=>RegisterAnchor(anc), anc=>UnregisterAnchor(anc), () => UpdateGroupAnchors(testRemovedAnchors:true), true);
        Groups = new LanreLixObservableDictionary<string, LanreLixContextGroupBase>();
        LanreLixCollectionHelper.RegisterItemHelper (Groups, GroupAdded, GroupRemoved, null, true);
        }

    public ObservableCollection<SiIContextAnchor> Anchors {get; private set;}

    private LanreLixContextNode RegisterAnchor (SiIContextAnchor anchor)
        {
        var cgroup = FindContextGroup (anchor);
        // An anchor that no group accepts gets no node.
        return cgroup != null ? cgroup.RegisterAnchor (anchor) : null;
        }
    private bool UnregisterAnchor (SiIContextAnchor anchor)
        {
        var node = anchor.ContextNode;
        return (node != null && node.ContextGroup != null) ? node.ContextGroup.UnregisterAnchor (anchor) : false;
        }
    public LanreLixObservableDictionary<string, LanreLixContextGroupBase> Groups {get; private set;}

    private void GroupAdded(KeyValuePair<string, LanreLixContextGroupBase> pair)
        {
        UpdateGroupAnchors (testRemovedAnchors:false);
        }
    private void GroupRemoved(KeyValuePair<string, LanreLixContextGroupBase> pair)
        {
        pair.Value.RemoveAllNodes (false);
        UpdateGroupAnchors (testRemovedAnchors:false);
        }

    private void UpdateGroupAnchors (bool testRemovedAnchors)
        {
        if (testRemovedAnchors)
            {
            // With no anchors left every node is removed, so the per-node list check is skipped.
            bool checkAnchorList = Anchors.Count > 0;
            foreach (var ngroup in Groups.Values)
                {
                ngroup.RemoveAllNodes (checkAnchorList);
                }
            }
        for (int i = 0; i< Anchors.Count; i++)
            UpdateAnchorRegistrationImpl(Anchors[i]);
        }
    private void UpdateAnchorRegistrationImpl (SiIContextAnchor anchor)
        {
        var newGroup = FindContextGroup (anchor);
        if (anchor.ContextNode != null)
            {
            // An anchor already in the right group is left alone. Otherwise it leaves its old
            // group before joining the new one, or stays out of all groups if none matches.
            if (anchor.ContextNode.ContextGroup == newGroup)
                return;
            anchor.ContextNode.ContextGroup.UnregisterAnchor(anchor);
            }
        if (newGroup != null)
            newGroup.RegisterAnchor (anchor);
        }

    public bool UpdateAnchorRegistration (SiIContextAnchor anchor, bool autoAdd = false)
        {
        if (anchor == null)
            throw new ArgumentNullException("anchor");
        // Returns true when the anchor is already listed or autoAdd puts it there, and false
        // otherwise.
        if (Anchors.Contains(anchor))
            {
            UpdateAnchorRegistrationImpl(anchor);
            return true;
            }
        if (autoAdd)
            Anchors.Add (anchor);
        return autoAdd;
        }

    public LanreLixContextGroupBase FindContextGroup(object identifier)
        {
        // The first matching group wins, in the dictionary's enumeration order.
        foreach (var ngroup in Groups.Values)
            {
            if (ngroup.IsMatch(identifier))
                return ngroup;
            }
        return null;
        }

    public void UpdateContextPositions ()
        {
        foreach (var ngroup in Groups.Values)
            ngroup.UpdateContextPositions();
        }

    public LanreLixPositionFollowerGroup Followers
        {
        get
            {
            EnsureFollowerGroup();
            return _followers;
            }
        }
    internal void EnsureFollowerGroup ()
        {
        if (_followers == null)
            Instance.Groups.Add ("Followers", _followers = new LanreLixPositionFollowerGroup());
        }
    }
}
