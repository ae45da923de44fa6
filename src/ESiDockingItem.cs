using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Automation.Peers;
using FenraNo.Converter;
using FenraNo.Collections;
using FenraNo.Attached;

namespace FenraNo
{
    /// <summary>
    /// Denotes the area in which a dockable item wants to dock.
    /// </summary>
    public enum SiEDockArea
    {
        /// <summary>
        /// Fill and the four sides name where an item docks.
        /// </summary>
        Center,
        Fill,
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// Denotes how a dockable item is sized when it is docked.
    /// </summary>
    public enum SiEDockAlignment
    {
        /// <summary>
        /// Moveable items can be moved while docked; Fixed items stay in place.
        /// </summary>
        Moveable,
        Fixed,

        /// <summary>
        /// Moveable only within a bounded extent.
        /// </summary>
        MoveableOnBoundedExtension
    }
}

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Defines an item which can be docked.
    /// </summary>
    public interface SiIDockable
    {
        /// <summary>
        /// Gets/sets the user defined size.
        /// </summary>
        Size? UserDefinedSize { get; set; }

        /// <summary>
        /// Gets/sets the docked offset, or null if not used.
        /// </summary>
        double? DockedOffset { get; set; }

        /// <summary>
        /// Gets a value which indicates the dock state.
        /// </summary>
        bool IsDocked { get; }

        /// <summary>
        /// Gets a value which indicates whether the item can be docked.
        /// </summary>
        bool CanDock { get; }

        /// <summary>
        /// Gets/sets a value which indicates whether the item can be resized in top direction.
        /// </summary>
        bool IsTopResizingEnabled { get; set; }
        /// <summary>
        /// Gets/sets a value which indicates whether the item can be resized in bottom direction.
        /// </summary>
        bool IsBottomResizingEnabled { get; set; }

        /// <summary>
        /// Gets a value which indicates whether the item is moving.
        /// </summary>
        bool IsMoving { get; }

        /// <summary>
        /// Occures when the dock state has to be changed.
        /// </summary>
        event EventHandler<LanreLixEventArgs<bool>> DockRequested;

        /// <summary>
        /// Occurs when the dock state have been changed.
        /// </summary>
        event EventHandler DockedChanged;

        /// <summary>
        /// Occurs when the preview state should be changed.
        /// </summary>
        event EventHandler<bool> DockPreviewRequested;

        /// <summary>
        /// Occurs when the size of the item have been changed.
        /// </summary>
        event EventHandler DockableSizeChanged;

        /// <summary>
        /// Occurs when the desired size of the item have been changed.
        /// </summary>
        event EventHandler DockableDesiredSizeChanged;

        /// <summary>
        /// Occurs when the offset of the item have been changed.
        /// </summary>
        event EventHandler DockOffsetChanged;

        /// <summary>
        /// Occurs when the location of the item has been changed.
        /// </summary>
        event EventHandler LocationChanged;

        /// <summary>
        /// Occurs when the user defined size of the item has been updated.
        /// </summary>
        event EventHandler<LanreLixEventArgs<Rect>> UserDefinedSizeChanged;

        /// <summary>
        /// Occurs when the item have been closed.
        /// </summary>
        event EventHandler Closed;

        /// <summary>
        /// Sets the size of the dockable item.
        /// </summary>
        /// <param name="width">The new width or null</param>
        /// <param name="height">The new height or null</param>
        void SetSize(double? width, double? height);

        /// <summary>
        /// Sets the location of the dockable item.
        /// </summary>
        /// <param name="x">The new x position or null</param>
        /// <param name="y">The new y position or null</param>
        void SetLocation(double? x, double? y);

        /// <summary>
        /// Sets the size and location of the dockable item.
        /// </summary>
        /// <param name="rect">The new size and location</param>
        void SetBounds(Rect rect);

        /// <summary>
        /// Closes the item.
        /// </summary>
        void Close();

        /// <summary>
        /// Updates the size of the item.
        /// </summary>
        void UpdateSize();

        /// <summary>
        /// Gets the size that is actually used by this item.
        /// </summary>
        /// <returns>The actual size of the item</returns>
        Size GetDesiredSize();

        /// <summary>
        /// Gets the actual bounds that is used by this item.
        /// </summary>
        /// <returns>The actual size and position of the item</returns>
        Rect GetBounds();

        /// <summary>
        /// Gets the bounds of the item's header.
        /// </summary>
        /// <returns>The bounds of the header</returns>
        Rect GetHeaderBounds();
    }
}
