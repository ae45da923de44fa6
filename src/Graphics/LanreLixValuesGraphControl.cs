/*
 * Renders a list of doubles through a pluggable drawer, by default the shared
 * LanreLixVectorDrawer.DefaultDrawer. Assigning Values, MaxValues or Drawer invalidates the
 * visual, and OnRender hands the list, MaxValues and the render rectangle to the drawer. A change
 * to Values also recomputes the read-only LastValue from the list's final element. A null assigned
 * to Values is coerced to a per-control empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo.Graphics
{
    public class LanreLixValuesGraphControl : Control
    {
        #region Values DependencyProperty
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(List<double>), typeof(LanreLixValuesGraphControl), new FrameworkPropertyMetadata(null, ValuesPropertyChanged, ValuesCoerceValueCallback));

        /// <summary>
        /// Created on the first null assignment and reused for later ones, so each control keeps
        /// one empty default list.
        /// </summary>
        private IList<double> _defaultList;

        public List<double> Values
        {
            get { return (List<double>)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        private static Object ValuesCoerceValueCallback(DependencyObject sender, object value)
        {
            // A non-null list is taken as it is; only null is replaced.
            if (value != null) return value;

            LanreLixValuesGraphControl gc = (LanreLixValuesGraphControl)sender;
            // The default is a List<double>, as the getter and ValuesPropertyChanged cast to it.
            if (gc._defaultList == null) gc._defaultList = new List<double>();
            return gc._defaultList;
        }

        private static void ValuesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LanreLixValuesGraphControl)sender).OnValuesChanged((List<double>)args.OldValue, (List<double>)args.NewValue);
        }

        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnValuesChanged();
        }

        protected virtual void OnValuesChanged(List<double> oldValue, List<double> newValue)
        {
            // The old list loses the collection-change handler and the new one gains it. In-place
            // changes to a list that raises CollectionChanged therefore refresh LastValue and the
            // drawing, while other lists are picked up only when Values is reassigned.
            INotifyCollectionChanged coll = oldValue as INotifyCollectionChanged;
            if (coll != null) coll.CollectionChanged -= Values_CollectionChanged;

            coll = newValue as INotifyCollectionChanged;
            if (coll != null) coll.CollectionChanged += Values_CollectionChanged;

            OnValuesChanged();
        }

        private void OnValuesChanged()
        {
            // Example: Values [3, 5, 2] gives LastValue 2, and a null or empty list gives 0.
            List<double> values = Values;
            if (values != null && values.Count > 0)
                LastValue = values[values.Count - 1];
            else
                LastValue = 0;

            InvalidateVisual();
        }
        #endregion


        #region LastValue Property
        /// <summary>
        /// The key stays private, so only this control can set LastValue; AffectsRender redraws the
        /// control when it changes.
        /// </summary>
        private static readonly DependencyPropertyKey LastValuePropertyKey = DependencyProperty.RegisterReadOnly("LastValue", typeof(double), typeof(LanreLixValuesGraphControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty LastValueProperty = LastValuePropertyKey.DependencyProperty;

        public double LastValue
        {
            get { return (double)GetValue(LastValuePropertyKey.DependencyProperty); }
            private set { SetValue(LastValuePropertyKey, value); }
        }
        #endregion

        #region MaxValues Property
        /// <summary>
        /// Defaults to 30. LanreLixVectorDrawer divides the width by this count to space points, so
        /// it sets how many values fit across.
        /// </summary>
        public static readonly DependencyProperty MaxValuesProperty = DependencyProperty.Register("MaxValues", typeof(int), typeof(LanreLixValuesGraphControl), new FrameworkPropertyMetadata(30, MaxValuesPropertyChanged));

        public int MaxValues
        {
            get { return (int)GetValue(MaxValuesProperty); }
            set { SetValue(MaxValuesProperty, value); }
        }

        private static void MaxValuesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LanreLixValuesGraphControl)sender).OnMaxValuesChanged((int)args.OldValue, (int)args.NewValue);
        }

        protected virtual void OnMaxValuesChanged(int oldValue, int newValue)
        {
            InvalidateVisual();
        }
        #endregion

        #region Drawer

        /// <summary>
        /// The default drawer is one shared instance, so every control that keeps the default draws
        /// through the same object.
        /// </summary>
        public static readonly DependencyProperty DrawerProperty = DependencyProperty.Register("Drawer", typeof(SiIValueListDrawer<double>), typeof(LanreLixValuesGraphControl),
                                                                                               new FrameworkPropertyMetadata(LanreLixVectorDrawer.DefaultDrawer, DrawerPropertyChanged));

        public SiIValueListDrawer<double> Drawer
        {
            get { return (SiIValueListDrawer<double>)GetValue(DrawerProperty); }
            set { SetValue(DrawerProperty, value); }
        }

        private static void DrawerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LanreLixValuesGraphControl)sender).OnDrawerChanged((SiIValueListDrawer<double>)args.OldValue, (SiIValueListDrawer<double>)args.NewValue);
        }

        protected virtual void OnDrawerChanged(SiIValueListDrawer<double> oldValue, SiIValueListDrawer<double> newValue)
        {
            InvalidateVisual();
        }
        #endregion

        #region CTOR

        static LanreLixValuesGraphControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixValuesGraphControl),
                new FrameworkPropertyMetadata(typeof(LanreLixValuesGraphControl)));
        }

        #endregion

        #region Drawing
        protected override void OnRender(DrawingContext drawingContext)
        {
           // With Drawer null nothing is drawn. The rectangle starts at the control's origin and
           // spans RenderSize.
           base.OnRender(drawingContext);
           // The drawer scales the values itself, so no fixed range is handed on.
           Drawer?.DrawList(drawingContext, new Rect(RenderSize), Values, MaxValues, double.NaN, double.NaN);
        }
        #endregion
    }
}
