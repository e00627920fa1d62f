/*
 * Shows a set of X/Y line graphs built from a positional parameter list and fills them from a
 * one-time device read, live polling or stored files. onCreate parses that list into m_graphInfos,
 * one CWPFGraphInfo per graph holding X/Y communication ids and X/Y parameter ids; most other
 * methods walk that array, so onCreate must run first. createReadGroup flattens the ids into one
 * deduplicated list, and its order is shared by onRead's rwParameters and by the online thread
 * that verifyOnlineMode starts and stops. Point values are multiplied by each graph's convert
 * factors when read and divided by them again in writeToFile. isModified is set after a completed
 * read or when live mode starts, and cleared after loading, saving or reinitializing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Media;

using IXRIRIO.IGfWPF;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.TurboDataSet;
using IXRIRIO.SSGUIF;
using IXRIRIO.TrovisView4Logic;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;
using CView = IXRIRIO.TrovisCommonTools3.CView;
using System.Globalization;

namespace IXRIRIO.TrovisCommonSIF
{
    /// <summary>
    /// Graph point i lines up with the i-th entry of a graph's communication and parameter id lists
    /// in reads, file loads and saves.
    /// </summary>
    public class CLineXYReplaceSIF : CLineXYSIF
    {
        // internal data
        CWPFGraphInfo[] m_graphInfos;
        /// <summary>
        /// Exposes the graphs to CLineReplaceOnlineThread; null until onCreate has run.
        /// </summary>
        internal CWPFGraphInfo[] graphInfos
        {
            get
            {
                return m_graphInfos;
            }
        }
        /// <summary>
        /// Non-null only while live polling runs; verifyOnlineMode owns its start and stop.
        /// </summary>
        protected CLineReplaceOnlineThread m_OnlineThread = null;

        /// <summary>
        /// Set from the first create parameter and used as the export table name.
        /// </summary>
        string m_strExportName = "";

        /// <summary>
        /// Marks each graph's data as changed and requests a repaint. InvalidateVisual is a WPF
        /// call that needs the dispatcher thread, which invokedUpdate ensures.
        /// </summary>
        private void update()
        {
            foreach (CWPFGraphInfo graphInfo in graphInfos)
            {
                graphInfo.lineGraph.dataCore.dataUpdated();
                graphInfo.lineGraph.InvalidateVisual();
            }
        }

        /// <summary>
        /// Called from the online thread. Dispatcher.Invoke blocks until update has run on the UI
        /// thread, so the poller's next pass cannot start before the redraw is done.
        /// </summary>
        internal void invokedUpdate()
        {
            if (!m_ctrlIGfWPFControl.Dispatcher.CheckAccess())
            {
                m_ctrlIGfWPFControl.Dispatcher.Invoke(
                    new MethodInvoker(update));
            }
            else
            {
                update();
            }
        }

        /// <summary>
        /// Each call makes a new GUID group name, so every read uses its own group. Per graph, X
        /// ids are added before Y ids and the first occurrence wins: graph 1 with X {a, b}, Y {c}
        /// and graph 2 with X {a}, Y {d} give the list a, b, c, d and the map a→0, b→1, c→2, d→3.
        /// </summary>
        internal String createReadGroup(out List<String> a_strItems, out Dictionary<String, int> a_dictItems)
        {
            string strGroup = Guid.NewGuid().ToString();

            a_strItems = new List<string>();
            a_dictItems = new Dictionary<string, int>();

            foreach (CWPFGraphInfo info in m_graphInfos)
            {
                foreach (string item in info.XCommIDs)
                {
                    if (!a_dictItems.ContainsKey(item))
                    {
                        a_dictItems.Add(item, a_strItems.Count);
                        a_strItems.Add((item.ToString()));
                    }
                }

                foreach (string item in info.YCommIDs)
                {
                    if (!a_dictItems.ContainsKey(item))
                    {
                        a_dictItems.Add(item, a_strItems.Count);
                        a_strItems.Add(item.ToString());
                    }
                }

            }

            return strGroup;
        }

        // methods
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            // The table is named after the export name; the value table control fills it according
            // to the options set below.
            CTurboDataTable dataTable = new CTurboDataTable(m_strExportName);

            CExportOptions exportOptions = new CExportOptions();
            exportOptions.decimalSeparator = TExportDecimalSeparator.COMMA;
            exportOptions.hasInvisiblePoints = false;
            exportOptions.hasMoreThanOneGraph = true;
            exportOptions.hasTimeXAxe = false;
            exportOptions.invisiblePoints = TExportInvisiblePoints.UNCHANGED_VALUE;
            exportOptions.XColumns = TExportXColumns.SEQUENCE;

            m_ctrlValueTableControl.exportToDatasetTable(dataTable, exportOptions);
            a_dataSet.addTable(dataTable);
        }

        public override int getReadItemCount()
        {
            // Counts distinct ids over the X and Y lists of all graphs, the same count as
            // createReadGroup's list; the dictionary serves only as a set.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (CWPFGraphInfo info in m_graphInfos)
            {
                foreach (string strTrovisItem in info.XCommIDs)
                {
                    if (!dictionary.ContainsKey(strTrovisItem))
                    {
                        dictionary.Add(strTrovisItem, strTrovisItem);
                    }
                }

                foreach (string strTrovisItem in info.YCommIDs)
                {
                    if (!dictionary.ContainsKey(strTrovisItem))
                    {
                        dictionary.Add(strTrovisItem, strTrovisItem);
                    }
                }
            }

            return dictionary.Count;
        }

        protected override object onCreate(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // Layout of a_params: [0] is the export name, then come entries consumed by
            // createInternal (which advances nIndex), then the graph count, then one block per
            // graph.
            m_strExportName = a_params[0].Value;
            int nIndex = 1;

            createInternal(a_params, ref nIndex);

            // create IGfWPF control contents

            CPointLineGraph[] graphs = new CPointLineGraph[a_params[nIndex].intValue];
            nIndex++;

            // A graph block has 21 entries, or 23 when each bound is followed by an extra entry
            // that is skipped below. Two graphs leave 46 entries in the longer layout (46 % 23 =
            // 0) and 42 in the shorter one (42 % 23 = 19).
            bool hasTimeXAxes = (a_params.Count - nIndex) % 23 == 0;

            // Registriergrößen auslesen
            m_graphInfos = new CWPFGraphInfo[graphs.Length];

            for (int i = 0; i < graphs.Length; i++)
            {
                graphs[i] = new CPointLineGraph()
                {
                    fixedXFormatString = m_strFixedXFormatString,
                    fixedYFormatString = m_strFixedYFormatString,
                    legendItemType = m_legentItemType
                };

                // Block order: name with ¶ turned into spaces, short name, Y axis index, colour,
                // dash style, point style, one skipped entry, X comm range, lower bound, X
                // parameter range, Y comm range, upper bound, Y parameter range.
                graphs[i].graphName = a_params[nIndex].Value.Replace('¶', ' ');
                nIndex++;
                graphs[i].graphShortName = a_params[nIndex].Value;
                nIndex++;
                // The Y axis is chosen per graph by index, while every graph uses the first X
                // axis.
                graphs[i].yAxeCore = m_ctrlIGfWPFControl.YAxes[a_params[nIndex].intValue].axeCore;
                nIndex++;
                graphs[i].xAxeCore = m_ctrlIGfWPFControl.XAxes[0].axeCore;

                Color graphColor = CView.wpfColorFromString(a_params[nIndex]);
                nIndex++;
                graphs[i].foreground = new SolidColorBrush(graphColor);
                graphs[i].drawPointColor = graphColor;

                graphs[i].dashStyle = (IXRIRIO.SSGUIF.DashStyle)(a_params[nIndex].intValue);
                nIndex++;
                graphs[i].drawPointStyle = (TDrawPointStyles)(a_params[nIndex].intValue);
                nIndex++;

                // This entry is skipped without being read.
                nIndex++;

                double defaultCommLowerBound = 1.0;
                double defaultCommUpperBound = 1.0;
                List<int> xCommID = new List<int>();
                // Each range takes three entries, start, end and step, with end inclusive: 100,
                // 104, 2 gives 100, 102, 104.
                for (int j = a_params[nIndex].intValue;
                     j <= a_params[nIndex + 1].intValue;
                     j += a_params[nIndex + 2].intValue)
                {
                    xCommID.Add(j);
                }

                nIndex += 3;
                defaultCommLowerBound = a_params[nIndex].doubleValue;
                nIndex++;

                if (hasTimeXAxes)
                {
                    nIndex++;
                }

                List<string> xParameterID = new List<string>();
                for (int j = a_params[nIndex].intValue;
                     j <= a_params[nIndex + 1].intValue;
                     j += a_params[nIndex + 2].intValue)
                {
                    xParameterID.Add(j.ToString());
                }
                nIndex += 3;

                List<int> yCommID = new List<int>();
                for (int j = a_params[nIndex].intValue;
                     j <= a_params[nIndex + 1].intValue;
                     j += a_params[nIndex + 2].intValue)
                {
                    yCommID.Add(j);
                }
                nIndex += 3;

                defaultCommUpperBound = a_params[nIndex].doubleValue;
                nIndex++;

                if (hasTimeXAxes)
                {
                    nIndex++;
                }

                List<String> yParameterID = new List<string>();
                for (int j = a_params[nIndex].intValue;
                     j <= a_params[nIndex + 1].intValue;
                     j += a_params[nIndex + 2].intValue)
                {
                    yParameterID.Add(j.ToString());
                }
                nIndex += 3;

                m_graphInfos[i] = new CWPFGraphInfo(graphs[i], xCommID, yCommID, defaultCommLowerBound, defaultCommUpperBound, xParameterID, yParameterID);
            }

            foreach (CGraph item in graphs)
            {
                // Graphs are added to the foreground panel in the same order as m_graphInfos.
                m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(item);
            }

            // display column header
            if (m_ctrlValueTableControl != null)
            {
                m_ctrlValueTableControl.refreshRows(graphs);
            }
            // Fills every graph with default points, so the indexed point writes of the online
            // thread and writeToFile have slots before the first read.
            reinitialize();

            return m_ctrlFrameworkElement;
        }

        protected override TParameterErrorInfo onRead(
            IList<ITreeItem> a_dataList,
            IApplicationInfo a_appInfo,
            progressDelegate a_ProgressDelegate)
        {
            // init progress for the single step
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR,
                CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));

            Dictionary<string, int> dictItems;
            List<string> strItems;

            // rwParameters follows strItems order, so dictItems[id] indexes it directly when the
            // graphs are filled below.
            string strGroup = createReadGroup(out strItems, out dictItems);
            CReadWriteParameter[] rwParameters = new CReadWriteParameter[strItems.Count];

            for (int i = 0; i < rwParameters.Length; i++)
            {
                rwParameters[i] = new CReadWriteParameter()
                {
                    id = strItems[i]
                };
            }

            // The read runs asynchronously, and its state is polled below once a second.
            clientConnection.readGroupAsync(strGroup, rwParameters);

            byte percent = 0;
            RWParameterErrorEnum errorEnum = RWParameterErrorEnum.OK;

            // Polling stops at 100 percent or at any error state; in both cases the graphs are
            // then filled from whatever the entries hold.
            while (percent < 100 && errorEnum == RWParameterErrorEnum.OK)
            {

                // An abort releases the group and returns NO_ERROR without touching the graphs.
                if (isCommunicationAborted == true)
                {
                    clientConnection.clearGroup(strGroup);
                    return TParameterErrorInfo.NO_ERROR;
                }

                Thread.Sleep(1000);

                clientConnection.getAsyncGroupState(strGroup, out errorEnum, out percent);

                // Progress is reported in items, not percent: 50 percent of 40 items reports 20.
                a_ProgressDelegate(percent * strItems.Count / 100,
                    getParametersErrorInfo(rwParameters),
                    CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
            }

            clientConnection.clearGroup(strGroup);

            // Rebuilds each graph's points from scratch on the dispatcher thread.
            MethodInvoker method = delegate
            {
                foreach (CWPFGraphInfo info in m_graphInfos)
                {
                    info.lineGraph.dataCore.graphPoints.Clear();
                
                    // With several X items, point i pairs X[i] with Y[i] and is visible only if
                    // both reads have no error and both values parse.
                    if ( info.XCommIDs.Count > 1)
                    {
                        for (int i = 0; i < info.XParameterIDs.Count; i++)
                        {
                            string strDataX =
                                rwParameters[dictItems[info.XCommIDs[i]]].data;
                            string strDataY =
                                rwParameters[dictItems[info.YCommIDs[i]]].data;

                            double dDataX = 0.0;
                            double dDataY = 0.0;

                            TParameterErrorInfo error =
                                rwParameters[dictItems[info.XCommIDs[i]]].error;

                            Boolean isValid = !error.hasError;

                            error = rwParameters[dictItems[info.YCommIDs[i]]].error;
                            isValid &= !error.hasError;

                            isValid &= double.TryParse(strDataX, NumberStyles.Float, CultureInfo.InvariantCulture, out dDataX);
                            isValid &= double.TryParse(strDataY, NumberStyles.Float, CultureInfo.InvariantCulture, out dDataY);

                            info.lineGraph.dataCore.graphPoints.Add(
                                new TGraphPoint()
                                {
                                    x = dDataX * info.convertFactorX,
                                    y = dDataY * info.convertFactorY,
                                    isVisible = isValid
                                });
                        }
                    }
                    else
                    {
                        // A single X item gives the spacing. dXBase grows before each point is
                        // added, so a spacing of 0.5 puts points at 0.5, 1.0, 1.5; convertFactorX
                        // is not applied.
                        double dXBase = 0.0;
                        double dXFactor = 0.0;

                        String strXBase = rwParameters[dictItems[info.XCommIDs[0]]].data;
                        // An X value that does not parse leaves the spacing at 0, which puts every
                        // point at x = 0.
                        Double.TryParse(strXBase, NumberStyles.Float, CultureInfo.InvariantCulture, out dXFactor);

                        for (int i = 0; i < info.YParameterIDs.Count; i++)
                        {
                            string strDataY = rwParameters[dictItems[info.YCommIDs[i]]].data;
                            double dDataY = 0.0;

                            TParameterErrorInfo error = rwParameters[dictItems[info.YCommIDs[i]]].error;

                            Boolean isValid = !error.hasError;
                            isValid &= double.TryParse(strDataY, NumberStyles.Float, CultureInfo.InvariantCulture, out dDataY);

                            dXBase += dXFactor;

                            info.lineGraph.dataCore.graphPoints.Add(
                                new TGraphPoint()
                                {
                                    x = dXBase,
                                    y = dDataY * info.convertFactorY,
                                    isVisible = isValid
                                });
                        }
                    }

                    info.lineGraph.dataCore.dataUpdated();
                    info.lineGraph.InvalidateVisual();
                }
            };

            if (m_ctrlIGfWPFControl.Dispatcher.CheckAccess() == false)
            {
                m_ctrlIGfWPFControl.Dispatcher.Invoke(method);
            }
            else
            {
                method();
            }
    
            // The final progress report counts all items as done.
            a_ProgressDelegate(rwParameters.Length,
                getParametersErrorInfo(rwParameters),
                CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));

            // Freshly read values differ from the saved state, so the view is marked modified.
            isModified = true;

            // The result comes from the same getParametersErrorInfo call used for the progress
            // reports.
            return getParametersErrorInfo(rwParameters);
        }
        public override void readFromFile(CTroFile a_file)
        {
            // Axes and markers are reset before loading; readFromStream loads without this reset.
            reinitialize();
            updateViewFromFile(a_file);
        }

        public override void readFromStream(System.IO.Stream a_stream)
        {
            CTroFile troFile = new CTroFile();
            troFile.readTrovisView3Stream(a_stream);

            updateViewFromFile(troFile);
        }

        private void updateViewFromFile(CTroFile a_file)
        {
            // Point i is read from the file entries named by XParameterIDs[i] and
            // YParameterIDs[i].
            foreach (CWPFGraphInfo graphInfo in m_graphInfos)
            {
                graphInfo.lineGraph.dataCore.graphPoints.Clear();

                for (int i = 0; i < graphInfo.XParameterIDs.Count; i++)
                {
                    // Commas become dots so that values stored with a decimal comma parse under
                    // the invariant culture: "3,5" becomes 3.5.
                    string strDataX = a_file.parameterData.getByTroItem(
                        graphInfo.XParameterIDs[i].ToString()).Value.Replace(',', '.');
                    string strDataY = a_file.parameterData.getByTroItem(
                        graphInfo.YParameterIDs[i].ToString()).Value.Replace(',', '.');

                    double dDataX = 0.0;
                    double dDataY = 0.0;

                    // A point is hidden if either value fails to parse; file data carries no read
                    // error.
                    Boolean isValid = true;
                    isValid &= double.TryParse(strDataX, NumberStyles.Float, CultureInfo.InvariantCulture, out dDataX);
                    isValid &= double.TryParse(strDataY, NumberStyles.Float, CultureInfo.InvariantCulture, out dDataY);

                    graphInfo.lineGraph.dataCore.graphPoints.Add(
                        new TGraphPoint()
                        {
                            x = dDataX * graphInfo.convertFactorX,
                            y = dDataY * graphInfo.convertFactorY,
                            isVisible = isValid
                        });
                }

                graphInfo.lineGraph.dataCore.dataUpdated();
                graphInfo.lineGraph.InvalidateVisual();
            }

            // The view now matches the file, so it is not modified.
            isModified = false;
        }

        /// <summary>
        /// Restores the default X and Y axis ranges, clears the X markers and replaces each graph's
        /// points with YParameterIDs.Count default points, which later code indexes by position.
        /// </summary>
        public override void reinitialize()
        {
            ((CXMarkMainGraphPanel)m_ctrlIGfWPFControl.foregroundMainGraphPanel).clearXMarkers();

            m_ctrlIGfWPFControl.XAxes[0].currentMin = m_ctrlIGfWPFControl.XAxes[0].defaultMin;
            m_ctrlIGfWPFControl.XAxes[0].currentRange = m_ctrlIGfWPFControl.XAxes[0].defaultRange;

            foreach (CYAxe axe in m_ctrlIGfWPFControl.YAxes)
            {
                axe.currentMin = axe.defaultMin;
                axe.currentRange = axe.defaultRange;
            }

            foreach (CWPFGraphInfo graphInfo in m_graphInfos)
            {
                graphInfo.lineGraph.dataCore.graphPoints.Clear();
                for (int i = 0; i < graphInfo.YParameterIDs.Count; i++)
                    graphInfo.lineGraph.dataCore.graphPoints.Add(new TGraphPoint());

                graphInfo.applyDefaults();

                graphInfo.lineGraph.dataCore.dataUpdated();
                graphInfo.lineGraph.InvalidateVisual();
            }

            isModified = false;
        }

        protected override void onUpdateToSIF(IList<ITreeItem> a_dataList, IApplicationInfo a_appInfo)
        {
            // Runs through the remote control's invoke object because it changes graph names.
            Action act = delegate
            {
                int nDataListIndex = 0;

                // Two entries per graph, name then short name, in m_graphInfos order; shade marks
                // start right after them, e.g. at index 6 for three graphs.
                foreach (CWPFGraphInfo graphInfo in m_graphInfos)
                {
                    graphInfo.graph.graphName = a_dataList[nDataListIndex].Value.Replace('¶', ' ');
                    nDataListIndex++;
                    graphInfo.graph.graphShortName = a_dataList[nDataListIndex].Value;
                    nDataListIndex++;
                }

                updateShadeMarks(a_dataList, ref nDataListIndex);
            };

            applicationRemoteControl.invokeObject.invoke(act);
        }

        public override void verifyOnlineMode()
        {
            // Live polling runs only while online mode is active and the view is visible.
            bool isThreadRequired = isOnlineModeActive && isVisible;

            // create thread if needed and not present
            if (isThreadRequired)
            {
                // A thread is started only once; later calls in the same state leave it running.
                if (m_OnlineThread == null)
                {
                    m_OnlineThread = new CLineReplaceOnlineThread(clientConnection, this);
                    m_OnlineThread.startThread();

                    // Live values will change the graphs, so the view counts as modified from the
                    // start.
                    isModified = true;
                }
            }
            // remove thread if not needed and present
            else
            {
                if (m_OnlineThread != null)
                {
                    // A stop is requested and waitForTerminate is called before the reference is
                    // dropped, so a new thread is only created after this one was told to finish.
                    m_OnlineThread.stopThread();
                    m_OnlineThread.waitForTerminate(true);
                    m_OnlineThread = null;
                }
            }
        }

        public override void writeToFile(CTroFile a_file)
        {

            foreach (CWPFGraphInfo graphInfo in m_graphInfos)
            {
                for (int i = 0; i < graphInfo.XParameterIDs.Count; i++)
                {
                    // Visible points are written as INFO and hidden ones as OUT.
                    int nExport = (int)TSifParameterType.OUT;

                    if (graphInfo.lineGraph.dataCore.graphPoints[i].isVisible == true)
                    {
                        nExport = (int)TSifParameterType.INFO;
                    }

                    // Dividing by the convert factor undoes the scaling applied on reading: x = 25
                    // with convertFactorX 10 is stored as "2.5". The invariant culture makes the
                    // decimal separator a dot.
                    a_file.parameterData.add(new CTroParameter(
                        graphInfo.XParameterIDs[i].ToString(),
                        (graphInfo.lineGraph.dataCore.graphPoints[i].x / graphInfo.convertFactorX).ToString(System.Globalization.CultureInfo.InvariantCulture),
                        graphInfo.XCommIDs[i].ToString(),
                        nExport));

                    // The Y entry uses the same index i and the same flag as X, so
                    // XParameterIDs.Count bounds both lists.
                    a_file.parameterData.add(new CTroParameter(
                        graphInfo.YParameterIDs[i].ToString(),
                        (graphInfo.lineGraph.dataCore.graphPoints[i].y / graphInfo.convertFactorY).ToString(System.Globalization.CultureInfo.InvariantCulture),
                        graphInfo.YCommIDs[i].ToString(),
                        nExport));
                }
            }

            // The file now holds the view's values, so the view is no longer modified.
            isModified = false;
        }
    }
}
