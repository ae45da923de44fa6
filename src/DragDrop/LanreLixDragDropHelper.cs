using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Reflection;


namespace FenraNo.DragDrop
{
    /// <summary>
    /// A single shared instance serves every drag source, so the state of one drag stays in its
    /// fields until the next drag replaces it.
    /// </summary>
    public class LanreLixDragDropHelper
    {

        // this dependency property can be set on the source ( dragged control parent )
        // containing the items this is useful in listboxes etc. where we have ItemContainerStyle
        // where the DataContext is set - so even if the parent List knows the type
        // of items it can not use DataContext which here will be set when dragging begins
        // this property can be used to find where we dragged from
        public static readonly DependencyProperty MultipleSelectionListProperty =
            DependencyProperty.RegisterAttached("MultipleSelectionList", typeof(List<object>), 
            typeof(LanreLixDragDropHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// Setting this to true hooks the shared instance's preview mouse handlers onto the
        /// element; setting it to false unhooks them.
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool),
            typeof(LanreLixDragDropHelper), new UIPropertyMetadata(false, IsDragSourceChanged));

        /// <summary>
        /// The value is cast to LanreLixDragDropAdornerBase when a drag starts, so it must derive from
        /// that class.
        /// </summary>
        public static readonly DependencyProperty CustomDragDropControlProperty = 
            DependencyProperty.RegisterAttached("CustomDragDropControl", typeof(UIElement),
            typeof(LanreLixDragDropHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// Without this canvas the drag shows no picture and never captures the mouse.
        /// </summary>
        public static readonly DependencyProperty AdornerLayerProperty =
            DependencyProperty.RegisterAttached("AdornerLayer", typeof(Canvas),
            typeof(LanreLixDragDropHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// Only elements of this type under the main window that also implement SiIDragDropTarget
        /// become drop targets; null means no targets.
        /// </summary>
        public static readonly DependencyProperty DropTargetTypeProperty =
            DependencyProperty.RegisterAttached("DropTargetType", typeof(Type),
            typeof(LanreLixDragDropHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// Kept in main window coordinates; it is compared with later moves and is where a refused
        /// drop animates back to.
        /// </summary>
        private Point _initialMousePosition = new Point();
        /// <summary>
        /// Subtracted from the pointer during the drag so the grab point stays under the cursor.
        /// </summary>
        private Point _initialMousePositionRelativeToSender = new Point();
        // this is set temporarily and when dragging is finished we no longer use it
        private List<SiIDragDropTarget> _targetControls = new List<SiIDragDropTarget>();
        private object _dragData = null;
        private object _dragSource = null;
        private object _dragTarget = null;
        /// <summary>
        /// Replaced by the attached list at each drag start and may be null afterwards.
        /// </summary>
        private List<object> _MulipleSelectionList = new List<object>();

        private Window topWindow;
        private Canvas _adornerLayer;

        private LanreLixDragDropAdornerBase _adorner;

        /// <summary>
        /// These keys are looked up in the adorner's Resources; an adorner without them skips the
        /// animation and cleans up at once.
        /// </summary>
        private static Dictionary<SiEDropState, string> dictDropStateStoryboards = new Dictionary<SiEDropState, string>()
        {
            { SiEDropState.CanDrop, @"canDrop" },
            { SiEDropState.CannotDrop, @"cannotDrop" },
        };


        // mouve capture is required for the adorner that we are dragging
        // and also marks if have dragData available
        private bool _mouseCaptured;
        /// <summary>
        /// Created on first use, which is the first IsDragSource change; its constructor reads
        /// Application.Current.MainWindow, so the main window must exist by then.
        /// </summary>
        private static LanreLixDragDropHelper instance;
        private static LanreLixDragDropHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanreLixDragDropHelper();
                }
                return instance;
            }
        }

        // drop event
        public static event EventHandler<LanreLixDragDropEventArgs> ItemDropped;


        /// <summary>
        /// attached getter - returns value of IsDragSourceProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetIsDragSource(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDragSourceProperty);
        }

        /// <summary>
        /// attached setter - sets value of IsDragSourceProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetIsDragSource(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDragSourceProperty, value);
        }


        /// <summary>
        /// attached getter - returns value of CustomDragDropControlProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static UIElement GetCustomDragDropControl(DependencyObject obj)
        {
            return (UIElement)obj.GetValue(CustomDragDropControlProperty);
        }

        /// <summary>
        /// attached setter - sets value of CustomDragDropControlProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetCustomDragDropControl(DependencyObject obj, UIElement value)
        {
            obj.SetValue(CustomDragDropControlProperty, value);
        }


        /// <summary>
        /// attached getter - returns value of DropTargetTypeProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Type GetDropTargetType(DependencyObject obj)
        {
            return (Type)obj.GetValue(DropTargetTypeProperty);
        }

        /// <summary>
        /// attached setter - sets value of DropTargetTypeProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetDropTargetType(DependencyObject obj, Type value)
        {
            obj.SetValue(DropTargetTypeProperty, value);
        }


        /// <summary>
        /// attached getter - returns value of AdornerLayerProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Canvas GetAdornerLayer(DependencyObject obj)
        {
            return (Canvas)obj.GetValue(AdornerLayerProperty);
        }

        /// <summary>
        /// attached setter - sets value of AdornerLayerProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetAdornerLayer(DependencyObject obj, Canvas value)
        {
            obj.SetValue(AdornerLayerProperty, value);
        }


        /// <summary>
        /// attached getter - returns value of MultipleSelectionListProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static List<object> GetMultipleSelectionList(DependencyObject obj)
        {
            return (List<object>)obj.GetValue(MultipleSelectionListProperty);
        }

        /// <summary>
        /// attached setter - sets value of MultipleSelectionListProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetMultipleSelectionList(DependencyObject obj, List<object> value)
        {
            obj.SetValue(MultipleSelectionListProperty, value);
        }


        // IsDragSource PropertyChanged event handler
        // this is where we attach events
        private static void IsDragSourceChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            UIElement element = obj as UIElement;
            if (element != null)
            {
                // Object.Equals compares the boxed bool by value, so only true attaches.
                if (Object.Equals(e.NewValue, true))
                {
                    element.PreviewMouseLeftButtonDown += Instance.DragSource_PreviewMouseLeftButtonDown;
                    element.PreviewMouseLeftButtonUp += Instance.DragSource_PreviewMouseLeftButtonUp;
                    element.PreviewMouseMove += Instance.DragSource_PreviewMouseMove;
                }
                else
                {
                    
                    // Removing a handler that was never added does nothing, and Instance is the
                    // same object, so these remove exactly what was added.
                    element.PreviewMouseLeftButtonDown -= Instance.DragSource_PreviewMouseLeftButtonDown;
                    element.PreviewMouseLeftButtonUp -= Instance.DragSource_PreviewMouseLeftButtonUp;
                    element.PreviewMouseMove -= Instance.DragSource_PreviewMouseMove;
                }
            }
        }

        public LanreLixDragDropHelper()
        {
            // The main window is read once; all target searches and window positions use this
            // window for the helper's lifetime.
            topWindow = Application.Current.MainWindow;

        }

        // this is kind of main handler
        // mouse down on a DragSource
        void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // memorize mouse position relative to our appRoot
                // so that we can know later if we have moved the mouse
                // (see DragSource_PreviewMouseMove)
                _initialMousePosition = e.GetPosition(topWindow);

                // memorize initial position relative to the sender control
                // so that the positioning of our drag visual adorner can be smooth
                UIElement element = sender as UIElement;
                if (element != null)
                {
                    _initialMousePositionRelativeToSender = e.GetPosition(element);
                }

                // memorize the sender as the source
                _dragSource = sender;

                // get the DataContext of the sender - that is what we are dragging
                _dragData = (sender as FrameworkElement).DataContext;
            }
            catch (Exception)
            {
            }
        }

        // checks if movement is big enough to actually decide it's a drag
        public static bool IsMovementBigEnough(Point initialPosition, Point currentPosition)
        {
            // Either axis alone can start a drag; if the horizontal threshold is 4, a move of (4,
            // 0) counts.
            return Math.Abs(currentPosition.X - initialPosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(currentPosition.Y - initialPosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }

        // started dragging from a source
        void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // we haven't captured mouse -> we're not dragging something
            if (!_mouseCaptured && _dragData != null)
            {
                // check if we have initial _dragData - that means that we started dragging
                // and check if we've movew the mouse enough to decide this is actual drag
                // and not just i.e. mouse click and a little/no movement
                if (IsMovementBigEnough(_initialMousePosition, e.GetPosition(topWindow)))
                {
                    // collect all the posible targets
                    // practically, all the controls in the visual tree that
                    // are of TargetType

                    _targetControls.Clear();
                    // The target type comes from the drag source, so each source decides where it
                    // can be dropped; the search runs again at every drag start and finds targets
                    // added since.
                    Type dropTargetType = GetDropTargetType(sender as DependencyObject);
                    if (dropTargetType != null)
                    {
                        foreach (DependencyObject d in LanreLixVisualTreeTools.FindChildren(topWindow, dropTargetType))
                        {
                            FrameworkElement el = d as FrameworkElement;
                            if (el != null)
                            {
                                // Matching the type is not enough; the element must also implement
                                // SiIDragDropTarget.
                                if (typeof(SiIDragDropTarget).IsInstanceOfType(el))
                                {
                                    _targetControls.Add(el as SiIDragDropTarget);
                                }
                            }
                        }
                    }

                    // custom adorner, if one is set
                    _adorner = (LanreLixDragDropAdornerBase)GetCustomDragDropControl(sender as DependencyObject);

                    UIElement senderElement = (UIElement)sender;
                    // The selection list is read from the sender first, and otherwise from the
                    // sender's DataContext when that is a DependencyObject.
                    _MulipleSelectionList = GetMultipleSelectionList(sender as DependencyObject);

                    // Listbox wegen eigener Dragging Funktion mit ignorieren!
                    if (_MulipleSelectionList != null)
                    {
                        // The multi-item picture is used only when more than one item is selected
                        // and the sender is among them; it replaces a custom adorner.
                        if (_MulipleSelectionList.Count > 1)
                        {
                            // Each entry of a list attached to the sender is cast to UIElement, so
                            // that list may hold only UIElements.
                            foreach (UIElement item in _MulipleSelectionList)
                            {
                                if (item.Equals(senderElement))
                                {
                                    _adorner = new LanreLixDefaultDragDropAdorner((UIElement)sender, true);
                                }
                            }


                        }
                    }
                    else
                    {
                        if (sender is FrameworkElement && ((FrameworkElement)sender).DataContext is DependencyObject)
                        {
                            _MulipleSelectionList = GetMultipleSelectionList((DependencyObject)((FrameworkElement)sender).DataContext);
                            if (_MulipleSelectionList != null)
                            {
                                if (_MulipleSelectionList.Count > 1)
                                {
                                    foreach (object item in _MulipleSelectionList)
                                    {
                                        // Here the sender is cast to ListViewItem, so this branch
                                        // expects list view items as drag sources.
                                        if (item.Equals(senderElement) || ((ListViewItem)sender).DataContext.Equals(item))
                                        {
                                            _adorner = new LanreLixDefaultDragDropAdorner((UIElement)sender, true);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // no adorner -> create default
                    if (_adorner == null)
                    {
                        // With no custom or multi-item adorner, a single-item picture of the
                        // sender is used.
                        _adorner = new LanreLixDefaultDragDropAdorner((UIElement)sender, false);
                    }

                    if (_adorner != null)
                    {
                        // set the child - the element we are dragging around
                        _adorner.DataContext = _dragData;

                        // get the adorner canvas from where we can use it
                        _adornerLayer = GetAdornerLayer(sender as DependencyObject);

                        if (_adornerLayer != null)
                        {
                            // show the canvas
                            _adornerLayer.Visibility = Visibility.Visible;

                            // add our newly create adorner to the children collection
                            // of the canvas
                            _adornerLayer.Children.Add(_adorner);

                            // capture the mouse so that we can have layer drag movement
                            _mouseCaptured = Mouse.Capture(_adorner);

                            // don't forget to release mouse capture when needed
                            // this is what you want - i msaying you want all mouse movement and events
                            _adornerLayer.PreviewMouseMove += _adorner_MouseMove;
                            // The handlers sit on the canvas's preview events, which tunnel
                            // through the canvas to the captured adorner.
                            _adornerLayer.PreviewMouseUp += _adorner_MouseUp;

                            // position the adorner so that it starts where the control we 
                            // are dragging from, so that dragging it around is smooth
                            Transform gt = (Transform)((UIElement)sender).TransformToVisual(_adornerLayer);
                            if (gt != null)
                            {
                                // set the initial position of adorner canvas
                                Canvas.SetLeft(_adorner, gt.Value.OffsetX);
                                Canvas.SetTop(_adorner, gt.Value.OffsetY);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Targets under the pointer at the previous move; compared with the new set to find the
        /// ones to send OnDragLeave.
        /// </summary>
        List<SiIDragDropTarget> _currentDragTargets = new List<SiIDragDropTarget>();

        void _adorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (_adorner == null) return;

            // position of the mouse in the window
            Point mousePosition = e.GetPosition(topWindow);

            // make some adjustments so that
            // positioning and dragging of adorner is smooth
            // hence the movement does not jump
            Vector adjustedPosition = Point.Subtract(mousePosition, _initialMousePositionRelativeToSender);
            Canvas.SetLeft(_adorner, adjustedPosition.X);
            Canvas.SetTop(_adorner, adjustedPosition.Y);

            // set default cannot drop
            _adorner.AdornerDropState = SiEDropState.CannotDrop;

            // collection holding current found targets
            List<SiIDragDropTarget> newDragTargets = new List<SiIDragDropTarget>();

            foreach (FrameworkElement controlTarget in _targetControls)
            {
                if (controlTarget != null)
                {
                    // get a rectangle in which our target control is occupying
                    GeneralTransform gt = controlTarget.TransformToVisual(_adornerLayer);
                    // Bounds are taken in canvas coordinates from the render size, so transformed
                    // targets are hit-tested where they appear.
                    Rect r = gt.TransformBounds(new Rect(0, 0, controlTarget.RenderSize.Width, controlTarget.RenderSize.Height));

                    // if mouse is in the rect - that means it hovers over this control
                    if (r.Contains(e.GetPosition(_adornerLayer)))
                    {
                        // a target is found
                        // if we don't already have this target - calle OnDragEnter
                        SiIDragDropTarget newTarget = controlTarget as SiIDragDropTarget;
                        // The list starts empty on each move, so this only filters duplicates in
                        // one pass; OnDragEnter runs on every move over a target.
                        if (!newDragTargets.Contains(newTarget))
                        {
                            newTarget.OnDragEnter();
                            newDragTargets.Add(controlTarget as SiIDragDropTarget);
                        }

                        // and if we have a valid DragData data and if the target hovers over is a correct
                        // target for drop - allow drop
                        if (_dragData != null && ((SiIDragDropTarget)controlTarget).CanDrop(_dragData))
                        {
                            _adorner.AdornerDropState = SiEDropState.CanDrop;
                            _dragTarget = controlTarget;
                        }
                    }
                }
            }

            // now on all the current targets we want to call OnDragLeave
            foreach (SiIDragDropTarget currentTarget in _currentDragTargets)
            {
                // Only targets the pointer has left get OnDragLeave.
                if (!newDragTargets.Contains(currentTarget))
                {
                    currentTarget.OnDragLeave();
                }
            }

            // assign our current found targets
            _currentDragTargets = newDragTargets;

            // choose the cursor to be displayed
            _adorner.Cursor =
                (_adorner.AdornerDropState == SiEDropState.CanDrop)
                    ? Cursors.Hand
                    : Cursors.No;
        }

        // we dropping dragged elemnt to drop target
        void _adorner_MouseUp(object sender, MouseEventArgs e)
        {
            // first on all the current targets call OnDragLeave
            // we are leaving the control
            foreach (SiIDragDropTarget currentTarget in _currentDragTargets)
            {
                currentTarget.OnDragLeave();
            }

            // and then clear targets collection
            _currentDragTargets.Clear();

            if (_adorner == null)
                return;

            // we are dropping either because we if there is a target found or cannot drop
            // and we want our adorner in both cases to be animated
            // so lets do it

            switch (_adorner.AdornerDropState)
            {
                case SiEDropState.CanDrop:
                    try
                    {
                        // get position of mouse in respect to drop target
                        Vector p = Point.Subtract(
                            e.GetPosition(_adorner),
                            e.GetPosition((FrameworkElement)_dragTarget));              
                   
                        // get predefined storyboard for animation
                        Storyboard storyboard =
                            _adorner.Resources[dictDropStateStoryboards[SiEDropState.CanDrop]] as Storyboard;

                        if (storyboard != null)
                        {
                            if (storyboard.Children.Count >= 2)
                            {
                                DoubleAnimation targetLeft = storyboard.Children[0] as DoubleAnimation;
                                if (targetLeft != null)
                                    targetLeft.To = p.X;

                                DoubleAnimation targetTop = storyboard.Children[1] as DoubleAnimation;
                                if (targetTop != null)
                                    targetTop.To = p.Y;
                            }
                            // The canvas is cleared only when the animation ends, so the picture
                            // stays visible while it moves to the target.
                            storyboard.Completed += (object s, EventArgs args) =>
                            {
                                CleanupAdornerLayer();
                            };
                            storyboard.Begin(_adorner);
                        }
                        else
                        {
                            CleanupAdornerLayer();
                        }

                        // a drop is completed - raise an event
                        if (ItemDropped != null)
                        {
                            // Raised right after the animation starts and before cleanup; the
                            // sender is the adorner, not the drag source.
                            ItemDropped(_adorner, new LanreLixDragDropEventArgs(_dragData, _dragSource, _dragTarget));
                        }
                        
                    }
                    catch (Exception)
                    {
                    }
                    break;

                // Covers CannotDrop, so every drop the targets did not accept animates back.
                default:
                    try
                    {
                        // get predefined storyboard for animation
                        Storyboard storyboard =
                            _adorner.Resources[dictDropStateStoryboards[SiEDropState.CannotDrop]] as Storyboard;
                       
                        if (storyboard != null)
                        {
                            // position of adorner relative to the root
                            // we project the liftoff position to the Root
                            Vector p =
                                Point.Subtract(_initialMousePosition,
                                e.GetPosition(topWindow));

                            if (storyboard.Children.Count >= 2)
                            {
                                DoubleAnimation targetLeft = storyboard.Children[0] as DoubleAnimation;
                                if (targetLeft != null)
                                    targetLeft.To = p.X;

                                DoubleAnimation targetTop = storyboard.Children[1] as DoubleAnimation;
                                if (targetTop != null)
                                    targetTop.To = p.Y;
                            }
                            storyboard.Completed += (object s, EventArgs args) =>
                            {
                                CleanupAdornerLayer();
                            };
                            
                            storyboard.Begin(_adorner);
                        }
                        else
                        {
                            CleanupAdornerLayer();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    break;
            }

            // destroy the adorner
            if (_adorner != null)
            {
                _adorner.ReleaseMouseCapture();
                _adorner = null;
            }

            // stop dragging
            _dragData = null;
            _mouseCaptured = false;
            
            // Unhooked so the next drag adds these handlers only once; the canvas is set whenever
            // they were hooked.
            _adornerLayer.PreviewMouseMove -= _adorner_MouseMove;
            _adornerLayer.PreviewMouseUp -= _adorner_MouseUp;

        }

        // stop draging
        void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // stop dragging
            _dragData = null;
            _mouseCaptured = false;

            if (_adorner != null)
            {
                _adorner.ReleaseMouseCapture();
            }
      }

        /// <summary>
        /// Clearing removes every child of the canvas, not only the adorner.
        /// </summary>
        private void CleanupAdornerLayer()
        {
            _adornerLayer.Children.Clear();
            _adornerLayer.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// The walk starts at the given visual itself; it returns null when no ancestor matches or
        /// when the match is not a FrameworkElement.
        /// </summary>
        static public FrameworkElement FindAncestor(Type ancestorType, Visual visual)
        {
            while (visual != null && !ancestorType.IsInstanceOfType(visual))
            {
                visual = VisualTreeHelper.GetParent(visual) as Visual;
            }

            return (visual as FrameworkElement);
        }

    }
}
