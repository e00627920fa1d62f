/*
 * Shows a set of device values as a bar graph in WPF, with an optional value-table tab. It reads
 * them from a device connection, from a file, or through an online thread, and can write them to a
 * file, export them or print them. onCreate runs first and only once: createControl walks one flat
 * parameter list with a moving offset, building the axes, grid and bar graph, and the returned bar
 * graph is wrapped in m_graphInfo with its parameter IDs, comm IDs and Y conversion factor. The
 * read, file, write and print paths all work on m_graphInfo.barGraph.values; reads multiply raw
 * values by the factor and writes divide by it. onUpdateToSIF rebuilds shade marks, which are fill
 * blocks with a border line and text bound to the axes, only when their parameters differ from the
 * stored set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using IXRIRIO.Common;
using IXRIRIO.IGfWPF;
using IXRIRIO.IGfAllBase;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TroFileManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;
using CView = IXRIRIO.TrovisCommonTools3.CView;
using IXRIRIO.CoreObjects;

using System.Windows.Media;

namespace IXRIRIO.TrovisCommonSIF
{
    /// <summary>
    /// 'Histogramm' SIF.
    /// </summary>
    public class CHistogrammReplaceSIF:CBaseSIF
    {
        /// <summary>
        /// IGfWPFControl
        /// </summary>
        protected CIGfWPF m_ctrlIGfWPFControl;
        /// <summary>
        /// Value Table Control.
        /// </summary>
        protected CValueTableControl m_ctrlValueTableControl;
        /// <summary>
        /// Wrapper.
        /// </summary>
        protected FrameworkElement m_ctrlFrameworkElement;
        /// <summary>
        /// Control Text Block.
        /// </summary>
        protected TextBlock m_ctrlGraphTabHeaderTextBlock;
        /// <summary>
        /// Control Text Block.
        /// </summary>
        protected TextBlock m_ctrlValueTableTabHeaderTextBlock;
        /// <summary>
        /// The Graph Information.
        /// </summary>
        protected CWPFGraphInfo m_graphInfo;
        /// <summary>
        /// OnlineThread for computing the value differences.
        /// </summary>
        protected CMyWorkerThread m_OnlineThread;
        /// <summary>
        /// Name displayed in TurboWin when the data is exported.
        /// </summary>
        protected string m_strExportName;
        /// <summary>
        /// Name displayed in the TurboWin UI.
        /// </summary>
        protected string m_strTitle;
        /// <summary>
        /// All GraphInfo.
        /// </summary>
        internal CWPFGraphInfo graphInfo
        {
            // Returns the graph info built in onCreate, so it is null until onCreate has run; the
            // read refresh delegate and onUpdateFromSIF use it through this property.
            get { return m_graphInfo; }
        }
        /// <summary>
        /// The backgroundPanel shade-mark elements.
        /// </summary>
        private List<FrameworkElement> m_backgroundPanelShadeMarksElements = new List<FrameworkElement>();
        /// <summary>
        /// The foregroundPanel shade-mark elements.
        /// </summary>
        private List<FrameworkElement> m_foregroundPanelShadeMarksElements = new List<FrameworkElement>();
        /// <summary>
        /// Shade marks parameters.
        /// </summary>
        private List<CShadeMarksParameters> m_shadeMarksParameters = new List<CShadeMarksParameters>();
        /// <summary>
        /// Holds one shade mark read from ten consecutive parameter items. updateShadeMarks
        /// compares instances by value so that it can skip rebuilding the elements when an
        /// identical set arrives again.
        /// </summary>
        private class CShadeMarksParameters
        {
            /// <summary>
            /// Visibility.
            /// </summary>
            public bool isVisible { get; private set; }
            /// <summary>
            /// Orientation.
            /// </summary>
            public string orientation { get; private set; }
            /// <summary>
            /// YAxe Number.
            /// </summary>
            public int yAxeNr { get; private set; }
            /// <summary>
            /// Current Value.
            /// </summary>
            public double Value { get; private set; }
            /// <summary>
            /// Start Color.
            /// </summary>
            public System.Windows.Media.Color startColor { get; private set; }
            /// <summary>
            /// End Color.
            /// </summary>
            public System.Windows.Media.Color endColor { get; private set; }
            /// <summary>
            /// Border Color.
            /// </summary>
            public System.Windows.Media.Color borderColor { get; private set; }
            /// <summary>
            /// Description.
            /// </summary>
            public string desc { get; private set; }
            /// <summary>
            /// The other Desc Value
            /// </summary>
            public double otherDescValue { get; private set; }
            /// <summary>
            /// The Tool tip.
            /// </summary>
            public string toolTip { get; private set; }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="a_params"></param>
            /// <param name="nOffset"></param>
            public CShadeMarksParameters(IList<ITreeItem> a_params, ref int nOffset)
            {
                // Consumes exactly ten items starting at nOffset and leaves nOffset just past
                // them, so the next mark continues where this one ended; for example an offset of
                // 1 becomes 11. Any nonzero int counts as visible.
                isVisible = (a_params[nOffset].intValue != 0); nOffset += 1;
                // Lower-cased and trimmed, so that an item such as " Top " still matches the "top"
                // case of the orientation switch in updateShadeMarks.
                orientation = a_params[nOffset].Value.ToLowerInvariant().Trim(); nOffset += 1;
                // Used directly as an index into YAxes when the mark is drawn, so it must name an
                // existing Y axis.
                yAxeNr = a_params[nOffset].intValue; nOffset += 1;
                // Where the boundary sits: a Y coordinate for top and bottom marks, an X
                // coordinate for left and right marks.
                Value = a_params[nOffset].doubleValue; nOffset += 1;
                startColor = CView.wpfColorFromString(a_params[nOffset]); nOffset += 1;
                endColor = CView.wpfColorFromString(a_params[nOffset]); nOffset += 1;
                borderColor = CView.wpfColorFromString(a_params[nOffset]); nOffset += 1;
                desc = a_params[nOffset].Value; nOffset += 1;
                // The description's coordinate along the other axis: its X position for top and
                // bottom marks, its Y position for left and right marks.
                otherDescValue = a_params[nOffset].doubleValue; nOffset += 1;
                toolTip = a_params[nOffset].Value; nOffset += 1;
            }//Constructor.

            /// <summary>
            /// Equals implementation.
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public override bool Equals(object obj)
            {
                // Equality needs all ten fields to match. Strings are compared ordinally and
                // doubles exactly, so a NaN in Value or otherDescValue makes two otherwise
                // identical marks unequal, and the marks are then rebuilt.
                if (obj is CShadeMarksParameters)
                {
                    CShadeMarksParameters other = (CShadeMarksParameters)obj;
                    if (this.isVisible != other.isVisible) return false;
                    if (this.orientation != other.orientation) return false;
                    if (this.yAxeNr != other.yAxeNr) return false;
                    if (this.Value != other.Value) return false;
                    if (this.startColor != other.startColor) return false;
                    if (this.endColor != other.endColor) return false;
                    if (this.borderColor != other.borderColor) return false;
                    if (this.desc != other.desc) return false;
                    if (this.otherDescValue != other.otherDescValue) return false;
                    if (this.toolTip != other.toolTip) return false;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Every instance returns the same hash code, which stays consistent with the
            /// value-based Equals; updateShadeMarks compares only through Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return 0;
            }
        }//End of Nested type CShadeMarksParameters.

        /// <summary>
        /// Update the shade mark elements for a new set of shade marks.
        /// </summary>
        /// <param name="a_params"></param>
        /// <param name="a_nOffset"></param>
        protected void updateShadeMarks(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            // Shade marks are optional. When the list has no item at a_nOffset, nothing is read
            // and the marks already drawn stay as they are.
            if (a_params.Count > a_nOffset)
            {
                // A count item comes before the marks and each mark takes ten items, so n marks
                // use 1 + 10n items; two marks use 21. Every mark is parsed before anything is
                // compared or drawn.
                int nShadeMarksCount = a_params[a_nOffset].intValue; a_nOffset += 1;

                List<CShadeMarksParameters> temp = new List<CShadeMarksParameters>(nShadeMarksCount);
                for (int i = 0; i < nShadeMarksCount; i++)
                {
                    temp.Add(new CShadeMarksParameters(a_params, ref a_nOffset));
                }//End of for

                //Check for changes ...
                bool anyChanges = false;
                // anyChanges is set true here and stays true only when the count matches and every
                // new mark equals the stored mark at the same index. Any mismatch, or a different
                // count, leaves it false, and that triggers the rebuild below.
                if (temp.Count == m_shadeMarksParameters.Count)
                {
                    anyChanges = true;
                    for (int i = 0; i < nShadeMarksCount; i++)
                    {
                        if (!temp[i].Equals(m_shadeMarksParameters[i]))
                        {
                            anyChanges = false;
                            break;
                        }
                    }//End of for.
                }//End of if.

                //Change somthing ...
                if (!anyChanges)
                {
                    // The new set is stored before the elements are built. The old elements are
                    // removed through the two tracking lists, so only shade-mark elements leave
                    // the panels, while the grid and bar graph added by createControl stay.
                    m_shadeMarksParameters = temp;

                    //Clear all old shade-mark elements
                    foreach (FrameworkElement ctrl in m_backgroundPanelShadeMarksElements)
                    {
                        m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Remove(ctrl);
                    }
                    m_backgroundPanelShadeMarksElements.Clear();

                    foreach (FrameworkElement ctrl in m_foregroundPanelShadeMarksElements)
                    {
                        m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Remove(ctrl);
                    }
                    m_foregroundPanelShadeMarksElements.Clear();

                    for (int i = 0; i < nShadeMarksCount; i++)
                    {
                        CShadeMarksParameters csmp = temp[i];

                        // An invisible mark is still kept in m_shadeMarksParameters for the next
                        // comparison, but it produces no elements.
                        if (csmp.isVisible)
                        {
                            // Marks always use X axis 0; only the Y axis is chosen per mark.
                            CXAxe xAxe = m_ctrlIGfWPFControl.XAxes[0];
                            CYAxe yAxe = m_ctrlIGfWPFControl.YAxes[csmp.yAxeNr];

                            CShadeBlock shadeBlock = null;
                            // The border is a line-type shade block with the border colour at both
                            // ends. Its start and end points, like the text position, are set per
                            // orientation below.
                            CShadeBlock border = new CShadeBlock() { isLine = true, xAxeCore = xAxe.axeCore, yAxeCore = yAxe.axeCore, startColor = csmp.borderColor, endColor = csmp.borderColor };
                            CAxeBoundText desc = new CAxeBoundText() { xAxeCore = xAxe.axeCore, yAxeCore = yAxe.axeCore, text = csmp.desc, ToolTip = csmp.toolTip, avoidClipping = true };
                            // top fills from Value to the Y maximum, bottom from the Y minimum to
                            // Value, left from the X minimum to Value, and right from Value to the
                            // X maximum, each spanning the whole other axis. With Y min 0, range
                            // 100 and Value 80, a top mark covers y 80 to 100. An unknown
                            // orientation throws after the old elements were already removed and
                            // the new set stored.
                            switch (csmp.orientation)
                            {
                                case "top":
                                    // For top and left the start and end colours are swapped
                                    // compared with bottom and right, and colorAngle 90 gives the
                                    // vertical gradient used by top and bottom.
                                    shadeBlock = new CShadeBlock()
                                    {
                                        xAxeCore = xAxe.axeCore,
                                        yAxeCore = yAxe.axeCore,
                                        startColor = csmp.endColor,
                                        endColor = csmp.startColor,
                                        startPoint = new Point(xAxe.absoluteMin, csmp.Value),
                                        endPoint = new Point(xAxe.absoluteMin + xAxe.absoluteRange, yAxe.absoluteMin + yAxe.absoluteRange),
                                        colorAngle = 90.0
                                    };
                                    // The border of a top or bottom mark is a horizontal line at y
                                    // = Value across the full X range, and the text sits at x =
                                    // otherDescValue on that line.
                                    border.startPoint = new Point(xAxe.absoluteMin, csmp.Value);
                                    border.endPoint = new Point(xAxe.absoluteMin + xAxe.absoluteRange, csmp.Value);
                                    desc.anchorBottom = true;
                                    desc.point = new Point(csmp.otherDescValue, csmp.Value);
                                    break;
                                case "bottom":
                                    shadeBlock = new CShadeBlock()
                                    {
                                        xAxeCore = xAxe.axeCore,
                                        yAxeCore = yAxe.axeCore,
                                        startColor = csmp.startColor,
                                        endColor = csmp.endColor,
                                        startPoint = new Point(xAxe.absoluteMin, yAxe.absoluteMin),
                                        endPoint = new Point(xAxe.absoluteMin + xAxe.absoluteRange, csmp.Value),
                                        colorAngle = 90.0
                                    };
                                    border.startPoint = new Point(xAxe.absoluteMin, csmp.Value);
                                    border.endPoint = new Point(xAxe.absoluteMin + xAxe.absoluteRange, csmp.Value);
                                    desc.anchorBottom = false;
                                    desc.point = new Point(csmp.otherDescValue, csmp.Value);
                                    break;
                                case "left":
                                    // Left and right marks use colorAngle 0 and a vertical border
                                    // line at x = Value. Their text is rotated 270 degrees for
                                    // left and 90 degrees for right, placed at y = otherDescValue.
                                    shadeBlock = new CShadeBlock()
                                    {
                                        xAxeCore = xAxe.axeCore,
                                        yAxeCore = yAxe.axeCore,
                                        startColor = csmp.endColor,
                                        endColor = csmp.startColor,
                                        startPoint = new Point(xAxe.absoluteMin, yAxe.absoluteMin),
                                        endPoint = new Point(csmp.Value, yAxe.absoluteMin + yAxe.absoluteRange),
                                        colorAngle = 0.0
                                    };
                                    border.startPoint = new Point(csmp.Value, yAxe.absoluteMin);
                                    border.endPoint = new Point(csmp.Value, yAxe.absoluteMin + yAxe.absoluteRange);
                                    desc.anchorBottom = true;
                                    desc.rotationAngle = 270.0;
                                    desc.point = new Point(csmp.Value, csmp.otherDescValue);
                                    break;
                                case "right":
                                    shadeBlock = new CShadeBlock()
                                    {
                                        xAxeCore = xAxe.axeCore,
                                        yAxeCore = yAxe.axeCore,
                                        startColor = csmp.startColor,
                                        endColor = csmp.endColor,
                                        startPoint = new Point(csmp.Value, yAxe.absoluteMin),
                                        endPoint = new Point(xAxe.absoluteMin + xAxe.absoluteRange, yAxe.absoluteMin + yAxe.absoluteRange),
                                        colorAngle = 0.0
                                    };
                                    border.startPoint = new Point(csmp.Value, yAxe.absoluteMin);
                                    border.endPoint = new Point(csmp.Value, yAxe.absoluteMin + yAxe.absoluteRange);
                                    desc.anchorBottom = true;
                                    desc.rotationAngle = 90.0;
                                    desc.point = new Point(csmp.Value, csmp.otherDescValue);
                                    break;
                                default:
                                    throw new ArgumentException("Unknown :" + csmp.orientation);
                            }
                            
                            //Add the shade block to the background graph panel
                            m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Add(shadeBlock);
                            // Each element added to a panel is also recorded, so the next rebuild
                            // removes exactly these. The fill goes to the background panel; the
                            // border and text go to the foreground panel, which also holds the bar
                            // graph.
                            m_backgroundPanelShadeMarksElements.Add(shadeBlock);

                            //Foreground panel
                            m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(border);
                            m_foregroundPanelShadeMarksElements.Add(border);
                            m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(desc);
                            m_foregroundPanelShadeMarksElements.Add(desc);
                        }
                    }//End of for.
                }//End of if (anythingChanges.

            }//End of if (nOffset)
        }//End of function updateShadeMarks.

        #region IIGfSIF Members

        /// <summary>
        /// Size needed for minimum printing.
        /// </summary>
        /// <returns></returns>
        public override object getMinPrintSize()
        {
            // A zero size puts no minimum on the print area.
            return new Size(0, 0);
        }//End of function getMinPrintSize.

        /// <summary>
        /// Get read item count.
        /// </summary>
        /// <returns></returns>
        public override int getReadItemCount()
        {
            // Counts distinct comm IDs, so duplicates count once: IDs "100", "101", "100" give 2.
            // This matches the number of items that createReadGroup asks the connection to read.
            Dictionary<string, string> dictItems = new Dictionary<string, string>();
            foreach (string strItem in m_graphInfo.YCommIDs)
            {
                if (!dictItems.ContainsKey(strItem))
                {
                    dictItems.Add(strItem, strItem);
                }
            }
            return dictItems.Count;
        }//End of function getReadItemCount.

        /// <summary>
        /// Get write item count.
        /// </summary>
        /// <returns></returns>
        public override int getWriteItemCount()
        {
            // Nothing is written to the device; onWrite returns without doing anything.
            return 0;
        }//End of function getWriteItemCount.

        /// <summary>
        /// Reinitialize.
        /// </summary>
        public override void reinitialize()
        {
            // Only X axis 0 and Y axis 0 are reset to their defaults; these are the axes
            // createControl adds.
            m_ctrlIGfWPFControl.XAxes[0].currentMin = m_ctrlIGfWPFControl.XAxes[0].defaultMin;
            m_ctrlIGfWPFControl.XAxes[0].currentRange = m_ctrlIGfWPFControl.XAxes[0].defaultRange;
            m_ctrlIGfWPFControl.YAxes[0].currentMin = m_ctrlIGfWPFControl.YAxes[0].defaultMin;
            m_ctrlIGfWPFControl.YAxes[0].currentRange = m_ctrlIGfWPFControl.YAxes[0].defaultRange;
            // All bar values are dropped before applyDefaults and the redraw. The value table is
            // refreshed too, and isModified is cleared last.
            m_graphInfo.barGraph.values.Clear();
            m_graphInfo.applyDefaults();
            update();
            updateValueTable();
            isModified = false;
        }//End of function reinitialize.

        /// <summary>
        /// Export to dataset from table control.
        /// </summary>
        /// <param name="a_dataSet"></param>
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            // The table is named with the export name read first in createControl and filled from
            // the value table control, not from the bar values directly, with dot decimals, one X
            // column and invisible points skipped.
            CTurboDataTable dt = new CTurboDataTable(m_strExportName);
            m_ctrlValueTableControl.exportToDatasetTable(dt, new CExportOptions()
            {
                decimalSeparator = TExportDecimalSeparator.DOT,
                hasInvisiblePoints = false,
                hasMoreThanOneGraph = true,
                hasTimeXAxe = false,
                invisiblePoints = TExportInvisiblePoints.SKIP,
                XColumns = TExportXColumns.ONE_X_COLUMN
            });
            a_dataSet.addTable(dt);
        }//End of function exportToDataSet.

        /// <summary>
        /// Create the control itself.
        /// </summary>
        /// <param name="a_params"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        protected override object onCreate(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // A second onCreate call throws because the wrapper element already exists.
            if (m_ctrlFrameworkElement != null) throw new InvalidOperationException();

            //Save Language.
            setLanguage(a_applicationInfo.language);

            //Control furthermore
            int nOffset = 0;
            // createControl consumes the leading items and advances nOffset; the lists below are
            // read from where it stops.
            CBarGraph barGraph = createControl(a_params, ref nOffset);

            //Read items
            List<int> parameterIDs = new List<int>();
            // Parameter IDs come from a start, end and step triple, with the end included: 100,
            // 104, 2 gives 100, 102 and 104. The step must be positive for the loop to end, and a
            // start greater than the end gives an empty list.
            for (int i = a_params[nOffset].intValue; i <= a_params[nOffset + 1].intValue; i += a_params[nOffset + 2].intValue)
            {
                parameterIDs.Add(i);
            }//End of for.
            nOffset += 3;

            //Conversation factor.
            double convertFactorY = a_params[nOffset].doubleValue;
            // The factor read above scales values: a read or file value is multiplied by it, and
            // writeToFile divides by it.
            nOffset += 1;

            //CommIDs.
            List<string> strCommIDs = new List<string>();
            // Comm IDs come from a second triple in the same way, as strings: 2000, 2002, 1 gives
            // "2000", "2001", "2002". The read refresh and writeToFile index comm IDs with the
            // parameter-ID index, so there must be at least as many comm IDs as parameter IDs.
            for (int i = a_params[nOffset].intValue; i <= a_params[nOffset + 1].intValue; i += a_params[nOffset + 2].intValue)
            {
                strCommIDs.Add(i.ToString());
            }//End of for.
            nOffset += 3;

            // With a factor of 0.1, a raw value of 250 shows as a bar of 25, and writeToFile turns
            // 25 back into "250".
            m_graphInfo = new CWPFGraphInfo(barGraph, null, parameterIDs, 0.0, convertFactorY, null, strCommIDs);

            //At the end
            reinitialize();

            // Returns the tab control when the wrapper flag was set, otherwise the graph control
            // itself.
            return m_ctrlFrameworkElement;
        }//End of function onCreate.

        /// <summary>
        /// read
        /// </summary>
        /// <param name="a_params"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_ProgressDelegate"></param>
        /// <returns></returns>
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            // Progress starts at 0, with the message text taken from the language resources and
            // the title put into it.
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
            Dictionary<string, int> dictItems;
            // The group holds each distinct comm ID once. dictItems maps an ID to its slot in
            // rwParameters, so bars that share an ID read the same slot.
            string strGroupID = createReadGroup(out List<string> strItems, out dictItems);
            CReadWriteParameter[] rwParameters = new CReadWriteParameter[strItems.Count];
            for (int i = 0; i < rwParameters.Length; i++)
            {
                rwParameters[i] = new CReadWriteParameter()
                {
                    id = strItems[i],
                };
            }//End of for.

            // The read runs asynchronously; the loop below polls its state.
            clientConnection.readGroupAsync(strGroupID, rwParameters);

            // The loop polls once a second until the group reports 100 percent or an error. An
            // abort clears the group and returns CANCELED, leaving the bars untouched.
            byte bPercentage = 0;
            RWParameterErrorEnum parameterErrorEnum = RWParameterErrorEnum.OK;
            //Wait for the asynchronous read
            while (bPercentage < 100 && parameterErrorEnum == RWParameterErrorEnum.OK)
            {
                if (isCommunicationAborted)
                {
                    clientConnection.clearGroup(strGroupID);
                    return TParameterErrorInfo.CANCELED;
                }//End of if.
                System.Threading.Thread.Sleep(1000);
                clientConnection.getAsyncGroupState(strGroupID, out parameterErrorEnum, out bPercentage);
                // Progress is given in items, not percent: 50 percent of 8 items reports 4. The
                // product is computed before the division, so rounding is down.
                a_ProgressDelegate((int)((bPercentage * strItems.Count) / 100), getParametersErrorInfo(rwParameters), CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
            }//End of while.

            //Delete the group.
            clientConnection.clearGroup(strGroupID);

            // Builds the bars on the UI thread. Bar i gets the value read for comm ID i; a read
            // error or a value that does not parse gives a bar of 0 rather than a missing bar, so
            // the bar count always equals the parameter count.
            MethodInvoker refreshGUI = delegate
            {
                //Fill the graphs
                graphInfo.barGraph.values.Clear();
                for (int i = 0; i < graphInfo.YParameterIDs.Count; i++)
                {
                    string strData = rwParameters[dictItems[graphInfo.YCommIDs[i]]].data;
                    double dValue = 0.0;
                    TParameterErrorInfo errorInfo = rwParameters[dictItems[graphInfo.YCommIDs[i]]].error;
                    bool isOk = !errorInfo.hasError;
                    // Parsing uses the invariant culture without thousands separators, so "12.5"
                    // reads as 12.5 but "12,5" fails and becomes 0. readFromFile, unlike this
                    // path, turns commas into dots first.
                    isOk &= double.TryParse(strData, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
                    if (isOk)
                    {
                        graphInfo.barGraph.values.Add(new TBarGraphValue() { x = i, y = dValue * graphInfo.convertFactorY });
                    }
                    else
                    {
                        graphInfo.barGraph.values.Add(new TBarGraphValue() { x = i, y = 0.0 });
                    }
                }//End of for.
                // After a read, one extra bar of 0 is appended at x = parameter count, so values
                // holds count + 1 entries. writeToFile stops at the parameter count, so this bar
                // is never written.
                m_graphInfo.barGraph.values.Add(new TBarGraphValue()
                {
                    x = m_graphInfo.YParameterIDs.Count,
                    y = 0.0
                });

                update();
                updateValueTable();
            };//End of delegate.

            // onRead may run off the UI thread. Dispatcher.Invoke runs the refresh synchronously
            // on the UI thread, so the bars are filled before the final progress and the return.
            if (!m_ctrlIGfWPFControl.Dispatcher.CheckAccess())
            {
                m_ctrlIGfWPFControl.Dispatcher.Invoke(refreshGUI);
            }
            else
            {
                refreshGUI();
            }//End of if

            // Final progress equals the number of distinct items, the same unit as the progress
            // reports inside the loop.
            a_ProgressDelegate(rwParameters.Length, getParametersErrorInfo(rwParameters), CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));

            // A completed read marks the data as modified, and the combined error info of all
            // items is returned.
            isModified = true;
            return getParametersErrorInfo(rwParameters);
        }//End of function onRead.

        /// <summary>
        /// write
        /// </summary>
        /// <param name="a_params"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_ProgressDelegate"></param>
        /// <returns></returns>
        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            // Writing sends nothing; getWriteItemCount reports 0 to match.
            return TParameterErrorInfo.NO_ERROR;//There is nothing ...
        }//End of function onWrite.

        /// <summary>
        /// Print.
        /// </summary>
        /// <param name="a_graphics"></param>
        /// <param name="a_Rect"></param>
        public override void print(object a_graphics, object a_Rect)
        {
            // a_graphics must be a DrawingContext and a_Rect a Rect; the casts throw otherwise.
            System.Windows.Media.DrawingContext graphics = (System.Windows.Media.DrawingContext)a_graphics;

            //Create the dummy printing control.
            CIGfWPF printCtrl = new CIGfWPF()
            {
                Width = ((Rect)a_Rect).Width,
                Height = ((Rect)a_Rect).Height,
            };
            // A separate control sized to the print rectangle is built and filled with copies,
            // because a WPF element can have only one parent and the screen control stays where it
            // is.
            printCtrl.toolbar.Visibility = Visibility.Collapsed;

            // The title is copied property by property into a new TextBlock instead of reusing the
            // on-screen one.
            printCtrl.titleElement = new TextBlock() { Text = ((TextBlock)m_ctrlIGfWPFControl.titleElement).Text, FontSize = ((TextBlock)m_ctrlIGfWPFControl.titleElement).FontSize, Margin = ((TextBlock)m_ctrlIGfWPFControl.titleElement).Margin, TextAlignment = ((TextBlock)m_ctrlIGfWPFControl.titleElement).TextAlignment };
            // A hidden legend on screen gives a zero-width, fixed, hidden legend in print;
            // otherwise the print legend sizes itself.
            if (m_ctrlIGfWPFControl.isLegendAreaVisible)
            {
                printCtrl.legendAreaWidth = GridLength.Auto;
            }
            else
            {
                printCtrl.legendAreaWidth = new GridLength(0.0);
                printCtrl.isLegendAreaResizeable = false;
                printCtrl.isLegendAreaVisible = false;
            }//End of if (legend visible).

            //build x axis.
            CFixedXAxe XAxe = (CFixedXAxe)m_ctrlIGfWPFControl.XAxes[0];
            // The X axis must be a CFixedXAxe. The copy gets a new core with the same item names
            // and step, so later changes to the screen axis do not touch the print.
            CPureFixedAxeCore pureAxeCore = (CPureFixedAxeCore)XAxe.axeCore.pureAxeCore;
            CXAxe XAxeCopy = new CFixedXAxe(new CPureFixedAxeCore(pureAxeCore.items, pureAxeCore.stepWidth)) { rangeStrings = true, keepScalesSmall = false, axeScrollMode = TAxeScrollMode.EXTENDABLE };
            printCtrl.XAxes.Add(XAxeCopy);

            //buildyaxes.
            CYAxe yAxe = new CYAxe() { axeCore = CAxeCore.createFromIAxeCore(m_ctrlIGfWPFControl.YAxes[0].axeCore), axeScrollMode = TAxeScrollMode.EXTENDABLE, yAxePlacement = m_ctrlIGfWPFControl.YAxes[0].yAxePlacement, keepScalesSmall = false };
            // Only Y axis 0 is copied. The getYAxeIndex lookups below therefore need every copied
            // element to sit on Y axis 0; any other index is out of range in printCtrl.YAxes.
            printCtrl.YAxes.Add(yAxe);

            //add background tools
            foreach (UIElement el in m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children)
            {
                // Only grids and shade blocks are copied from the background panel; other element
                // types are left out of the print.
                if (el is CGrid)
                {
                    CGrid grid = (CGrid)el;
                    CGrid newGrid = new CGrid();
                    newGrid.foreground = grid.foreground;
                    newGrid.showXGrid = grid.showXGrid;
                    newGrid.showYGrid = grid.showYGrid;
                    newGrid.xAxeCore = XAxeCopy.axeCore;
                    newGrid.yAxeCore = printCtrl.YAxes[getYAxeIndex(grid)].axeCore;
                    printCtrl.backgroundMainGraphPanel.Children.Add(newGrid);
                }//End of if (CGrid).

                // Background shade blocks are the shade-mark fills; isLine is not copied for them,
                // while the foreground border copy below does copy it.
                if (el is CShadeBlock)
                {
                    CShadeBlock shadeBlock = (CShadeBlock)el;
                    CShadeBlock newShadeBlock = new CShadeBlock()
                    {
                        startColor = shadeBlock.startColor,
                        endColor = shadeBlock.endColor,
                        startPoint = shadeBlock.startPoint,
                        endPoint = shadeBlock.endPoint,
                        colorAngle = shadeBlock.colorAngle,
                        xAxeCore = XAxeCopy.axeCore,
                        yAxeCore = printCtrl.YAxes[getYAxeIndex(shadeBlock)].axeCore
                    };
                    printCtrl.backgroundMainGraphPanel.Children.Add(newShadeBlock);
                }//End of if (CShadeBlock).
            }//End of foreach.

            //add foreground tools
            foreach (UIElement el in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children)
            {
                // Text, border lines and point-line graphs from the foreground are copied. They go
                // into the print control's background panel, so the bar graph, added last to its
                // foreground panel, keeps them separate. Tooltips are not copied.
                if (el is CAxeBoundText)
                {
                    CAxeBoundText abT = (CAxeBoundText)el;
                    CAxeBoundText newAbT = new CAxeBoundText()
                    {
                        fontFamily = abT.fontFamily,
                        fontSize = abT.fontSize,
                        fontStyle = abT.fontStyle,
                        foreground = abT.foreground,
                        text = abT.text,
                        point = abT.point,
                        anchorBottom = abT.anchorBottom,
                        rotationAngle = abT.rotationAngle,
                        avoidClipping = abT.avoidClipping,
                        xAxeCore = XAxeCopy.axeCore,
                        yAxeCore = printCtrl.YAxes[getYAxeIndex(abT)].axeCore
                    };
                    printCtrl.backgroundMainGraphPanel.Children.Add(newAbT);
                }//End of if (CAxeBoundText).

                //add the border lines of the shade marks
                if (el is CShadeBlock)
                {
                    CShadeBlock border = (CShadeBlock)el;
                    printCtrl.backgroundMainGraphPanel.Children.Add(new CShadeBlock()
                    {
                        isLine = border.isLine,
                        startColor = border.startColor,
                        endColor = border.endColor,
                        startPoint = border.startPoint,
                        endPoint = border.endPoint,
                        xAxeCore = XAxeCopy.axeCore,
                        yAxeCore = printCtrl.YAxes[getYAxeIndex(border)].axeCore
                    });
                }//End of if (CShadeBlock).

                //add CPointLineGraph
                if (el is CPointLineGraph)
                {
                    // Keeps the styling, names and format strings of a point-line graph and takes
                    // over its dataCore, but rebinds it to the print axes.
                    CPointLineGraph pointLineGraph = (CPointLineGraph)el;
                    CPointLineGraph newPointLineGraph = new CPointLineGraph()
                    {
                        foreground = pointLineGraph.foreground,
                        drawPointStyle = pointLineGraph.drawPointStyle,
                        drawPointColor = pointLineGraph.drawPointColor,
                        dashStyle = pointLineGraph.dashStyle,

                        graphName = pointLineGraph.graphName,
                        graphShortName = pointLineGraph.graphShortName,
                        fixedXFormatString = pointLineGraph.fixedXFormatString,
                        fixedYFormatString = pointLineGraph.fixedYFormatString,
                        legendItemType = pointLineGraph.legendItemType,

                        dataCore = pointLineGraph.dataCore,
                        xAxeCore = XAxeCopy.axeCore,
                        yAxeCore = printCtrl.YAxes[getYAxeIndex(pointLineGraph)].axeCore
                    };
                    printCtrl.backgroundMainGraphPanel.Children.Add(newPointLineGraph);
                }//End of if (CPointLineGraph).
            }//End of foreach.

            //build bar grpah
            CBarGraph barGraph = new CBarGraph()
            {
                foreground = m_graphInfo.barGraph.foreground,
                borderPen = m_graphInfo.barGraph.borderPen,

                graphName = m_graphInfo.barGraph.graphName,
                graphShortName = m_graphInfo.barGraph.graphShortName
            };
            // Copies the current bar values one by one, including the trailing zero bar that a
            // read appends.
            foreach (TBarGraphValue value in m_graphInfo.barGraph.values)
            {
                barGraph.values.Add(value);
            }

            // The print bar graph is bound to the copied axes, so zooming on screen after this
            // does not change the print.
            barGraph.xAxeCore = XAxeCopy.axeCore;
            barGraph.yAxeCore = yAxe.axeCore;
            printCtrl.foregroundMainGraphPanel.Children.Add(barGraph);

            //At the end measure, arrange, and make a nice graphics.
            printCtrl.Measure(((Rect)a_Rect).Size);
            // The control is never shown, so measure, arrange and layout must run here; otherwise
            // the brush would paint an unlaid-out control.
            printCtrl.Arrange(new Rect(((Rect)a_Rect).Size));
            printCtrl.InvalidateVisual();
            printCtrl.UpdateLayout();

            // The brush draws the control unscaled from the top-left corner, and its viewbox is
            // the rectangle's size in absolute units, so parts outside the rectangle are clipped.
            VisualBrush visBrush = new VisualBrush(printCtrl) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top, ViewboxUnits = BrushMappingMode.Absolute, Viewbox = new Rect(((Rect)a_Rect).Size) };
            graphics.DrawRectangle(visBrush, null, (Rect)a_Rect);
        }//End of function print.

        /// <summary>
        /// Read from file.
        /// </summary>
        /// <param name="a_file"></param>
        public override void readFromFile(CTroFile a_file)
        {
            // reinitialize resets the axes and the value table before the file values are loaded.
            reinitialize();

            //Fill the graphs
            m_graphInfo.barGraph.values.Clear();
            for (int i = 0; i < m_graphInfo.YParameterIDs.Count; i++)
            {
                // Each bar comes from the file entry whose key is the parameter ID. Commas become
                // dots first, so "12,5" reads as 12.5.
                string strData = a_file.parameterData.getByTroItem(m_graphInfo.YParameterIDs[i].ToString()).Value.Replace(@",", @".");
                bool isOk = true;
                double dValue = 0.0;
                // isOk starts true here because a file entry has no error info; only a parse
                // failure gives a bar of 0.
                isOk &= double.TryParse(strData, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
                if (isOk)
                {
                    m_graphInfo.barGraph.values.Add(new TBarGraphValue() { x = i, y = dValue * m_graphInfo.convertFactorY });
                }
                else
                {
                    m_graphInfo.barGraph.values.Add(new TBarGraphValue() { x = i, y = 0.0 });
                }
            }//End of for.

            // Unlike onRead, no trailing zero bar is added, and the data counts as unmodified
            // because it matches the file.
            isModified = false;
            update();
            updateValueTable();
        }//End of function readFromFile.

        /// <summary>
        /// Does this SIF require the parent directory data for reading?
        /// </summary>
        public override bool requiresParentDirectoryDataForReading
        {
            get
            {
                // Reading uses only this SIF's own parameter IDs, not data from a parent
                // directory.
                return false;
            }
        }//End of property requiresParentDirectoryDataForReading.

        #endregion

        #region CBaseSIF Members

        /// <summary>
        /// Language changed.
        /// </summary>
        /// <param name="a_language"></param>
        protected override void onLanguageChanged(string a_language)
        {
            // The shared resource manager switches language even before the control exists; the UI
            // parts follow only once onCreate has built them.
            CStaticLanguage.rm.setLanguage(a_language);
            if (m_ctrlIGfWPFControl != null)
            {
                m_ctrlIGfWPFControl.language = a_language;
                WM_UpdateEvent(EventArgs.Empty, this);

                // The tab header text blocks exist only when the wrapper flag created the tab
                // control, hence the null checks.
                if (m_ctrlGraphTabHeaderTextBlock != null)
                {
                    m_ctrlGraphTabHeaderTextBlock.Text = CStaticLanguage.rm.getString("strGraph");
                }//End of if (m_ctrlGraphTabHeaderTextBlock).

                if (m_ctrlValueTableTabHeaderTextBlock != null)
                {
                    m_ctrlValueTableTabHeaderTextBlock.Text = CStaticLanguage.rm.getString("strValueTable");
                }//End of if (m_ctrlValueTableTabHeaderTextBlock).

                if (m_ctrlValueTableControl != null)
                {
                    m_ctrlValueTableControl.setLanguage(a_language);
                }//End of if (m_ctrlValueTableControl)
            }//End of if (m_ctrlIGfWPFControl)
        }//End of function onLanguageChanged.

        /// <summary>
        /// Update from SIF.
        /// </summary>
        /// <param name="a_params"></param>
        /// <param name="a_applicationInfo"></param>
        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nOffset = 0;
            // Six items in fixed order: title, X axis name, Y axis name, comment, bar graph name
            // and short name. This uses the control and graphInfo, so onCreate must have run.
            m_strTitle = a_params[nOffset].Value; nOffset += 1;
            ((TextBlock)m_ctrlIGfWPFControl.titleElement).Text = m_strTitle;
            m_ctrlIGfWPFControl.XAxes[0].axeName = a_params[nOffset].Value; nOffset += 1;
            m_ctrlIGfWPFControl.YAxes[0].axeName = a_params[nOffset].Value; nOffset += 1;
            m_ctrlIGfWPFControl.comment = a_params[nOffset].Value; nOffset += 1;
            graphInfo.barGraph.graphName = a_params[nOffset].Value; nOffset += 1;
            graphInfo.barGraph.graphShortName = a_params[nOffset].Value; nOffset += 1;
        }//End of function onUpdateFromSIF.

        /// <summary>
        /// Update to SIF.
        /// </summary>
        /// <param name="a_params"></param>
        /// <param name="a_applicationInfo"></param>
        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nOffset = 0;
            // The update list starts directly with the shade-mark count.
            updateShadeMarks(a_params, ref nOffset);
        }//End of function onUpdateToSIF.

        /// <summary>
        /// Online mode timer.
        /// </summary>
        public override void verifyOnlineMode()
        {
            // The online thread runs only while online mode is active and the view is visible;
            // each call starts or stops it to match that state.
            bool startOnlineMode = isOnlineModeActive && isVisible;
            if (startOnlineMode)
            {
                if (m_OnlineThread == null)
                {
                    // A thread is created and started only when none exists, so repeated calls
                    // while active do not start a second one.
                    createOnlineThread();
                    m_OnlineThread.startThread();
                    isModified = true;;
                }//End of if.
            }
            else
            {
                if (m_OnlineThread != null)
                {
                    // Stopping waits for the thread to end before the reference is dropped, so the
                    // next activation creates a fresh thread.
                    m_OnlineThread.stopThread();
                    m_OnlineThread.waitForTerminate(true);
                    m_OnlineThread = null;
                }//End of if.
            }//End of if (startOnlineMode).
        }//End of function verifyOnlineMode.

        /// <summary>
        /// Write to file.
        /// </summary>
        /// <param name="a_file"></param>
        public override void writeToFile(CTroFile a_file)
        {
            // One file parameter per parameter ID, keyed by that ID and carrying the comm ID with
            // the same index. A stored bar writes y divided by the factor with flag 2; a missing
            // bar writes "0" with flag 1.
            for (int i = 0; i < m_graphInfo.YParameterIDs.Count; i++)
            {
                int nResetFlag = 1;
                if (i < m_graphInfo.barGraph.values.Count)
                {
                    nResetFlag = 2;
                    // With factor 0.1 and a bar of 25, the text is "250", formatted in the
                    // invariant culture so it always uses a dot.
                    a_file.parameterData.add(new CTroParameter(m_graphInfo.YParameterIDs[i].ToString(), (m_graphInfo.barGraph.values[i].y / m_graphInfo.convertFactorY).ToString(CultureInfo.InvariantCulture),
                        m_graphInfo.YCommIDs[i].ToString(), nResetFlag));
                }
                else
                {
                    nResetFlag = 1;
                    a_file.parameterData.add(new CTroParameter(m_graphInfo.YParameterIDs[i].ToString(), "0",
                        m_graphInfo.YCommIDs[i].ToString(), nResetFlag));
                }//End of if (index).
            }//End of for.
            isModified = false;
        }//End of function writeToFile.
        #endregion

        /// <summary>
        /// Get the YAxe index.
        /// </summary>
        /// <param name="a_axeBoundContent"></param>
        /// <returns></returns>
        private int getYAxeIndex(CAxeBoundGraphPanelContent a_axeBoundContent)
        {
            // Returns the position in YAxes of the axis whose core is the same object as the
            // element's Y core, or -1 when none matches.
            int nReturn = 0;
            foreach (CYAxe yAxe in m_ctrlIGfWPFControl.YAxes)
            {
                if (yAxe.axeCore == a_axeBoundContent.yAxeCore)
                {
                    return nReturn;
                }//End of if.

                nReturn++;
            }//End of foreach(CYAxe yAxe in YAxes).
            return -1;
        }//End of function getYAxeIndex.

        /// <summary>
        /// Init default graph values.
        /// </summary>
        internal void initDefaultBarGraphValues()
        {
            // Appends one zero bar per parameter ID at x = 0, 1, 2 and so on; it does not clear
            // existing values first.
            for (int i = 0; i < m_graphInfo.YParameterIDs.Count; i++)
            {
                m_graphInfo.barGraph.values.Add(new TBarGraphValue() { x = i, y = 0.0 });
            }//End of for.
        }//End of function initDefaultBarGraphValues.

        /// <summary>
        /// Config more specific other thisn common.
        /// </summary>
        protected virtual void createOnlineThread()
        {
            // Virtual, so a derived SIF can supply another thread type; the thread gets the
            // connection and this SIF.
            m_OnlineThread = new CHistogrammReplaceOnlineThread(clientConnection, this);
        }//End of function createOnlineThread.

        /// <summary>
        /// Create the control itself.
        /// </summary>
        /// <param name="a_dataList"></param>
        /// <param name="a_nOffset"></param>
        /// <returns></returns>
        protected CBarGraph createControl(IList<ITreeItem> a_dataList, ref int a_nOffset)
        {
            // Item order: export name, title, wrapper flag, X name, X unit, X item count, the X
            // items, eight Y items, comment, legend flag, grid colour, show-X, show-Y, bar name,
            // bar short name, bar colour. With 3 X items this uses 25 items, that is 22 + n.
            m_strExportName = a_dataList[a_nOffset].Value; ++a_nOffset;

            // The control takes the language already set through setLanguage in onCreate.
            m_ctrlIGfWPFControl = new CIGfWPF()
            {
                language = this.language,
                MinWidth = 400,
                MinHeight = 100,
            };
            m_strTitle = a_dataList[a_nOffset].Value; ++a_nOffset;
            m_ctrlIGfWPFControl.titleElement = new TextBlock() { Text = m_strTitle, FontSize = 14, Margin = new Thickness(5), TextAlignment = TextAlignment.Center };

            // The value table is always created, even when it is not shown; updateValueTable
            // refreshes it in both cases.
            m_ctrlValueTableControl = new CValueTableControl();
            m_ctrlValueTableControl.setLanguage(this.language);

            #region WrapperControl
            // A nonzero flag wraps the graph and the value table in a tab control with tabs on the
            // left and headers turned -90 degrees; zero shows the graph alone.
            if (a_dataList[a_nOffset].intValue != 0)
            {
                TabControl wrapperControl = new TabControl()
                {
                    TabStripPlacement = Dock.Left
                };
                m_ctrlFrameworkElement = wrapperControl;

                TabItem tabItem0 = new TabItem()
                {
                    Content = m_ctrlIGfWPFControl,
                    Padding = new Thickness(-3),
                };

                StackPanel headerPanel0 = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0.0, 20.0, 0.0, 20.0),
                    LayoutTransform = new System.Windows.Media.RotateTransform(-90.0),
                };
                // The header images come from resources looked up on the graph control;
                // FindResource throws if a key cannot be found.
                headerPanel0.Children.Add(new Image() { Source = (ImageSource)m_ctrlIGfWPFControl.FindResource("LineGraphImage"), Width = 20, Margin = new Thickness(5, 0, 5, 0) });
                m_ctrlGraphTabHeaderTextBlock = new TextBlock() { Text = CStaticLanguage.rm.getString("strGraph") };
                headerPanel0.Children.Add(m_ctrlGraphTabHeaderTextBlock);
                tabItem0.Header = headerPanel0;

                TabItem tabItem1 = new TabItem()
                {
                    Content = m_ctrlValueTableControl,
                    Padding = new Thickness(-3),
                };

                StackPanel headerPanel1 = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0.0, 20.0, 0.0, 20.0),
                    LayoutTransform = new System.Windows.Media.RotateTransform(-90.0),
                };
                headerPanel1.Children.Add(new Image() { Source = (ImageSource)m_ctrlIGfWPFControl.FindResource("ValueTableImage"), Width = 20, Margin = new Thickness(5, 0, 5, 0) });
                m_ctrlValueTableTabHeaderTextBlock = new TextBlock() { Text = CStaticLanguage.rm.getString("strValueTable") };
                headerPanel1.Children.Add(m_ctrlValueTableTabHeaderTextBlock);
                tabItem1.Header = headerPanel1;

                wrapperControl.Items.Add(tabItem0);
                wrapperControl.Items.Add(tabItem1);
            }
            else
            {
                m_ctrlFrameworkElement = m_ctrlIGfWPFControl;
            }//End of if (':Ctrl').
            // The wrapper flag item is consumed in both branches.
            ++a_nOffset;
            #endregion

            #region Mainframe-control
            //Toolbar hidden.
            m_ctrlIGfWPFControl.toolbar.Visibility = Visibility.Collapsed;
            //X-Axe
            string strXAxeName = a_dataList[a_nOffset].Value; ++a_nOffset;
            string strXAxeUnit = a_dataList[a_nOffset].Value; ++a_nOffset;
            // The count item sets how many item names follow. The X axis has one slot per name
            // with step 1, so 5 names give an axis from 0 to 5, and absolute, current and default
            // ranges are all equal.
            string[] strItems = new string[a_dataList[a_nOffset].intValue];
            ++a_nOffset;
            for (int i = 0; i < strItems.Length; i++)
            {
                strItems[i] = a_dataList[a_nOffset].Value;
                ++a_nOffset;
            }//End of for.
            CFixedXAxe XAxe = new CFixedXAxe(new CPureFixedAxeCore(strItems, 1));
            XAxe.rangeStrings = true;
            m_ctrlIGfWPFControl.XAxes.Add(XAxe);
            XAxe.axeName = strXAxeName;
            XAxe.axeUnit = strXAxeUnit;
            XAxe.absoluteMin = 0;
            XAxe.absoluteRange = strItems.Length;
            XAxe.currentMin = 0;
            XAxe.currentRange = strItems.Length;
            XAxe.defaultMin = 0;
            XAxe.defaultRange = strItems.Length;
            //Y-Axe
            CYAxe yAxe = new CYAxe();
            // Eight Y items: name with double quotes removed, unit, absolute minimum, absolute
            // range, a minimum used for both current and default, a range used for both, minimum
            // range, and the Y format string.
            yAxe.axeName = a_dataList[a_nOffset].Value.Replace("\"", "");
            yAxe.axeUnit = a_dataList[a_nOffset + 1].Value;
            yAxe.absoluteMin = a_dataList[a_nOffset + 2].doubleValue;
            yAxe.absoluteRange = a_dataList[a_nOffset + 3].doubleValue;
            yAxe.currentMin = a_dataList[a_nOffset + 4].doubleValue;
            yAxe.defaultMin = a_dataList[a_nOffset + 4].doubleValue;
            yAxe.currentRange = a_dataList[a_nOffset + 5].doubleValue;
            yAxe.defaultRange = a_dataList[a_nOffset + 5].doubleValue;
            yAxe.minimumRange = a_dataList[a_nOffset + 6].doubleValue;
            // The format string is not applied to the axis; it becomes the bar graph's fixed Y
            // format below.
            string strYAxeFormat = a_dataList[a_nOffset + 7].Value;
            a_nOffset += 8;//Custom offset.
            m_ctrlIGfWPFControl.YAxes.Add(yAxe);
            //
            //Now comes a weired position ....
            m_ctrlIGfWPFControl.comment = a_dataList[a_nOffset].Value; ++a_nOffset;
            // A zero legend flag gives the legend zero width and makes it not resizable; the flag
            // item is consumed either way.
            if (a_dataList[a_nOffset].intValue == 0)
            {
                m_ctrlIGfWPFControl.legendAreaWidth = new GridLength(0.0);
                m_ctrlIGfWPFControl.isLegendAreaResizeable = false;
            }//End of if.
            ++a_nOffset;
            // The grid is bound to the same axis cores as the bar graph and goes to the background
            // panel, where print later finds and copies it.
            CGrid grid = new CGrid();
            grid.xAxeCore = XAxe.axeCore;
            grid.yAxeCore = yAxe.axeCore;
            m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Add(grid);
            // Grid colour and the two visibility flags follow the legend flag; any nonzero value
            // shows a grid direction.
            grid.foreground = new SolidColorBrush(CView.wpfColorFromString(a_dataList[a_nOffset])); ++a_nOffset;
            grid.showXGrid = (a_dataList[a_nOffset].intValue != 0); ++a_nOffset;
            grid.showYGrid = (a_dataList[a_nOffset].intValue != 0); ++a_nOffset;
            //BarGraph
            CBarGraph barGraph = new CBarGraph()
            {
                fixedYFormatString = strYAxeFormat
            };
            barGraph.graphName = a_dataList[a_nOffset].Value; ++a_nOffset;
            barGraph.graphShortName = a_dataList[a_nOffset].Value; ++a_nOffset;
            barGraph.foreground = new SolidColorBrush(CView.wpfColorFromString(a_dataList[a_nOffset]));
            ++a_nOffset;
            // The bar border is always a black 0.5-wide pen; only the fill colour comes from the
            // parameters.
            barGraph.borderPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 0.5);
            barGraph.xAxeCore = XAxe.axeCore;
            barGraph.yAxeCore = yAxe.axeCore;
            // The bar graph goes to the foreground panel and is returned so that onCreate can wrap
            // it in the graph info.
            m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(barGraph);
            #endregion
            return barGraph;
        }//End of function createControl.

        /// <summary>
        /// Create the read group.
        /// </summary>
        /// <param name="a_strItems"></param>
        /// <param name="a_dictItems"></param>
        /// <returns></returns>
        internal string createReadGroup(out List<string> a_strItems, out Dictionary<string, int> a_dictItems)
        {
            // A new GUID names each read group, so every read gets its own group even with the
            // same items.
            string strReturn = System.Guid.NewGuid().ToString();
            a_strItems = new List<string>();
            a_dictItems = new Dictionary<string, int>();
            // Keeps each comm ID once, in first-seen order, and maps it to its list index: "5",
            // "6", "5" give items "5", "6" and the map 5 to 0, 6 to 1.
            foreach (string strItem in m_graphInfo.YCommIDs)
            {
                if (!a_dictItems.ContainsKey(strItem))
                {
                    a_dictItems.Add(strItem, a_strItems.Count);
                    a_strItems.Add(strItem);
                }//End of if.
            }//End of foreach
            return strReturn;
        }//End of function createReadGroup.

        /// <summary>
        /// Invoked update.
        /// </summary>
        internal void invokedUpdate()
        {
            // Runs update on the UI thread for callers on other threads, waiting until it
            // finishes; on the UI thread it calls update directly.
            if (!m_ctrlIGfWPFControl.Dispatcher.CheckAccess())
            {
                m_ctrlIGfWPFControl.Dispatcher.Invoke(new MethodInvoker(update));
            }
            else
            {
                update();
            }//End of if.
        }//End of function invokedUpdate.

        /// <summary>
        /// Update the measurment points too.
        /// </summary>
        protected virtual void update()
        {
            // Only asks the bar graph to redraw; the value table is refreshed separately through
            // updateValueTable.
            m_graphInfo.barGraph.InvalidateVisual();
        }//End of function update.

        /// <summary>
        /// Update the value table.
        /// </summary>
        protected virtual void updateValueTable()
        {
            // Rebuilds the table rows from the single bar graph, so it shows whatever values,
            // including any trailing bar, the graph holds now.
            m_ctrlValueTableControl.refreshRows(new CBarGraph[] { m_graphInfo.barGraph });
        }//End of function updateValueTable.
    }//End of CHistogrammReplaceSIF

}//End of Namespace
