/*
 * Shows x-y point-line graphs on a CIGfWPF control, optionally in a left-docked tab control next
 * to a value table, and overlays shaded bands with border lines and labels. onCreate calls
 * createInternal to parse a flat ITreeItem list into the title, axes, legend settings and grids.
 * Later, onUpdateToSIF reads graph points and shade marks, and onUpdateFromSIF reads only the
 * title, axis names and comment. Each parser walks its list with a running offset, so items must
 * arrive in exactly the consumed order. m_bApplyDefaultValues chooses between rebuilding all
 * graphs and refreshing names and points in place. Printing draws a separate copy built by
 * createPrintIGfWPF.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TroFileManager;
using IXRIRIO.IGfWPF;
using IXRIRIO.IGfAllBase;
using IXRIRIO.SSGUIF;
using IXRIRIO.Common;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;
using CView = IXRIRIO.TrovisCommonTools3.CView;

namespace IXRIRIO.TrovisCommonSIF
{
    /// <summary>
    /// SIF visualizing x-y lines
    /// </summary>
    public class CLineXYSIF : CBaseSIF
    {

        #region helper classes

        /// <summary>
        /// Holds one shade mark parsed from ten consecutive ITreeItems. Instances are compared
        /// field by field, so updateShadeMarks can skip redrawing when nothing has changed.
        /// </summary>
        class CShadeMarksParameters
        {
            /// <summary>
            /// Every property has a private setter and is filled only by the constructor, so an
            /// instance does not change after parsing.
            /// </summary>
            public bool isVisible { get; private set; }
            public string orientation { get; private set; }
            public int yAxeNr { get; private set; }
            public double Value { get; private set; }
            public System.Windows.Media.Color startColor { get; private set; }
            public System.Windows.Media.Color endColor { get; private set; }
            public System.Windows.Media.Color borderColor { get; private set; }
            public string desc { get; private set; }
            public double otherDescValue { get; private set; }
            public string toolTip { get; private set; }

            /// <summary>
            /// Reads ten items in this order: visibility flag, orientation, y axis index, boundary
            /// value, start color, end color, border color, label text, label position on the other
            /// axis and tooltip. nOffset is passed by reference and ends ten items further on, so
            /// the caller continues right after this mark.
            /// </summary>
            public CShadeMarksParameters(IList<ITreeItem> a_params, ref int nOffset)
            {
                // Any nonzero integer counts as visible. A mark with 0 is still stored and
                // compared but draws nothing.
                this.isVisible = a_params[nOffset].intValue != 0;
                nOffset++;
                
                // Lower-cased and trimmed so the orientation switch in updateShadeMarks matches;
                // for example " Top " becomes "top".
                this.orientation = a_params[nOffset].Value.ToLowerInvariant().Trim();          
                nOffset++;

                // Used as an index into the control's YAxes, so it must be smaller than the number
                // of y axes configured in createInternal.
                this.yAxeNr = a_params[nOffset].intValue;
                nOffset++;

                // The boundary coordinate: a y value for top and bottom marks, an x value for left
                // and right marks.
                this.Value = a_params[nOffset].doubleValue;
                nOffset++;

                // CView.wpfColorFromString receives the ITreeItem itself, not its string Value.
                this.startColor = CView.wpfColorFromString(a_params[nOffset]);
                nOffset++;

                this.endColor = CView.wpfColorFromString(a_params[nOffset]);
                nOffset++;

                this.borderColor = CView.wpfColorFromString(a_params[nOffset]);
                nOffset++;

                this.desc = a_params[nOffset].Value;
                nOffset++;

                // The label position along the boundary line: an x value for top and bottom marks,
                // a y value for left and right marks.
                this.otherDescValue = a_params[nOffset].doubleValue;
                nOffset++;

                this.toolTip = a_params[nOffset].Value;
                nOffset++;
            }

            /// <summary>
            /// compare two objects
            /// </summary>
            /// <param name="obj">object to compare</param>
            /// <returns></returns>
            public override bool Equals(object obj)
            {
                // Any object that is not a CShadeMarksParameters, including null, compares
                // unequal.
                if (obj is CShadeMarksParameters)
                {
                    CShadeMarksParameters p = (CShadeMarksParameters)obj;
                    if (this.isVisible != p.isVisible)
                        return false;

                    if (this.orientation != p.orientation)
                        return false;

                    if (this.yAxeNr != p.yAxeNr)
                        return false;

                    // Doubles are compared exactly, so if Value is NaN the mark never equals
                    // itself and counts as changed on every update.
                    if (this.Value != p.Value)
                        return false;

                    if (this.startColor != p.startColor)
                        return false;

                    if (this.endColor != p.endColor)
                        return false;

                    if (this.borderColor != p.borderColor)
                        return false;                    

                    // String != is ordinal and case-sensitive, and two null strings compare equal.
                    if (this.desc != p.desc)
                        return false;                    

                    if (this.otherDescValue != p.otherDescValue)
                        return false;

                    if (this.toolTip != p.toolTip)
                        return false;

                    return true;
                }
                return false;
            }

            /// <summary>
            /// NOT IMPLEMENTED !!
            /// </summary>
            /// <returns>0</returns>
            public override int GetHashCode()
            {                
                // A constant hash stays consistent with Equals, because equal objects get equal
                // hashes. Hashed collections would place every instance in the same bucket.
                return 0;
            }
        }

        #endregion

        #region member variables

        /// <summary>
        /// main IGfWPF control
        /// </summary>
        protected CIGfWPF m_ctrlIGfWPFControl = null;

        /// <summary>
        /// control for displaying value table
        /// </summary>
        protected CValueTableControl m_ctrlValueTableControl = null;

        /// <summary>
        /// tabcontrol if both, the value table and the graph is configured to visible. Otherwise this is a reference to the m_ctrlIGfWPFControl
        /// </summary>
        protected FrameworkElement m_ctrlFrameworkElement = null;

        /// <summary>
        /// TextBlock of first tab item
        /// </summary>
        protected TextBlock m_ctrlGraphTabHeaderTextBlock = null;

        /// <summary>
        /// TextBlock of second tab item
        /// </summary>
        protected TextBlock m_ctrlValueTableTabHeaderTextBlock = null;

        /// <summary>
        /// legend item for the line graphs
        /// </summary>
        protected Type m_legentItemType;

        /// <summary>
        /// x axe has to be scaled automatically?
        /// </summary>
        protected bool m_bAutoZoomXAxe;

        /// <summary>
        /// fix printing format for x scaling
        /// </summary>
        protected string m_strFixedXFormatString = "0.0";

        /// <summary>
        /// fix printing format for y scaling
        /// </summary>
        protected string m_strFixedYFormatString = "0.0";

        /// <summary>
        /// title of the control
        /// </summary>
        protected string m_strTitle;

        /// <summary>
        /// apply the default values (standard constructor vs. SIF values and vice-versa)
        /// </summary>
        protected bool m_bApplyDefaultValues = true;
                
        /// <summary>
        /// Menge angezeigten Graphen
        /// </summary>
        private List<CPointLineGraph> m_lineGraphs = new List<CPointLineGraph>();

        /// <summary>
        /// list to manage the created items to the background main panel of the IGfWPF control
        /// </summary>
        private List<FrameworkElement> m_backgroundPanelShadeMarksElements = new List<FrameworkElement>();

        /// <summary>
        /// list to manage the created items to the foreground main panel of the IGfWPF control
        /// </summary>
        private List<FrameworkElement> m_foregroundPanelShadeMarksElements = new List<FrameworkElement>();

        /// <summary>
        /// holds the current shade marks parameters
        /// </summary>
        private List<CShadeMarksParameters> m_shadeMarksParameters = new List<CShadeMarksParameters>();

        #endregion

        #region internal methods

        /// <summary>
        /// management of the shademarks
        /// </summary>
        /// <param name="a_params"></param>
        /// <param name="a_nOffset"></param>
        protected void updateShadeMarks(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            // If the list ends at the offset, there is no shade mark section and the marks already
            // drawn are left as they are.
            if (a_params.Count > a_nOffset)
            {                
                // The count is followed by that many ten-item blocks, one per mark, each consumed
                // by the CShadeMarksParameters constructor.
                int nCountShadeMarks = a_params[a_nOffset].intValue;                
                a_nOffset++;

                List<CShadeMarksParameters> shadeMarksParameters = new List<CShadeMarksParameters>(nCountShadeMarks);
                for (int i = 0; i < nCountShadeMarks; i++)
                {
                    shadeMarksParameters.Add(new CShadeMarksParameters(a_params, ref a_nOffset));
                }

                // The lists count as equal only when their counts match and every position
                // matches. The same marks in a different order count as a change and cause a
                // redraw.
                bool isEquals = false;
                if (shadeMarksParameters.Count == m_shadeMarksParameters.Count)
                {                    
                    isEquals = true;
                    for (int i = 0; i < nCountShadeMarks; i++)
                    {
                        if (!(shadeMarksParameters[i].Equals(m_shadeMarksParameters[i])))
                        {
                            isEquals = false;
                            break;
                        }
                    }
                }

                // On any change, all previously created elements are removed and every visible
                // mark is rebuilt. If the list is unchanged, the existing elements stay untouched.
                if (!isEquals)
                {
                    m_shadeMarksParameters = shadeMarksParameters;

                    // Only elements recorded in the two tracking lists are removed, so grids and
                    // graphs on the same panels remain in place.
                    foreach (FrameworkElement elem in m_backgroundPanelShadeMarksElements)
                    {
                        m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Remove(elem);
                    }
                    m_backgroundPanelShadeMarksElements.Clear();

                    foreach (FrameworkElement elem in m_foregroundPanelShadeMarksElements)
                    {
                        m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Remove(elem);
                    }
                    m_foregroundPanelShadeMarksElements.Clear();


                    // Invisible marks are skipped here but stay in m_shadeMarksParameters, so
                    // switching a mark's visibility flag is detected as a change.
                    for (int i = 0; i < nCountShadeMarks; i++)
                    {
                        CShadeMarksParameters cp = shadeMarksParameters[i];
                        if (cp.isVisible)
                        {
                            // Shade marks always use the first x axis; the y axis comes from the
                            // mark's own index.
                            CXAxe axe = m_ctrlIGfWPFControl.XAxes[0];
                            CYAxe yAxe = m_ctrlIGfWPFControl.YAxes[cp.yAxeNr];

                            // Each visible mark yields three elements: a gradient fill in the
                            // background panel, plus a border line and a label in the foreground
                            // panel that also holds the graphs.
                            CShadeBlock sb = null;
                            // The border line uses borderColor at both ends, so it is drawn in one
                            // color. Its end points are set per orientation below.
                            CShadeBlock sbStraightLine = new CShadeBlock
                            {
                                xAxeCore = axe.axeCore,
                                yAxeCore = yAxe.axeCore,
                                isLine = true,
                                startColor = cp.borderColor,
                                endColor = cp.borderColor,
                            };
                            CAxeBoundText cbText = new CAxeBoundText
                            {
                                xAxeCore = axe.axeCore,
                                yAxeCore = yAxe.axeCore,
                                ToolTip = cp.toolTip,
                                text = cp.desc,
                                avoidClipping = true
                            };

                            // Coordinates use the axes' absolute min and range, not the current
                            // zoom, so fills reach across the full axis extent. Example for "top"
                            // with x absoluteMin 0 and absoluteRange 60, y absoluteMin 0 and
                            // absoluteRange 100, and Value 80: the fill runs from (0,80) to
                            // (60,100), the line from (0,80) to (60,80), and the label sits at
                            // (otherDescValue,80).
                            switch (cp.orientation)
                            {
                                case "top":
                                    // "top" fills from Value up to the y maximum and passes
                                    // startColor and endColor swapped compared with "bottom",
                                    // using the same colorAngle of 90.
                                    sb = new CShadeBlock
                                    {
                                        xAxeCore = axe.axeCore,
                                        yAxeCore = yAxe.axeCore,
                                        startColor = cp.endColor,
                                        endColor = cp.startColor,
                                        startPoint = new Point(axe.absoluteMin, cp.Value),
                                        endPoint = new Point(axe.absoluteMin + axe.absoluteRange, yAxe.absoluteMin + yAxe.absoluteRange),
                                        colorAngle = 90
                                    };

                                    sbStraightLine.startPoint = new Point(axe.absoluteMin, cp.Value);
                                    sbStraightLine.endPoint = new Point(axe.absoluteMin + axe.absoluteRange, cp.Value);

                                    cbText.anchorBottom = true;
                                    cbText.point = new Point(cp.otherDescValue, cp.Value);

                                    break;
                                case "bottom":
                                    // "bottom" fills from the y axis minimum up to Value across
                                    // the full x range.
                                    sb = new CShadeBlock
                                    {
                                        xAxeCore = axe.axeCore,
                                        yAxeCore = yAxe.axeCore,
                                        startColor = cp.startColor,
                                        endColor = cp.endColor,
                                        startPoint = new Point(axe.absoluteMin, yAxe.absoluteMin),
                                        endPoint = new Point(axe.absoluteMin + axe.absoluteRange, cp.Value),
                                        colorAngle = 90
                                    };

                                    sbStraightLine.startPoint = new Point(axe.absoluteMin, cp.Value);
                                    sbStraightLine.endPoint = new Point(axe.absoluteMin + axe.absoluteRange, cp.Value);

                                    // "top" sets anchorBottom and "bottom" clears it. Both place
                                    // the label on the boundary at (otherDescValue, Value).
                                    cbText.anchorBottom = false;
                                    cbText.point = new Point(cp.otherDescValue, cp.Value);

                                    break;
                                case "left":
                                    // "left" fills from the x axis minimum to Value over the full
                                    // y range, with colorAngle 0 and colors swapped as for "top".
                                    // The line is vertical at x = Value.
                                    sb = new CShadeBlock
                                    {
                                        xAxeCore = axe.axeCore,
                                        yAxeCore = yAxe.axeCore,
                                        startColor = cp.endColor,
                                        endColor = cp.startColor,
                                        startPoint = new Point(axe.absoluteMin, yAxe.absoluteMin),
                                        endPoint = new Point(cp.Value, yAxe.absoluteMin + yAxe.absoluteRange),
                                        colorAngle = 0
                                    };

                                    sbStraightLine.startPoint = new Point(cp.Value, yAxe.absoluteMin);
                                    sbStraightLine.endPoint = new Point(cp.Value, yAxe.absoluteMin + yAxe.absoluteRange);

                                    cbText.anchorBottom = true;
                                    // Vertical boundaries get rotated labels: 270 degrees for
                                    // "left" and 90 for "right", placed at (Value,
                                    // otherDescValue).
                                    cbText.rotationAngle = 270;
                                    cbText.point = new Point(cp.Value, cp.otherDescValue);

                                    break;
                                case "right":
                                    {
                                        // "right" fills from Value to the x axis maximum
                                        // (absoluteMin + absoluteRange) over the full y range.
                                        sb = new CShadeBlock
                                         {
                                             xAxeCore = axe.axeCore,
                                             yAxeCore = yAxe.axeCore,
                                             startColor = cp.startColor,
                                             endColor = cp.endColor,
                                             startPoint = new Point(cp.Value, yAxe.absoluteMin),
                                             endPoint = new Point(axe.absoluteMin + axe.absoluteRange, yAxe.absoluteMin + yAxe.absoluteRange),
                                             colorAngle = 0
                                         };

                                        sbStraightLine.startPoint = new Point(cp.Value, yAxe.absoluteMin);
                                        sbStraightLine.endPoint = new Point(cp.Value, yAxe.absoluteMin + yAxe.absoluteRange);

                                        cbText.anchorBottom = true;
                                        cbText.rotationAngle = 90;
                                        cbText.point = new Point(cp.Value, cp.otherDescValue);

                                        break;
                                    }
                                default:
                                    // Any orientation other than the four above throws. Marks
                                    // earlier in the list have already been added to the panels by
                                    // then.
                                    throw new ArgumentException("Unknown :" + cp.orientation);
                            }

                            // Each element goes onto its panel and into its tracking list
                            // together, so the next change removes exactly these elements.
                            m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Add(sb);
                            m_backgroundPanelShadeMarksElements.Add(sb);

                            m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(sbStraightLine);
                            m_foregroundPanelShadeMarksElements.Add(sbStraightLine);

                            m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(cbText);
                            m_foregroundPanelShadeMarksElements.Add(cbText);
                        }
                    }                        
                }                
            }
        }

        #endregion

        /// <summary>
        /// write onto dataset
        /// </summary>
        /// <param name="a_dataSet">the data-set</param>
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
        }

        /// <summary>
        /// returns the minimum size needed for printing
        /// </summary>
        /// <returns>(0, height of the legend area + 50)</returns>
        public override object getMinPrintSize()
        {
            // Builds a full print copy only to measure its legend. With a visible legend, the
            // copy's legend panel already holds a 50 high Border.
            CIGfWPF igfWPF = createPrintIGfWPF();

            // Measuring with infinite space gives the panel's natural height. For example, a
            // desired height of 120 returns (0, 170); a width of 0 sets no minimum width.
            igfWPF.legendAreaStackPanel.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));

            return new System.Windows.Size(0, igfWPF.legendAreaStackPanel.DesiredSize.Height + 50);
        }


        /// <summary>
        /// returns 0
        /// </summary>
        /// <returns>0 ;-)</returns>
        public override int getReadItemCount()
        {
            return 0;
        }

        /// <summary>
        /// returns 0
        /// </summary>
        /// <returns>0 ;-)</returns>
        public override int getWriteItemCount()
        {
            return 0;
        }

        /// <summary>
        /// setup control from SIF.
        /// </summary>
        /// <param name="a_params">SIF description</param>
        /// <param name="a_applicationInfo"></param>
        protected override Object onCreate(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // onCreate may run only once per instance: a second call, made after the graph control
            // exists, throws InvalidOperationException.
            if (m_ctrlIGfWPFControl != null)
            {
                throw new InvalidOperationException();
            }

            // Runs before createInternal, which hands this.language to the new graph and value
            // table controls.
            this.setLanguage(a_applicationInfo.language);
            int nOffset = 0;
            createInternal(a_params, ref nOffset);

            // Forces the first onUpdateToSIF to build the graphs from scratch.
            m_bApplyDefaultValues = true;

            // Either the tab control or the bare graph control, depending on the view mode item
            // read by createInternal.
            return m_ctrlFrameworkElement;
        }

        /// <summary>
        /// callback when UI text has to be updated
        /// </summary>
        protected override void onLanguageChanged(String a_language)
        {
            // Set before the header texts below are fetched with getString.
            CStaticLanguage.rm.setLanguage(a_language);

            // "is Object" is a null check. Before onCreate has built the control, only the static
            // language is changed.
            if (m_ctrlIGfWPFControl is Object)
            {
                m_ctrlIGfWPFControl.language = a_language;

                WM_UpdateEvent(EventArgs.Empty, this);

                // The header text blocks exist only in tab mode (nonzero view mode item), so in
                // graph-only mode they remain null.
                if (m_ctrlGraphTabHeaderTextBlock is Object)
                {
                    m_ctrlGraphTabHeaderTextBlock.Text = CStaticLanguage.rm.getString("strGraph");
                }

                if (m_ctrlValueTableTabHeaderTextBlock is Object)
                {
                    m_ctrlValueTableTabHeaderTextBlock.Text = CStaticLanguage.rm.getString("strValueTable");
                }

                if (m_ctrlValueTableControl is Object)
                {
                    m_ctrlValueTableControl.setLanguage(a_language);
                }
            }
        }

        /// <summary>
        /// called when control has to be read from device
        /// </summary>
        /// <param name="a_params"></param>
        /// <param name="a_applicationInfo">informations about the application</param>
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            // This class reads no device items (getReadItemCount returns 0), so success is
            // returned without touching a_params.
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// called when control has to be transferred to device
        /// </summary>
        /// <param name="a_params"></param>
        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// print a specified area
        /// </summary>
        /// <param name="a_graphics">Drawing-object</param>
        /// <param name="a_Rect">Rectangle of the area that should be drawn</param>
        public override void print(Object a_graphics, Object a_Rect)
        {
            // a_graphics must be a DrawingContext and a_Rect a Rect; any other types make these
            // casts throw InvalidCastException.
            DrawingContext dc = (DrawingContext)a_graphics;

            // A fresh copy is laid out, so the on-screen control's size and layout are not changed
            // by printing.
            var ctrlIGfWPFControl = createPrintIGfWPF();
            
            ctrlIGfWPFControl.Width = ((Rect)a_Rect).Width;
            ctrlIGfWPFControl.Height = ((Rect)a_Rect).Height;
            // The new copy is not part of any visual tree, so Measure, Arrange and UpdateLayout
            // are called explicitly to lay it out at the target size before the brush renders it.
            ctrlIGfWPFControl.Measure(((Rect)a_Rect).Size);
            ctrlIGfWPFControl.Arrange(new Rect(((Rect)a_Rect).Size));
            ctrlIGfWPFControl.InvalidateVisual();
            ctrlIGfWPFControl.UpdateLayout();

            // Viewbox is in absolute units covering the copy laid out at the origin with a_Rect's
            // size, and there is no stretching, so the copy is drawn one to one into the target area.
            VisualBrush vb = new VisualBrush(ctrlIGfWPFControl)
            {
                Stretch = Stretch.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top,
                ViewboxUnits = BrushMappingMode.Absolute,
                Viewbox = new Rect(((Rect)a_Rect).Size)
            };

            dc.DrawRectangle(vb, null, (Rect)a_Rect);
        }

        /// <summary>
        /// read stored values from file
        /// </summary>
        /// <param name="a_file">file object</param>
        public override void readFromFile(CTroFile a_file)
        {
        }

        /// <summary>
        /// unlock + return to default view
        /// </summary>
        public override void reinitialize()
        {
            ((CXMarkMainGraphPanel)(m_ctrlIGfWPFControl.foregroundMainGraphPanel)).clearXMarkers();
            
            // After the X markers are cleared, the x axis and every y axis return to the min and
            // range that createInternal stored as defaults. For an x range item "5,auto", the
            // default range is 5.
            m_ctrlIGfWPFControl.XAxes[0].currentMin = m_ctrlIGfWPFControl.XAxes[0].defaultMin;
            m_ctrlIGfWPFControl.XAxes[0].currentRange = m_ctrlIGfWPFControl.XAxes[0].defaultRange;
            
            foreach (CYAxe axe in m_ctrlIGfWPFControl.YAxes)
            {
                axe.currentMin = axe.defaultMin;
                axe.currentRange = axe.defaultRange;
            }

            // The next onUpdateToSIF then rebuilds all graphs instead of updating their points in
            // place.
            m_bApplyDefaultValues = true;
        }

        /// <summary>
        /// update title, axe names and comment from SIF
        /// </summary>
        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // Expected layout: title, x axis name, one name per existing y axis, then the comment.
            // The loop reads one item per y axis, so the count of y names must equal the y axis
            // count from createInternal.
            int nOffset = 0;

            // The title element is the TextBlock created in createInternal, which makes the
            // following cast valid.
            m_strTitle = a_params[nOffset].Value;
            nOffset++;

            ((TextBlock)m_ctrlIGfWPFControl.titleElement).Text = m_strTitle;

            m_ctrlIGfWPFControl.XAxes[0].axeName = a_params[nOffset].Value;
            nOffset++;

            foreach (CYAxe axe in m_ctrlIGfWPFControl.YAxes)
            {
                // Quotes are stripped from y axis names, as in createInternal; the x axis name is
                // taken unchanged.
                axe.axeName = a_params[nOffset].Value.Replace("\"", "");
                nOffset++;
            }

            m_ctrlIGfWPFControl.comment = a_params[nOffset].Value;
            nOffset++;
        }

        /// <summary>
        /// update graphs, value table and shade marks
        /// </summary>
        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // All parsing and UI changes sit in one delegate, so the whole update can be passed to
            // invokeObject as a unit.
            Action invoker = new Action(() =>
            {
                int nOffset = 0;

                // Expected layout: the graph count, then per graph its name, short name, y axis
                // index, color, dash style, point style, one unused item, point count and that
                // many x/y pairs. The shade mark section read by updateShadeMarks follows.
                int nGraphCount = a_params[nOffset].intValue;
                nOffset++;

                // A different graph count forces a full rebuild. So does a legend area that is not
                // resizeable, which is always the case when createInternal hid the legend.
                if (nGraphCount != m_lineGraphs.Count)
                {
                    m_bApplyDefaultValues = true;
                }

                if (!m_ctrlIGfWPFControl.isLegendAreaResizeable)
                {
                    m_bApplyDefaultValues = true;
                }

                if (m_bApplyDefaultValues)
                {
                    // create new
                    CPointLineGraph[] lineGraphs = new CPointLineGraph[nGraphCount];
                    // The new graphs are parsed completely before the old ones are removed, so a
                    // parse exception leaves the current graphs on screen.
                    for (int i = 0; i < lineGraphs.Length; i++)
                    {
                        lineGraphs[i] = new CPointLineGraph
                        {
                            fixedXFormatString = m_strFixedXFormatString,
                            fixedYFormatString = m_strFixedYFormatString
                        };

                        lineGraphs[i].graphName = a_params[nOffset].Value;
                        nOffset++;

                        lineGraphs[i].graphShortName = a_params[nOffset].Value;
                        nOffset++;

                        // The y axis index from the list is applied directly to YAxes.
                        lineGraphs[i].yAxeCore = m_ctrlIGfWPFControl.YAxes[a_params[nOffset].intValue].axeCore;
                        nOffset++;

                        lineGraphs[i].xAxeCore = m_ctrlIGfWPFControl.XAxes[0].axeCore;

                        // One color item feeds both the line brush and the point color, and the
                        // offset advances only once. A frozen brush cannot be modified and may be
                        // used from other threads.
                        lineGraphs[i].foreground = new SolidColorBrush(CView.wpfColorFromString(a_params[nOffset]));
                        lineGraphs[i].foreground.Freeze();
                        lineGraphs[i].drawPointColor = CView.wpfColorFromString(a_params[nOffset]);
                        nOffset++;

                        // Integer codes are cast directly to DashStyle and TDrawPointStyles
                        // values.
                        lineGraphs[i].dashStyle = (IXRIRIO.SSGUIF.DashStyle)a_params[nOffset].intValue;
                        nOffset++;

                        lineGraphs[i].drawPointStyle = (TDrawPointStyles)a_params[nOffset].intValue;
                        nOffset++;

                        // The legend item type comes from the legend height setting in
                        // createInternal. The list item at this position is skipped without being
                        // read.
                        lineGraphs[i].legendItemType = m_legentItemType;
                        nOffset++;

                        int nDataItemCount = a_params[nOffset].intValue;
                        nOffset++;

                        // Each point takes two items, x then y. An empty string in either one
                        // hides the point, which is still added with the parsed doubleValue; for
                        // example "2.5" and "" give a hidden point at x 2.5.
                        for (int j = 0; j < nDataItemCount; j++)
                        {
                            bool isVisible = true;
                            if ((a_params[nOffset].Value == "") || (a_params[nOffset + 1].Value == ""))
                            {
                                isVisible = false;
                            }
                            lineGraphs[i].dataCore.graphPoints.Add(new TGraphPoint
                            {
                                x = a_params[nOffset].doubleValue,
                                y = a_params[nOffset + 1].doubleValue,
                                isVisible = isVisible
                            });
                            nOffset += 2;
                        }
                    }

                    // Cleared after parsing, so later updates with the same graph count and a
                    // resizeable legend take the in-place branch.
                    m_bApplyDefaultValues = false;

                    // remove old
                    foreach (CPointLineGraph graph in m_lineGraphs)
                    {
                        m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Remove(graph);
                    }
                    m_lineGraphs.Clear();

                    // i is decremented after RemoveAt because the next child moves into index i.
                    // Only CPointLineGraphLegendItem children are removed; other legend content
                    // stays.
                    for (int i = 0; i < m_ctrlIGfWPFControl.legendAreaStackPanel.Children.Count; i++)
                    {
                        if (m_ctrlIGfWPFControl.legendAreaStackPanel.Children[i] is CPointLineGraphLegendItem)
                        {
                            m_ctrlIGfWPFControl.legendAreaStackPanel.Children.RemoveAt(i);
                            i--;
                        }
                    }

                    // add new
                    foreach (CPointLineGraph graph in lineGraphs)
                    {
                        m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(graph);
                        m_lineGraphs.Add(graph);
                    }

                    if (m_ctrlValueTableControl is Object)
                    {
                        // The value table gets the new graphs even in graph-only mode, where
                        // createInternal creates it but does not show it.
                        m_ctrlValueTableControl.refreshRows(lineGraphs);
                    }
                }
                else
                {
                    // The in-place branch replaces only names and points. The y axis, color, style
                    // and unused items are skipped, so those settings keep their values from the
                    // last rebuild.
                    List<IValueTableGraph> valueTableGraphs = new List<IValueTableGraph>();
                    foreach (CPointLineGraph graph in m_lineGraphs)
                    {
                        graph.graphName = a_params[nOffset].Value;
                        nOffset++;

                        graph.graphShortName = a_params[nOffset].Value;
                        nOffset++;

                        // Five items are skipped here (y axis index, color, dash style, point
                        // style and the unused item), keeping the offset aligned with the rebuild
                        // branch's layout.
                        nOffset++;

                        nOffset++;

                        nOffset++;

                        nOffset++;

                        nOffset++;


                        int nDataItemCount = a_params[nOffset].intValue;
                        nOffset++;

                        // Old points are cleared first, so a point count of 0 leaves the graph
                        // empty.
                        graph.dataCore.graphPoints.Clear();
                        for (int j = 0; j < nDataItemCount; j++)
                        {
                            bool isVisible = true;
                            if ((a_params[nOffset].Value == "") || (a_params[nOffset + 1].Value == ""))
                            {
                                isVisible = false;
                            }
                            graph.dataCore.graphPoints.Add(new TGraphPoint
                            {
                                x = a_params[nOffset].doubleValue,
                                y = a_params[nOffset + 1].doubleValue,
                                isVisible = isVisible
                            });
                            nOffset += 2;
                        }

                        // Called after the point list is replaced so the existing graph redraws.
                        // The rebuild branch does not need this because its graphs are newly added
                        // to the panel.
                        graph.dataCore.dataUpdated();
                        graph.InvalidateVisual();
                        valueTableGraphs.Add(graph);
                    }

                    m_ctrlValueTableControl.refreshRows(valueTableGraphs);
                }

                // Runs after either branch with the offset just past the last graph, so the shade
                // mark section must follow the graph data directly.
                updateShadeMarks(a_params, ref nOffset);
            });
            
            // If invokeObject reports that invocation is required, the delegate goes through
            // invokeObject.invoke; otherwise it runs on the current thread.
            if (invokeObject.isInvokeRequired)
                invokeObject.invoke((Delegate)invoker);
            else
                invoker();
        }

        /// <summary>
        /// called when control has to display the real values of the connected device
        /// </summary>
        public override void verifyOnlineMode()
        {
        }

        /// <summary>
        /// write stored values to file
        /// </summary>
        /// <param name="a_file">file object to write to</param>
        public override void writeToFile(CTroFile a_file)
        {
        }


        /// <summary>
        /// Builds a detached CIGfWPF that mirrors the on-screen chart for print and print-size
        /// measurement. It copies the title, legend setting, axes and panel contents, rebinds every
        /// copied element to the copy's own axes, and collapses the toolbar.
        /// </summary>
        private CIGfWPF createPrintIGfWPF()
        {
            CIGfWPF newIGfWPF = new CIGfWPF();

            // The title must be the TextBlock set in createInternal for this cast to succeed.
            TextBlock titleTextBlock = (TextBlock)m_ctrlIGfWPFControl.titleElement;

            newIGfWPF.toolbar.Visibility = Visibility.Collapsed;
            newIGfWPF.titleElement = new TextBlock
            {
                Text = titleTextBlock.Text,
                FontSize = titleTextBlock.FontSize,
                Margin = titleTextBlock.Margin,
                TextAlignment = titleTextBlock.TextAlignment,
            };

            // With a visible legend, the legend width adapts to its content and a 50 high Border
            // is added. Otherwise the legend area is zero wide and hidden, as createInternal does
            // for the screen.
            if (m_ctrlIGfWPFControl.isLegendAreaVisible)
            {
                newIGfWPF.legendAreaWidth = GridLength.Auto;
                newIGfWPF.legendAreaStackPanel.Children.Add(new Border
                {
                    Height = 50
                });
            }
            else
            {
                newIGfWPF.legendAreaWidth = new GridLength(0);
                newIGfWPF.isLegendAreaResizeable = false;
                newIGfWPF.isLegendAreaVisible = false;
            }

            // Each axis gets an axeCore built by createFromIAxeCore from the original, EXTENDABLE
            // scrolling and keepScalesSmall turned off.
            CXAxe tempXAxe = new CXAxe
            {
                keepScalesSmall = false,
                axeCore = CAxeCore.createFromIAxeCore(m_ctrlIGfWPFControl.XAxes[0].axeCore),
                axeScrollMode = TAxeScrollMode.EXTENDABLE
            };
            newIGfWPF.XAxes.Add(tempXAxe);

            // The copies are added in the same order as the original YAxes, so an index from
            // getYAxeIndex selects the matching copy.
            foreach (CYAxe yAxe in m_ctrlIGfWPFControl.YAxes)
            {
                CYAxe tempYAxe = new CYAxe
                {
                    axeCore = CAxeCore.createFromIAxeCore(yAxe.axeCore),
                    axeScrollMode = TAxeScrollMode.EXTENDABLE,
                    yAxePlacement = yAxe.yAxePlacement,
                    keepScalesSmall = false
                };
                newIGfWPF.YAxes.Add(tempYAxe);
            }


            // add background objects
            foreach (UIElement uiElem in m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children)
            {  
                // From the background panel only grids and shade block fills are copied; other
                // element types are not printed.
                if (uiElem is CGrid)
                {                    
                    CGrid grid = (CGrid)uiElem;
                    CGrid newGrid = new CGrid();
                    newGrid.foreground = grid.foreground;
                    newGrid.showXGrid = grid.showXGrid;
                    newGrid.showYGrid = grid.showYGrid;
                    newGrid.xAxeCore = tempXAxe.axeCore;
                    // getYAxeIndex returns -1 when the grid's yAxeCore matches no original y axis,
                    // and this indexer then throws.
                    newGrid.yAxeCore = newIGfWPF.YAxes[getYAxeIndex(grid)].axeCore;
                    newIGfWPF.backgroundMainGraphPanel.Children.Add(newGrid);
                }

                // Shade mark fills live in the background panel; their border lines are copied
                // with the foreground objects below.
                if (uiElem is CShadeBlock)
                {
                    CShadeBlock block = (CShadeBlock)uiElem;
                    CShadeBlock newBlock = new CShadeBlock
                    {
                        startColor = block.startColor,
                        endColor = block.endColor,
                        startPoint = block.startPoint,
                        endPoint = block.endPoint,
                        colorAngle = block.colorAngle,
                        xAxeCore = tempXAxe.axeCore,
                        yAxeCore = newIGfWPF.YAxes[getYAxeIndex(block)].axeCore,
                    };
                    newIGfWPF.backgroundMainGraphPanel.Children.Add(newBlock);
                }
            }

            // add foreground objects
            foreach (UIElement uiElem in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children)
            {
                // Foreground texts, border lines and graphs are all added to the copy's background
                // panel, after the grids and fills and in their original order.
                if (uiElem is CAxeBoundText)
                {
                    CAxeBoundText text = (CAxeBoundText)uiElem;
                    CAxeBoundText newText = new CAxeBoundText
                    {
                        fontFamily = text.fontFamily,
                        fontSize = text.fontSize,
                        fontStyle = text.fontStyle,
                        foreground = text.foreground,
                        text = text.text,
                        point = text.point,
                        anchorBottom = text.anchorBottom,
                        rotationAngle = text.rotationAngle,
                        avoidClipping = text.avoidClipping,
                        xAxeCore = tempXAxe.axeCore,
                        yAxeCore = newIGfWPF.YAxes[getYAxeIndex(text)].axeCore
                    };
                    newIGfWPF.backgroundMainGraphPanel.Children.Add(newText);
                }

                if (uiElem is CShadeBlock)
                {
                    // Shade blocks in the foreground panel are the border lines created by
                    // updateShadeMarks, so their isLine flag is carried over.
                    CShadeBlock line = (CShadeBlock)uiElem;
                    newIGfWPF.backgroundMainGraphPanel.Children.Add(new CShadeBlock
                    {
                        isLine = line.isLine,
                        startColor = line.startColor,
                        endColor = line.endColor,
                        startPoint = line.startPoint,
                        endPoint = line.endPoint,
                        xAxeCore = tempXAxe.axeCore,
                        yAxeCore = newIGfWPF.YAxes[getYAxeIndex(line)].axeCore
                    });
                }

                if (uiElem is CPointLineGraph)
                {
                    CPointLineGraph graph = (CPointLineGraph)uiElem;
                    CPointLineGraph newCPointLineGraph = new CPointLineGraph
                    {
                        foreground = graph.foreground,
                        drawPointStyle = graph.drawPointStyle,
                        drawPointColor = graph.drawPointColor,
                        dashStyle = graph.dashStyle,
                        graphName = graph.graphName,
                        graphShortName = graph.graphShortName
                    }
                    ;

                    // The format strings, legend item type and dataCore are taken from the
                    // original graph, so the copy shows the same points and labels.
                    newCPointLineGraph.fixedXFormatString = graph.fixedXFormatString;
                    newCPointLineGraph.fixedYFormatString = graph.fixedYFormatString;
                    newCPointLineGraph.legendItemType = graph.legendItemType;
                    newCPointLineGraph.dataCore = graph.dataCore;
                    newCPointLineGraph.xAxeCore = tempXAxe.axeCore;
                    newCPointLineGraph.yAxeCore = newIGfWPF.YAxes[getYAxeIndex(graph)].axeCore;

                    newIGfWPF.backgroundMainGraphPanel.Children.Add(newCPointLineGraph);
                }
            }

            return newIGfWPF;
        }

        /// <summary>
        /// Finds the position of an element's y axis in the on-screen YAxes by comparing axeCore
        /// with ==. It returns the first match, or -1 if there is none, and is used to bind print
        /// copies to the y axis at the same index.
        /// </summary>
        private int getYAxeIndex(CAxeBoundGraphPanelContent a_axeBoundContent)
        {            
            int nYAxeIndex = 0;
            foreach (CYAxe yAxe in m_ctrlIGfWPFControl.YAxes)
            {                
                if (yAxe.axeCore == a_axeBoundContent.yAxeCore)
                {
                    return nYAxeIndex;
                }
                nYAxeIndex++;
            }
            return -1;
        }

        /// <summary>
        /// create internal objects with parsed data.
        /// </summary>
        /// <param name="a_dataList">configured data objects</param>
        /// <param name="a_nOffset">current offset within the data array</param>
        protected void createInternal(IList<ITreeItem> a_dataList, ref int a_nOffset)
        {            
            // The foreground panel is a CXMarkMainGraphPanel, which reinitialize casts it to; the
            // control's minimum size is 200 by 150.
            m_ctrlIGfWPFControl = new CIGfWPF
            {
                foregroundMainGraphPanel = new CXMarkMainGraphPanel(),
                language = this.language,
                MinWidth = 200,
                MinHeight = 150
            };

            // Expected layout: title, view mode, 8 x axis items, y axis count, 8 items per y axis,
            // comment, legend flag, legend height, grid count, then 2 items per grid. With one y
            // axis and one grid that is 2 + 8 + 1 + 8 + 3 + 1 + 2 = 25 items.
            m_strTitle = a_dataList[a_nOffset].Value;
            a_nOffset++;

            m_ctrlIGfWPFControl.titleElement = new TextBlock()
            {
                Text = m_strTitle,
                FontSize = 14,
                Margin = new Thickness(5, 5, 5, 5),
                TextAlignment = TextAlignment.Center
            };

            // The value table is created in every mode so onUpdateToSIF can always refresh it; it
            // is shown only in tab mode.
            m_ctrlValueTableControl = new CValueTableControl();
            m_ctrlValueTableControl.setLanguage(this.language);

            // A value of 0 shows the graph alone. Any other value puts the graph and the value
            // table in a tab control with the tabs on the left.
            switch (a_dataList[a_nOffset].intValue)
            {
                case 0:
                    {
                        // show graph only
                        m_ctrlFrameworkElement = m_ctrlIGfWPFControl;
                        break;
                    }
                default:
                    {
                        // show graph + value table within tab control

                        TabControl tabCtrl = new TabControl()
                        {
                            TabStripPlacement = Dock.Left
                        };
                        m_ctrlFrameworkElement = tabCtrl;

                        TabItem tabItemGraph = new TabItem()
                        {
                            Content = m_ctrlIGfWPFControl,
                            Padding = new Thickness(-3, -3, -3, -3)
                        };

                        // The header content is rotated -90 degrees so it reads vertically along
                        // the left tab strip.
                        StackPanel stackPanelHeaderGraph = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            Margin = new Thickness(0, 20, 0, 20),
                            LayoutTransform = new RotateTransform(-90)
                        };
                        // FindResource throws if the key is found neither on the control nor among
                        // its ancestors and application resources.
                        stackPanelHeaderGraph.Children.Add(new Image()
                        {
                            Source = (ImageSource)m_ctrlIGfWPFControl.FindResource("LineGraphImage"),
                            Width = 20,
                            Margin = new Thickness(5, 0, 5, 0)
                        });

                        m_ctrlGraphTabHeaderTextBlock = new TextBlock
                        {
                            Text = CStaticLanguage.rm.getString("strGraph")
                        };

                        stackPanelHeaderGraph.Children.Add(m_ctrlGraphTabHeaderTextBlock);
                        tabItemGraph.Header = stackPanelHeaderGraph;


                        TabItem tabItemValueTable = new TabItem()
                        {
                            Content = m_ctrlValueTableControl,
                            Padding = new Thickness(-3, -3, -3, -3)
                        };

                        StackPanel stackPanelHeaderValueTable = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            Margin = new Thickness(0, 20, 0, 20),
                            LayoutTransform = new RotateTransform(-90)
                        };
                        stackPanelHeaderValueTable.Children.Add(new Image()
                        {
                            Source = (ImageSource)m_ctrlIGfWPFControl.FindResource("ValueTableImage"),
                            Width = 20,
                            Margin = new Thickness(5, 0, 5, 0)
                        });

                        m_ctrlValueTableTabHeaderTextBlock = new TextBlock()
                        {
                            Text = CStaticLanguage.rm.getString("strValueTable")
                        };

                        stackPanelHeaderValueTable.Children.Add(m_ctrlValueTableTabHeaderTextBlock);
                        tabItemValueTable.Header = stackPanelHeaderValueTable;

                        tabCtrl.Items.Add(tabItemGraph);
                        tabCtrl.Items.Add(tabItemValueTable);
                        break;
                    }
            }

            // Consumes the view mode item after the switch.
            a_nOffset++;

            
            CXAxe xAxe;
            // The format item at x offset 7 is read first because it decides the axis type. "time"
            // creates a CTimeXAxe and points then use the "0.0" format; any other text becomes the
            // graphs' x format string.
            m_strFixedXFormatString = a_dataList[a_nOffset + 7].Value;
            if (m_strFixedXFormatString == "time")
            {
                xAxe = new CTimeXAxe();
                m_strFixedXFormatString = "0.0";
            }
            else
            {
                xAxe = new CXAxe();
            }
            
            xAxe.axeName = a_dataList[a_nOffset].Value;
            xAxe.axeUnit = a_dataList[a_nOffset + 1].Value;
            // absoluteMin and absoluteRange bound the axis and set the span of shade marks.
            // currentMin and defaultMin share item 4, so reinitialize returns to the configured
            // start.
            xAxe.absoluteMin = a_dataList[a_nOffset + 2].doubleValue;
            xAxe.absoluteRange = a_dataList[a_nOffset + 3].doubleValue;
            xAxe.currentMin = a_dataList[a_nOffset + 4].doubleValue;
            xAxe.defaultMin = a_dataList[a_nOffset + 4].doubleValue;
            double nTemp = 1;
            // The range item may end in ",auto". It is lower-cased and stripped of spaces, so "5,
            // Auto" becomes "5,auto", giving range 5 and m_bAutoZoomXAxe true. If the part before
            // ",auto" does not parse, the range stays 1. Without the suffix, doubleValue is used.
            string strTemp = a_dataList[a_nOffset + 5].Value.ToLowerInvariant().Trim().Replace(" ", "");
            if (strTemp.EndsWith(",auto", StringComparison.Ordinal))
            {
                nTemp = CMathHelper.tryParseDouble(strTemp.Substring(0, strTemp.IndexOf(",auto", StringComparison.Ordinal)), out double dParsed) ? dParsed : nTemp;
                m_bAutoZoomXAxe = true;
            }
            else
            {
                nTemp = a_dataList[a_nOffset + 5].doubleValue;
                m_bAutoZoomXAxe = false;
            }
            xAxe.currentRange = nTemp;
            xAxe.defaultRange = nTemp;
            xAxe.minimumRange = a_dataList[a_nOffset + 6].doubleValue;
            // Skips all 8 x axis items, including the format string read earlier.
            a_nOffset += 8;

            m_ctrlIGfWPFControl.XAxes.Add(xAxe);


            int nCountYAxes = a_dataList[a_nOffset].intValue;
            a_nOffset++;

            // The y lock button shows only with two or more y axes; the x lock is always hidden.
            m_ctrlIGfWPFControl.toolbar.isYLockVisible = nCountYAxes > 1;
            m_ctrlIGfWPFControl.toolbar.isXLockVisible = false;

            CYAxe[] yAxes = new CYAxe[nCountYAxes];
            for (int i = 0; i < nCountYAxes; i++)
            {
                yAxes[i] = new CYAxe();
                yAxes[i].axeName = a_dataList[a_nOffset].Value.Replace("\"", "");
                yAxes[i].axeUnit = a_dataList[a_nOffset + 1].Value;
                yAxes[i].absoluteMin = a_dataList[a_nOffset + 2].doubleValue;
                yAxes[i].absoluteRange = a_dataList[a_nOffset + 3].doubleValue;
                yAxes[i].currentMin = a_dataList[a_nOffset + 4].doubleValue;
                yAxes[i].defaultMin = a_dataList[a_nOffset + 4].doubleValue;
                yAxes[i].currentRange = a_dataList[a_nOffset + 5].doubleValue;
                yAxes[i].defaultRange = a_dataList[a_nOffset + 5].doubleValue;
                yAxes[i].minimumRange = a_dataList[a_nOffset + 6].doubleValue;

                // Every y axis overwrites the shared y format string, so the last axis's item
                // wins.
                m_strFixedYFormatString = a_dataList[a_nOffset + 7].Value;

                // Only the second y axis is placed on the right; the others keep CYAxe's default
                // placement.
                if (i == 1)
                    yAxes[i].yAxePlacement = TYAxePlacement.Right;

                a_nOffset += 8;

                m_ctrlIGfWPFControl.YAxes.Add(yAxes[i]);
            }

            m_ctrlIGfWPFControl.comment = a_dataList[a_nOffset].Value;
            a_nOffset++;
            int nLegend = a_dataList[a_nOffset].intValue;
            a_nOffset++;
            // 0 hides the legend and makes it non-resizeable, which makes every later
            // onUpdateToSIF rebuild the graphs.
            if (nLegend == 0)
            {
                m_ctrlIGfWPFControl.legendAreaWidth = new GridLength(0);
                m_ctrlIGfWPFControl.isLegendAreaResizeable = false;
                m_ctrlIGfWPFControl.isLegendAreaVisible = false;
            }

            int nLegendHeight = a_dataList[a_nOffset].intValue;
            a_nOffset++;
            m_legentItemType = typeof(CPointLineGraphSimpleLegendItem);

            // Any nonzero height selects CPointLineGraphLegendItem, and 0 selects the simple item;
            // the number itself is not used as a size here.
            if (nLegendHeight != 0)
            {
                m_legentItemType = typeof(CPointLineGraphLegendItem);
            }


            // background data
            int nCountBackgroundItems = a_dataList[a_nOffset].intValue;
            a_nOffset++;

            // Each background item is a grid on the x axis created above, read as a color item
            // followed by a y axis index into the array just built.
            CGrid[] Grid = new CGrid[nCountBackgroundItems];

            for (int i = 0; i < Grid.Length; i++)
            {
                Grid[i] = new CGrid()
                {
                    xAxeCore = xAxe.axeCore
                };

                Grid[i].foreground = new SolidColorBrush(CView.wpfColorFromString(a_dataList[a_nOffset]));
                a_nOffset++;

                // The index must be smaller than nCountYAxes, or the array access throws.
                Grid[i].yAxeCore = yAxes[a_dataList[a_nOffset].intValue].axeCore;
                a_nOffset++;

                m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Add(Grid[i]);
            }
        }
    }
}
