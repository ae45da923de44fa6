/*
 * Stacks dockable panels (SiIDockable) vertically along the height of this control, working in
 * screen coordinates, and shows a docking preview while a panel is dragged toward it. Panels enter
 * through AddDockable and leave when they raise Closed. In between, the control listens to their
 * dock, size, location, offset and resize events and answers by recomputing positions in
 * ArrangeDockedDockables. That method also runs when the main window moves or resizes and when
 * this control's own size changes. Each docked panel's DockedOffset records its top as a fraction
 * of the area height, and two guard flags keep the panel events raised by the control's own moves
 * from starting another arrangement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SiEffects;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Darstellung einer besondere Fläche, auf die LanreLixDockable angedockt werden kann und die die angedockten LanreLixDockables verwaltet.
    /// </summary>
    public class LanreLixDockArea : Control
    {
        #region Declarations

        /// <summary>
        /// Deferred LINQ query over _dockables filtered by IsDocked; because it runs again on each
        /// enumeration, it always reflects the current list order and each panel's current IsDocked
        /// flag.
        /// </summary>
        private IEnumerable<SiIDockable> _dockedDockables;
        /// <summary>
        /// Every registered panel, docked or not, in the order left by the latest sort by Y
        /// position; only AddDockable and RemoveDockable change which panels it holds.
        /// </summary>
        private List<SiIDockable> _dockables = new List<SiIDockable>();
        /// <summary>
        /// Screen location of the area at the end of the previous arrangement; a shift-only
        /// arrangement moves every docked panel by the difference between the current location and
        /// this one. A value of exactly (0,0) is treated as not yet recorded.
        /// </summary>
        private Point _lastLocation = new Point();
        /// <summary>
        /// Raised while this control itself sets panel locations, sizes or offsets, so that the
        /// offset, location and size handlers ignore the events those calls raise instead of
        /// starting a nested arrangement.
        /// </summary>
        private bool _ignoreBoundsChanged;
        /// <summary>
        /// Raised only while the user-resize handler adjusts the neighbor below the resized panel,
        /// and checked by the same handlers as _ignoreBoundsChanged.
        /// </summary>
        private bool _ignoreChangesForUserResize;
        /// <summary>
        /// Holds the panel being added or whose dock state is changing, only for the duration of
        /// that call; it is reset to null afterwards.
        /// </summary>
        private SiIDockable _lastDocked;

        #region Dependency Properties



        /// <summary>
        /// Gibt die Mindestbreite bzw. Mindesthöhe an, die jedem gedockten Element zugesprochen wird.
        /// </summary>
        public static readonly DependencyProperty MinReservedAreaProperty =
            DependencyProperty.Register("MinReservedArea", typeof(double), typeof(LanreLixDockArea),
            new FrameworkPropertyMetadata(5d, null, new CoerceValueCallback(MinReservedAreaCoerceValue)));

        [Browsable(true), Category("Evvovik"), Description("Gibt die Mindestbreite/-höhe an, die jedem gedockten Element zugesprochen wird.")]
        public double MinReservedArea
        {
            get { return (double)GetValue(LanreLixDockArea.MinReservedAreaProperty); }
            set { this.SetValue(LanreLixDockArea.MinReservedAreaProperty, value); }
        }

        /// <summary>
        /// Negative values are coerced to zero, so -3 becomes 0 while 0 and positive values pass
        /// through unchanged; the default is 5.
        /// </summary>
        private static object MinReservedAreaCoerceValue(DependencyObject sender, object baseValue)
        {
            return Math.Max((double)baseValue, 0d);
        }


        /// <summary>
        /// Gibt an, ob ein Dock-Preview aktiv ist oder nicht
        /// </summary>
        public static readonly DependencyProperty IsDockPreviewActiveProperty =
            DependencyProperty.Register("IsDockPreviewActive", typeof(bool), typeof(LanreLixDockArea),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Set true by ShowPreview and cleared when the preview checks fail, when a panel asks to
        /// turn the preview off, or when a panel's dock state changes.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, ob ein Dock-Preview aktiv ist oder nicht.")]
        public bool IsDockPreviewActive
        {
            get { return (bool)GetValue(LanreLixDockArea.IsDockPreviewActiveProperty); }
            set { this.SetValue(LanreLixDockArea.IsDockPreviewActiveProperty, value); }
        }

        /// <summary>
        /// Gibt die Position des Dock-Preiviews innerhalb des DockArea an
        /// </summary> 
        public static readonly DependencyProperty DockPreviewPositionProperty =
            DependencyProperty.Register("DockPreviewPosition", typeof(double), typeof(LanreLixDockArea),
            new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// Measured from the top of the area, in the same units as GetDockAreaScreenBounds;
        /// ShowPreview sets it to the preview top minus the area top.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt die Position des Dock-Preiviews innerhalb des DockArea an")]
        public double DockPreviewPosition
        {
            get { return (double)GetValue(LanreLixDockArea.DockPreviewPositionProperty); }
            set { this.SetValue(LanreLixDockArea.DockPreviewPositionProperty, value); }
        }


        /// <summary>
        /// Gibt die Höhe des DockPreview innerhalb des DockArea an
        /// </summary> 
        public static readonly DependencyProperty DockPreviewHeightProperty =
            DependencyProperty.Register("DockPreviewHeight", typeof(double), typeof(LanreLixDockArea),
            new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// Set by ShowPreview to the clamped preview height, which is never below
        /// MinPreviewFrameHeight.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt die Höhe des DockPreview innerhalb des DockArea an")]
        public double DockPreviewHeight
        {
            get { return (double)GetValue(LanreLixDockArea.DockPreviewHeightProperty); }
            set { this.SetValue(LanreLixDockArea.DockPreviewHeightProperty, value); }
        }


        /// <summary>
        /// Gibt die Mindesthöhe des Dock-Preview an, bei der ein Rahmen dargestellt wird.
        /// </summary>
        public static readonly DependencyProperty MinPreviewFrameHeightProperty =
            DependencyProperty.Register("MinPreviewFrameHeight", typeof(double), typeof(LanreLixDockArea),
            new FrameworkPropertyMetadata(16d));

        /// <summary>
        /// When the floored preview height falls below this value, ShowPreview grows the preview to
        /// this height around its center and sets ShowPreviewLine; the default is 16.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt die Mindesthöhe des Dock-Preview an, bei der ein Rahmen dargestellt wird.")]
        public double MinPreviewFrameHeight
        {
            get { return (double)GetValue(LanreLixDockArea.MinPreviewFrameHeightProperty); }
            set { this.SetValue(LanreLixDockArea.MinPreviewFrameHeightProperty, value); }
        }

        /// <summary>
        /// Gibt an, ob statt des Rahmens für die Dockvorschau eine Linie angezeigt werden soll, da der Platz für den Rahmen nicht ausreicht.
        /// </summary>
        public static readonly DependencyProperty ShowPreviewLineProperty =
            DependencyProperty.Register("ShowPreviewLine", typeof(bool), typeof(LanreLixDockArea),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Set by ShowPreview together with DockPreviewHeight: true exactly when the preview had to
        /// be grown to MinPreviewFrameHeight.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, ob statt des Rahmens für die Dockvorschau eine Linie angezeigt werden soll, da der Platz für den Rahmen nicht ausreicht.")]
        public bool ShowPreviewLine
        {
            get { return (bool)GetValue(LanreLixDockArea.ShowPreviewLineProperty); }
            set { this.SetValue(LanreLixDockArea.ShowPreviewLineProperty, value); }
        }

        /// <summary>
        /// Gibt an, ob Andocken nur an bestimmten Bereichen des DockArea möglich ist 
        /// bzw. im ganzen DockArea
        /// </summary>
        public static readonly DependencyProperty CanDockOverrideProperty =
            DependencyProperty.Register("CanDockOverride", typeof(bool), typeof(LanreLixDockArea),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Read only by CanDockAtCurrentPosition: when true, every position counts as dockable and
        /// the header checks there are skipped.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, ob Andocken nur an bestimmten Bereichen des DockArea möglich ist (<c>false</c>), oder im ganzen DockArea (<c>true</c>).")]
        public bool CanDockOverride
        {
            get { return (bool)GetValue(LanreLixDockArea.CanDockOverrideProperty); }
            set { this.SetValue(LanreLixDockArea.CanDockOverrideProperty, value); }
        }

        #endregion

        #endregion

        #region Initialisierung

        /// <summary>
        /// Overrides DefaultStyleKey so the control takes its default style, and with it its
        /// template, from a style keyed by its own type.
        /// </summary>
        static LanreLixDockArea()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LanreLixDockArea), new FrameworkPropertyMetadata(typeof(LanreLixDockArea)));
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public LanreLixDockArea()
			: base()
        {
            // Sets up the docked-panel query before any panel is added, so later enumerations
            // never meet a null field.
            _dockedDockables = _dockables.Where(dockable => dockable.IsDocked);

            // Main-window move and resize handlers are attached on each Loaded and detached on
            // each Unloaded.
            Loaded += new RoutedEventHandler(LanreLixDockArea_Loaded);
            Unloaded += new RoutedEventHandler(LanreLixDockArea_Unloaded);
        }

        #endregion

        #region Methoden

        #region Public Methoden


        /// <summary>
        /// Fügt dem DockArea ein gedocktes Element hinzu
        /// </summary>
        /// <param name="newDockable">Das hinzuzufügende gedockte Element</param>
        public void AddDockable(SiIDockable newDockable)
        {
            // A null panel throws ArgumentNullException before any state changes.
            if (newDockable == null)
            {
                throw new ArgumentNullException("newDockable");
            }
            RegisterDockableEvents(newDockable);

            if (newDockable.IsDocked)
            {
                _lastDocked = newDockable;
            }

            _dockables.Add(newDockable);
            // The recreated query already sees the new panel, and the arrangement below runs even
            // when the new panel is not docked.
            _dockedDockables = _dockables.Where(dockable => dockable.IsDocked);

            ArrangeDockedDockables();
            // _lastDocked only stays set during the arrangement started by this call.
            _lastDocked = null;
        }

        #endregion

        #region Private Methoden

        /// <summary>
        /// Entfernt ein Element aus dem DockArea
        /// </summary>
        /// <param name="removedDockable">Das zu entfernende Element</param>
        private void RemoveDockable(SiIDockable removedDockable)
        {
            // Null is ignored; for a panel that was never added, unsubscribing and List.Remove do
            // nothing.
            if (removedDockable != null)
            {
                // Unsubscribing first means the removed panel's later events no longer reach this
                // area.
                UnregisterDockableEvents(removedDockable);

                _dockables.Remove(removedDockable);
                _dockedDockables = _dockables.Where(dockable => dockable.IsDocked);

                // Only a docked panel frees height, so only then are the remaining panels resized,
                // rearranged and re-anchored.
                if (removedDockable.IsDocked)
                {
                    RefreshDockedDockablesSize();
                    ArrangeDockedDockables();

                    Rect dockAreaScreenBounds = GetDockAreaScreenBounds();
                    if (!dockAreaScreenBounds.IsEmpty)
                    {

                        foreach (var dockable in _dockedDockables)
                        {
                            // Re-anchors each remaining panel at its new top as a fraction of the
                            // area height, e.g. top 350 in an area starting at 100 with height 500
                            // gives 0.5.
                            dockable.DockedOffset = (dockable.GetBounds().Y - dockAreaScreenBounds.Y) / this.ActualHeight;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registriert die Events für die Kommunikation mit den andockenden Elementen
        /// </summary>
        /// <param name="newDockable">Das neue, andockende Element</param>
        private void RegisterDockableEvents(SiIDockable newDockable)
        {
            // Each handler subscribed here has a matching unsubscription in
            // UnregisterDockableEvents; the two lists must stay in step or a removed panel keeps
            // calling into this area.
            newDockable.DockRequested += Dockable_DockRequested;
            newDockable.DockPreviewRequested += Dockable_DockPreviewRequested;
            newDockable.DockableSizeChanged += Dockable_SizeChanged;
            newDockable.DockableDesiredSizeChanged += Dockable_DesiredSizeChanged;
            newDockable.LocationChanged += Dockable_LocationChanged;
            newDockable.UserDefinedSizeChanged += Dockable_UserDefinedSizeChanged;
            newDockable.DockOffsetChanged += Dockable_DockOffsetChanged;
            newDockable.DockedChanged += Dockable_DockedChanged;
            newDockable.Closed += Dockable_Closed;
        }

        /// <summary>
        /// Unregistriert die Events für die Kommunikation mit einem andockenden Element
        /// </summary>
        private void UnregisterDockableEvents(SiIDockable removedDockable)
        {
            removedDockable.DockRequested -= Dockable_DockRequested;
            removedDockable.DockPreviewRequested -= Dockable_DockPreviewRequested;
            removedDockable.DockableSizeChanged -= Dockable_SizeChanged;
            removedDockable.DockableDesiredSizeChanged -= Dockable_DesiredSizeChanged;
            removedDockable.LocationChanged -= Dockable_LocationChanged;
            removedDockable.UserDefinedSizeChanged -= Dockable_UserDefinedSizeChanged;
            removedDockable.DockOffsetChanged -= Dockable_DockOffsetChanged;
            removedDockable.DockedChanged -= Dockable_DockedChanged;
            removedDockable.Closed -= Dockable_Closed;
        }

        /// <summary>
        /// Ordnet die gedockten Elemente einander zu
        /// </summary>
        /// <param name="sizeChanged"><c>true</c>, wenn der aktuelle Aufruf der Methode aufgrund einer Größenänderung erfolgt, <c>false</c>, wenn aufgrund einer Lageänderung.</param>
        private void ArrangeDockedDockables(bool sizeChanged = true)
        {
            // Nothing is arranged while the area is not in a presentation source or has zero size;
            // _lastLocation is then also left unchanged.
            Rect dockAreaScreenBounds = GetDockAreaScreenBounds();
            if (dockAreaScreenBounds.IsEmpty) { return; }

            // The first arrangement with valid bounds records the current location, so the
            // shift-only branch starts from a zero offset.
            if (_lastLocation.X.Equals(0d) && _lastLocation.Y.Equals(0d))
            {
                _lastLocation = dockAreaScreenBounds.Location;
            }

            // Sorting the underlying list by top edge makes every later enumeration of the docked
            // query run top to bottom, which the stacking and gap checks below rely on.
            _dockables.Sort(YPositionComparison);

            if (_dockedDockables.Count() > 0)
            {
                // true recomputes sizes and positions of all docked panels; false only moves them
                // by how far the area itself has moved.
                if (sizeChanged)
                {
                    // Elemente, für die eine UserDefinedSize gesetzt wurde, vorrangig darstellen:
                    IEnumerable<SiIDockable> dockablesWithUserDef = _dockedDockables.Where(dockable => dockable.UserDefinedSize != null);
                    IEnumerable<SiIDockable> dockablesWithoutUserDef = _dockedDockables.Where(dockable => dockable.UserDefinedSize == null);
                    // Starts empty; after the loop below it holds the free panels small enough to
                    // keep their desired height.
                    IEnumerable<SiIDockable> dockablesWithoutUserDefNotAllowed = Enumerable.Empty<SiIDockable>();

                    // Total height asked for by panels with a user-defined size, each rounded to
                    // whole units.
                    double totalHeightPreferred = dockablesWithUserDef.Sum(dockable => Math.Round(dockable.UserDefinedSize.Value.Height, 0));
                    double userSizeFactor = 1d;
                    double reservedHeightNotAllowed = 0d;
                    double reservedHeightFull = 0d;
                    double totalHeightRequired;

                    // The sign chooses the layout: negative means the panels want more height than
                    // the area has, positive leaves spare height, zero is an exact fit. Example:
                    // area 600, user heights 200, desired heights 150 and 300 for the free panels
                    // give 600-200-450 = -50.
                    double accurancyCorrectionOffset = Math.Round(ActualHeight - totalHeightPreferred - dockablesWithoutUserDef.Sum(dockable => Math.Round(dockable.GetDesiredSize().Height, 0)), 0);

                    // Es ist weniger Platz im DockArea als Dockables gesammt haben wollen.
                    // -> DockablesWithoutUserDef entsprechend um die fehlende Höhe verkleinern (min. aber auf 0)
                    //    oder gar nichts anzeigen
                    int notAllowedCount = 0;

                    // Without a shortage the allowed size stays the full render size, so free
                    // panels keep their desired height, capped at the area height.
                    Size allowedSize = RenderSize;

                    Dictionary<SiIDockable, Rect> dockedDockableBounds = new Dictionary<SiIDockable, Rect>();

                    if (accurancyCorrectionOffset < 0) 
                    {
                        // Finds an equal share for the free panels: panels wanting less than the
                        // share keep their desired height and leave the pool, and the share is
                        // recomputed from what is left until no further panel drops out or the
                        // pool is empty. Continuing the example: the first pass gives (600-200)/2
                        // = 200 and the 150 panel drops out; the second gives (600-200-150)/1 =
                        // 250 and nothing else drops out, so the 300 panel gets 250 and the total
                        // is exactly 600.
                        do
                        {
                            notAllowedCount = dockablesWithoutUserDefNotAllowed.Count();
                            reservedHeightNotAllowed = dockablesWithoutUserDefNotAllowed.Sum(dockable => Math.Round(dockable.GetDesiredSize().Height, 0));
                            totalHeightRequired = totalHeightPreferred + Math.Max(reservedHeightNotAllowed, 0d);
                            allowedSize = new Size(ActualWidth, Math.Max(0d, Math.Round(ActualHeight - totalHeightRequired, 0) / dockablesWithoutUserDef.Count()));
                            dockablesWithoutUserDefNotAllowed = _dockedDockables.Where(dockable => Math.Round(dockable.GetDesiredSize().Height, 0) < allowedSize.Height).Except(dockablesWithUserDef);


                            dockablesWithoutUserDef = dockablesWithoutUserDef.Except(dockablesWithoutUserDefNotAllowed);
                        } while (dockablesWithoutUserDefNotAllowed.Count() > notAllowedCount && dockablesWithoutUserDef.Any());

                        // When even the equal share drops below MinReservedArea, free-sized panels
                        // are held at that minimum and user-sized panels are scaled by
                        // userSizeFactor, a factor clamped to the range 0.1 to 1, so they give
                        // up the missing height.
                        if (allowedSize.Height < MinReservedArea)
                        {
                            // Example: area 300, two free panels, MinReservedArea 5, no small
                            // panels and 400 of user heights give (300-10-0)/400 = 0.725, so each
                            // user height is scaled to 72.5%.
                            userSizeFactor = Math.Min(1d, Math.Max(0.1, (ActualHeight - (dockablesWithoutUserDef.Count() * MinReservedArea) - reservedHeightNotAllowed) / totalHeightPreferred));
                            allowedSize.Height = MinReservedArea;
                        }
                    }

                    foreach (SiIDockable dockable in _dockedDockables)
                    {
                        // Starts every docked panel from its current bounds; entries are replaced
                        // below as new bounds are computed.
                        dockedDockableBounds.Add(dockable, dockable.GetBounds());
                    }

                    foreach (SiIDockable dockable in _dockedDockables)
                    {
                        // Only the left and top are kept from the current bounds; width and height
                        // are replaced right below.
                        Rect dockableBounds = new Rect(dockable.GetBounds().Left, dockable.GetBounds().Top, ActualWidth, ActualHeight);
                        
                        if (dockable.UserDefinedSize != null)
                        {
                            dockableBounds.Size = new Size(allowedSize.Width, dockable.UserDefinedSize.Value.Height * userSizeFactor);
                        }
                        else
                        {
                            // Free panels get their desired height capped at the share computed
                            // above.
                            dockableBounds.Size = new Size(allowedSize.Width, Math.Min(dockable.GetDesiredSize().Height, allowedSize.Height));
                        }

                        // einzelne Seite nicht über Gesamthöhe ziehen lassen anpassen
                        if (dockableBounds.Height > dockAreaScreenBounds.Height - 1)
                        {
                            dockableBounds.Height = dockAreaScreenBounds.Height - 1;
                        }

                        // A panel with a DockedOffset is placed at the area top plus that fraction
                        // of the height, e.g. 0.25 in an area at Y 100 with height 400 gives Y
                        // 200; it is only moved when its current fraction differs.
                        if (dockable.DockedOffset != null)
                        {
                            double positionOffset = (dockableBounds.Y - dockAreaScreenBounds.Y) / ActualHeight;
                            if (!positionOffset.Equals(dockable.DockedOffset.Value))
                            {
                                dockableBounds.Y = dockAreaScreenBounds.Y + (ActualHeight * dockable.DockedOffset.Value);
                            }
                        }
                        else
                        {
                            // Panels without an offset stack after the height already placed; the
                            // running total only grows here when there is spare height.
                            dockableBounds.Y = dockAreaScreenBounds.Y + reservedHeightFull;
                            if (accurancyCorrectionOffset > 0)
                            {
                                reservedHeightFull += dockableBounds.Height;
                            }
                        }

                        // With no spare height every panel is re-stacked from the area top in
                        // sorted order, overriding the offset-based Y above, so the panels sit
                        // edge to edge.
                        if (accurancyCorrectionOffset <= 0)
                        {
                            dockableBounds.Location = new Point(0, reservedHeightFull);
                            dockableBounds.Offset(dockAreaScreenBounds.X, dockAreaScreenBounds.Y);

                            reservedHeightFull += dockableBounds.Height;
                        }

                        // In a full layout every docked panel is aligned with the left edge of the
                        // area.
                        dockableBounds.X = dockAreaScreenBounds.X;
                        
                        dockedDockableBounds[dockable] = dockableBounds;
                    }

                    // wenn zu viel Platz im DockArea ist, dann wird der Rest so aufgeteilt, dass die Dockables den ganzen Platz einnehmen
                    if (accurancyCorrectionOffset > 0)
                    {
                        // Repeats passes until a full pass changes no bounds. Each pass walks the
                        // panels top to bottom, pulls any panel that leaves the area back inside,
                        // measures the gaps to its neighbors and, where a gap is negative, shifts
                        // the panel by the vector from CalculateOffset.
                        bool boundsChanged;
                        // Counts panel visits across all passes, not passes; more than 100 visits
                        // in total ends the arrangement with InvalidOperationException.
                        int hangCounter = 0;
                        do
                        {
                            Rect lastDockableBounds = Rect.Empty;
                            // Kept one step ahead of the foreach, so inside the loop Current is
                            // the panel below the one being processed.
                            IEnumerator<SiIDockable> dockedEnumerator = _dockedDockables.GetEnumerator();
                            dockedEnumerator.MoveNext();
                            boundsChanged = false;

                            double freeSpaceAbove = 0d;
                            double freeSpaceBelow = 0d;
                            double visitedPanelsHeight = 0d;

                            foreach (SiIDockable dockable in _dockedDockables)
                            {
                                Rect currentDockableBounds = dockedDockableBounds[dockable];
                                double gapAbove = 0d;
                                double gapBelow = 0d;

                                #region Abstände nach oben und unten ermitteln bzw. die Dockables verschieben, bei Bedarf

                                if (!currentDockableBounds.IsEmpty)
                                {
                                    // bei Bedarf das Dockable verschieben...
                                    // ...falls das Dockable den DockArea überspannt...
                                    if (Math.Round(currentDockableBounds.Top, 0) < Math.Round(dockAreaScreenBounds.Top, 0))
                                    {
                                        // Only the first panel is placed one unit above the area
                                        // top; later ones are aligned with the area top.
                                        if (lastDockableBounds.IsEmpty)
                                        {
                                            currentDockableBounds.Y = dockAreaScreenBounds.Y - 1;
                                        }
                                        else
                                        {
                                            currentDockableBounds.Y = dockAreaScreenBounds.Y;
                                        }
                                    }

                                    // ...falls es unter dem unteren Bildschirmrand in den DockArea hineinragt...
                                    if (Math.Ceiling(currentDockableBounds.Bottom) > Math.Floor(dockAreaScreenBounds.Bottom))
                                    {
                                        // A panel reaching past the area bottom is moved up until
                                        // its bottom meets the area bottom, rounded to whole
                                        // units.
                                        currentDockableBounds.Y = Math.Round(dockAreaScreenBounds.Bottom - currentDockableBounds.Height, 0);
                                    }

                                    // Abstand nach oben ermitteln
                                    // (Abstand zum vorherigen Element bzw. zum oberen Bildschirmrand)
                                    gapAbove = Math.Round(currentDockableBounds.Top - lastDockableBounds.Bottom, 0);
                                    // The first panel has no predecessor, so its gap above is
                                    // measured to the area top.
                                    if (Rect.Empty == lastDockableBounds) // letztes Dockable überspannt DockArea --> kein Abstand im DockArea vorhanden
                                    {
                                        gapAbove = Math.Round(currentDockableBounds.Top - dockAreaScreenBounds.Top, 0);
                                    }
                                }

                                #endregion

                                // Abstand nach unten ermitteln...
                                if (dockedEnumerator.MoveNext() && dockedEnumerator.Current != null) // ...zum nächsten Dockable...
                                {
                                    // Negative when this panel overlaps the next one.
                                    gapBelow = Math.Round(dockedDockableBounds[dockedEnumerator.Current].Top - currentDockableBounds.Bottom, 0);

                                    // Spare room below: from this panel's bottom to the area
                                    // bottom, minus the heights of all panels from the next one
                                    // down. Example: area bottom 700, this bottom 400 and
                                    // remaining heights 200 give 100.
                                    freeSpaceBelow = Math.Max(0, Math.Round(dockAreaScreenBounds.Bottom, 0)
                                        - Math.Round(currentDockableBounds.Bottom, 0)
                                        - _dockedDockables.SkipWhile(dockedDockable => !dockedDockable.Equals(dockedEnumerator.Current))
                                            .Sum(dockedDockable => Math.Round(dockedDockableBounds[dockedDockable].Height, 0)));
                                }
                                else // ...zum unteren Bildschirmrand
                                {
                                    // For the last panel the gap below is measured to the area
                                    // bottom.
                                    gapBelow = Math.Round(dockAreaScreenBounds.Bottom - currentDockableBounds.Bottom, 0);

                                    freeSpaceBelow = Math.Max(gapBelow, 0d);
                                }

                                // visitedPanelsHeight accumulates the heights of the panels already
                                // visited, so this is the gap above the panel not taken by earlier
                                // panels. Example: top 350 in an area at Y 100 after panels
                                // totalling 200 gives 50.
                                freeSpaceAbove = Math.Max(Math.Round(currentDockableBounds.Top - dockAreaScreenBounds.Y - visitedPanelsHeight, 0), 0d);

                                if (!currentDockableBounds.IsEmpty)
                                {
                                    // Panels are only moved when a gap above or below is negative;
                                    // positive gaps are left as they are.
                                    if (gapBelow < 0 || gapAbove < 0)
                                    {
                                        currentDockableBounds.Offset(CalculateOffset(freeSpaceAbove, freeSpaceBelow, gapAbove, gapBelow));
                                    }

                                    // Any changed bounds force another pass, since moving one
                                    // panel can create an overlap with the panel before it.
                                    if (!dockedDockableBounds[dockable].Equals(currentDockableBounds))
                                    {
                                        dockedDockableBounds[dockable] = currentDockableBounds;
                                        boundsChanged = true;
                                    }
                                }

                                lastDockableBounds = currentDockableBounds;

                                hangCounter++;
                                if (hangCounter > 100)
                                {
                                    throw new InvalidOperationException("Could not arrange the SidePanels.");
                                }

                                visitedPanelsHeight = visitedPanelsHeight + currentDockableBounds.Height;
                            }
                        } while (boundsChanged);

                        hangCounter = 0;
                    }

                    // Raised so the location and size events caused by SetLocation and SetSize
                    // below are ignored by this area's handlers.
                    _ignoreBoundsChanged = true;

                    double lastDockableBottom = 0;
                    foreach (SiIDockable dockable in _dockedDockables)
                    {
                        if (dockedDockableBounds.ContainsKey(dockable))
                        {
                            Rect bounds = dockedDockableBounds[dockable];
                            // Only panels whose computed bounds differ from their current bounds
                            // are moved, resized and re-anchored; positions and sizes are rounded
                            // to whole units.
                            if (!bounds.Equals(dockable.GetBounds()))
                            {
                                dockable.SetLocation(Math.Round(bounds.X), Math.Round(bounds.Y));
                                dockable.SetSize(Math.Round(bounds.Width), Math.Round(bounds.Height));
                                // Top resizing is enabled only when more than one unit lies
                                // between the panel and the previous panel's bottom;
                                // lastDockableBottom starts at 0, so the first panel is compared
                                // with screen Y 0.
                                dockable.IsTopResizingEnabled = (bounds.Y - lastDockableBottom) > 1;
                                // Example: Y 350 in an area at Y 100 with height 500 gives an
                                // offset of 0.5.
                                dockable.DockedOffset = (bounds.Y - dockAreaScreenBounds.Y) / ActualHeight;
                            }

                            // Tracks the actual bottom of every docked panel, moved or not, for
                            // the next panel's top-resize check.
                            lastDockableBottom = dockable.GetBounds().Bottom;
                        }
                    }

                    _ignoreBoundsChanged = false;
                }
                else
                {
                    // Verschiebung verarbeiten
                    double totalHeight = 0;
                    // Example: an area that moved from (0, 100) to (50, 120) shifts every docked
                    // panel by (50, 20); if the area did not move, the vector is zero.
                    Vector offsetVector = Point.Subtract(dockAreaScreenBounds.Location, _lastLocation);
                    _ignoreBoundsChanged = true;


                    foreach (SiIDockable dockable in _dockedDockables)
                    {
                        Rect bounds = dockable.GetBounds();
                        // Rect.Offset throws on an empty rectangle, so panels with empty bounds
                        // are skipped.
                        if (!bounds.IsEmpty)
                        {
                            bounds.Offset(offsetVector);

                            dockable.SetLocation(bounds.Location.X, bounds.Location.Y);

                            totalHeight += dockable.GetBounds().Height;
                        }
                    }

                    _ignoreBoundsChanged = false;
                }
            }

            // Recorded after both branches, so the next shift-only call measures movement from
            // here.
            _lastLocation = dockAreaScreenBounds.Location;
        }

        /// <summary>
        /// Ermittelt den Wert der Verschiebungsoffsets der Dockables, falls sie sich gegenseitig verdecken
        /// </summary>
        private static Vector CalculateOffset(double freeAbove, double freeBelow, double distanceUp, double distanceDown)
        {
            // Returns only a vertical shift: positive moves the panel down, negative up.
            // distanceUp and distanceDown are the gaps above and below, negative when overlapping.
            Vector offset = new Vector(0, 0);
            if (distanceDown < 0 && distanceUp < 0)
            {
                // Overlapping both neighbors: with freeAbove at least the gap above, the panel
                // moves down by the overlap above, e.g. a gap of -10 gives +10.
                if (freeAbove >= distanceUp)
                {
                    offset = new Vector(0, -distanceUp);
                }
                else
                {
                    if (freeBelow <= distanceUp)
                    {
                        offset = new Vector(0, -freeAbove + Math.Abs(distanceUp));
                    }
                    else
                    {
                        offset = new Vector(0, Math.Abs(distanceUp));
                    }
                }
            }
            else if (distanceDown < 0 && freeAbove + distanceUp > 0)
            {
                // Overlapping only the panel below while there is room above: the panel is shifted
                // only when the free space below cannot absorb the overlap. Example: gap below
                // -15, free below 5, free above 20 and gap above 10 give 30 ≥ 15, so the panel
                // moves up by 15.
                if (freeBelow <= Math.Abs(distanceDown))
                {
                    if (freeAbove + distanceUp >= Math.Abs(distanceDown))
                    {
                        offset = new Vector(0, distanceDown);
                    }
                    else
                    {
                        offset = new Vector(0, freeAbove + distanceUp + distanceDown);
                    }
                }
            }
            else if (distanceUp < 0)
            {
                // Overlapping only above: the panel moves down by the overlap when the free space
                // below is large enough, e.g. a gap of -8 with 20 free gives +8; otherwise it
                // moves by the free space below plus the negative gap.
                if (freeBelow >= Math.Abs(distanceUp))
                {
                    offset = new Vector(0, Math.Abs(distanceUp));
                }
                else if (freeBelow < Math.Abs(distanceUp))
                {
                    offset = new Vector(0, freeBelow + distanceUp);
                }
            }

            return offset;
        }

        /// <summary>
        /// Sortierfunktion, die die Dockables aufsteigend nach ihrer Y-Position anordnet
        /// </summary>
        private int YPositionComparison(SiIDockable d1, SiIDockable d2)
        {
            // Ties return 0, and List.Sort is not stable, so panels with equal Y may end up in
            // either order.
            int result = 0;
            double d1Y = d1.GetBounds().Y;
            double d2Y = d2.GetBounds().Y;
            if (d1Y < d2Y)
            {
                result = -1;
            }
            else if (d1Y > d2Y)
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Gibt die Bounds der DockArea in Bildschirm-Pixeln zurück.
        /// </summary>
        private Rect GetDockAreaScreenBounds()
        {
            Rect retVal = Rect.Empty;

            // PointToScreen needs a presentation source, and a zero-size area gets no bounds;
            // callers check for Rect.Empty.
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            if (presentationSource != null && this.ActualHeight > 0 && this.ActualWidth > 0)
            {
                // Only the origin is divided by the DPI factors from LanreLixEffectsHelper; width
                // and height come straight from RenderSize.
                Point topLeft = this.PointToScreen(new Point(0, 0));
                retVal = new Rect(
                    topLeft.X / LanreLixEffectsHelper.SystemDpiFactors.X, topLeft.Y / LanreLixEffectsHelper.SystemDpiFactors.Y,
                    this.RenderSize.Width, this.RenderSize.Height);
            }

            return retVal;
        }

        /// <summary>
        /// Zeigt die Vorschau des Andockens an
        /// </summary>
        /// <param name="forDockable">Das andockende Dockable</param>
        public void ShowPreview(SiIDockable forDockable)
        {
            // Ends up true whenever the preview block below runs, so the final reset only fires
            // when no preview is shown.
            bool fallbackRequired = false;

            // A preview is shown only for a non-null panel that reports CanDock and whose header
            // passes CanDockAtCurrentPosition.
            if (forDockable != null && forDockable.CanDock && CanDockAtCurrentPosition(forDockable))
            {
                Rect dockAreaScreenBounds = GetDockAreaScreenBounds();

                Rect previewBounds = new Rect();

                // maxTop and maxBottom bound the free slot the preview may occupy; they start as
                // the area edges and are narrowed by the docked panels around the dragged one.
                double maxTop = dockAreaScreenBounds.Top;
                double maxBottom = dockAreaScreenBounds.Bottom;

                // Y-Position und gewünschte Größe bestimmen
                previewBounds.Y = forDockable.GetBounds().Y;
                previewBounds.X = dockAreaScreenBounds.X;
                // A user-defined height wins over the desired height, as in
                // ArrangeDockedDockables.
                previewBounds.Height = forDockable.UserDefinedSize != null ? forDockable.UserDefinedSize.Value.Height : forDockable.GetDesiredSize().Height;
                previewBounds.Width = dockAreaScreenBounds.Width;

                _dockables.Sort(YPositionComparison);

                // existierende Dockables berücksichtigen
                foreach (SiIDockable dockable in _dockables)
                {
                    if (dockable.IsDocked)
                    {
                        Rect dockableBounds = dockable.GetBounds();
                        // oberhalb von forDockable
                        if (dockableBounds.Top <= previewBounds.Top)
                        {
                            maxTop = dockableBounds.Bottom;
                        }
                        // unterhalb von forDockable
                        if (dockableBounds.Top >= previewBounds.Top)
                        {
                            maxBottom = dockableBounds.Top;
                            break;
                        }
                    }
                }

                // unter dem oberen Bildschirmrand?
                if (previewBounds.Top < maxTop)
                {
                    previewBounds.Y = maxTop;
                }

                // außerhalb des unteren Bildschirmrands?
                if (previewBounds.Bottom > maxBottom)
                {
                    // When the preview is too tall for the slot, it moves up by the overflow; if
                    // that would cross maxTop, it fills the whole slot instead, floored and never
                    // negative. Example: slot 100–300 and preview 250–400 give an overflow of 100;
                    // moving up reaches 150, inside the slot, so Y becomes 150.
                    double overflow = previewBounds.Bottom - maxBottom;
                    if (previewBounds.Y - overflow < maxTop)
                    {
                        previewBounds.Y = maxTop;
                        previewBounds.Height = Math.Max(Math.Floor(maxBottom - maxTop), 0);
                    }
                    else
                    {
                        previewBounds.Y -= overflow;
                    }
                }

                // Too small for a frame: the preview is grown to MinPreviewFrameHeight around its
                // center and ShowPreviewLine is set. Example: height 6 with the default 16 moves Y
                // up by 5 and sets the height to 16.
                if (Math.Floor(previewBounds.Height) < MinPreviewFrameHeight)
                {
                    previewBounds.Y -= (MinPreviewFrameHeight - Math.Floor(previewBounds.Height)) / 2;
                    previewBounds.Height = MinPreviewFrameHeight;

                    SetCurrentValue(ShowPreviewLineProperty, true);
                    fallbackRequired = true;
                }
                else
                {
                    SetCurrentValue(ShowPreviewLineProperty, false);
                }

                // SetCurrentValue changes the effective values without replacing bindings on these
                // properties; the position is published relative to the area top.
                SetCurrentValue(DockPreviewPositionProperty, previewBounds.Y - dockAreaScreenBounds.Y);
                SetCurrentValue(DockPreviewHeightProperty, previewBounds.Height);

                SetCurrentValue(IsDockPreviewActiveProperty, true);
                fallbackRequired = true;
            }

            // Without a preview both flags are cleared.
            if (!fallbackRequired)
            {
                SetCurrentValue(ShowPreviewLineProperty, false);
                SetCurrentValue(IsDockPreviewActiveProperty, false);
            }
        }

        /// <summary>
        /// Sagt aus, ob an der gegebenen Stelle angedockt werden kann
        /// </summary>
        /// <param name="dockingDockable">Das andockende Element</param>
        /// <returns>True, wenn an der gegebenen Stelle angedockt werden kann, ansonsten false</returns>
        private bool CanDockAtCurrentPosition(SiIDockable dockingDockable)
        {
            bool retVal = true;

            // A null panel or CanDockOverride set to true always counts as dockable.
            if (dockingDockable != null && !CanDockOverride)
            {
                Rect dockingHeader = dockingDockable.GetHeaderBounds();

                Rect fullAreaIgnoreOffset = GetDockAreaScreenBounds();
                // Inflate grows the area by 2 units above and below, so a header just outside an
                // edge still counts.
                fullAreaIgnoreOffset.Inflate(new Size(0d, 2d));
                dockingHeader.Intersect(fullAreaIgnoreOffset);

                if (!dockingHeader.IsEmpty)
                {
                    // The header, now clipped to the area, is rejected if it lies completely
                    // inside another docked panel; a partial overlap is still allowed.
                    foreach (SiIDockable dockedDockable in _dockedDockables.Where(docked => docked != dockingDockable && docked.GetBounds().IntersectsWith(dockingHeader)))
                    {
                        Rect intersectionPreDock = dockingHeader;
                        intersectionPreDock.Intersect(dockedDockable.GetBounds()); // man will ja nicht das Dockable "verkapseln"

                        if (intersectionPreDock.Equals(dockingHeader))
                        {
                            retVal = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A header that does not touch the area at all cannot dock here.
                    retVal = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Aktualisiert die Größe der gedockten Dockables
        /// </summary>
        private void RefreshDockedDockablesSize()
        {
            // Asks every docked panel to update its size; called after a docked panel is removed
            // or undocked and when the area grows taller.
            foreach (SiIDockable dockable in _dockedDockables)
            {
                dockable.UpdateSize();
            }
        }

        #endregion

        #endregion

        #region Events

        #region Verarbeitete Events

        #region Dockable Events

        /// <summary>
        /// Wird aufgerufen, wenn sich der Offset-Wert für die Position der gedockten Dockables ändert
        /// </summary>
        /// <param name="sender">Der gedockte Dockable</param>
        /// <param name="e">Die Event Argumente</param>
        void Dockable_DockOffsetChanged(object sender, EventArgs e)
        {
            // Ignored while this area moves panels itself, so offsets it writes do not start
            // another arrangement.
            if (!_ignoreBoundsChanged && !_ignoreChangesForUserResize)
            {
                SiIDockable dockable = sender as SiIDockable;
                Rect dockAreaScreenBounds = GetDockAreaScreenBounds();
                if (dockable!= null && !dockAreaScreenBounds.IsEmpty && dockable.DockedOffset != null)
                {
                    // Converts the offset back to a screen Y, e.g. 0.25 in an area at Y 100 with
                    // height 400 gives 200, then rearranges all panels.
                    dockable.SetLocation(dockable.GetBounds().X, dockAreaScreenBounds.Top + (dockAreaScreenBounds.Height * dockable.DockedOffset.Value));
                    ArrangeDockedDockables();
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein LanreLixDockable seine Position geändert hat
        /// </summary>
        /// <param name="sender">Der gedockte Dockable</param>
        /// <param name="e">Die Event Argumente</param>
        private void Dockable_LocationChanged(object sender, EventArgs e)
        {
            SiIDockable changedDockable = sender as SiIDockable;
            if (changedDockable != null && changedDockable.IsDocked && !_ignoreBoundsChanged && !_ignoreChangesForUserResize)
            {
                // Shift-only arrangement: panels move by how far the area moved since the last
                // call, so when the area has not moved, no panel changes position.
                ArrangeDockedDockables(false);

                Background = null;
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein LanreLixDockable seine Größe geändert hat
        /// </summary>
        /// <param name="sender">Der gedockte Dockable</param>
        /// <param name="e">Die Event Argumente</param>
        private void Dockable_SizeChanged(object sender, EventArgs e)
        {
            SiIDockable changedDockable = sender as SiIDockable;
            if (changedDockable != null && changedDockable.IsDocked)
            {
                // Size changes of undocked panels, and those raised while this area moves panels,
                // are ignored.
                if (!_ignoreBoundsChanged && !_ignoreChangesForUserResize)
                {
                    ArrangeDockedDockables();
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein LanreLixDockable seine gewünschte Größe geändert hat
        /// </summary>
        /// <param name="sender">Der gedockte Dockable</param>
        /// <param name="e">Die Event Argumente</param>
        private void Dockable_DesiredSizeChanged(object sender, EventArgs e)
        {
            SiIDockable changedDockable = sender as SiIDockable;
            // Unlike the size and location handlers, this one does not check the guard flags.
            if (changedDockable != null && changedDockable.IsDocked)
            {
                ArrangeDockedDockables();
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein LanreLixDockable seiner benutzerspezifische Größe geändert hat
        /// </summary>
        /// <param name="sender">Der gedockte Dockable</param>
        /// <param name="e">Die Event Argumente</param>
        private void Dockable_UserDefinedSizeChanged(object sender, LanreLixEventArgs<Rect> e)
        {
            // e.Data carries the bounds the panel asks for; the handler fits them to the area and
            // the neighboring panels, applies them and writes the result back into e.Data.
            // Undocked panels leave e.Data untouched.
            SiIDockable changedDockable = sender as SiIDockable;
            if (changedDockable != null && changedDockable.IsDocked)
            {
                Rect dockAreaScreenBounds = GetDockAreaScreenBounds();
                Rect desiredBounds = e.Data;

                if (!dockAreaScreenBounds.IsEmpty)
                {
                    _dockables.Sort(YPositionComparison);

                    // Positive when the panel grows, negative when it shrinks; zero skips all
                    // adjustments but still applies and re-anchors the requested bounds.
                    double changedHeight = desiredBounds.Height - changedDockable.GetBounds().Height;
                    if (changedHeight != 0)
                    {
                        bool resizingAllowed = false;
                        SiIDockable lastDockable = null;

                        #region Checks, falls das Element nach unten gezogen wird...

                        // The lowest panel cannot grow past the area bottom; its height is cut so
                        // its bottom meets the area bottom.
                        if (!_dockedDockables.Where(docked => docked.GetBounds().Y > changedDockable.GetBounds().Y).Any()
                            && desiredBounds.Bottom > dockAreaScreenBounds.Y + this.ActualHeight)
                        {
                            desiredBounds.Height = dockAreaScreenBounds.Y + this.ActualHeight - desiredBounds.Y;
                        }
                        else if (desiredBounds.Height < MinReservedArea)
                        {
                            // When the top edge was dragged, the bottom stays put and the top
                            // moves to bottom minus MinReservedArea; otherwise the top stays and
                            // only the height is clamped.
                            if (changedDockable.GetBounds().Y != desiredBounds.Y)
                            {
                                desiredBounds.Y = changedDockable.GetBounds().Bottom - this.MinReservedArea;
                            }
                            desiredBounds.Height = this.MinReservedArea;
                        }
                        else
                        {
                            // Walks the docked panels top to bottom: panels before the resized one
                            // become lastDockable, the resized one sets resizingAllowed, and the
                            // panel right after it is adjusted and ends the loop.
                            foreach (SiIDockable dockable in _dockedDockables)
                            {
                                // While no panel above has been seen, a top dragged above the area
                                // is pinned to the area top and the bottom kept.
                                if (lastDockable == null && desiredBounds.Top < dockAreaScreenBounds.Y)
                                {
                                    desiredBounds.Y = dockAreaScreenBounds.Y;
                                    desiredBounds.Height = changedDockable.GetBounds().Bottom - dockAreaScreenBounds.Y;
                                }

                                if (resizingAllowed)
                                {
                                    // The neighbor is only adjusted when it sits within 2.2 units
                                    // of the resized panel's current or requested bottom.
                                    if (dockable.GetBounds().Top - changedDockable.GetBounds().Bottom <= 2.2 
                                        || dockable.GetBounds().Top - desiredBounds.Bottom <= 2.2)
                                    {
                                        // Raised so the neighbor's own size and offset events do
                                        // not start an arrangement in the middle of this resize.
                                        _ignoreChangesForUserResize = true;

                                        // Status nach Änderung an die gedockten Dockables weitergeben
                                        Rect dockableBounds = dockable.GetBounds();

                                        // The neighbor must keep at least MinReservedArea, with a
                                        // 0.5 tolerance, after giving up changedHeight; finalSize
                                        // is the room between the requested bottom and the
                                        // neighbor's bottom, never below MinReservedArea.
                                        if (dockable.GetBounds().Height - changedHeight >= this.MinReservedArea - 0.5) 
                                        {
                                            double minimumAllowedHeight = dockable.GetDesiredSize().Height;
                                            double finalSize = Math.Max(dockableBounds.Bottom - desiredBounds.Bottom, this.MinReservedArea);

                                            // When the resized panel shrinks and the freed room
                                            // exceeds the neighbor's desired height, the neighbor
                                            // is set to its desired height, kept bottom-anchored,
                                            // and its user size is cleared.
                                            if (changedHeight < 0 && finalSize > minimumAllowedHeight)
                                            {
                                                dockable.SetSize(dockable.GetBounds().Width, minimumAllowedHeight);
                                                dockable.SetLocation(dockableBounds.X, dockableBounds.Bottom - dockable.GetBounds().Height);
                                                dockable.DockedOffset = (dockable.GetBounds().Y - dockAreaScreenBounds.Y) / this.ActualHeight;
                                                dockable.UserDefinedSize = null;
                                            }
                                            else
                                            {
                                                // Example: a resized panel at Y 100 grows from 200
                                                // to 250 (changedHeight 50) next to a neighbor at Y
                                                // 300 with height 150 (bottom 450): finalSize =
                                                // max(450-350, MinReservedArea) = 100, the neighbor
                                                // becomes 350–450 and the requested height becomes
                                                // floor(350-100) = 250.
                                                dockable.SetSize(dockableBounds.Width, finalSize);
                                                dockable.SetLocation(dockableBounds.X, dockableBounds.Bottom - dockable.GetBounds().Height);
                                                dockable.DockedOffset = (dockable.GetBounds().Y - dockAreaScreenBounds.Y) / this.ActualHeight;

                                                desiredBounds.Height = Math.Floor(Math.Max(dockable.GetBounds().Y - desiredBounds.Y, this.MinReservedArea));
                                                dockable.UserDefinedSize = new Size(dockableBounds.Width, finalSize);
                                            }
                                        }
                                        else if (changedHeight > 0 && dockable.GetBounds().Height - changedHeight < this.MinReservedArea)
                                        {
                                            // Growing would squeeze the neighbor below
                                            // MinReservedArea, so the neighbor is held at that
                                            // minimum, bottom-anchored, and the resized panel
                                            // stops one unit above the neighbor's new top.
                                            dockable.SetSize(dockable.GetBounds().Width, this.MinReservedArea);
                                            dockable.SetLocation(dockable.GetBounds().Left, dockableBounds.Bottom - dockable.GetBounds().Height);
                                            dockable.UserDefinedSize = new Size(dockable.GetBounds().Width, this.MinReservedArea);

                                            desiredBounds.Height = Math.Floor(Math.Max(dockable.GetBounds().Bottom - dockable.GetBounds().Height - changedDockable.GetBounds().Y - 1, this.MinReservedArea));
                                        }

                                        _ignoreChangesForUserResize = false;
                                    }
                                    
                                    // es muss ja immer nur das nächste und erste Element betrachtet werden
                                    break;
                                }

                                // Reached the resized panel: the next iteration handles its
                                // neighbor below.
                                if (dockable == changedDockable)
                                {
                                    resizingAllowed = true;

                                    // An upward drag that would overlap the panel above pins the
                                    // top to that panel's bottom; the height keeps at least
                                    // MinReservedArea.
                                    if (lastDockable != null && (desiredBounds.Top - lastDockable.GetBounds().Bottom) < 0)
                                    {
                                        // LastDockable verschieben, anstatt ChangedDockable nach oben zu ziehen
                                        desiredBounds.Y = lastDockable.GetBounds().Bottom;
                                        desiredBounds.Height = Math.Max(changedDockable.GetBounds().Bottom - desiredBounds.Y, this.MinReservedArea);
                                    }
                                }
                                else
                                {
                                    lastDockable = dockable;
                                }
                            }
                        }

                        #endregion
                    }

                    // Übergabe der DockedOffset-Eigenschaft für das verschobene DockableElement...
                    changedDockable.DockedOffset = (desiredBounds.Y - dockAreaScreenBounds.Y) / this.ActualHeight;
                    // The offset is taken from the final requested Y, then the panel gets the
                    // final bounds.
                    changedDockable.SetBounds(desiredBounds);
                }

                // Written back even when the area has no bounds, in which case the requested
                // bounds pass through unchanged.
                e.Data = desiredBounds;
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein LanreLixDockable dockt
        /// </summary>
        /// <param name="sender">Der gedockte Dockable</param>
        /// <param name="e">Die Event Argumente</param>
        private void Dockable_DockRequested(object sender, LanreLixEventArgs<bool> e)
        {
            SiIDockable dockingDockable = sender as SiIDockable;
            // A sender that is not an SiIDockable becomes null, which CanDockAtCurrentPosition
            // answers with true.
            e.Data = CanDockAtCurrentPosition(dockingDockable);
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein LanreLixDockable eine Vorschau des Dockings möchte
        /// </summary>
        /// <param name="sender">Der andockende Dockable</param>
        /// <param name="activatePreview">Gibt an, ob die Vorschau aktiviert werden soll</param>
        private void Dockable_DockPreviewRequested(object sender, bool activatePreview)
        {
            SiIDockable dockable = sender as SiIDockable;
            if (dockable != null)
            {
                // Turning the preview off only clears IsDockPreviewActive; ShowPreviewLine keeps
                // its last value.
                if (activatePreview)
                {
                    ShowPreview(dockable);
                }
                else
                {
                    this.SetCurrentValue(IsDockPreviewActiveProperty, false);
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn sich das "docked"-Flag eines Dockables geändert hat. 
        /// </summary>
        /// <param name="sender">Das LanreLixDockable-Element.</param>
        /// <param name="e">Die Event Argumente.</param>
        private void Dockable_DockedChanged(object sender, EventArgs e)
        {
            SiIDockable sDockable = sender as SiIDockable;
			_lastDocked = sDockable;

            Rect dockAreaScreenBounds = GetDockAreaScreenBounds();

            // Raised before the panel's own offset and size are set below, so those changes are
            // not handled by the offset, location and size handlers.
            _ignoreBoundsChanged = true;

            if (sDockable.IsDocked)
            {
                if (!dockAreaScreenBounds.IsEmpty)
                {
                    // A panel without an offset is anchored at its current top as a fraction of
                    // the area height; an offset it already has is kept.
                    if (sDockable.DockedOffset == null)
                    {
                        sDockable.DockedOffset = (sDockable.GetBounds().Y - dockAreaScreenBounds.Top) / this.ActualHeight;
                    }

                    if (sDockable.UserDefinedSize != null)
                    {
                        // A panel with a user-defined size gets that size back when it docks.
                        sDockable.SetSize(sDockable.UserDefinedSize.Value.Width, sDockable.UserDefinedSize.Value.Height);
                    }
                }
            }
            else
            {
                if (sDockable != null)
                {
                    // An undocked panel loses its anchor, and the remaining docked panels refresh
                    // their sizes before the rearrangement.
                    sDockable.DockedOffset = null;
                }

                RefreshDockedDockablesSize();
            }

            // Recreated after the dock flag changed; the arrangement below lays out the new set of
            // docked panels.
            _dockedDockables = _dockables.Where(dockable => dockable.IsDocked);
            ArrangeDockedDockables();


            if (!dockAreaScreenBounds.IsEmpty)
            {
                // After arranging, every docked panel is re-anchored at its actual top.
                foreach (SiIDockable dockable in _dockedDockables)
                {
                    dockable.DockedOffset = (dockable.GetBounds().Y - dockAreaScreenBounds.Y) / this.ActualHeight;
                }
            }

            // Any docking preview is hidden once the dock state has changed.
            this.SetCurrentValue(IsDockPreviewActiveProperty, false);
            _ignoreBoundsChanged = false;
            _lastDocked = null;
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein LanreLixDockable-Element geschlossen wird.
        /// </summary>
        /// <param name="sender">Das LanreLixDockable-Element.</param>
        /// <param name="e">Die Event Argumente.</param>
        private void Dockable_Closed(object sender, EventArgs e)
        {
            SiIDockable closedDockable = sender as SiIDockable;
            // Closing removes the panel from the area and unsubscribes its events.
            RemoveDockable(closedDockable);
        }

        #endregion

        void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // A main-window move only shifts the docked panels; a resize triggers a full layout.
            ArrangeDockedDockables(false);
        }

        void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ArrangeDockedDockables();
        }

        void LanreLixDockArea_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only detaches when an application and a main window exist at that moment.
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.LocationChanged -= MainWindow_LocationChanged;
                Application.Current.MainWindow.SizeChanged -= MainWindow_SizeChanged;
            }
        }

        void LanreLixDockArea_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                // Attached again on every Loaded; the Unloaded handler removes the same pair.
                Application.Current.MainWindow.LocationChanged += MainWindow_LocationChanged;
                Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            }
        }
        
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Only growth in height refreshes the panel sizes first; any size change, including
            // width, leads to a full arrangement.
            if (sizeInfo.PreviousSize.Height < sizeInfo.NewSize.Height)
            {
                RefreshDockedDockablesSize();
            }

            ArrangeDockedDockables();
        }

        #endregion

        #endregion
    }
}
