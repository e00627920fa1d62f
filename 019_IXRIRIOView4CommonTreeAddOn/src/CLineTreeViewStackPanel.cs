/*
 * A stack panel that draws tree connector lines. During arrange it records each child's rectangle,
 * and at render time it uses those rectangles to draw a light-grey vertical line at x 9. The line
 * runs from the top down to the header middle of the last child, and a horizontal stub from x 9 to
 * x 19 is drawn at each child's header middle. Nothing is drawn until an arrange pass has filled
 * the rectangles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.View4.CommonTreeAddOn
{
	public class CLineTreeViewStackPanel : StackPanel
	{
		private const double ADD_Y_OFFSET = 2;
		private const double X_OFFSET_LEFT = 9;
		private const double X_OFFSET_RIGHT = 19;

		private Rect[]? m_itemRects;

		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);
			var pen = new Pen(Brushes.LightGray, 1.0);
			pen.Freeze();

			if (m_itemRects == null || m_itemRects.Length == 0)
				return;

			double dMiddleOfHeader = getMiddleOfHeader(m_itemRects.Length - 1) + ADD_Y_OFFSET;
			dc.PushGuidelineSet(new GuidelineSet(new double[] { 0, dMiddleOfHeader }, new double[] { X_OFFSET_LEFT }));
			// The half-pixel shift puts a 1-pixel line on pixel centres, and the guideline set
			// snaps it to that position, so it renders sharp.
			dc.DrawLine(pen, new Point(X_OFFSET_LEFT + 0.5, 0), new Point(X_OFFSET_LEFT + 0.5, dMiddleOfHeader + 0.5));

			int nIndex = 0;
			foreach (var itemRect in m_itemRects)
			{
				dMiddleOfHeader = getMiddleOfHeader(nIndex) + ADD_Y_OFFSET;
				dc.DrawLine(pen, new Point(X_OFFSET_LEFT + 0.5, dMiddleOfHeader + 0.5), new Point(X_OFFSET_RIGHT + 0.5, dMiddleOfHeader + 0.5));
				nIndex++;
			}
			dc.Pop();
		}

		private double getMiddleOfHeader(int a_nIndex)
		{
			Rect r = m_itemRects![a_nIndex];
			// By default this is the middle of the whole child rectangle.
			double d = r.Top + r.Height / 2;
			var visualItem = VisualTreeHelper.GetChild(this.Children[a_nIndex] as TreeViewItem, 0);
			if (visualItem is Grid visual)
			{
				var rows = visual.RowDefinitions;
				// A two-row template grid uses the middle of row 0 instead. With Top 40, Height
				// 120 and a row 0 height of 20, this gives 50 rather than 100, so the stub lines
				// up with the header and not with the expanded children.
				if (rows.Count == 2)
				{
					d = r.Top + rows[0].ActualHeight / 2;
				}
			}
			// Rounded to a whole pixel so the line positions stay stable.
			return Math.Round(d);
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			UIElementCollection children = this.Children;
			Rect arrangeRect = new Rect(arrangeSize);
			// Holds the previous child's extent, which moves the rectangle before the current
			// child's size replaces it. Heights 20 and 30 place the children at Y 0 and Y 20.
			double val1_1 = 0.0;
			m_itemRects = new Rect[children.Count];
			for (int index = 0; index < children.Count; ++index)
			{
				UIElement element = children[index];
				if (element != null)
				{
					if (this.Orientation == Orientation.Horizontal)
					{
						arrangeRect.X += val1_1;
						val1_1 = element.DesiredSize.Width;
						arrangeRect.Width = val1_1;
						arrangeRect.Height = Math.Max(arrangeSize.Height, element.DesiredSize.Height);
					}
					else
					{
						arrangeRect.Y += val1_1;
						val1_1 = element.DesiredSize.Height;
						arrangeRect.Height = val1_1;
						arrangeRect.Width = Math.Max(arrangeSize.Width, element.DesiredSize.Width);
					}
					element.Arrange(arrangeRect);
					// Null children leave a default empty rectangle at their index.
					m_itemRects[index] = arrangeRect;
				}
			}
			// Always claims the full offered size, whatever the children's total.
			return arrangeSize;
		}
	}
}
