/*
 * Multi-selection item contract: it raises SelectionRequested, reports IsSelected read-only,
 * changes selection only through SetMultiSelected, exposes sub-items, and is told when
 * multi-selection starts and finishes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using FenraNo.CustomControls;
using FenraNo.Attached;

namespace FenraNo.Collections
{
    public interface SiIMultiSelectableItem
    {
        event EventHandler<LanreLixHandledEventArgs> SelectionRequested;

        bool IsSelected { get; }
        void SetMultiSelected(bool isSelected);
        System.Collections.IEnumerable GetSubItems();
        void HandleMultiSelectionStarted();
        void HandleMultiSelectionFinished();
    }
}
