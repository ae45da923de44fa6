/*
 * Places every child around one anchor point rather than in a flow. The point is an edge or the
 * middle of the arranged size, chosen by HorizontalAnchor and VerticalAnchor, plus the CenterPoint
 * offset. ArrangeOverride computes it through GetCenterPoint, publishes it as ActualCenterPoint,
 * and places each child at its desired size. The child's own alignments decide which side of the
 * child touches the point. Changes to the three panel properties or to a child's alignments only
 * invalidate arrange, since measuring does not depend on them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo
{
	public class LanreLixCenterPanel : Panel
	{
		private static readonly DependencyProperty CenterPointProperty = DependencyProperty.Register(
			"CenterPoint", typeof(Point), typeof(LanreLixCenterPanel), new FrameworkPropertyMetadata(
			default(Point),
			new PropertyChangedCallback(CenterPanelPropertyChanged)));

		private static readonly DependencyProperty HorizontalAnchorProperty = DependencyProperty.Register(
			"HorizontalAnchor", typeof(HorizontalAlignment), typeof(LanreLixCenterPanel), new FrameworkPropertyMetadata(
			HorizontalAlignment.Center,
			new PropertyChangedCallback(CenterPanelPropertyChanged)));

		private static readonly DependencyProperty VerticalAnchorProperty = DependencyProperty.Register(
			"VerticalAnchor", typeof(VerticalAlignment), typeof(LanreLixCenterPanel), new FrameworkPropertyMetadata(
			VerticalAlignment.Center,
			new PropertyChangedCallback(CenterPanelPropertyChanged)));

		[Category("Layout"), Description("Relative Verschiebung vom im *Anchor eingestellten Parameter.")]
		public Point CenterPoint
		{
			get { return (Point)GetValue(CenterPointProperty); }
			set { SetValue(CenterPointProperty, value); }
		}

		[Category("Layout"), Description("Horizontale Basis für CenterPoint. Center und Stretch haben die selbe Wirkung.")]
		public HorizontalAlignment HorizontalAnchor
		{
			get { return (HorizontalAlignment)GetValue(HorizontalAnchorProperty); }
			set { SetValue(HorizontalAnchorProperty, value); }
		}

		[Category("Layout"), Description("Vertikale Basis für CenterPoint. Center und Stretch haben die selbe Wirkung.")]
		public VerticalAlignment VerticalAnchor
		{
			get { return (VerticalAlignment)GetValue(VerticalAnchorProperty); }
			set { SetValue(VerticalAnchorProperty, value); }
		}

		/// <summary>
		/// Read-only to callers and written only by ArrangeOverride, so it holds the point computed
		/// by the last arrange and keeps its default of (0,0) until the first one.
		/// </summary>
		private static readonly DependencyPropertyKey ActualCenterPointPropertyKey = DependencyProperty.RegisterReadOnly(
			"ActualCenterPoint", typeof(Point), typeof(LanreLixCenterPanel),
			new PropertyMetadata(default(Point)));

		public static readonly DependencyProperty ActualCenterPointProperty = ActualCenterPointPropertyKey.DependencyProperty;

		public Point ActualCenterPoint
		{
			get { return (Point)GetValue(ActualCenterPointPropertyKey.DependencyProperty); }
			private set { SetValue(ActualCenterPointPropertyKey, value); }
		}

		private static void CenterPanelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			// Only arrange is invalidated, because the anchors and offset change where children go
			// but not the size MeasureOverride reports.
			var panel = sender as LanreLixCenterPanel;
			if(panel != null)
				panel.Invalidate(SiEInvalidateFlags.Arrange);
		}

		/// <summary>
		/// Created when the first FrameworkElement child is added in OnVisualChildrenChanged and
		/// then shared for all children; while it is still null, SetChildAligmentHooks returns
		/// without doing anything.
		/// </summary>
		private DependencyPropertyDescriptor horizontalAligmentDescriptor;
		private DependencyPropertyDescriptor verticalAligmentDescriptor;

		public LanreLixCenterPanel()
		{
			Loaded += OnPanelLoaded;
			Unloaded += OnPanelUnloaded;
		}

		private void OnPanelLoaded(object sender, RoutedEventArgs e)
		{
			SetChildAligmentHooks(true);
			// Alignment changes made while unloaded were not seen, so arrange again.
			Invalidate(SiEInvalidateFlags.Arrange);
		}

		private void OnPanelUnloaded(object sender, RoutedEventArgs e)
		{
			SetChildAligmentHooks(false);
		}

		private void SetChildAligmentHooks(bool hook)
		{
			if(horizontalAligmentDescriptor == null)
				return;

			foreach(UIElement child in InternalChildren)
			{
				var fe = child as FrameworkElement;
				if(fe == null)
					continue;

				// Removing before adding keeps a child from being subscribed twice when Loaded
				// fires again; with hook false only the removal runs.
				horizontalAligmentDescriptor.RemoveValueChanged(fe, OnChildAligmentChanged);
				verticalAligmentDescriptor.RemoveValueChanged(fe, OnChildAligmentChanged);
				if(hook)
				{
					horizontalAligmentDescriptor.AddValueChanged(fe, OnChildAligmentChanged);
					verticalAligmentDescriptor.AddValueChanged(fe, OnChildAligmentChanged);
				}
			}
		}

		/// <summary>
		/// The panel watches each child's HorizontalAlignment and VerticalAlignment, because those
		/// choose where the child sits relative to the anchor and a change has to trigger a new
		/// arrange. The hooks are dropped on Unloaded and set again on Loaded, so a discarded
		/// panel and its children can be collected.
		/// </summary>
		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{
			base.OnVisualChildrenChanged(visualAdded, visualRemoved);

			var fe = visualRemoved as FrameworkElement;
			if(fe != null)
			{
				horizontalAligmentDescriptor.RemoveValueChanged(fe, OnChildAligmentChanged);
				verticalAligmentDescriptor.RemoveValueChanged(fe, OnChildAligmentChanged);
			}

			fe = visualAdded as FrameworkElement;
			if(fe != null)
			{
				if(horizontalAligmentDescriptor == null)
				{
					horizontalAligmentDescriptor = DependencyPropertyDescriptor.FromProperty(HorizontalAlignmentProperty, typeof(FrameworkElement));
					verticalAligmentDescriptor = DependencyPropertyDescriptor.FromProperty(VerticalAlignmentProperty, typeof(FrameworkElement));
				}

				horizontalAligmentDescriptor.AddValueChanged(fe, OnChildAligmentChanged);
				verticalAligmentDescriptor.AddValueChanged(fe, OnChildAligmentChanged);
			}
		}

		private void OnChildAligmentChanged(object sender, EventArgs e)
		{
			Invalidate(SiEInvalidateFlags.Arrange);
		}

		/// <summary>
		/// Each flag bit is tested on its own, so a combined value triggers every matching
		/// invalidation, in the order measure, arrange, visual.
		/// </summary>
		protected virtual void Invalidate(SiEInvalidateFlags flags)
		{
			if((flags & SiEInvalidateFlags.Measure) != 0) InvalidateMeasure();
			if((flags & SiEInvalidateFlags.Arrange) != 0) InvalidateArrange();
			if((flags & SiEInvalidateFlags.Visual) != 0) InvalidateVisual();
		}

		protected override Size MeasureOverride(Size constraint)
		{
			return MeasureOverride(constraint, InternalChildren);
		}

		/// <summary>
		/// Each child is measured with unlimited space, so its DesiredSize is its natural size,
		/// which ArrangeOverride uses unchanged except for Stretch. The panel itself reports a
		/// desired size of zero, so its final size is whatever the parent arranges it to.
		/// </summary>
		protected Size MeasureOverride(Size constraint, IList children)
		{
			var infinite = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
			foreach(UIElement child in children)
			{
				if(child != null)
				{
					child.Measure(infinite);
				}
			}

			return new Size();
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			return ArrangeOverride(arrangeSize, InternalChildren);
		}

		protected Size ArrangeOverride(Size arrangeSize, IList children)
		{
			IList childrenListBase = children;
			int i = 0, count = childrenListBase.Count;
			var centerPoint = GetCenterPoint(arrangeSize);

			ActualCenterPoint = centerPoint;

			while(i < count)
			{
				var child = (UIElement)childrenListBase[i];

				if(child != null)
				{
					var desiredSize = child.DesiredSize;
					// By default the child is centred on the anchor, and Center keeps this. Left
					// and Top put the child's left or top edge on the point, and Right and Bottom
					// put its right or bottom edge there.
					var availableLocation = new Point(-desiredSize.Width / 2, -desiredSize.Height / 2);

					var fe = child as FrameworkElement;
					if(fe != null)
					{
						switch(fe.HorizontalAlignment)
						{
							case HorizontalAlignment.Left:
								availableLocation.X = 0;
								break;
							case HorizontalAlignment.Right:
								availableLocation.X = -desiredSize.Width;
								break;
							// Stretch widens the child to the panel's full width and centres that
							// width on the anchor, so the child reaches past the panel's edges
							// unless the point sits in the panel's middle.
							case HorizontalAlignment.Stretch:
								desiredSize.Width = arrangeSize.Width;
								availableLocation.X = -desiredSize.Width / 2;
								break;
						}

						switch(fe.VerticalAlignment)
						{
							case VerticalAlignment.Top:
								availableLocation.Y = 0;
								break;
							case VerticalAlignment.Bottom:
								availableLocation.Y = -desiredSize.Height;
								break;
							case VerticalAlignment.Stretch:
								desiredSize.Height = arrangeSize.Height;
								availableLocation.Y = -desiredSize.Height / 2;
								break;
						}
					}

					// Example: an arrange size of 200x100 with Center anchors and CenterPoint
					// (10,0) gives the point (110,50). A 40x20 child with Left/Top lands at
					// (110,50); with Center/Center it lands at (90,40).
					availableLocation.X += centerPoint.X;
					availableLocation.Y += centerPoint.Y;

					child.Arrange(new Rect(availableLocation, desiredSize));
				}

				i++;
			}

			return arrangeSize;
		}

		/// <summary>
		/// Uses RenderSize, the size from the last arrange, so before the first layout pass it
		/// computes with a zero size.
		/// </summary>
		public Point GetCenterPoint()
		{
			return GetCenterPoint(RenderSize);
		}

		public Point GetCenterPoint(Size windowSize)
		{
			// CenterPoint is an offset added to the anchor position. For Left and Top nothing is
			// added, so the offset counts from the top-left corner. Example: size 300x200 with
			// Right/Bottom anchors and CenterPoint (-20,-10) gives (280,190).
			var result = CenterPoint;

			switch(HorizontalAnchor)
			{
				case HorizontalAlignment.Center:
				case HorizontalAlignment.Stretch:
					result.X += windowSize.Width / 2;
					break;
				case HorizontalAlignment.Right:
					result.X += windowSize.Width;
					break;
			}

			switch(VerticalAnchor)
			{
				case VerticalAlignment.Center:
				case VerticalAlignment.Stretch:
					result.Y += windowSize.Height / 2;
					break;
				case VerticalAlignment.Bottom:
					result.Y += windowSize.Height;
					break;
			}

			return result;
		}
	}
}
