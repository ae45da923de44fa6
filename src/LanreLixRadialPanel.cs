/*
 * Arranges children on a circle around the middle of the panel. The base class turns each child's
 * index into an angle through the abstract GetChildAngleAt, rotates a point one radius to the
 * right of the centre by that angle, and centres the child on the result. Make runs this same loop
 * for both measure and arrange. Only children that are not collapsed take part, kept in a cached
 * list that is rebuilt after the visual children change. The derived panel spreads its children
 * evenly over a sweep that starts at a fixed angle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo
{
	public abstract class LanreLixRadialPanelBase : Panel
	{
		#region Design

		/// <summary>
		/// Static, so one lazily built red dashed pen is shared by every instance and by any
		/// subclass that does not override DesignHelpPen.
		/// </summary>
		private static Pen designHelpPen;

		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);

			if(DesignerProperties.GetIsInDesignMode(this))
				OnRenderDesignElements(dc);
		}

		/// <summary>
		/// Gets or sets the Pen used for rendering the helper elements in the designer.
		/// </summary>
		public virtual Pen DesignHelpPen
		{
			get
			{
				if(designHelpPen == null)
				{
					designHelpPen = new Pen(Brushes.Red, 1);
					designHelpPen.DashStyle = new DashStyle(new[] { 4.0, 3.0 }, 2);
				}

				return designHelpPen;
			} 
		}

		/// <summary>
		/// When implemented in derived classes, renders elements used as an aid while designing.
		/// </summary>
		/// <param name="dc">The DrawingContext object to draw to.</param>
		protected virtual void OnRenderDesignElements(DrawingContext dc)
		{
		}

		#endregion

		protected abstract double GetChildAngleAt(int index);

		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{
			// Only marks the cached RadialChildren list as stale; the list is rebuilt on its next
			// access.
			elementsDirty = true;
			base.OnVisualChildrenChanged(visualAdded, visualRemoved);
		}

		protected IList<UIElement> RadialChildren
		{
			get
			{
				if(elementsDirty)
				{
					if(elements == null)
						elements = new List<UIElement>();
					else
						elements.Clear();

					foreach(UIElement child in Children)
					{
						if(IsChildForRadial(child))
							elements.Add(child);
					}

					elementsDirty = false;
				}

				return elements;
			}
		}

		protected virtual bool IsChildForRadial(UIElement child)
		{
			return child.Visibility != Visibility.Collapsed;
		}

		public Point CenterPoint { get; private set; }

		protected double Radius
		{
			get { return radius; }
			set
			{
				if(radius != value)
				{
					radius = value;
					InvalidateMeasure();
				}
			}
		}

		private double radius = 100;
		private bool elementsDirty = true;
		private List<UIElement> elements;
		private static readonly Size positiveInfinitySize = new Size(double.PositiveInfinity, double.PositiveInfinity);

		protected override Size MeasureOverride(Size availableSize)
		{
			// With no radial children the panel takes all offered space, using 0 for any unbounded
			// dimension.
			return RadialChildren.Count == 0
				? new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width, double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height)
				: Make(availableSize, true);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			return Make(finalSize, false);
		}

		private Size Make(Size size, bool measure)
		{
			double x = size.Width / 2, y = size.Height / 2;
			// RotateTransform angles are in degrees, and with y pointing down a positive angle
			// turns clockwise, so an angle of 90 puts a child directly below the centre.
			var transform = new RotateTransform(0, x, y);
			var initial = new Point(x + radius, y);

			var r = new Rect();
			IList<UIElement> children = RadialChildren;
			for(int i = 0, count = children.Count; i < count; i++)
			{
				UIElement child = children[i];
				transform.Angle = GetChildAngleAt(i);
				Point p = transform.Transform(initial);

				if(measure)
					child.Measure(positiveInfinitySize);

				Size desiredSize = child.DesiredSize;

				var childRect = new Rect(new Point(p.X - desiredSize.Width / 2, p.Y - desiredSize.Height / 2), desiredSize);

				if(measure)
				{
					// Measure collects the bounding box of all child rectangles, while arrange
					// places each child in its rectangle.
					r.Union(childRect);
				}
				else
				{
					child.Arrange(childRect);
				}
			}

			if(measure)
			{
				double left = x - r.X, top = y - r.Y;
				// Doubling the larger extent on each side keeps the centre in the middle of the
				// reported size. Example: centre x 100 and a box starting at x 40 with width 140
				// give left 60 and right 80, so the width is 160.
				return new Size(Math.Max(left, r.Width - left) * 2, Math.Max(top, r.Height - top) * 2);
			}

			// Set only during arrange, so it is the centre used by the last arrange, and it is the
			// point the design circle is drawn around.
			CenterPoint = new Point(x, y);

			return size;
		}
	}

	public class LanreLixRadialPanel : LanreLixRadialPanelBase
	{
		/// <summary>
		/// Enables designer specific rendering for this panel.
		/// </summary>
		/// <param name="dc">The DrawingContext object to draw to.</param>
		protected override void OnRenderDesignElements(DrawingContext dc)
		{
			base.OnRenderDesignElements(dc);
			
			dc.DrawEllipse(null, DesignHelpPen, CenterPoint, 100, 100);
		}

		protected double SweepAngle
		{
			get { return sweepAngle; }
			set
			{
				if(sweepAngle != value)
				{
					sweepAngle = value;
					InvalidateMeasure();
				}
			}
		}

		protected double StartAngle
		{
			get { return startAngle; }
			set
			{
				if(startAngle != value)
				{
					startAngle = value;
					InvalidateMeasure();
				}
			}
		}

		private double sweepAngle = 360;
		private double startAngle = 90;

		protected override double GetChildAngleAt(int index)
		{
			// Example: four children with the defaults of 90 and 360 get angles of 90, 180, 270
			// and 360 degrees. The method is only called for indices of existing radial children,
			// so the count is never zero here.
			return startAngle + sweepAngle / RadialChildren.Count * index;
		}
	}
}
