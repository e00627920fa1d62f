/*
 * Lets a user view and edit an XY characteristic line on a WPF graph host. The constructor wires
 * one x axis and one y axis into the host, shares their axis cores with a point graph (drawn in
 * front) and a grid (drawn behind), and adds rotated axis captions. Points can be loaded from or
 * saved to a text file: a count line, one tab-separated "x y" line per point, and an optional
 * "[Name]=" line. Four text boxes, enabled by edit flags, change each axis's absolute min or max;
 * every edit goes through checkNewRange and then checkCurrentMinAndRange. Before OK or saving,
 * interpolateToMinPointCount pads the list up to minPoints, either by repeating the last point or
 * by linear interpolation that respects the graph's minimum x and y distances.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.IGfWPF;
using IXRIRIO.IGfAllBase;
using IXRIRIO.DiagramLogic;

namespace IXRIRIO.TrovisCommonTools3.EditLineDialog {
    /// <summary>
    /// Interaktionslogik für CEditLineUserControl.xaml
    /// </summary>
    public partial class CEditLineUserControl : UserControl {
        // members
        private IApplicationInfo m_applicationInfo;
        /// <summary>
        /// Bit flags read by onEditRangesChanged, fitMinMax, interpolateToMinPointCount,
        /// removeEqualLastPointsIfRequired and zoomXAxe; they are written through editFlags so the
        /// range boxes stay in step with them.
        /// </summary>
        private EEditXYLineFlags m_editFlags;

        /// <summary>
        /// Holds the edited point list; the constructor gives it the same axis cores as grid, xAxe
        /// and yAxe, so all of them map values through one scale.
        /// </summary>
        internal CCharacteristicLineGraph graph { get; private set; } = new CCharacteristicLineGraph();
        internal CGrid grid { get; private set; } = new CGrid();
        internal CXAxe xAxe { get; private set; } = new CXAxe();
        internal CYAxe yAxe { get; private set; } = new CYAxe();

        /// <summary>
        /// Write-only; assigning false does nothing, so it never clears a mode that is already set.
        /// </summary>
        public bool decreasing { set { if ( value ) graph.monotoneMode = CCharacteristicLineGraph.TMonotoneMode.decreasing; } }
        public double deltaX { set { graph.minXDist = value; } }
        public double deltaY { set { graph.minYDist = value; } }
        /// <summary>
        /// Setting the flags immediately enables or disables the four range boxes and shows or
        /// collapses their group box.
        /// </summary>
        public EEditXYLineFlags editFlags { get { return m_editFlags; } set { m_editFlags = value; onEditRangesChanged(); } }
        public string filename { get { return (string)GetValue(filenameProperty); } set { SetValue(filenameProperty, value); } }
        /// <summary>
        /// This is the graph's own list rather than a copy, so adding, clearing or sorting it
        /// changes what the graph holds.
        /// </summary>
        public IList<CCharacteristicGraphPoint> graphData { get { return graph.points; } }
        public bool increasing { set { if ( value ) graph.monotoneMode = CCharacteristicLineGraph.TMonotoneMode.increasing; } }
        public int maxPoints { get { return graph.maxPoints; } set { graph.maxPoints = value; } }
        /// <summary>
        /// Target point count for interpolateToMinPointCount, fillWithLastPoint and
        /// updateMinmumRange; at its default of 0 no padding ever happens.
        /// </summary>
        public int minPoints { get; set; }
        public Visibility okCancelButtonVisibility { get { return (Visibility)GetValue(okCancelButtonVisibilityProperty); } set { SetValue(okCancelButtonVisibilityProperty, value); } }
        public bool showArrows { set { xAxe.isArrowVisible = value; yAxe.isArrowVisible = value; } }
        public bool showGridX { set { grid.showXGrid = value; } }
        public bool showGridY { set { grid.showYGrid = value; } }
        /// <summary>
        /// true pins the graph's aspect ratio to 1.0; false assigns NaN instead of a ratio.
        /// </summary>
        public bool squareSize { set { if ( value ) m_ctrlIGfWPF.graphAspectRatio = 1.0; else m_ctrlIGfWPF.graphAspectRatio = double.NaN; } }


        /// <summary>
        /// Receives the base name of the last file loaded or saved, with the directory and
        /// extension removed; its default is an empty string.
        /// </summary>
        public static readonly DependencyProperty filenameProperty =
            DependencyProperty.Register("filename"
                                       ,typeof(string)
                                       ,typeof(CEditLineUserControl)
                                       ,new FrameworkPropertyMetadata("",FrameworkPropertyMetadataOptions.None)
            );

        /// <summary>
        /// Defaults to Visible.
        /// </summary>
        public static readonly DependencyProperty okCancelButtonVisibilityProperty =
            DependencyProperty.Register("okCancelButtonVisibility"
                                       ,typeof(Visibility)
                                       ,typeof(CEditLineUserControl)
                                       ,new FrameworkPropertyMetadata(Visibility.Visible,FrameworkPropertyMetadataOptions.None)
            );

        // constructor
        public CEditLineUserControl(IApplicationInfo a_applicationInfo, string a_strXName, string a_strYName) {
            // Must run first: m_ctrlIGfWPF and the range boxes and labels used below are created
            // by the XAML.
            InitializeComponent();

            m_applicationInfo               = a_applicationInfo;
            // a_applicationInfo must not be null, because its language is read here and it is
            // later passed to every message box.
            m_ctrlIGfWPF.language           = m_applicationInfo.language;
            m_ctrlIGfWPF.legendAreaWidth    = new GridLength(400);
            m_ctrlIGfWPF.XAxes.Add(xAxe);
            m_ctrlIGfWPF.YAxes.Add(yAxe);

            // The graph and the grid share the axes' cores, so zooming or panning an axis moves
            // the curve and the grid lines together.
            graph.xAxeCore                  = xAxe.axeCore;
            graph.yAxeCore                  = yAxe.axeCore;
            grid.xAxeCore                   = xAxe.axeCore;
            grid.yAxeCore                   = yAxe.axeCore;

            m_ctrlIGfWPF.toolbar.isXLockVisible         = false;
            m_ctrlIGfWPF.toolbar.isYLockVisible         = false;
            m_ctrlIGfWPF.toolbar.isZoomDefaultVisible   = false;
            // The curve goes into the foreground panel and the grid into the background panel, so
            // grid lines are drawn behind the curve.
            m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Add(graph);
            m_ctrlIGfWPF.backgroundMainGraphPanel.Children.Add(grid);

            // text blocks
            m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Add
                (new TextBlock {
                     Text                   = a_strXName,
                     VerticalAlignment      = VerticalAlignment.Bottom,
                     HorizontalAlignment    = HorizontalAlignment.Right,
                     Margin                 = new Thickness(10, 3, 10, 3)
                 });
                 
            // The -90 degree render transform turns the caption about its top-left corner, so the
            // text first points upward out of its slot; the Loaded handler below pushes it down to
            // compensate.
            TextBlock ctrlTextBlockYName    = new TextBlock {
                                                  Text                  = a_strYName,
                                                  VerticalAlignment     = VerticalAlignment.Top,
                                                  HorizontalAlignment   = HorizontalAlignment.Left,
                                                  RenderTransform      = new RotateTransform(-90)
                                              };
            m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Add(ctrlTextBlockYName);
            m_ctrlIGfWPF.Loaded += (s, e) => {
                                       // Measuring with unlimited space gives the caption's
                                       // natural unrotated size; that width becomes the rotated
                                       // text's height, so a top margin of width plus 10 moves the
                                       // whole caption into view.
                                       ctrlTextBlockYName.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                                       ctrlTextBlockYName.Margin = new Thickness(3,
                                                                                 ctrlTextBlockYName.DesiredSize.Width + 10,
                                                                                 0,
                                                                                 0);
                                   };
            // axes
            xAxe.minimumRange = 0.000000001;
            // Both axes start with a tiny minimum range, so checkNewRange accepts almost any
            // positive range until updateMinmumRange raises the limit.
            yAxe.minimumRange = 0.000000001;

            CStaticLanguage.rm.translateObject(this);
        }

        // event handlers
        private void COKButton_Click(object sender, RoutedEventArgs e) {
            // OK only pads the point list to minPoints; nothing in this handler closes a window.
            interpolateToMinPointCount();
        }

        private void m_ctrlLoadCharacteristicButton_Click(object sender, RoutedEventArgs e) {
            // Both loading and saving use plain .txt files in the count, points, optional name
            // layout.
            Microsoft.Win32.OpenFileDialog ctrlOpenFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "*.txt|*.txt"
            };

            if ( ctrlOpenFileDialog.ShowDialog() == true ) {
                try {
                    // read txt file
                    using ( StreamReader sr = new StreamReader(ctrlOpenFileDialog.FileName) ) {
                        // The first line must be the point count; a non-numeric line or an empty
                        // file makes int.Parse throw, and the catch below turns that into the
                        // generic load error.
                        int iTotalCount = int.Parse(sr.ReadLine());

                        // check
                        if ( iTotalCount > maxPoints ) {
                            // Too many points (more than maxPoints) and too few (fewer than 2) get
                            // their own messages and return before the current points are touched.
                            CMessageBox.get(m_applicationInfo).Show(CStaticLanguage.rm.getString("strUnableToLoad1")
                                                ,CStaticLanguage.rm.getString("strError")
                                                ,ProviderMessageBoxButtons.OK
                                                ,ProviderMessageBoxIcon.Error
                                                ,ProviderMessageBoxDefaultButton.Button1);
                            return;
                        } else if ( iTotalCount < 2 ) {
                            CMessageBox.get(m_applicationInfo).Show(CStaticLanguage.rm.getString("strUnableToLoad2")
                                                ,CStaticLanguage.rm.getString("strError")
                                                ,ProviderMessageBoxButtons.OK
                                                ,ProviderMessageBoxIcon.Error
                                                ,ProviderMessageBoxDefaultButton.Button1);
                            return;
                        }

                        // load data
                        graphData.Clear();

                        // The list was cleared just before this loop, so if a line fails to parse,
                        // the points read up to that line stay in the graph. For example,
                        // "1.5\t20" becomes (1.5, 20) using invariant culture.
                        for ( int i = 0; i < iTotalCount; i++ ) {
                            // Only the first two tab-separated fields are used; a line with fewer
                            // fields throws, and a missing line (null) throws as well, and both go
                            // to the catch.
                            string[] arrstrParts = sr.ReadLine().Split('\t');
                            graphData.Add(new CCharacteristicGraphPoint(double.Parse(arrstrParts[0]
                                                                                     ,System.Globalization.NumberFormatInfo.InvariantInfo)
                                                                       ,double.Parse(arrstrParts[1]
                                                                                     ,System.Globalization.NumberFormatInfo.InvariantInfo)
                                                                       ,graph));
                        }

                        // The optional line after the points sets the graph name from the text
                        // after the first '=', trimmed, so "[Name]= Curve 1" gives "Curve 1".
                        string strNameLine = sr.ReadLine();
                        if ( strNameLine != null && strNameLine.StartsWith("[Name]") ) {
                            graph.graphName = strNameLine.Substring(strNameLine.IndexOf('=') + 1).Trim();
                        }
                       
                        // fit
                        fitMinMax();
                        // fitMinMax only widens the absolute ranges in the directions whose edit
                        // flags are set; the boxes are refreshed afterwards so they show the
                        // widened limits.
                        updateRangeTextBoxesAndLabels();

                        // Only the y window is clamped here before zoomMax(true) shows the whole
                        // range.
                        checkCurrentMinAndRange(yAxe.axeCore);
                        m_ctrlIGfWPF.zoomMax(true);

                        // save name
                        string strFilename = ctrlOpenFileDialog.FileName;
                        // The extension is cut at the last dot, then the directory at the last
                        // backslash, so "C:\data\curve.v2.txt" becomes "C:\data\curve.v2" and then
                        // "curve.v2".
                        if ( strFilename.IndexOf('.') > 0 ) {
                            strFilename = strFilename.Substring(0, strFilename.LastIndexOf('.'));
                        }
                        if ( strFilename.IndexOf('\\') >= 0 ) {
                            strFilename = strFilename.Substring(strFilename.LastIndexOf('\\') + 1);
                        }

                        filename = strFilename;
                    }
                } catch ( Exception ) {
                    // Any exception during reading or parsing ends up here and shows one general
                    // error message.
                    CMessageBox.get(m_applicationInfo).Show(CStaticLanguage.rm.getString("strUnableToLoad")
                                        ,CStaticLanguage.rm.getString("strError")
                                        ,ProviderMessageBoxButtons.OK
                                        ,ProviderMessageBoxIcon.Error
                                        ,ProviderMessageBoxDefaultButton.Button1);
                }
            } 
        }

        /// <summary>
        /// Both comma and point are accepted as the decimal separator, so "12,5" parses as 12.5.
        /// The min stays fixed and the range is recomputed: with min 0, typing 100 gives range 100.
        /// If the text does not parse or checkNewRange rejects the range, the boxes are rewritten
        /// with the current limits.
        /// </summary>
        private void m_ctrlXMaxTextBox_LostFocus(object sender, RoutedEventArgs e) {
            // parse
            double    fValue;
            bool    bParsed = double.TryParse(m_ctrlXMaxTextBox.Text.Replace(",", ".")
                                              ,System.Globalization.NumberStyles.Float
                                              ,System.Globalization.CultureInfo.InvariantCulture
                                              ,out fValue);
            if ( bParsed ) {
                // calculate new range
                double fNewRange = fValue - xAxe.axeCore.absoluteMin;

                // check
                if ( checkNewRange(xAxe.axeCore, fNewRange) ) {
                    // set new range
                    xAxe.axeCore.absoluteRange = fNewRange;
                    checkCurrentMinAndRange(xAxe.axeCore);
                    return;
                }
            }
            updateRangeTextBoxesAndLabels();
        }

        /// <summary>
        /// The max stays fixed: absoluteMax is read before the min changes, then both min and range
        /// are set. With max 100, typing 20 gives min 20 and range 80. A value above the max gives
        /// a negative range, which is rejected, and the text is reset.
        /// </summary>
        private void m_ctrlXMinTextBox_LostFocus(object sender, RoutedEventArgs e) {
            // parse
            double    fValue;
            bool    bParsed = double.TryParse(m_ctrlXMinTextBox.Text.Replace(",", ".")
                                              ,System.Globalization.NumberStyles.Float
                                              ,System.Globalization.CultureInfo.InvariantCulture
                                              ,out fValue);
            if ( bParsed ) {
                // calculate new range
                double fNewRange = xAxe.axeCore.absoluteMax - fValue;

                // check
                if ( checkNewRange(xAxe.axeCore, fNewRange) ) {
                    // set new range
                    xAxe.axeCore.absoluteMin = fValue;
                    xAxe.axeCore.absoluteRange = fNewRange;
                    checkCurrentMinAndRange(xAxe.axeCore);
                    return;
                }
            }
            updateRangeTextBoxesAndLabels();
        }

        /// <summary>
        /// Same as the x-max handler but for the y axis: with min -10, typing 50 gives range 60.
        /// </summary>
        private void m_ctrlYMaxTextBox_LostFocus(object sender, RoutedEventArgs e) {
            // parse
            double    fValue;
            bool    bParsed = double.TryParse(m_ctrlYMaxTextBox.Text.Replace(",", ".")
                                              ,System.Globalization.NumberStyles.Float
                                              ,System.Globalization.CultureInfo.InvariantCulture
                                              ,out fValue);
            if ( bParsed ) {
                // calculate new range
                double fNewRange = fValue - yAxe.axeCore.absoluteMin;

                // A rejected range falls through to the reset below; the axis keeps its old
                // limits.
                if ( checkNewRange(yAxe.axeCore, fNewRange) ) {
                    // set new range
                    yAxe.axeCore.absoluteRange = fNewRange;
                    checkCurrentMinAndRange(yAxe.axeCore);
                    return;
                }
            }
            updateRangeTextBoxesAndLabels();
        }

        /// <summary>
        /// Same as the x-min handler but for the y axis: the max is held and the new min must stay
        /// below it by at least minimumRange.
        /// </summary>
        private void m_ctrlYMinTextBox_LostFocus(object sender, RoutedEventArgs e) {
            // parse
            double    fValue;
            bool    bParsed = double.TryParse(m_ctrlYMinTextBox.Text.Replace(",", ".")
                                              ,System.Globalization.NumberStyles.Float
                                              ,System.Globalization.CultureInfo.InvariantCulture
                                              ,out fValue);
            if ( bParsed ) {
                // calculate new range
                double fNewRange = yAxe.axeCore.absoluteMax - fValue;

                // check
                if ( checkNewRange(yAxe.axeCore, fNewRange) ) {
                    // set new range
                    yAxe.axeCore.absoluteMin = fValue;
                    yAxe.axeCore.absoluteRange = fNewRange;
                    checkCurrentMinAndRange(yAxe.axeCore);
                    return;
                }
            }
            updateRangeTextBoxesAndLabels();
        }

        /// <summary>
        /// The file is written in the same layout the load handler reads: the count, one
        /// "x&lt;TAB&gt;y" line per point in invariant culture, then "[Name]=" only when the name
        /// is not empty.
        /// </summary>
        private void m_ctrlSaveCharacteristicButton_Click(object sender, RoutedEventArgs e) {
            Microsoft.Win32.SaveFileDialog ctrlSaveFileDialog = new Microsoft.Win32.SaveFileDialog {
                Filter = "*.txt|*.txt"
            };

            if ( ctrlSaveFileDialog.ShowDialog() == true ) {
                // Padding runs before writing, so the saved count already includes any points
                // added to reach minPoints.
                interpolateToMinPointCount();

                FileStream    fs = null;
                StreamWriter    sw = null;

                try {
                    // save data
                    fs = new FileStream(ctrlSaveFileDialog.FileName, FileMode.Create);
                    sw = new StreamWriter(fs, Encoding.ASCII);
                    sw.WriteLine(graphData.Count.ToString());

                    for ( int i = 0; i < graphData.Count; i++ ) {
                        sw.WriteLine(graphData[i].x.ToString(System.Globalization.CultureInfo.InvariantCulture)  +
                                     "\t" +
                                     graphData[i].y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }

                    // save name
                    if ( graph.graphName != string.Empty ) {
                        sw.WriteLine("[Name]=" + graph.graphName);
                    }

                    // The writer is closed before the stream, so buffered text is flushed before
                    // the file handle is released.
                    sw.Close();
                    fs.Close();

                    // save name
                    string strFilename = ctrlSaveFileDialog.FileName;
                    if ( strFilename.IndexOf('.') > 0 ) {
                        strFilename = strFilename.Substring(0, strFilename.LastIndexOf('.'));
                    }
                    if ( strFilename.IndexOf('\\') >= 0 ) {
                        strFilename = strFilename.Substring(strFilename.LastIndexOf('\\') + 1);
                    }

                    filename = strFilename;
                } catch ( Exception ) {
                    CMessageBox.get(m_applicationInfo).Show(CStaticLanguage.rm.getString("strUnableToSave")
                                        ,CStaticLanguage.rm.getString("strError")
                                        ,ProviderMessageBoxButtons.OK
                                        ,ProviderMessageBoxIcon.Error
                                        ,ProviderMessageBoxDefaultButton.Button1);

                    // On failure, whichever of the writer and stream was already created is
                    // closed, after the error message is shown.
                    if ( sw != null ) {
                        sw.Close();
                    }
                    if ( fs != null ) {
                        fs.Close();
                    }
                }
            }
        }

        // helper routines
        private void checkCurrentMinAndRange(CAxeCore a_axeCore) {
            // Keeps the visible window inside the absolute limits. The order matters: first raise
            // the start, then shrink the width, then shift the window left if its end is still
            // past the limit. With absolute 0..100 and a window of 80 wide 40, the end 120 is too
            // far, so the start becomes 60.
            if ( a_axeCore.currentMin < a_axeCore.absoluteMin ) {
                a_axeCore.currentMin = a_axeCore.absoluteMin;
            }
            if ( a_axeCore.currentRange > a_axeCore.absoluteRange ) {
                a_axeCore.currentRange = a_axeCore.absoluteRange;
            }
            if ( a_axeCore.currentMax > a_axeCore.absoluteMax ) {
                a_axeCore.currentMin = a_axeCore.absoluteMax - a_axeCore.currentRange;
            }
        }

        /// <summary>
        /// Rejects negative ranges and any range below the axis core's minimumRange; as long as
        /// that minimum is positive, a zero range is rejected too.
        /// </summary>
        private bool checkNewRange(CAxeCore a_axeCore, double a_fNewRange) {
            // no range (too small)
            if ( a_fNewRange < 0 ) {
                return false;
            }
            if ( a_fNewRange < a_axeCore.minimumRange ) {
                return false;
            }
            return true; // everything alright
        }

        /// <summary>
        /// Appends copies of the last point until the count reaches minPoints: 3 points with
        /// minPoints 5 gives two copies. Last() needs at least one point, and the caller makes sure
        /// there are at least two.
        /// </summary>
        private void fillWithLastPoint() {
            int        iPointCount         = graphData.Count;
            int        iSurplusPoints        = minPoints - iPointCount;
            CCharacteristicGraphPoint    lastPoint            = graphData.Last();

            for ( int i = 0; i < iSurplusPoints; i++ ) {
                graphData.Add(new CCharacteristicGraphPoint(lastPoint.x, lastPoint.y, graph));
            }
        }

        /// <summary>
        /// Only widens, never narrows. Lowering absoluteMin keeps absoluteRange, so the upper end
        /// moves down by the same amount, and the max check for the same point then compares
        /// against that moved end.
        /// </summary>
        private void fitMinMax() {
            foreach ( CCharacteristicGraphPoint point in graphData ) {
                // x min
                if ( (m_editFlags & EEditXYLineFlags.EditMinX) == EEditXYLineFlags.EditMinX &&
                     point.x < xAxe.axeCore.absoluteMin ) {
                    xAxe.axeCore.absoluteMin = point.x;
                }

                // y min
                if ( (m_editFlags & EEditXYLineFlags.EditMinY) == EEditXYLineFlags.EditMinY &&
                     point.y < yAxe.axeCore.absoluteMin ) {
                    yAxe.axeCore.absoluteMin = point.y;
                }

                // x max
                if ( (m_editFlags & EEditXYLineFlags.EditMaxX) == EEditXYLineFlags.EditMaxX &&
                     point.x > xAxe.axeCore.absoluteMin + xAxe.axeCore.absoluteRange ) {
                    xAxe.axeCore.absoluteRange = point.x - xAxe.axeCore.absoluteMin;
                }

                // y max
                if ( (m_editFlags & EEditXYLineFlags.EditMaxY) == EEditXYLineFlags.EditMaxY &&
                     point.y > yAxe.axeCore.absoluteMin + yAxe.axeCore.absoluteRange ) {
                    yAxe.axeCore.absoluteRange = point.y - yAxe.axeCore.absoluteMin;
                }
            }
        }

        /// <summary>
        /// Splits minPoints minus the current count among the segments between neighbouring points.
        /// It uses the segments' x lengths, kept in a SortedList keyed by length with the segment
        /// index as the value.
        /// </summary>
        private void interpolateLinear() {
            int        iPointCount                     = graphData.Count;
            int[]    arrInterpolatedPointsPerSection    = new int[iPointCount - 1];
            double[]   arrXPerSection                    = new double[iPointCount - 1];
            double    fWholeXDist                        = graphData[iPointCount - 1].x - graphData[0].x;
            SortedList    sortedListXPerSection            = new SortedList();

            for ( int i = 0; i < iPointCount - 1; i++ ) {
                double    fXInSegment  = graphData[i + 1].x - graphData[i].x;
                arrXPerSection[i] = fXInSegment;
                // SortedList refuses duplicate keys, so equal lengths are nudged up by the axis
                // precision until the key is unique.
                while ( sortedListXPerSection.ContainsKey(fXInSegment) ) {
                    fXInSegment += xAxe.axeCore.currentPrecition;
                }
                sortedListXPerSection.Add(fXInSegment, i);
            }

            int    iAdditionalPoints = minPoints - iPointCount;

            while ( iAdditionalPoints > 0 ) {
                // The largest key is the last entry. That segment gets one point and goes back in
                // at half its key. With lengths 10 and 4 and 3 points to add: 10 gets one (key 5),
                // 5 gets one (key 2.5), then 4 gets one, giving 2 and 1.
                int    iPos = (int)sortedListXPerSection.GetByIndex(sortedListXPerSection.Count - 1);
                arrInterpolatedPointsPerSection[iPos]++;
                iAdditionalPoints--;

                double    fStep = (double)sortedListXPerSection.GetKey(sortedListXPerSection.Count - 1);
                sortedListXPerSection.RemoveAt(sortedListXPerSection.Count - 1);
                fStep /= 2;
                while ( sortedListXPerSection.ContainsKey(fStep) ) {
                    fStep += xAxe.axeCore.currentPrecition;
                }
                sortedListXPerSection.Add(fStep, iPos);
            }

            // check max value
            int[]    arrMaxInterpolatedPointsPerSection = new int[iPointCount - 1];

            // Each segment's cap is floor(length / minXDist) and floor(|dy| / minYDist), whichever
            // is smaller, minus 1. A limit is ignored when its minimum distance is within the axis
            // precision. For example, length 10 with minXDist 2 gives 5, so the cap is 4 interior
            // points.
            for ( int i = 0; i < iPointCount - 1; i++ ) {
                int iMaxByMinX = int.MaxValue;
                if ( Math.Abs(graph.minXDist) > xAxe.axeCore.currentPrecition ) {
                    iMaxByMinX = (int)(arrXPerSection[i] / graph.minXDist);
                }

                int iMaxByMinY = int.MaxValue;
                if ( Math.Abs(graph.minYDist) > yAxe.axeCore.currentPrecition ) {
                    // we do not have a linear function, hence we take the max delta y (that should be lower than x because the max x delta is only possible for the min y point)
                    // -1 for security
                    iMaxByMinY = (int)(Math.Abs(graphData[i + 1].y - graphData[i].y) / graph.minYDist);
                }
                arrMaxInterpolatedPointsPerSection[i] = Math.Min(iMaxByMinX, iMaxByMinY) - 1;
            }

            // take points out of section where more were allocated
            int    iPointsToReallocate = 0;
            int    iFreeAllocations = 0;
            for ( int i = 0; i < iPointCount - 1; i++ ) {
                if ( arrInterpolatedPointsPerSection[i] > arrMaxInterpolatedPointsPerSection[i] ) {
                    iPointsToReallocate += arrInterpolatedPointsPerSection[i] - arrMaxInterpolatedPointsPerSection[i];
                    arrInterpolatedPointsPerSection[i] = arrMaxInterpolatedPointsPerSection[i];
                } else {
                    iFreeAllocations += arrMaxInterpolatedPointsPerSection[i] - arrInterpolatedPointsPerSection[i];
                }
            }

            // check
            if ( iFreeAllocations < iPointsToReallocate ) {
                throw new Exception("Unable to interpolate all required points. Too many.");
            }

            // reallocate
            int    iReallocationPos = 0;
            while ( iPointsToReallocate > 0 ) {
                if ( arrInterpolatedPointsPerSection[iReallocationPos] < arrMaxInterpolatedPointsPerSection[iReallocationPos] ) {
                    iPointsToReallocate--;
                    arrInterpolatedPointsPerSection[iReallocationPos]++;
                }
                iReallocationPos++;
                if ( iReallocationPos == iPointCount - 1 ) {
                    iReallocationPos = 0;
                }
            }

            // interpolate
            for ( int i = 0; i < iPointCount - 1; i++ ) {
                // A segment with n new points is split into n+1 equal steps, and y follows the
                // straight line between its ends. From (0,0) to (10,20) with 4 points, the new
                // points are at x 2, 4, 6, 8 and y 4, 8, 12, 16. New points are appended at the
                // end, so indices i and i+1 still refer to the original pair.
                double    fXStep                = arrXPerSection[i] / (arrInterpolatedPointsPerSection[i] + 1);
                double    fCurrentXInSection    = fXStep;
                double    fYDiffPerX          = (graphData[i + 1].y - graphData[i].y) / (graphData[i + 1].x - graphData[i].x);

                for ( int j = 0; j < arrInterpolatedPointsPerSection[i]; j++ ) {
                    double fYDelta = fYDiffPerX * fCurrentXInSection;
                    graphData.Add(new CCharacteristicGraphPoint(graphData[i].x + fCurrentXInSection, graphData[i].y + fYDelta, graph));
                    fCurrentXInSection += fXStep;
                }
            }

            // sort
            sortByX();
        }

        /// <summary>
        /// Does nothing with fewer than 2 points or when the count already reaches minPoints; the
        /// FillWithLastPoint flag chooses repeating the last point over linear interpolation.
        /// </summary>
        internal void interpolateToMinPointCount() {
            // number of points in the graph
            int        iPointCount     = graphData.Count;
            // any point to interpolate
            if ( iPointCount < 2 ) {
                return;
            }
            // more points to interpolate
            int        iPointsToFill   = minPoints - iPointCount;
            if ( iPointsToFill <= 0 ) {
                return;
            }
            // fill with last point
            if ( (editFlags & EEditXYLineFlags.FillWithLastPoint) == EEditXYLineFlags.FillWithLastPoint ) {
                fillWithLastPoint();
                return;
            }
            // linear interpolation
            interpolateLinear();
        }

        /// <summary>
        /// Each box is enabled by its own flag, and the whole range group box is collapsed when
        /// none of the four is editable.
        /// </summary>
        private void onEditRangesChanged() {
            m_ctrlXMinTextBox.IsEnabled = (m_editFlags & EEditXYLineFlags.EditMinX) == EEditXYLineFlags.EditMinX;
            m_ctrlYMinTextBox.IsEnabled = (m_editFlags & EEditXYLineFlags.EditMinY) == EEditXYLineFlags.EditMinY;
            m_ctrlXMaxTextBox.IsEnabled = (m_editFlags & EEditXYLineFlags.EditMaxX) == EEditXYLineFlags.EditMaxX;
            m_ctrlYMaxTextBox.IsEnabled = (m_editFlags & EEditXYLineFlags.EditMaxY) == EEditXYLineFlags.EditMaxY;
            if ( m_ctrlXMinTextBox.IsEnabled ||
                 m_ctrlYMinTextBox.IsEnabled ||
                 m_ctrlXMaxTextBox.IsEnabled ||
                 m_ctrlYMaxTextBox.IsEnabled ) {
                m_ctrlRangeGroupBox.Visibility = Visibility.Visible;
            } else {
                m_ctrlRangeGroupBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Undoes fillWithLastPoint: while the last two points are equal according to Equals, the
        /// second-to-last is removed, so A,B,B,B becomes A,B. It runs only when the
        /// FillWithLastPoint flag is set.
        /// </summary>
        internal void removeEqualLastPointsIfRequired() {
            if ( (editFlags & EEditXYLineFlags.FillWithLastPoint) == EEditXYLineFlags.FillWithLastPoint ) {
                while ( graph.pointCount >= 2 &&
                        graph.points[graph.pointCount - 1].Equals(graph.points[graph.pointCount - 2]) ) {
                    graph.points.RemoveAt(graph.pointCount - 2);
                }
            }
        }

        /// <summary>
        /// The points are copied to a List, sorted, and added back, so the graph sees one Clear
        /// followed by Adds in ascending x. List.Sort is not stable, so points with equal x may
        /// change order.
        /// </summary>
        private void sortByX() {
            List<CCharacteristicGraphPoint>    arrGraphData = new List<CCharacteristicGraphPoint>(graphData.Count);
            arrGraphData.AddRange(graphData);
            arrGraphData.Sort(sortX);
            graphData.Clear();
            foreach ( CCharacteristicGraphPoint point in arrGraphData ) {
                graphData.Add(point);
            }
        }

        private int sortX(CCharacteristicGraphPoint a, CCharacteristicGraphPoint b) {
            return a.x.CompareTo(b.x);
        }

        /// <summary>
        /// The minimum x range is minXDist times minPoints, for example 0.5 × 10 = 5. If that is
        /// below 1e-9, it falls back to 0.1 divided by the length of the fixed x format string, so
        /// a 4-character string gives 0.025. The current and default ranges are raised to that
        /// minimum when they are smaller.
        /// </summary>
        internal void updateMinmumRange() {
            // calculate
            double    fMinXStandardRange = 0.1 / graph.fixedXFormatString.Length;
            double    fMinXRange = graph.minXDist * minPoints;

            // check range
            if ( fMinXRange < 0.000000001 ) {
                fMinXRange = fMinXStandardRange;
            }

            // update range
            if ( xAxe.currentRange < fMinXRange ) {
                xAxe.currentRange = fMinXRange;
            }
            if ( xAxe.defaultRange < fMinXRange ) {
                xAxe.defaultRange = fMinXRange;
            }
            xAxe.minimumRange = fMinXRange;

            // calculate
            double    fMinYStandardRange = 0.1 / graph.fixedYFormatString.Length;
            double    fMinYRange = graph.minYDist * minPoints;

            // check range
            if ( fMinYRange < 0.000000001 ) {
                fMinYRange = fMinYStandardRange;
            }

            // update range
            if ( yAxe.currentRange < fMinYRange ) {
                yAxe.currentRange = fMinYRange;
            }
            if ( yAxe.defaultRange < fMinYRange ) {
                yAxe.defaultRange = fMinYRange;
            }
            yAxe.minimumRange = fMinYRange;
        }

        /// <summary>
        /// Rewrites the labels as the axis name plus "-Min" or "-Max" and the boxes with the
        /// absolute limits in the graph's fixed formats; the LostFocus handlers call it to undo
        /// rejected input.
        /// </summary>
        internal void updateRangeTextBoxesAndLabels() {
            m_ctrlXMinTextBlock.Text    = xAxe.axeName + "-Min";
            m_ctrlXMaxTextBlock.Text    = xAxe.axeName + "-Max";
            m_ctrlYMinTextBlock.Text    = yAxe.axeName + "-Min";
            m_ctrlYMaxTextBlock.Text    = yAxe.axeName + "-Max";
            m_ctrlXMinTextBox.Text      = xAxe.axeCore.getFixedFormatNumber(xAxe.axeCore.absoluteMin, graph.fixedXFormatString);
            m_ctrlXMaxTextBox.Text      = xAxe.axeCore.getFixedFormatNumber(xAxe.axeCore.absoluteMax, graph.fixedXFormatString);
            m_ctrlYMinTextBox.Text      = yAxe.axeCore.getFixedFormatNumber(yAxe.axeCore.absoluteMin, graph.fixedYFormatString);
            m_ctrlYMaxTextBox.Text      = yAxe.axeCore.getFixedFormatNumber(yAxe.axeCore.absoluteMax, graph.fixedYFormatString);
        }

        /// <summary>
        /// When ZoomXToContent is set, the current and default x window is set to the data's x
        /// extent padded on both sides and clipped to the absolute limits. It needs at least one
        /// point, since Min and Max throw on an empty list.
        /// </summary>
        internal void zoomXAxe() {
            if ( (m_editFlags & EEditXYLineFlags.ZoomXToContent) == EEditXYLineFlags.ZoomXToContent ) {
                double    fMinX = xAxe.absoluteMin;
                double    fMaxX = xAxe.absoluteMin + xAxe.absoluteRange;
                double    fDataMinX = graphData.Min((p) => p.x);
                double    fDataMaxX = graphData.Max((p) => p.x);
                fDataMinX -= (fDataMaxX - fDataMinX) * 0.05;
                // This pad is taken after the lower pad was applied, so the upper pad is larger:
                // data 0..100 gives a lower end of -5 and an upper end of 100 + 105 × 0.05 =
                // 105.25.
                fDataMaxX += (fDataMaxX - fDataMinX) * 0.05;
                if ( fDataMinX > fMinX ) fMinX = fDataMinX;
                if ( fDataMaxX < fMaxX ) fMaxX = fDataMaxX;

                xAxe.currentMin = fMinX;
                double    fNewRange = fMaxX - fMinX;
                if ( fNewRange < xAxe.minimumRange ) fNewRange = xAxe.minimumRange;
                xAxe.currentRange = fNewRange;

                // Copying the current window into the default makes a zoom back to default return
                // to this content-fitted view.
                xAxe.defaultMin = xAxe.currentMin;
                xAxe.defaultRange = xAxe.currentRange;
            }
        }
    }
}
