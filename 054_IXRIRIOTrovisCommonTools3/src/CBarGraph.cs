/*
 * Draws a horizontal bar gauge: a labelled linear scale, a bar from baseValue to Value kept inside
 * the min..max band, darker overflow segments beyond that band, red triangle markers, and name,
 * short name and unit texts around it. The dependency properties hold all inputs. ArrangeOverride
 * derives the plot rectangle m_graphRect from the final size, and OnRender then places every
 * element relative to that rectangle and the element's actual size. drawArrows overlays direction
 * chevrons on each bar segment. An exception thrown inside OnRender's try block is caught, and its
 * text is drawn in red instead of the gauge.
 */
using System;
using System.Windows.Media;
using System.Windows;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonTools3
{
    public class CBarGraph : FrameworkElement
    {
        /// <summary>
        /// Long label drawn at the top left and wrapped to the space left of the plot rectangle.
        /// </summary>
        public static readonly DependencyProperty nameProperty =
            DependencyProperty.Register("name", typeof(string), typeof(CBarGraph),
                new FrameworkPropertyMetadata("",
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty shortNameProperty =
            DependencyProperty.Register("shortName", typeof(string), typeof(CBarGraph),
                new FrameworkPropertyMetadata("",
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty unitProperty =
            DependencyProperty.Register("unit", typeof(string), typeof(CBarGraph),
                new FrameworkPropertyMetadata("",
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// When empty, axis labels use the format string returned by CScale.calculateScale.
        /// Otherwise the text is inserted into a "{0:...}" composite format and formatted through
        /// CAnsiCFormatProvider.
        /// </summary>
        public static readonly DependencyProperty formatStringProperty =
            DependencyProperty.Register("formatString", typeof(string), typeof(CBarGraph),
                new FrameworkPropertyMetadata("",
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Lower end of the allowed band. OnRender requires min &gt;= minBar, and any part of the
        /// bar below min is drawn as a darker overflow segment.
        /// </summary>
        public static readonly DependencyProperty minProperty =
            DependencyProperty.Register("min", typeof(double), typeof(CBarGraph),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Upper end of the allowed band. OnRender requires max &lt;= maxBar, and any part of the
        /// bar above max is drawn as a darker overflow segment.
        /// </summary>
        public static readonly DependencyProperty maxProperty =
            DependencyProperty.Register("max", typeof(double), typeof(CBarGraph),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Fill colour of the bar. This registration has no AffectsRender flag, so changing it
        /// alone does not start a redraw; the next redraw picks it up.
        /// </summary>
        public static readonly DependencyProperty barColorProperty =
            DependencyProperty.Register("barColor", typeof(Color), typeof(CBarGraph),
                new FrameworkPropertyMetadata(Colors.Gray));

        /// <summary>
        /// Colour of the chevron lines drawn over the bar. Like barColor, it is registered without
        /// AffectsRender.
        /// </summary>
        public static readonly DependencyProperty barColor2Property =
            DependencyProperty.Register("barColor2", typeof(Color), typeof(CBarGraph),
                new FrameworkPropertyMetadata(Colors.Gray));

        /// <summary>
        /// Value where the bar starts; the bar runs from here to Value in whichever direction Value
        /// lies.
        /// </summary>
        public static readonly DependencyProperty baseValueProperty =
            DependencyProperty.Register("baseValue", typeof(double), typeof(CBarGraph),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Lower end of the whole axis. Together with maxBar it is passed to CScale.calculateScale
        /// to obtain the tick values.
        /// </summary>
        public static readonly DependencyProperty minBarProperty =
            DependencyProperty.Register("minBar", typeof(double), typeof(CBarGraph),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty maxBarProperty =
            DependencyProperty.Register("maxBar", typeof(double), typeof(CBarGraph),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Values marked with red triangles above the plot. Null is treated as an empty list, and
        /// values outside the tick range are skipped.
        /// </summary>
        public static readonly DependencyProperty markersProperty =
            DependencyProperty.Register("markers", typeof(double[]), typeof(CBarGraph),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty valueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(CBarGraph),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// When not null or empty, this text is centred in the plot rectangle in place of the bar
        /// and its overflow segments.
        /// </summary>
        public static readonly DependencyProperty valueTextProperty =
            DependencyProperty.Register("valueText", typeof(string), typeof(CBarGraph),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public string name
        {
            get
            {
                return (string)GetValue(nameProperty);
            }
            set
            {
                SetValue(nameProperty, value);
            }
        }
        public string shortName
        {
            get
            {
                return (string)GetValue(shortNameProperty);
            }
            set
            {
                SetValue(shortNameProperty, value);
            }
        }
        public string unit
        {
            get
            {
                return (string)GetValue(unitProperty);
            }
            set
            {
                SetValue(unitProperty, value);
            }
        }
        public string formatString
        {
            get
            {
                return (string)GetValue(formatStringProperty);
            }
            set
            {
                SetValue(formatStringProperty, value);
            }
        }
        public double min
        {
            get
            {
                return (double)GetValue(minProperty);
            }
            set
            {
                SetValue(minProperty, value);
            }
        }
        public double max
        {
            get
            {
                return (double)GetValue(maxProperty);
            }
            set
            {
                SetValue(maxProperty, value);
            }
        }
        public Color barColor
        {
            get
            {
                return (Color)GetValue(barColorProperty);
            }
            set
            {
                SetValue(barColorProperty, value);
            }
        }
        public Color barColor2
        {
            get
            {
                return (Color)GetValue(barColor2Property);
            }
            set
            {
                SetValue(barColor2Property, value);
            }
        }
        public double baseValue
        {
            get
            {
                return (double)GetValue(baseValueProperty);
            }
            set
            {
                SetValue(baseValueProperty, value);
            }
        }
        public double minBar
        {
            get
            {
                return (double)GetValue(minBarProperty);
            }
            set
            {
                SetValue(minBarProperty, value);
            }
        }
        public double maxBar
        {
            get
            {
                return (double)GetValue(maxBarProperty);
            }
            set
            {
                SetValue(maxBarProperty, value);
            }
        }
        public double[] markers
        {
            get
            {
                return (double[])GetValue(markersProperty);
            }
            set
            {
                SetValue(markersProperty, value);
            }
        }
        public double Value
        {
            get
            {
                return (double)GetValue(valueProperty);
            }
            set
            {
                SetValue(valueProperty, value);
            }
        }
        public string valueText
        {
            get
            {
                return (string)GetValue(valueTextProperty);
            }
            set
            {
                SetValue(valueTextProperty, value);
            }
        }

        /// <summary>
        /// Plot area, written by ArrangeOverride and read throughout OnRender. It stays an empty
        /// rect until the first arrange pass.
        /// </summary>
        private Rect m_graphRect;

        /// <summary>
        /// Draws chevrons pointing right or left inside the given rectangle. They start at
        /// a_fXBasis and step toward the far edge, each chevron being two lines from the top and
        /// bottom edges that meet at mid-height. The clip cuts off chevrons that start inside but
        /// reach past the rectangle. It also lets callers pass a basis outside the rectangle, so
        /// adjacent segments share one chevron pattern.
        /// </summary>
        private void drawArrows(DrawingContext a_drawingContext, Pen a_pen, double a_fX, double a_fY, double a_fWidth, double a_fHeight, bool a_bRight, double a_fXBasis)
        {
            
            a_drawingContext.PushClip(new RectangleGeometry(new Rect(a_fX, a_fY, a_fWidth, a_fHeight)));

            // Spacing equals the height. For example, a 40 px tall bar gets a chevron every 40 px,
            // each 20 px deep.
            double fDistance = a_fHeight;
            if (a_bRight)
            {
                double fX = a_fXBasis;
                while (fX < a_fX + a_fWidth)
                {
                    a_drawingContext.DrawLine(a_pen, new Point(fX, a_fY), new Point(fX + a_fHeight / 2.0, a_fY + a_fHeight / 2.0));
                    a_drawingContext.DrawLine(a_pen, new Point(fX, a_fY + a_fHeight), new Point(fX + a_fHeight / 2.0, a_fY + a_fHeight / 2.0));
                    fX += fDistance;
                }
            }
            else
            {
                double fX = a_fXBasis;
                while (fX > a_fX)
                {
                    a_drawingContext.DrawLine(a_pen, new Point(fX, a_fY), new Point(fX - a_fHeight / 2.0, a_fY + a_fHeight / 2.0));
                    a_drawingContext.DrawLine(a_pen, new Point(fX, a_fY + a_fHeight), new Point(fX - a_fHeight / 2.0, a_fY + a_fHeight / 2.0));
                    fX -= fDistance;
                }
            }
            
            // Removes the clip pushed above so it does not restrict later drawing.
            a_drawingContext.Pop();
        }

        protected override Size ArrangeOverride(Size a_finalSize)
        {
            // Puts the plot a quarter of the width from the left and 0.625 of the height from the
            // top, two thirds wide and a quarter high. For a 300 x 160 size that is (75, 100, 200,
            // 40), ending at x 275 and y 140. The left margin holds name and short name, the right
            // margin holds the unit, and the band above holds labels and ticks.
            m_graphRect = new Rect(a_finalSize.Width / 4, a_finalSize.Height / 1.6, a_finalSize.Width / 1.5, a_finalSize.Height / 4);
            return base.ArrangeOverride(a_finalSize);

        }

        /// <summary>
        /// Draws in a fixed order so later parts paint over earlier ones: background, white plot
        /// area, major ticks with labels, minor ticks, bar or valueText, texts, and last the
        /// markers.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext a_drawingContext)
        {
            try
            {
                // Rejects a band reaching past the axis. The throw lands in the catch below, which
                // shows the exception text instead of the gauge.
                if (min < minBar) throw new ArgumentOutOfRangeException("Allowed minimum smaller than absolute minimum");
                if (max > maxBar) throw new ArgumentOutOfRangeException("Allowed maximum larger than absolute maximum");

                // Clips all drawing to the element's own bounds; the matching Pop is the last step
                // of the try block.
                a_drawingContext.PushClip(new RectangleGeometry(new Rect(RenderSize)));

                a_drawingContext.DrawRectangle(SystemColors.ControlBrush, new Pen(SystemColors.ControlDarkBrush, 1.0), new Rect(new Point(0, 0), RenderSize));
                // The half-pixel outward offsets place the 1 px border just outside the plot
                // rectangle, so the bar can fill the whole rectangle without covering the border.
                a_drawingContext.DrawRectangle(Brushes.White, new Pen(SystemColors.ControlDarkBrush, 1.0), new Rect(new Point(m_graphRect.Left - 0.5, m_graphRect.Top - 0.5), new Point(m_graphRect.Right + 0.5, m_graphRect.Bottom + 0.5)));
                //Axis
                double[] fMarkerValues;
                String strFormat; 
                // Returns the tick values and, through strFormat, a label format. The first and
                // last values become the two ends of the axis, which may lie beyond minBar and
                // maxBar.
                fMarkerValues = CScale.calculateScale(minBar, maxBar, 8, 1e-10, new double[] { 0.1, 0.125, 0.2, 0.25, 0.5, 1.0 }, out strFormat);

                double diffValues = fMarkerValues[fMarkerValues.Length - 1] - fMarkerValues[0];
                // Pixels per value unit. With ticks from 0 to 100 on a 200 px wide plot, one unit
                // is 2 px, and every later position is fDistance times the distance from the first
                // tick.
                double fDistance = m_graphRect.Width / diffValues;
                // Used only to narrow the space for the name text.
                double fTickWidth = m_graphRect.Width / fMarkerValues.Length;

                Typeface typeface = new Typeface("Arial");
                for (int i = 0; i < fMarkerValues.Length; ++i)
                {
                    double fX = fDistance * (fMarkerValues[i] - fMarkerValues[0]);
                    // Major tick running from one sixth of the element height above the plot top
                    // down to the plot top.
                    a_drawingContext.DrawLine(new Pen(SystemColors.ControlDarkBrush, 1.0), new Point(m_graphRect.X + fX, m_graphRect.Y - ActualHeight / 6), 
                                                                                           new Point(m_graphRect.X + fX, m_graphRect.Y));
                    String strText;
                    // Invariant culture keeps a '.' decimal separator whatever the user's locale.
                    if (formatString == "") strText = fMarkerValues[i].ToString(strFormat, System.Globalization.CultureInfo.InvariantCulture);
                    else                    strText = string.Format(new CAnsiCFormatProvider(), "{0:" + formatString + "}", fMarkerValues[i]);
                    
                    FormattedText formattedText = new FormattedText(strText, System.Globalization.CultureInfo.InvariantCulture,
                                                                        FlowDirection.LeftToRight, typeface, 8.0 + ActualHeight / 12.0, SystemColors.ControlTextBrush,
                                                                        null, TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    // Centres the label on its tick, with the text's top at half the element
                    // height above the plot. Font size 8 + ActualHeight / 12 is used for every
                    // text, e.g. about 21.3 for a 160 px high element.
                    a_drawingContext.DrawText(formattedText, new Point(m_graphRect.X + fX - formattedText.Width / 2, m_graphRect.Y - ActualHeight / 2));
                
                }
                for (int i = 0; i < fMarkerValues.Length - 1; ++i)
                {
                    // A shorter minor tick at each interval. The offset uses the spacing of the
                    // first two ticks for every interval, and the loop stops one short because no
                    // interval follows the last tick.
                    double fX = fDistance * (fMarkerValues[i] - fMarkerValues[0] + (fMarkerValues[1] - fMarkerValues[0]) / 2);
                    a_drawingContext.DrawLine(new Pen(SystemColors.ControlDarkBrush, 1.0), new Point(m_graphRect.X + fX, m_graphRect.Y - ActualHeight / 10),
                                                                                            new Point(m_graphRect.X + fX, m_graphRect.Y));
                }

                if (String.IsNullOrEmpty(valueText))
                {
                    // Orders the two ends so fMin <= fMax; bPositive records the direction for the
                    // chevrons.
                    double fMin = baseValue;
                    double fMax = Value;
                    bool bPositive = true;
                    if (Value < baseValue)
                    {
                        bPositive = false;
                        fMax = baseValue;
                        fMin = Value;
                    }

                    // Clamps the low end to min and keeps the cut-off part. For example, with
                    // baseValue 0, Value -10 and min 5, fMinOverflow becomes 15, fMin becomes 5,
                    // and fMax is raised from 0 to 5, so the main bar has zero length.
                    double fMinOverflow = 0;
                    if (fMin < min)
                    {
                        fMinOverflow = min - fMin;
                        fMin = min;
                        fMax = Math.Max(fMax, min);
                    }

                    double fMaxOverflow = 0;
                    // Clamps the high end to max. For example, with baseValue 0, Value 120 and max
                    // 100, fMaxOverflow becomes 20 and fMax becomes 100.
                    if (fMax > max)
                    {
                        fMaxOverflow = fMax - max;
                        fMax = max;
                        fMin = Math.Min(fMin, max);
                    }

                    // Both positions are truncated to whole pixels. The length is the difference
                    // of two truncated positions, so the bar end lands exactly where fMax
                    // truncates to.
                    int actVal = (int)(fDistance * (fMin - fMarkerValues[0]));
                    int actLength = (int)(fDistance * (fMax - fMarkerValues[0])) - actVal;
                    Brush activeBrush = new SolidColorBrush(barColor);
                    Pen activePen = new Pen(new SolidColorBrush(barColor2), 2.5);

                    a_drawingContext.DrawRectangle(activeBrush, null, new Rect(actVal + m_graphRect.X, m_graphRect.Y, actLength, m_graphRect.Height));
                    // A bar rising from baseValue gets right-pointing chevrons starting at its
                    // left end. A falling bar gets left-pointing chevrons starting at its right
                    // end.
                    if (bPositive) drawArrows(a_drawingContext, activePen, actVal + m_graphRect.X, m_graphRect.Y, actLength, m_graphRect.Height, true, (actVal + m_graphRect.X));
                    else           drawArrows(a_drawingContext, activePen, actVal + m_graphRect.X, m_graphRect.Y, actLength, m_graphRect.Height, false, (actVal + m_graphRect.X + actLength));

                    // Darkens each channel by dividing it by 1.3, e.g. 200 becomes 153; alpha is
                    // forced to opaque.
                    Color overflowColor = Color.FromArgb(255, (byte)(barColor.R / 1.3), (byte)(barColor.G / 1.3), (byte)(barColor.B / 1.3));
                    Color overflowColor2 = Color.FromArgb(255, (byte)(barColor2.R / 1.3), (byte)(barColor2.G / 1.3), (byte)(barColor2.B / 1.3));
                    activeBrush = new SolidColorBrush(overflowColor);
                    activePen = new Pen(new SolidColorBrush(overflowColor2), 2.5);

                    if (fMaxOverflow > 0)
                    {
                        // The overflow segment continues right of the bar end, capped at the pixel
                        // distance between max and the last tick so it stops at the axis end. When
                        // max equals the last tick, the width is zero. Passing the main bar's left
                        // edge as basis keeps its chevrons in step with the main bar.
                        double len = Math.Min(fDistance * fMaxOverflow, fDistance * (fMarkerValues[fMarkerValues.Length - 1] - max));
                        a_drawingContext.DrawRectangle(activeBrush, null, new Rect(actVal + actLength + m_graphRect.X, m_graphRect.Y, len, m_graphRect.Height));
                        drawArrows(a_drawingContext, activePen, actVal + actLength + m_graphRect.X, m_graphRect.Y, len, m_graphRect.Height, true, (actVal + m_graphRect.X));
                    }
                    if (fMinOverflow > 0)
                    {
                        // The mirror case on the left: the width is capped at the distance from
                        // the first tick to min, and the basis is the main bar's right edge.
                        double len = Math.Min(fDistance * fMinOverflow, fDistance * (min - fMarkerValues[0]));
                        a_drawingContext.DrawRectangle(activeBrush, null, new Rect(actVal - len + m_graphRect.X, m_graphRect.Y, len, m_graphRect.Height));
                        drawArrows(a_drawingContext, activePen, actVal - len + m_graphRect.X, m_graphRect.Y, len, m_graphRect.Height, false, (actVal + m_graphRect.X + actLength));
                    }
                }
                else
                {
                    FormattedText formattedText = new FormattedText(valueText, System.Globalization.CultureInfo.InvariantCulture,
                                                                            FlowDirection.LeftToRight, typeface, 8.0 + ActualHeight / 12.0, SystemColors.ControlTextBrush,
                                                                            null, TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    // Centres the text both ways in the plot rectangle, using LineHeight for the
                    // vertical centre.
                    a_drawingContext.DrawText(formattedText, new Point(m_graphRect.Left + m_graphRect.Width / 2 - formattedText.Width / 2, m_graphRect.Top + m_graphRect.Height / 2 - formattedText.LineHeight / 2));
                }
                //Text
                Point textPos = new Point(ActualWidth / 100.0, ActualHeight / 8);
                // FormattedText rejects a null string, so a null name, shortName or unit sends
                // rendering to the catch block.
                FormattedText nameText = new FormattedText(name, System.Globalization.CultureInfo.InvariantCulture,
                                                                  FlowDirection.LeftToRight, typeface, 8.0 + ActualHeight / 12.0, SystemColors.ControlTextBrush,
                                                                  null, TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // MaxTextWidth makes the name wrap before it reaches the tick labels left of the
                // plot.
                nameText.MaxTextWidth = m_graphRect.X - fTickWidth / 4 - ActualWidth / 60;
                a_drawingContext.DrawText(nameText, textPos);

                Point shortNamePos = new Point(ActualWidth / 100.0, m_graphRect.Top);
                FormattedText shortNameText = new FormattedText(shortName, System.Globalization.CultureInfo.InvariantCulture,
                                                                  FlowDirection.LeftToRight, typeface, 8.0 + ActualHeight / 12.0, SystemColors.ControlTextBrush,
                                                                  null, TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // The short name sits level with the plot top and wraps before the plot's left
                // edge.
                shortNameText.MaxTextWidth = m_graphRect.X - ActualWidth / 150 - ActualWidth / 100;
                a_drawingContext.DrawText(shortNameText, shortNamePos);


                //Unit
                Point unitPos = new Point(m_graphRect.Right + ActualWidth / 150, m_graphRect.Top);
                FormattedText unitText = new FormattedText(unit, System.Globalization.CultureInfo.InvariantCulture,
                                                                  FlowDirection.LeftToRight, typeface, 8.0 + ActualHeight / 12.0, SystemColors.ControlTextBrush,
                                                                  null, TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // Width from just right of the plot to the element's right edge, minus small
                // margins. At 300 px that is about 19 px, so the unit wraps early.
                unitText.MaxTextWidth = ActualWidth - ActualWidth / 150 - ActualWidth / 75 - m_graphRect.Right;
                a_drawingContext.DrawText(unitText, unitPos);

                double lineWidth = ActualWidth / 100.0;
                // Each marker becomes a triangle, as wide and as tall as one hundredth of the
                // element width, that points down onto the plot top. At 300 px wide this is a 3 px
                // triangle.
                foreach (double marker in markers ?? new double[0])
                {
                    double fX = fDistance * (marker - fMarkerValues[0]);
                    if ((marker >= fMarkerValues[0]) && (marker <= fMarkerValues[fMarkerValues.Length - 1]))
                    {
                        PathGeometry geo = new PathGeometry();
                        PathFigure figure = new PathFigure();
                        figure.IsFilled = true;
                        figure.IsClosed = true;

                        figure.StartPoint = new Point() { X = m_graphRect.X + fX - lineWidth / 2, Y = m_graphRect.Top - lineWidth };

                        figure.Segments.Add(new LineSegment() { Point = new Point() { X = m_graphRect.X + fX, Y = m_graphRect.Top } });
                        figure.Segments.Add(new LineSegment() { Point = new Point() { X = m_graphRect.X + fX + lineWidth / 2, Y = m_graphRect.Top - lineWidth } });
                        
                        geo.Figures.Add(figure);
                        // A frozen geometry cannot be changed afterwards, which lets WPF skip
                        // change tracking for it.
                        geo.Freeze();

                        a_drawingContext.DrawGeometry(Brushes.Red, null, geo);
                    }
                }

                // Pops the clip pushed at the start.
                a_drawingContext.Pop();
            }
            catch (Exception e)
            {
                // Shows the full exception text in red at the top left instead of the gauge.
                a_drawingContext.DrawText(new FormattedText(e.ToString(), System.Globalization.CultureInfo.InvariantCulture,
                                                                 FlowDirection.LeftToRight, new Typeface("Tahoma"), 10.0, Brushes.Red,
                                                                 null, TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip), new Point(0, 0));

            }
    

        }

    }
}
