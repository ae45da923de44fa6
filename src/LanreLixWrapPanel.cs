namespace FenraNo
{
	using System;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// LanreLixWrapPanel は整列の方向を指定できる WrapPanel です。
	/// </summary>
	/// <UICulture Language="en-US">
	/// <para>Dependency Properties</para>
	/// <table border="1" style="background-color:White" width="100%">
	/// 	<thead>
	/// 		<tr>
	/// 			<th scope="col" width="21%">Name</th>
	/// 			<th scope="col" width="24%">Description</th>
	/// 		</tr>
	/// 	</thead>
	/// 	<tbody>
	/// 		<tr>
	/// 			<td><see cref="DirectionProperty" /></td>
	/// 			<td>整列の方向を指定します。</td>
	/// 		</tr>
	/// 	</tbody>
	/// </table>
	/// <para><b>■ FenraNo classes</b></para>
	/// <para>LanreLixNavigationPanel</para>
	/// <para>LanreLixAutoSelectTextBox</para>
	/// <para>LanreLixWrapPanel</para>
	/// <para>LanreLixSlider</para>
	/// <para>LanreLixRangeSlider</para>
	/// <para>LanreLixProgressBar</para>
	/// <para>LanreLixTabControl</para>
	/// <para>LanreLixTabItem</para>
	/// <para>LanreLixDialog</para>
	/// <para>LanreLixMessageBox</para>
	/// <para>LanreLixContentCommandDialog</para>
	/// <para>LanreLixContextMenu</para>
	/// <para>LanreLixContextMenuService</para>
	/// <para>LanreLixToolTip</para>
	/// <para>LanreLixToolTipService</para>
	/// <para>SiCHTMLLabel</para>
	/// <para>LanreLixLabel</para>
	/// <para>LanreLixPopup</para>
	/// <para>LanreLixImageButton</para>
	/// <para>LanreLixRepeatButton</para>
	/// <para>LanreLixDropDownButton</para>
	/// <para>LanreLixFileDownloadButton</para>
	/// <para>LanreLixFilePicker</para>
	/// <para>LanreLixNumericPicker</para>
	/// <para>LanreLixColorPicker</para>
	/// <para>LanreLixColorPanel</para>
	/// <para>LanreLixDataDialog</para>
	/// <para>LanreLixEditTextPanel</para>
	/// <para>LanreLixImageSet</para>
	/// <para>LanreLixTileImage</para>
	/// <para>LanreLixImage</para>
	/// <para>LanreLixRubyText</para>
	/// <para>LanreLixMediaVolumeSlider</para>
	/// <para>LanreLixMediaElement</para>
	/// <para>LanreLixMediaPositionBar</para>
	/// <para>LanreLixMediaInfomation</para>
	/// <para>LanreLixMediaLabel</para>
	/// <para>LanreLixMediaPlayer</para>
	/// <para>LanreLixColorPickerButton</para>
	/// <para>LanreLixIconBrushButton</para>
	/// <para>LanreLixFigureInputPanel</para>
	/// <para>LanreLixFigureDesigner</para>
	/// <para>LanreLixDragablePanel</para>
	/// <para>LanreLixWindow</para>
	/// <para>LanreLixPrintingDialog</para>
	/// <para>LanreLixParallelConnectionLanguage</para>
	/// <para>LanreLixConnectionLanguage</para>
	/// <para>LanreLixDummyEmbeddedDatabase</para>
	/// <para>LanreLixEmbeddedDatabase</para>
	/// </UICulture>
	/// <UICulture Language="ja-JP">
	/// <para>　</para>
	/// <para><b>■ 依存関係プロパティ</b></para>
	/// <table border="1" style="background-color:White" width="100%">
	/// 	<thead>
	/// 		<tr>
	/// 			<th scope="col" width="21%">名前</th>
	/// 			<th scope="col" width="24%">説明</th>
	/// 		</tr>
	/// 	</thead>
	/// 	<tbody>
	/// 		<tr>
	/// 			<td><see cref="DirectionProperty" /></td>
	/// 			<td>整列の方向を指定します。</td>
	/// 		</tr>
	/// 	</tbody>
	/// </table>
	/// <para>　</para>
	/// <para><b>■ ライブラリに含まれる API</b></para>
	/// <para>■ パネル</para>
	/// <para>LanreLixNavigationPanel</para>
	/// <para>LanreLixWrapPanel</para>
	/// <para>■ コントロール</para>
	/// <para>LanreLixAutoSelectTextBox</para>
	/// <para>LanreLixSlider</para>
	/// <para>LanreLixRangeSlider</para>
	/// <para>LanreLixProgressBar</para>
	/// <para>LanreLixTabControl</para>
	/// <para>LanreLixTabItem</para>
	/// <para>LanreLixDialog</para>
	/// <para>LanreLixMessageBox</para>
	/// <para>LanreLixContentCommandDialog</para>
	/// <para>LanreLixContextMenu</para>
	/// <para>LanreLixContextMenuService</para>
	/// <para>LanreLixToolTip</para>
	/// <para>LanreLixToolTipService</para>
	/// <para>SiCHTMLLabel</para>
	/// <para>LanreLixLabel</para>
	/// <para>LanreLixPopup</para>
	/// <para>LanreLixImageButton</para>
	/// <para>LanreLixRepeatButton</para>
	/// <para>LanreLixDropDownButton</para>
	/// <para>LanreLixFileDownloadButton</para>
	/// <para>LanreLixFilePicker</para>
	/// <para>LanreLixNumericPicker</para>
	/// <para>LanreLixColorPicker</para>
	/// <para>■ Windows サンプル</para>
	/// <para>LanreLixColorPanel</para>
	/// <para>LanreLixDataDialog</para>
	/// <para>LanreLixEditTextPanel</para>
	/// <para>■ イメージ</para>
	/// <para>LanreLixImageSet</para>
	/// <para>LanreLixTileImage</para>
	/// <para>LanreLixImage</para>
	/// <para>LanreLixRubyText</para>
	/// <para>■ メディア</para>
	/// <para>LanreLixMediaVolumeSlider</para>
	/// <para>LanreLixMediaElement</para>
	/// <para>LanreLixMediaPositionBar</para>
	/// <para>LanreLixMediaInfomation</para>
	/// <para>LanreLixMediaLabel</para>
	/// <para>LanreLixMediaPlayer</para>
	/// <para>■ デザイン</para>
	/// <para>LanreLixColorPickerButton</para>
	/// <para>LanreLixIconBrushButton</para>
	/// <para>LanreLixFigureInputPanel</para>
	/// <para>LanreLixFigureDesigner</para>
	/// <para>■ その他</para>
	/// <para>LanreLixDragablePanel</para>
	/// <para>LanreLixWindow</para>
	/// <para>LanreLixPrintingDialog</para>
	/// <para>LanreLixParallelConnectionLanguage</para>
	/// <para>LanreLixConnectionLanguage</para>
	/// <para>LanreLixDummyEmbeddedDatabase</para>
	/// <para>LanreLixEmbeddedDatabase</para>
	/// </UICulture>
	public class LanreLixWrapPanel : WrapPanel
	{
		/// <summary>
		/// 整列の方向を指定します。
		/// </summary>
		public static readonly DependencyProperty DirectionProperty
			= DependencyProperty.Register(
				"WrapDirection", typeof(SiERectPosition), typeof(LanreLixWrapPanel),
				new FrameworkPropertyMetadata(SiERectPosition.TopLeft));

		/// <summary>
		/// 整列の方向を指定、または取得します。
		/// </summary>
		public SiERectPosition WrapDirection
		{
			get { return (SiERectPosition)GetValue(DirectionProperty); }
			set { SetValue(DirectionProperty, value); }
		}

		/// <summary>
		/// U is the size along a line and V is the size across lines. For example, 100x20 gives
		/// U=100, V=20 when Horizontal and U=20, V=100 when Vertical.
		/// </summary>
		private struct UVSize
		{
			internal UVSize(Orientation orientation, double width, double height)
			{
				// Struct fields must all be set before the property setters can be used.
				U = V = 0.0;
				_orientation = orientation;
				Width = width;
				Height = height;
			}

			internal UVSize(Orientation orientation)
			{
				// Width and Height are left at 0, which serves as an empty line size.
				U = V = 0.0;
				_orientation = orientation;
			}

			internal double U;
			internal double V;
			private Orientation _orientation;

			internal double Width
			{
				get { return (this._orientation == Orientation.Horizontal ? this.U : this.V); }
				set
				{
					if (this._orientation == Orientation.Horizontal)
					{
						this.U = value;
					}
					else
					{
						this.V = value;
					}
				}
			}

			internal double Height
			{
				get { return (this._orientation == Orientation.Horizontal ? this.V : this.U); }
				set
				{
					if (this._orientation == Orientation.Horizontal)
					{
						this.V = value;
					}
					else
					{
						this.U = value;
					}
				}
			}
		}

		/// <summary>
		/// This places the children in [start, end) on one line at offset v, each with thickness
		/// lineV. u advances by the slot size. The offsets count from the corner that WrapDirection
		/// names, e.g. with BottomRight the first child sits in the bottom right corner of finalSize.
		/// </summary>
		private void ArrangeLine(Size finalSize, double v, double lineV, int start, int end, bool useItemU, double itemU)
		{
			double u = 0;
			bool isHorizontal = (this.Orientation == Orientation.Horizontal);
			SiERectPosition direction = WrapDirection;

			UIElementCollection children = this.InternalChildren;
			for (int i = start; i < end; i++)
			{
				UIElement child = children[i];
				if (child != null)
				{
					UVSize sz = new UVSize(this.Orientation, child.DesiredSize.Width, child.DesiredSize.Height);
					// When ItemWidth or ItemHeight is set along the line, every child gets that
					// fixed slot instead of its desired size.
					double layoutSlotU = useItemU ? itemU : sz.U;
					Rect slot = new Rect(isHorizontal ? u : v, isHorizontal ? v : u,
						isHorizontal ? layoutSlotU : lineV, isHorizontal ? lineV : layoutSlotU);
					if (direction == SiERectPosition.TopRight || direction == SiERectPosition.BottomRight)
						slot.X = finalSize.Width - slot.Right;
					if (direction == SiERectPosition.BottomLeft || direction == SiERectPosition.BottomRight)
						slot.Y = finalSize.Height - slot.Bottom;
					child.Arrange(slot);
					u += layoutSlotU;
				}
			}
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// TopLeft keeps the standard WrapPanel layout.
			if (WrapDirection == SiERectPosition.TopLeft) return base.ArrangeOverride(finalSize);
			int firstInLine = 0;
			double itemWidth = ItemWidth;
			double itemHeight = ItemHeight;
			double accumulatedV = 0;
			// A NaN ItemWidth or ItemHeight means it is unset, and each child's desired size is
			// used instead.
			double itemU = (this.Orientation == Orientation.Horizontal ? itemWidth : itemHeight);
			UVSize lineSize = new UVSize(this.Orientation);
			UVSize uvFinalSize = new UVSize(this.Orientation, finalSize.Width, finalSize.Height);
			bool itemWidthSet = !Double.IsNaN(itemWidth);
			bool itemHeightSet = !Double.IsNaN(itemHeight);
			bool useItemU = (this.Orientation == Orientation.Horizontal ? itemWidthSet : itemHeightSet);

			UIElementCollection children = this.InternalChildren;
			for (int i = 0, count = children.Count; i < count; i++)
			{
				UIElement child = children[i];
				if (child != null) {
					// Compute the child's maximum size.
					UVSize childMaximumSize = new UVSize(this.Orientation,
						itemWidthSet ? itemWidth : child.DesiredSize.Width,
						itemHeightSet ? itemHeight : child.DesiredSize.Height);

					// See if the child fits in the current line.  If it doesn't fit, advance to the
					// next line.
					if (lineSize.U + childMaximumSize.U > uvFinalSize.U) {
						// Advance to the next line.
						this.ArrangeLine(finalSize, accumulatedV, lineSize.V, firstInLine, i, useItemU, itemU);
						// The full line is placed before this child starts a new one.
						accumulatedV += lineSize.V;
						lineSize = childMaximumSize;

						// If the child can't fit on a line by itself, arrange it and advance to next line.
						if (childMaximumSize.U > uvFinalSize.U) {
							// The ++i takes up this oversized child on its own line. The loop's
							// i++ then moves to the next child.
							this.ArrangeLine(finalSize, accumulatedV, childMaximumSize.V, i, ++i, useItemU, itemU);
							accumulatedV += childMaximumSize.V;
							lineSize = new UVSize(this.Orientation);
						}
						// After the oversized case, i already points past the child, so the next
						// line starts after it.
						firstInLine = i;
					}
					else {
						// Otherwise, just keep adding to the current line.
						lineSize.U += childMaximumSize.U;
						// A line is as thick as its thickest child.
						lineSize.V = Math.Max(childMaximumSize.V, lineSize.V);
					}
				}
			}
			// The last line is never closed inside the loop, so it is placed here.
			if (firstInLine < children.Count) {
				this.ArrangeLine(finalSize, accumulatedV, lineSize.V, firstInLine, children.Count, useItemU, itemU);
			}
			// The panel always claims the full final size, whatever its lines use.
			return finalSize;
		}
	}
}
