/*
 * Builds a frozen WPF DrawingGroup that shows a tank outline, its fill up to a mark level, and the
 * dimension markup around it. Everything is placed around the origin, and the background spans
 * width by height. Every length (H, D, L, Hmark, Hs, radius, limits) is multiplied by height
 * divided by getMaxSize(), so the largest dimension fills the drawing height. createTankDrawing
 * stacks layers in paint order from tankDrawing, lineDrawing, textDrawing and the legend helpers,
 * and later children paint over earlier ones. getTextSize measures text with the same typeface,
 * size and element DPI that textDrawing uses to draw it, so measured widths match the placed
 * glyphs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.Trovis5006_TV4 {
    /// <summary>
    /// Holds the tank parameters as settable properties; each createTankDrawing call builds a new
    /// drawing from their current values, and characteristic must be set first because H reads it.
    /// </summary>
    public class CTankDrawingCreator {

        public double width { get; set; }
        public double height { get; set; }

        internal TContainerType type {
            get;
            set;
        }

        internal TContainerBottom bottom {
            get;
            set;
        }

        public double D { get; set; }

        public double L { get; set; }

        /// <summary>
        /// Reads the X of the sixteenth point, so characteristic must hold at least 16 points
        /// whenever H is used; getMaxSize and createTankDrawing always use it.
        /// </summary>
        public double H {
            get {
                return characteristic[15].X;
            }
        }

        /// <summary>
        /// Mark level measured upward from the tank bottom in H units; createTankDrawing puts the
        /// mark line at drawingH minus Hmark times the scale.
        /// </summary>
        public double Hmark { get; set; }

        /// <summary>
        /// In degrees; the outline and the diameter arrow are both rotated by 90 minus this value
        /// around the origin.
        /// </summary>
        public double angle { get; set; }

        public double radius { get; set; }
        /// <summary>
        /// Distance below the tank bottom, in H units, to a second baseline; the baseline is drawn
        /// for any value, but the Hs arrow only when Hs is above 0.
        /// </summary>
        public double Hs { get; set; }

        /// <summary>
        /// X is used as a height above the tank bottom, and the Y difference between neighbouring
        /// points sets the outline width in the characteristic outline; points 0 through 15 are
        /// read.
        /// </summary>
        public IList<Point> characteristic { get; set; }

        /// <summary>
        /// Height of one end cap: 0 for a flat BOTTOM, otherwise the sagitta of an arc of the given
        /// radius over the chord D.
        /// </summary>
        public double Hb
        {
            get
            {
                if (bottom == TContainerBottom.BOTTOM)
                {
                    return 0.0;
                }
                else
                {
                    // Example: radius 50, D 40 gives 50 − √(2500 − 400) ≈ 4.17. If radius is below
                    // D/2 the root argument is negative and Math.Sqrt returns NaN, as with the
                    // constructor defaults radius 0 and D 40.
                    return radius - System.Math.Sqrt(radius * radius - D * D / 4.0);
                }
            }
        }
        /// <summary>
        /// Selects the limit legends (true) or the H, Hvalid and Hs dimension arrows (false).
        /// </summary>
        public bool isOverview { get; set; }

        public double limit1 { get; set; }

        public double limit2 { get; set; }

        /// <summary>
        /// Only moves the "20 mA =" label and the "/R" suffix between the top row and the mark row.
        /// </summary>
        public bool bMCN { get; set; }

        public string textLimit1 { get; set; }
        public string textLimit2 { get; set; }
        public string textDI { get; set; }
        public string textH { get; set; }
        public string textHvalid { get; set; }
        public string textHs { get; set; }

        /// <summary>
        /// Shared by getTextSize and textDrawing so measured and drawn text agree.
        /// </summary>
        Typeface m_typeFace;
        FrameworkElement m_frameworkElement;
        /// <summary>
        /// Gap between label columns and between text and its line.
        /// </summary>
        private const double fMargin = 5;
        /// <summary>
        /// Half the spread of an arrowhead, and also the total padding added to label boxes.
        /// </summary>
        private const double fArrowAcuteness = 5;
        /// <summary>
        /// Arrowhead length, also used as the em size of all text.
        /// </summary>
        private const double fArrowSize = 10;

        /// <summary>
        /// Every text measurement and text drawing reads the formatting mode and DPI of this
        /// element.
        /// </summary>
        public CTankDrawingCreator(FrameworkElement a_frameworkElement) {
            m_typeFace = new Typeface("Tahoma");
            width = 400;
            height = 180;
            D = 40;
            L = 100;
            angle = 0;
            radius = 0;
            bMCN = false;
            m_frameworkElement = a_frameworkElement;
        }

        /// <summary>
        /// Creates and returns the DrawingGroup of the tank.
        /// </summary>
        public DrawingGroup createTankDrawing() {
            DrawingGroup drawingGroup = new DrawingGroup();
            // A transparent rectangle with a zero-width pen gives the group a fixed extent of
            // width by height around the origin without visible paint.
            drawingGroup.Children.Add(backgroundDrawing(Brushes.Transparent, new Pen(new SolidColorBrush(Colors.Black), 0)));
            // Three tank layers in paint order: gray full outline, steel-blue fill below the mark
            // over it, then a 2 px outline with a transparent fill on top so the edges stay
            // visible over both fills.
            drawingGroup.Children.Add(tankDrawing(new Point(0, 0), Brushes.Gray, new Pen(new SolidColorBrush(Colors.Black), 0), true));
            drawingGroup.Children.Add(tankDrawing(new Point(0, 0), Brushes.LightSteelBlue, new Pen(new SolidColorBrush(Colors.Black), 0), false));
            drawingGroup.Children.Add(tankDrawing(new Point(0, 0), Brushes.Transparent, new Pen(new SolidColorBrush(Colors.Black), 2), true));
            double maxSize = getMaxSize();

            // Half the scaled H, so the tank top is at −drawingH and the bottom at +drawingH, as y
            // grows downward. Example: H 100, height 180, maxSize 100 gives scale 1.8 and drawingH
            // 90; Hmark 40 gives drawingMarkH 90 − 72 = 18.
            double drawingH = H * height / maxSize / 2;
            double drawingMarkH = drawingH - Hmark * height / maxSize;
            // A full scaled length, not halved, measured downward from the bottom line.
            double Hscondary = Hs * height / maxSize;

            // Vertical line from the bottom centre down to the second baseline.
            drawingGroup.Children.Add(lineDrawing(new Point(0, drawingH), new Point(0, drawingH + Hscondary)));
            //
            // Text markup.
            //
            Size sizeTextMCN = getTextSize("20 mA =");
            Size sizeTextSCN = getTextSize(CStaticLanguage.rm.getString("strOverviewMCN") + "/R");

            // textDrawing centres text vertically on its Y, so adding or subtracting heightText
            // moves a label half a line above the top line or below the mark line.
            double heightText = sizeTextSCN.Height / 2;
            // Two label columns left of the background: "20 mA =" at xMarkup, the second column
            // one margin past its width, so the second column ends one margin left of −width/2.
            double xMarkup = -width / 2 - sizeTextMCN.Width - fMargin - sizeTextSCN.Width - fMargin;

            // With bMCN, "20 mA =" and "/R" go on the top row; otherwise they go on the mark row.
            if (bMCN) {
                // 20 mA = MCN/R
                drawingGroup.Children.Add(textDrawing("20 mA =", new Point(xMarkup, -drawingH - heightText), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewMCN") + "/R", new Point(xMarkup + fMargin + sizeTextMCN.Width, -drawingH - heightText), TextAlignment.Left));
                // SCN
                drawingGroup.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewSCN"), new Point(xMarkup + fMargin + sizeTextMCN.Width, drawingMarkH + heightText), TextAlignment.Left));
            } else {
                // 20 mA = R
                drawingGroup.Children.Add(textDrawing("20 mA =", new Point(xMarkup, drawingMarkH + heightText), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewMCN"), new Point(xMarkup + fMargin + sizeTextMCN.Width, -drawingH - heightText), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewSCN") + "/R", new Point(xMarkup + fMargin + sizeTextMCN.Width, drawingMarkH + heightText), TextAlignment.Left));
            }
            // MCN line
            drawingGroup.Children.Add(lineDrawing(new Point(-width / 2, -drawingH)));
            // SCN line
            drawingGroup.Children.Add(lineDrawing(new Point(-width / 2, drawingMarkH)));
            // 4 mA line
            drawingGroup.Children.Add(textDrawing("4 mA", new Point(xMarkup, drawingH), TextAlignment.Left));
            drawingGroup.Children.Add(lineDrawing(new Point(-width / 2, drawingH)));

            if (isOverview) {
                // Limits
                if (textLimit1 != "") {
                    // Limits are measured upward from the bottom, like Hmark; the limit1 legend is
                    // skipped when its text is empty, while limit2 is always drawn.
                    drawLegend(drawingGroup, textLimit1, width / 2, drawingH - limit1 * height / maxSize, TextAlignment.Right);
                }
                drawLegend(drawingGroup, textLimit2, width / 2, drawingH - limit2 * height / maxSize, TextAlignment.Right);
            } else {
                //
                // H valid and H.
                //

                // H
                Size sizeH = getTextSize(textH);
                sizeH.Width += fMargin;
                // Hvalid
                Size sizeHvalid = getTextSize(textHvalid);
                sizeHvalid.Width += fMargin;
                // Text widths are padded by one margin; the H column sits at the right edge and
                // xHvalid is the centre of a column to its left. Example: width 400, H text 20
                // wide (25 padded), Hvalid 30 wide (35): xHvalid = 200 − (25 + 5 + 17.5) = 152.5,
                // and the H arrow is at 200 − 12.5 = 187.5.
                double xHvalid = width / 2 - (sizeH.Width + fMargin + sizeHvalid.Width / 2);

                // Top line from the right edge to the centre.
                drawingGroup.Children.Add(lineDrawing(new Point(width / 2, -drawingH)));

                // Pipe
                drawingGroup.Children.Add(lineDrawing(new Point(xHvalid + fMargin, drawingMarkH)));
                string strPipe = CStaticLanguage.rm.getString("strTankGaugePipe");
                // Pipe label starts at the left edge, half a line below the mark line.
                drawingGroup.Children.Add(textDrawing(strPipe, new Point(-width / 2, drawingMarkH + getTextSize(strPipe).Height / 2), TextAlignment.Left));
                // Bottom line starts right of the Hvalid column by half the pipe text height and
                // runs to the centre.
                drawingGroup.Children.Add(lineDrawing(new Point(xHvalid + getTextSize(strPipe).Height / 2, drawingH)));
                // Full-width second baseline. The H arrow drawn below runs from this line to the
                // top, so it spans H plus Hs, while the Hvalid arrow spans bottom to mark.
                drawingGroup.Children.Add(lineDrawing(new Point(-width / 2, drawingH + Hscondary), new Point(width / 2, drawingH + Hscondary)));
                // Hvalid arrow
                drawLegendArrow(drawingGroup, textHvalid, new Point(xHvalid, drawingH), new Point(xHvalid, drawingMarkH));
                // H value
                drawLegendArrow(drawingGroup, textH, new Point(width / 2 - sizeH.Width / 2, drawingH + Hscondary), new Point(width / 2 - sizeH.Width / 2, -drawingH));
                // Hs if not equal zero.
                if (Hs > 0) {
                    drawLegendArrow(drawingGroup, textHs, new Point(xHvalid, drawingH + Hscondary), new Point(xHvalid, drawingH));
                }
                // Only these three types get a diameter arrow; FROMCHARACTERISTIC and any other
                // type skip it.
                switch (type) {
                    case TContainerType.TYPE_STEHEND:
                    case TContainerType.TYPE_LIEGEND:
                    case TContainerType.TYPE_KUGEL:
                        DrawingGroup drawingDI = new DrawingGroup();
                        // A separate group with the same 90 − angle rotation around the origin as
                        // the outline, so the arrow, laid out horizontally across the scaled D,
                        // turns with the tank.
                        drawingDI.Transform = new RotateTransform(90 - angle);
                        double drawingDInHeight = D * height / maxSize / 2;
                        drawLegendArrow(drawingDI, textDI, new Point(-D * height / maxSize / 2, 0), new Point(D * height / maxSize / 2, 0));
                        drawingGroup.Children.Add(drawingDI);
                        break;
                }
            }
            // Freezing makes the drawing immutable and usable from other threads; any change to
            // the properties needs a new call.
            drawingGroup.Freeze();
            return drawingGroup;
        }

        /// <summary>
        /// Rectangle from −width/2 to width/2 and from −height/2 to height/2.
        /// </summary>
        private GeometryDrawing backgroundDrawing(Brush a_brush, Pen a_pen) {
            GeometryDrawing drawing = new GeometryDrawing();
            drawing.Brush = a_brush;
            drawing.Pen = a_pen;

            GeometryGroup geometryGroup = new GeometryGroup();
            var rectGeometry = new RectangleGeometry(new Rect(-width/2, -height/2, width, height));
            geometryGroup.Children.Add(rectGeometry);

            drawing.Geometry = geometryGroup;

            return drawing;
        }

        private double getMaxSize() {
            // Scale reference: the largest dimension, so the tank fits the drawing height. L
            // counts only for a lying tank; D is checked last and wins whenever it exceeds the
            // larger of the others.
            double maxSize = H;

            if (type == TContainerType.TYPE_LIEGEND && L > H) {
                maxSize = L;
            }

            if (D > maxSize) {
                maxSize = D;
            }

            return maxSize;
        }

        private GeometryDrawing tankDrawing(Point a_center, Brush a_brush, Pen a_pen, bool a_bTank) {
            GeometryDrawing drawing = new GeometryDrawing();
            drawing.Brush = a_brush;
            drawing.Pen = a_pen;

            GeometryGroup geometryGroup = new GeometryGroup();

            double maxSize = getMaxSize();
            // Half the scaled diameter, used as the circle radius and the half-width of the
            // cylinder.
            double drawingD = D * height / maxSize / 2;
            double drawingH = H * height / maxSize / 2;

            Geometry geometry;
            
            // Any type not listed is drawn as a circle, like KUGEL.
            switch (type) {
                case TContainerType.TYPE_KUGEL:
                    geometry  = new EllipseGeometry(a_center, drawingD, drawingD);
                    break;
                case TContainerType.TYPE_FROMCHARACTERISTIC:
                    geometry = new PathGeometry();
                    PathFigure pathFigureCharacteristic = new PathFigure();

                    // The outline starts at the bottom centre, climbs the left side, passes the
                    // top centre, descends the right side and closes at the bottom centre,
                    // mirrored about the vertical axis.
                    pathFigureCharacteristic.StartPoint = new Point(a_center.X, a_center.Y + drawingH);

                    for (int i = 1; i < 16; i++) {
                        double heightDiff = characteristic[i].Y - characteristic[i - 1].Y;
                        double xDiff = characteristic[i].X - characteristic[i - 1].X;

                        // Half-width is √(slope/π), the radius of a circle whose area equals the
                        // Y-per-X slope of the segment ending at point i. The point sits X times
                        // the scale above the bottom. Example: X 2→3, Y 0→100π gives √100 = 10,
                        // times scale 1.8 = 18.
                        double xPos = System.Math.Sqrt((heightDiff / xDiff) / System.Math.PI) * height / maxSize;
                        double yPos = characteristic[i].X * height / maxSize;

                        pathFigureCharacteristic.Segments.Add(new LineSegment(new Point(a_center.X - xPos, a_center.Y + drawingH - yPos), true));
                    }
                    // Point 15's X is H, so the last left point is at the top, level with this
                    // top-centre point at −drawingH.
                    pathFigureCharacteristic.Segments.Add(new LineSegment(new Point(a_center.X, a_center.Y - drawingH), true));
                    // Right side repeats the same widths mirrored, in reverse order.
                    for (int i = 15; i >= 1; i--) {
                        double heightDiff = characteristic[i].Y - characteristic[i - 1].Y;
                        double xDiff = characteristic[i].X - characteristic[i - 1].X;

                        double xPos = System.Math.Sqrt((heightDiff / xDiff) / System.Math.PI) * height / maxSize;
                        double yPos = characteristic[i].X * height / maxSize;

                        pathFigureCharacteristic.Segments.Add(new LineSegment(new Point(a_center.X + xPos, a_center.Y + drawingH - yPos), true));
                    }
                    pathFigureCharacteristic.Segments.Add(new LineSegment(new Point(a_center.X, a_center.Y + drawingH), true));
                    (geometry as PathGeometry).Figures.Add(pathFigureCharacteristic);
                    break;
                case TContainerType.TYPE_STEHEND:
                case TContainerType.TYPE_LIEGEND:
                    PathGeometry pathGeometry = new PathGeometry();
                    // RotateTransform without a centre turns about the origin, which is the tank
                    // centre.
                    pathGeometry.Transform = new RotateTransform(90 - angle);

                    geometry = pathGeometry;
                    PathFigure pathFigure = new PathFigure();

                    if (type == TContainerType.TYPE_LIEGEND) {
                        // For a lying tank the path's long axis is L, not H.
                        drawingH = L * height / maxSize / 2;
                    }

                    // Flat bottom: a plain rectangle 2·drawingD wide and 2·drawingH long.
                    if (bottom == TContainerBottom.BOTTOM) {
                        pathFigure.StartPoint = new Point(a_center.X - drawingD, a_center.Y - drawingH);
                        pathFigure.Segments.Add(new LineSegment(new Point(a_center.X - drawingD, a_center.Y + drawingH), true));
                        pathFigure.Segments.Add(new LineSegment(new Point(a_center.X + drawingD, a_center.Y + drawingH), true));
                        pathFigure.Segments.Add(new LineSegment(new Point(a_center.X + drawingD, a_center.Y - drawingH), true));
                        pathFigure.Segments.Add(new LineSegment(new Point(a_center.X - drawingD, a_center.Y - drawingH), true));
                    } else {
                        // Straight sides are shortened by the scaled Hb at each end. Arcs of the
                        // scaled radius over the chord 2·drawingD have that sagitta, so the caps
                        // reach ±drawingH. Example: radius 50, D 40, scale 1.8 gives drawingD 36,
                        // drawingRadius 90, drawingHb ≈ 7.5.
                        double drawingRadius = radius * height / maxSize;
                        double drawingHb = Hb * height / maxSize;
                        pathFigure.StartPoint = new Point(a_center.X - drawingD, a_center.Y - (drawingH-drawingHb));
                        pathFigure.Segments.Add(new LineSegment(new Point(a_center.X - drawingD, a_center.Y + (drawingH - drawingHb)), true));
                        pathFigure.Segments.Add(new ArcSegment(new Point(a_center.X + drawingD, a_center.Y + (drawingH - drawingHb)), new Size(drawingRadius, drawingRadius), 0, false, SweepDirection.Counterclockwise, true));
                        pathFigure.Segments.Add(new LineSegment(new Point(a_center.X + drawingD, a_center.Y - (drawingH - drawingHb)), true));
                        pathFigure.Segments.Add(new ArcSegment(new Point(a_center.X - drawingD, a_center.Y - (drawingH - drawingHb)), new Size(drawingRadius, drawingRadius), 0, false, SweepDirection.Counterclockwise, true));
                    }
                    (geometry as PathGeometry).Figures.Add(pathFigure);
                    break;
                default:
                    geometry = new EllipseGeometry(a_center, drawingD, drawingD);
                    break;
            }

            // true draws the whole outline; false removes a rectangle above the mark, leaving only
            // the fill below it.
            if (a_bTank) {
                geometryGroup.Children.Add(geometry);
            } else {
                RectangleGeometry rectGeometry;
                // For these types, take D for the height.
                if (type == TContainerType.TYPE_LIEGEND || type == TContainerType.TYPE_KUGEL) {
                    // The rectangle is not rotated, so the fill surface stays horizontal. For
                    // these types the vertical extent is taken as ±drawingD. Since
                    // 2·drawingD·Hmark/D equals Hmark times the scale, the rectangle ends at
                    // drawingD minus the scaled Hmark.
                    rectGeometry = new RectangleGeometry(new Rect(
                        new Point(a_center.X - width / 2, a_center.Y - drawingD),
                        new Size(width, (drawingD * 2) * (1 - Hmark / D))));
                } else {
                    // Ends at drawingH − Hmark·scale, the same y as the mark line in
                    // createTankDrawing.
                    rectGeometry = new RectangleGeometry(new Rect(
                        new Point(a_center.X - width / 2, a_center.Y - drawingH),
                        new Size(width, (drawingH * 2) * (1 - Hmark / H))));
                }

                // Exclude subtracts the rectangle from the outline.
                PathGeometry combinedGeometry = PathGeometry.Combine(geometry, rectGeometry, GeometryCombineMode.Exclude, Transform.Identity);
                geometryGroup.Children.Add(combinedGeometry);
            }

            drawing.Geometry = geometryGroup;

            return drawing;
        }

        private void drawLegend(DrawingGroup drawingGroup, string a_strText, double a_fPositionX, double a_fPositionY, TextAlignment a_alignment) {
            Size sizeText = getTextSize(a_strText);

            switch (a_alignment) {
                case TextAlignment.Left:
                    drawingGroup.Children.Add(textDrawing(a_strText, new Point(a_fPositionX, a_fPositionY), a_alignment));
                    // The line starts one margin beyond the measured text width and runs to x = 0.
                    drawingGroup.Children.Add(lineDrawing(new Point(a_fPositionX + sizeText.Width + fMargin, a_fPositionY)));
                    break;
                case TextAlignment.Right:
                    drawingGroup.Children.Add(textDrawing(a_strText, new Point(a_fPositionX, a_fPositionY), a_alignment));
                    drawingGroup.Children.Add(lineDrawing(new Point(a_fPositionX - (sizeText.Width + fMargin), a_fPositionY)));
                    break;
            }
        }

        private GeometryDrawing textDrawing(string a_strText, Point a_startPoint, TextAlignment a_textAlignement) {
            GeometryDrawing drawing = new GeometryDrawing();
            drawing.Brush = Brushes.Black;

            GeometryGroup geometryGroup = new GeometryGroup();

            // Same parameters as getTextSize, with fArrowSize as the font size.
            FormattedText txt = new FormattedText(a_strText, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, m_typeFace, fArrowSize, Brushes.Black, null, TextOptions.GetTextFormattingMode(m_frameworkElement), VisualTreeHelper.GetDpi(m_frameworkElement).PixelsPerDip);

            txt.TextAlignment = a_textAlignement;
            // Shifts so the given Y is the text's vertical centre; Point is a struct, so the
            // caller's value is unchanged.
            a_startPoint.Y -= txt.Height / 2;

            // BuildGeometry turns the text into outlines, so it becomes part of the frozen drawing
            // and scales with it.
            geometryGroup.Children.Add(txt.BuildGeometry(a_startPoint));

            drawing.Geometry = geometryGroup;

            return drawing;
        }

        private GeometryDrawing lineDrawing(Point a_startPoint) {
            // Horizontal line from the point to x = 0 at the same Y.
            return lineDrawing(a_startPoint, new Point(0, a_startPoint.Y));
        }

        private GeometryDrawing lineDrawing(Point a_startPoint, Point a_endPoint) {
            GeometryDrawing drawing = new GeometryDrawing();
            drawing.Brush = Brushes.Black;

            GeometryGroup geometryGroup = new GeometryGroup();

            // A 1 px pen draws the line; the brush has no area to fill on a line.
            drawing.Pen = new Pen(new SolidColorBrush(Colors.Black), 0);
            drawing.Pen.Thickness = 1;

            var lineGeometry = new LineGeometry(a_startPoint, a_endPoint);
            geometryGroup.Children.Add(lineGeometry);

            drawing.Geometry = geometryGroup;
            return drawing;
        }

        private Size getTextSize(string a_strText) {
            // Mirrors textDrawing's parameters so sizes match drawn text.
            FormattedText txt = new FormattedText(a_strText, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, m_typeFace, fArrowSize,
                Brushes.Black, null, TextOptions.GetTextFormattingMode(m_frameworkElement), VisualTreeHelper.GetDpi(m_frameworkElement).PixelsPerDip);
            return new Size(txt.Width, txt.Height);
        }

        private GeometryDrawing rectangleTextDrawing(Point a_point, string a_strText) {
            GeometryDrawing drawing = new GeometryDrawing();
            drawing.Brush = Brushes.White;

            GeometryGroup geometryGroup = new GeometryGroup();

            Size textSize = getTextSize(a_strText);
            drawing.Pen = new Pen(new SolidColorBrush(Colors.Black), 0);
            drawing.Pen.Thickness = 1;

            // Centres a box on the point with 2.5 padding per side. Example: 30×12 text at (100,
            // 0) gives corner (82.5, −8.5) and size 35×17.
            a_point.Offset(-textSize.Width / 2 - fArrowAcuteness / 2, -textSize.Height / 2 - fArrowAcuteness / 2);
            textSize.Width += fArrowAcuteness;
            textSize.Height += fArrowAcuteness;

            var rectGeometry = new RectangleGeometry() {
                Rect = new Rect(a_point, textSize)
            };
            geometryGroup.Children.Add(rectGeometry);

            drawing.Geometry = geometryGroup;
            return drawing;
        }

        private GeometryDrawing arrowDrawing(Point a_point, double a_angle) {
            GeometryDrawing drawing = new GeometryDrawing();
            drawing.Pen = new Pen(new SolidColorBrush(Colors.Black), 1);
            Geometry pathGeometry = new PathGeometry();
            // The chevron is built pointing toward +x and rotated about its tip. With y downward,
            // 0 points right, 180 left, 90 down and −90 up.
            pathGeometry.Transform = new RotateTransform(a_angle, a_point.X, a_point.Y);

            PathFigure figureArrow = new PathFigure();
            // Tip at a_point, arms 10 back and 5 to each side; it has a pen only and no fill.
            figureArrow.StartPoint = new Point(a_point.X - fArrowSize, a_point.Y - fArrowAcuteness);
            figureArrow.Segments.Add(new LineSegment(a_point, true));
            figureArrow.Segments.Add(new LineSegment(new Point(a_point.X - fArrowSize, a_point.Y + fArrowAcuteness), true));
            (pathGeometry as PathGeometry).Figures.Add(figureArrow);

            drawing.Geometry = pathGeometry;
            return drawing;
        }

        private void drawLegendArrow(DrawingGroup drawingGroup, string a_strText, Point a_point1, Point a_point2) {
            Point middlePoint = new Point((a_point1.X + a_point2.X) / 2, (a_point1.Y + a_point2.Y) / 2);

            drawingGroup.Children.Add(lineDrawing(a_point1, a_point2));
            // Draw corresponding line and arrows.
            if (a_point1.X == a_point2.X) {
                drawingGroup.Children.Add(arrowDrawing(a_point1, 90));
                drawingGroup.Children.Add(arrowDrawing(a_point2, -90));
            }
            if (a_point1.Y == a_point2.Y) {
                drawingGroup.Children.Add(arrowDrawing(a_point1, 180));
                drawingGroup.Children.Add(arrowDrawing(a_point2, 0));
            }

            // White box drawn before the text, so it hides the dimension line under the label.
            drawingGroup.Children.Add(rectangleTextDrawing(middlePoint, a_strText));
            drawingGroup.Children.Add(textDrawing(a_strText, middlePoint, TextAlignment.Center));
        }

    }
}
