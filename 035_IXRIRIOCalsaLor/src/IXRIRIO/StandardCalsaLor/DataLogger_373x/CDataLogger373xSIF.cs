/*
 * Collects a four-channel data logger recording (x, w, e, and y or pressure) from a device, a file
 * or an online thread, and exports it. All four series sit in `dataCoreDict` under the ids in
 * `parameters`, always in the order x, w, e, y, and every mutating path keeps their point lists
 * the same length and index-aligned. Point x values are seconds relative to the absolute start
 * time `m_fT`. `m_XCoordinateDictionary` maps each time, rounded to tenths of a second, to its
 * list index, so repeated samples overwrite rather than duplicate. `onCreateDataCore` must run
 * first, because it builds `parameters`, the data cores, the axis groups and the
 * pressure/non-pressure mode used by every other method.
 */
namespace IXRIRIO.StandardCalsaLor.DataLogger_373x {
    /// <summary>
    /// Its read path is `onRead`, which feeds raw hex blocks into `decompressAndAddData`;
    /// `verifyOnlineMode` starts an online thread that is given this instance, and
    /// `readFromFile`/`writeToFile` do the file round trip.
    /// </summary>
    public class CDataLogger373xSIF : IXRIRIO.StandardTrovisCommonSIF.CBaseSIFDataCore, IXRIRIO.StandardTrovisCommonSIF.IDataLoggerSIF_DataCore {
        /// <summary>
        /// True when `onCreateDataCore` got fewer than 10 configuration items. In that mode the
        /// fourth series is pressure in bar, with three decimals, and no 100-slot parameter block
        /// is read or written.
        /// </summary>
        private bool m_bPressure;
        /// <summary>
        /// When a new sample arrives while the x series holds more than this many points,
        /// `removePoints` drops the oldest `MAX_POINTS_REMOVE` points first.
        /// </summary>
        private const int MAX_POINTS = 500000;
        private const int MAX_POINTS_REMOVE = 10000;
        /// <summary>
        /// Base ids of five runs of 100 consecutive file parameters (time, x, w, e, y). Slot i of
        /// each run is the id base + i; they are used only when `m_bPressure` is false.
        /// </summary>
        private int m_nXAxeParameterID;
        private int m_nXGraphParameterID;
        private int m_nWGraphParameterID;
        private int m_nEGraphParameterID;
        private int m_nYGraphParameterID;
        /// <summary>
        /// Absolute time in seconds of the point stored at x = 0. `clear` resets it to 0, and
        /// `decompressAndAddData` treats 0 as "no start time yet".
        /// </summary>
        private double m_fT;
        /// <summary>
        /// Block number taken from the last byte of the previous block. A block numbered 0 that
        /// follows a higher number clears the recording.
        /// </summary>
        private int m_nLastBlockNr;
        private string m_strTitle;
        private COnlineThreadDataLogger373x m_OnlineThread;
        /// <summary>
        /// Null until a GUI has been attached to the base class, so every use goes through the
        /// null-conditional operator.
        /// </summary>
        private IXRIRIO.StandardTrovisCommonSIF.ICELDataLoggerSIF_GUI dataLoggerGui {
            get {
                return (IXRIRIO.StandardTrovisCommonSIF.ICELDataLoggerSIF_GUI)base.SIFGui;
            }
        }
        public int preTriggerTime {
            get {
                return 0;
            }
        }
        public System.Collections.Generic.IList<IXRIRIO.CoreObjects.IBaseParameter> parameters {
            get;
            private set;
        }
        public int parameterCount {
            get {
                return 4;
            }
        }
        /// <summary>
        /// Length of the recording in milliseconds, taken from the last point of the x series and
        /// rounded up, for example 12.5 s gives 12500. With no points it falls back to 20000.
        /// </summary>
        public int maxTime {
            get {
                if (dataCoreDict[parameters[0].id].graphPoints.Count > 0) {
                    return (int)System.Math.Ceiling(System.Linq.Enumerable.Last(dataCoreDict[parameters[0].id].graphPoints).x * 1000d);
                }
                return 20000;
            }
        }
        public IXRIRIO.StandardTrovisCommonSIF.DataLoggerState dataLoggerState {
            get {
                return default(IXRIRIO.StandardTrovisCommonSIF.DataLoggerState);
            }
        }
        public string title {
            get {
                return m_strTitle;
            }
        }
        /// <summary>
        /// Writes all four series into one table named by the mode. Every graph carries its own
        /// time axis, so the exporter is asked for a single shared X column, with rows built by
        /// `CValueTableHelper.generateRows` from the same graph list.
        /// </summary>
        public override void exportToDataSet(IXRIRIO.TurboDataSet.CTurboDataSet a_dataSet) {
            IXRIRIO.TurboDataSet.CTurboDataTable table = new IXRIRIO.TurboDataSet.CTurboDataTable(m_bPressure ? "PRESSURE_DATALOGGER" : "DATALOGGER");
            IXRIRIO.IGfAllBase.CExportOptions options = new IXRIRIO.IGfAllBase.CExportOptions(){decimalSeparator = default(IXRIRIO.IGfAllBase.TExportDecimalSeparator), hasInvisiblePoints = false, hasMoreThanOneGraph = true, hasTimeXAxe = false, invisiblePoints = default(IXRIRIO.IGfAllBase.TExportInvisiblePoints), XColumns = default(IXRIRIO.IGfAllBase.TExportXColumns)};
            IXRIRIO.IGfAllBase.CExporter exporter = new IXRIRIO.IGfAllBase.CExporter();
            System.Collections.Generic.IList<IXRIRIO.IGfAllBase.IValueTableGraph> graphs = generateExportGraphs();
            bool hasInvisiblePoints;
            exporter.exportXMLOneTableOneXColumn(table, graphs, options, IXRIRIO.IGfAllBase.CValueTableHelper.generateRows(graphs, out hasInvisiblePoints));
            a_dataSet.addTable(table);
        }
        /// <summary>
        /// Wraps each series in an export graph whose x values use one decimal. Its y format comes
        /// from the parameter's C-style format string when it is a value parameter, and its y axis
        /// is the shared axis of its group from `groupYAxeList`.
        /// </summary>
        private System.Collections.Generic.IList<IXRIRIO.IGfAllBase.IValueTableGraph> generateExportGraphs() {
            System.Collections.Generic.List<IXRIRIO.IGfAllBase.IValueTableGraph> graphs = new System.Collections.Generic.List<IXRIRIO.IGfAllBase.IValueTableGraph>(parameters.Count);
            foreach (IXRIRIO.CoreObjects.IBaseParameter parameter in parameters) {
                int group = parameterGroupsDict[parameter.id];
                IXRIRIO.IGfAllBase.CGraphMetaData metaData = new IXRIRIO.IGfAllBase.CGraphMetaData();
                IXRIRIO.IGfAllBase.CAxeBound axeBound = new IXRIRIO.IGfAllBase.CAxeBound();
                IXRIRIO.IGfAllBase.CExportPointLineGraph graph = new IXRIRIO.IGfAllBase.CExportPointLineGraph(dataCoreDict[parameter.id], metaData, axeBound);
                metaData.fixedXFormatString = "0.0";
                if (parameter is IXRIRIO.CoreObjects.IBaseValueParameter) {
                    metaData.fixedYFormatString = IXRIRIO.CoreObjects.CAnsiCFormatter.getNETFormatString(((IXRIRIO.CoreObjects.IBaseValueParameter)parameter).formatConversion);
                }
                // The cast requires every entry of `parameters` to also implement `ITreeItem`; the
                // short name falls back to the full name when it is empty.
                IXRIRIO.CoreObjects.ITreeItem treeItem = (IXRIRIO.CoreObjects.ITreeItem)parameter;
                metaData.graphName = treeItem.name;
                if (string.IsNullOrEmpty(treeItem.shortName)) {
                    metaData.graphShortName = treeItem.name;
                } else {
                    metaData.graphShortName = treeItem.shortName;
                }
                // A new time axis in seconds for each graph, while y axes are shared objects per
                // group.
                axeBound.xAxeCore = generateExportXAxe();
                axeBound.yAxeCore = groupYAxeList[group];
                graphs.Add(graph);
            }
            return graphs;
        }
        private IXRIRIO.IGfAllBase.CPureAxeCore generateExportXAxe() {
            return new IXRIRIO.IGfAllBase.CPureAxeCore(){axeName = "t", axeUnit = "s"};
        }
        /// <summary>
        /// 21 matches the last progress step that `onRead` reports; nothing is ever written to the
        /// device.
        /// </summary>
        public override int getReadItemCount() {
            return 21;
        }
        public override int getWriteItemCount() {
            return 0;
        }
        /// <summary>
        /// Empties the time index and all four series and resets `m_fT` to 0. Each data core's
        /// change notification is routed through `invokeObject`, and the comment text is refreshed.
        /// </summary>
        private void clear() {
            m_XCoordinateDictionary.Clear();
            foreach (IXRIRIO.IGfAllBase.IDataCore dataCore in dataCoreDict.Values) {
                dataCore.graphPoints.Clear();
                invokeObject.invoke(new System.Action(() => {
                    dataCore.dataUpdated();
                } ));
            }
            m_fT = 0d;
            updateComment();
        }
        /// <summary>
        /// Rebuilds the time-to-index map from the x series after points have been shifted or
        /// removed. Each key is its x value in tenths of a second, for example 3.46 s gives key 35.
        /// </summary>
        private void reinitXCoordinateDictionary() {
            m_XCoordinateDictionary.Clear();
            int index = 0;
            foreach (IXRIRIO.IGfAllBase.TGraphPoint point in dataCoreDict[parameters[0].id].graphPoints) {
                m_XCoordinateDictionary.Add((uint)System.Math.Round(point.x * 10d), index);
                index++;
            }
        }
        /// <summary>
        /// Loads the table rows first, then (non-pressure only) the 100 trailing parameter slots
        /// written by `writeToFile`. Slots whose rounded time is already present are skipped.
        /// `m_fT` starts as NaN so the first time found becomes the new zero point.
        /// </summary>
        public override void readFromFile(IXRIRIO.TroFileManager.CTroFile a_file) {
            clear();
            m_fT = double.NaN;
            // The table names used here and in `writeToFile` differ from the names used by
            // `exportToDataSet`.
            IXRIRIO.TurboDataSet.CTurboDataTable table = a_file.dataSet.getTable(m_bPressure ? "PressureDatalogger" : "Datalogger");
            if (table != null) {
                int timeColumn = table.indexOfColumn("t");
                int xColumn = table.indexOfColumn("x");
                int wColumn = table.indexOfColumn("w");
                int eColumn = table.indexOfColumn("e");
                int yColumn = table.indexOfColumn(m_bPressure ? "p" : "y");
                for (int row = 0; row < table.getRowCount(); row++) {
                    // Commas are replaced by dots before an invariant parse, so "1,5" and "1.5"
                    // both read as 1.5.
                    double time = double.Parse(table.getItem(timeColumn, row).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                    if (double.IsNaN(m_fT)) {
                        m_fT = time;
                    }
                    // The stored times are relative; for example, absolute rows at 1000.0 and
                    // 1000.5 become 0 and 0.5.
                    time -= m_fT;
                    double x = double.Parse(table.getItem(xColumn, row).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                    double w = double.Parse(table.getItem(wColumn, row).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                    double e = double.Parse(table.getItem(eColumn, row).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                    double y = double.Parse(table.getItem(yColumn, row).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                    dataCoreDict[parameters[0].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = x, isVisible = true});
                    dataCoreDict[parameters[1].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = w, isVisible = true});
                    dataCoreDict[parameters[2].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = e, isVisible = true});
                    dataCoreDict[parameters[3].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = y, isVisible = true});
                    // The key is the relative time in tenths of a second, pointing at the index
                    // just appended.
                    m_XCoordinateDictionary.Add((uint)System.Math.Round(time * 10d), dataCoreDict[parameters[0].id].graphPoints.Count - 1);
                }
            }
            // `wValue` is declared outside the loop because `tryParseDouble` writes to it through
            // an `out` argument on every pass.
            double wValue = 0d;
            if (!m_bPressure) {
                for (int i = 0; i < 100; i++) {
                    double time;
                    // A slot written empty by `writeToFile` fails this parse and is skipped
                    // entirely.
                    bool valid = double.TryParse(a_file.parameterData.getByTroItem((m_nXAxeParameterID + i).ToString()).Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out time);
                    if (valid) {
                        if (double.IsNaN(m_fT)) {
                            m_fT = time;
                        }
                        time -= m_fT;
                        double xValue, eValue, yValue;
                        valid &= double.TryParse(a_file.parameterData.getByTroItem((m_nXGraphParameterID + i).ToString()).Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out xValue);
                        valid &= IXRIRIO.CoreObjects.CMathHelper.tryParseDouble(a_file.parameterData.getByTroItem((m_nWGraphParameterID + i).ToString()).Value, out wValue);
                        valid &= double.TryParse(a_file.parameterData.getByTroItem((m_nEGraphParameterID + i).ToString()).Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out eValue);
                        valid &= double.TryParse(a_file.parameterData.getByTroItem((m_nYGraphParameterID + i).ToString()).Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out yValue);
                        // A sample is appended only if all five values parsed and its
                        // tenth-of-a-second key is new. For example, a slot at 12.34 s gets key
                        // 123 and is ignored when a table row already produced key 123.
                        uint key = (uint)System.Math.Round(time * 10d);
                        if (valid && !m_XCoordinateDictionary.ContainsKey(key)) {
                            m_XCoordinateDictionary.Add(key, dataCoreDict[parameters[0].id].graphPoints.Count);
                            dataCoreDict[parameters[0].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = xValue, isVisible = true});
                            dataCoreDict[parameters[1].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = wValue, isVisible = true});
                            dataCoreDict[parameters[2].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = eValue, isVisible = true});
                            dataCoreDict[parameters[3].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = yValue, isVisible = true});
                        }
                    }
                }
            }
            // The loaded data counts as saved, so `isModified` is cleared after the axes and
            // series are refreshed.
            updateComment();
            isModified = false;
            dataLoggerGui?.updateXAxe();
            dataLoggerGui?.updateYAxes();
            update();
        }
        /// <summary>
        /// Notifies every data core that its points changed and then refits the GUI time axis.
        /// </summary>
        private void update() {
            foreach (IXRIRIO.IGfAllBase.IDataCore dataCore in dataCoreDict.Values) {
                dataCore.dataUpdated();
            }
            dataLoggerGui?.updateXAxe();
        }
        /// <summary>
        /// Refreshes the axes before clearing, then marks the now-empty recording as unmodified.
        /// </summary>
        public override void reinitialize() {
            dataLoggerGui?.updateXAxe();
            dataLoggerGui?.updateYAxes();
            clear();
            isModified = false;
        }
        /// <summary>
        /// The online thread runs only while online mode is active and a GUI exists and is visible.
        /// Starting it wipes the current data and marks the recording modified. Stopping it waits
        /// for the thread to end before the reference is dropped.
        /// </summary>
        public override void verifyOnlineMode() {
            bool isActive = base.isOnlineModeActive && dataLoggerGui != null && dataLoggerGui.isVisible;
            if (isActive) {
                if (m_OnlineThread == null) {
                    clear();
                    m_OnlineThread = new COnlineThreadDataLogger373x(base.clientConnection, this);
                    m_OnlineThread.startThread();
                    isModified = true;
                }
            } else if (m_OnlineThread != null) {
                m_OnlineThread.stopThread();
                m_OnlineThread.waitForTerminate(true);
                m_OnlineThread = null;
            }
        }
        /// <summary>
        /// Non-pressure recordings split their points: all but the last 100 go into a table, and
        /// the last 100 go into the parameter slots. Pressure recordings put every point into the
        /// table. The table is created only once there is at least one row for it.
        /// </summary>
        public override void writeToFile(IXRIRIO.TroFileManager.CTroFile a_file) {
            System.Collections.Generic.IList<IXRIRIO.IGfAllBase.TGraphPoint> xPoints = dataCoreDict[parameters[0].id].graphPoints;
            System.Collections.Generic.IList<IXRIRIO.IGfAllBase.TGraphPoint> wPoints = dataCoreDict[parameters[1].id].graphPoints;
            System.Collections.Generic.IList<IXRIRIO.IGfAllBase.TGraphPoint> ePoints = dataCoreDict[parameters[2].id].graphPoints;
            System.Collections.Generic.IList<IXRIRIO.IGfAllBase.TGraphPoint> yPoints = dataCoreDict[parameters[3].id].graphPoints;
            IXRIRIO.TurboDataSet.CTurboDataTable table = null;
            for (int index = 0; index < xPoints.Count - (m_bPressure ? 0 : 100); index++) {
                if (table == null) {
                    table = new IXRIRIO.TurboDataSet.CTurboDataTable(m_bPressure ? "PressureDatalogger" : "Datalogger");
                    table.addColumn("t");
                    table.addColumn("x");
                    table.addColumn("w");
                    table.addColumn("e");
                    table.addColumn(m_bPressure ? "p" : "y");
                    a_file.dataSet.addTable(table);
                }
                string[] row = new string[5];
                // `m_fT` is added back so the file stores absolute times, with two decimals in
                // invariant culture.
                row[0] = (xPoints[index].x + m_fT).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                row[1] = xPoints[index].y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                row[2] = wPoints[index].y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                row[3] = ePoints[index].y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                // The y column is written as a whole number in non-pressure mode and with three
                // decimals for pressure.
                row[4] = yPoints[index].y.ToString(m_bPressure ? "0.000" : "0", System.Globalization.CultureInfo.InvariantCulture);
                table.addRow(row);
            }
            if (!m_bPressure) {
                for (int i = 0; i < 100; i++) {
                    // Right-aligns the newest points in the 100 slots. For example, with 30
                    // points, slots 0–69 get pointIndex −100 to −31 and are written empty with
                    // flag 1, while slots 70–99 hold points 0–29 with flag 2.
                    int pointIndex = xPoints.Count - 100 + i;
                    if (pointIndex < 0) {
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nXAxeParameterID + i).ToString(), "", "", 1));
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nXGraphParameterID + i).ToString(), "", "", 1));
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nWGraphParameterID + i).ToString(), "", "", 1));
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nEGraphParameterID + i).ToString(), "", "", 1));
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nYGraphParameterID + i).ToString(), "", "", 1));
                    } else {
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nXAxeParameterID + i).ToString(), (xPoints[pointIndex].x + m_fT).ToString(System.Globalization.CultureInfo.InvariantCulture), "", 2));
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nXGraphParameterID + i).ToString(), xPoints[pointIndex].y.ToString(System.Globalization.CultureInfo.InvariantCulture), "", 2));
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nWGraphParameterID + i).ToString(), wPoints[pointIndex].y.ToString(System.Globalization.CultureInfo.InvariantCulture), "", 2));
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nEGraphParameterID + i).ToString(), ePoints[pointIndex].y.ToString(System.Globalization.CultureInfo.InvariantCulture), "", 2));
                        // The slot value for y is truncated to an integer before it is written.
                        a_file.parameterData.add(new IXRIRIO.TroFileManager.CTroParameter((m_nYGraphParameterID + i).ToString(), ((int)yPoints[pointIndex].y).ToString(), "", 2));
                    }
                }
            }
            // Only the in-memory state is marked saved; the file object itself is filled but not
            // persisted here.
            isModified = false;
        }
        /// <summary>
        /// Exposed to the assembly along with the two item ids below; set from the configuration in
        /// `onCreateDataCore`.
        /// </summary>
        internal double samplingTimeConversion {
            get {
                return m_fSamplingTimeConversion;
            }
        }
        internal string kompDataLoggerSSPID {
            get {
                return m_strKompDataLoggerSSPID;
            }
        }
        internal string samplingTimeSSPID {
            get {
                return m_strSamplingTimeSSPID;
            }
        }
        /// <summary>
        /// Reads the configuration items in a fixed order: title, the x/w/e/y parameter ids, five
        /// slot base ids (non-pressure only), the compressed-data item id, the sampling-time item
        /// id, and an optional sampling-time factor. Non-pressure mode therefore needs at least 12
        /// items; pressure mode needs 7 or 8.
        /// </summary>
        protected override void onCreateDataCore(System.Collections.Generic.IList<IXRIRIO.CoreObjects.ITreeItem> a_params, IXRIRIO.CoreObjects.IApplicationInfo a_applicationInfo) {
            m_bPressure = a_params.Count < 10;
            int index = 0;
            m_strTitle = a_params[index].Value;
            index++;
            int xParameterID = a_params[index].intValue;
            index++;
            int wParameterID = a_params[index].intValue;
            index++;
            int eParameterID = a_params[index].intValue;
            index++;
            int yParameterID = a_params[index].intValue;
            index++;
            // The order of this array defines the meaning of `parameters[0..3]` everywhere else:
            // x, w, e, y.
            parameters = new IXRIRIO.CoreObjects.IBaseParameter[]{a_applicationInfo.getDatabase().currentParameterTable.parameters[xParameterID], a_applicationInfo.getDatabase().currentParameterTable.parameters[wParameterID], a_applicationInfo.getDatabase().currentParameterTable.parameters[eParameterID], a_applicationInfo.getDatabase().currentParameterTable.parameters[yParameterID]};
            // Group numbers select the y axis: x and w share axis 2, e uses axis 0, and y or
            // pressure uses axis 1.
            parameterGroupsDict.Add(xParameterID, 2);
            parameterGroupsDict.Add(wParameterID, 2);
            parameterGroupsDict.Add(eParameterID, 0);
            parameterGroupsDict.Add(yParameterID, 1);
            groupYAxeList.Add(0, new IXRIRIO.IGfAllBase.CPureAxeCore(){absoluteMin = -120d, absoluteRange = 240d, currentMin = -10d, currentRange = 20d, defaultMin = -10d, defaultRange = 20d, minimumRange = 0.1, axeName = "e", axeUnit = "%"});
            if (m_bPressure) {
                groupYAxeList.Add(1, new IXRIRIO.IGfAllBase.CPureAxeCore(){absoluteMin = 0d, absoluteRange = 8d, currentMin = 0d, currentRange = 8d, defaultMin = 0d, defaultRange = 8d, minimumRange = 0.01, axeName = "p out", axeUnit = "bar"});
            } else {
                groupYAxeList.Add(1, new IXRIRIO.IGfAllBase.CPureAxeCore(){absoluteMin = 0d, absoluteRange = 10000d, currentMin = 0d, currentRange = 10000d, defaultMin = 0d, defaultRange = 10000d, minimumRange = 10d, axeName = "y", axeUnit = "1/s"});
            }
            groupYAxeList.Add(2, new IXRIRIO.IGfAllBase.CPureAxeCore(){absoluteMin = -120d, absoluteRange = 240d, currentMin = -10d, currentRange = 120d, defaultMin = -10d, defaultRange = 120d, minimumRange = 1d, axeName = "x, w", axeUnit = "%"});
            // The four ids are used as dictionary keys, so `Add` throws if two of them are equal.
            dataCoreDict.Add(xParameterID, new IXRIRIO.IGfAllBase.CLoggingDataCore());
            dataCoreDict.Add(wParameterID, new IXRIRIO.IGfAllBase.CLoggingDataCore());
            dataCoreDict.Add(eParameterID, new IXRIRIO.IGfAllBase.CLoggingDataCore());
            dataCoreDict.Add(yParameterID, new IXRIRIO.IGfAllBase.CLoggingDataCore());
            if (!m_bPressure) {
                m_nXAxeParameterID = a_params[index].intValue;
                index++;
                m_nXGraphParameterID = a_params[index].intValue;
                index++;
                m_nWGraphParameterID = a_params[index].intValue;
                index++;
                m_nEGraphParameterID = a_params[index].intValue;
                index++;
                m_nYGraphParameterID = a_params[index].intValue;
                index++;
            }
            m_strKompDataLoggerSSPID = a_params[index].Value;
            index++;
            m_strSamplingTimeSSPID = a_params[index].Value;
            index++;
            // The factor defaults to 0.1 when no item follows the sampling-time id.
            if (a_params.Count - 1 >= index) {
                m_fSamplingTimeConversion = a_params[index].doubleValue;
            }
            ((IXRIRIO.TV4Interfaces.IApplicationControlManagerBase)base.applicationRemoteControl).registerCommand("Datalogger.SetAxeCurrentRange", new System.Action<bool, int, double, double>(setAxeCurrentRangeCommandHandler));
        }
        /// <summary>
        /// Handler for the "Datalogger.SetAxeCurrentRange" remote command. If no GUI exists yet, it
        /// first raises the GUI creation request and forwards only if a GUI is present afterwards.
        /// </summary>
        private void setAxeCurrentRangeCommandHandler(bool a_bYAxe, int a_nAxeIndex, double a_fMin, double a_fMax) {
            if (dataLoggerGui == null) {
                base.createGUIRequestedEvent?.Invoke(System.EventArgs.Empty, this);
            }
            dataLoggerGui?.setAxeCurrentRangeCommandHandler(a_bYAxe, a_nAxeIndex, a_fMin, a_fMax);
        }
        /// <summary>
        /// Routed through `invokeObject` because it can be called from inside data processing as
        /// well as from file loading.
        /// </summary>
        private void updateComment() {
            invokeObject.invoke(new System.Action(() => {
                dataLoggerGui?.updateComment();
            } ));
        }
        /// <summary>
        /// Shows `m_fT` cut down to whole seconds as a TimeSpan (10,000,000 ticks per second). For
        /// example, 90061.7 gives "t= 1.01:01:01 [d.h:min:sec]".
        /// </summary>
        public string comment {
            get {
                long seconds = (long)m_fT;
                System.TimeSpan time = new System.TimeSpan(seconds * 10000000L);
                return "t= " + time.ToString() + " [d.h:min:sec]";
            }
        }
        /// <summary>
        /// Switches the shared resource manager's language, raises the base update event, and then
        /// forwards the language to the GUI.
        /// </summary>
        protected override void onLanguageChanged(string a_language) {
            IXRIRIO.StandardTrovisCommonSIF.CStaticLanguage.rm.setLanguage(a_language);
            base.WM_UpdateEvent?.Invoke(System.EventArgs.Empty, this);
            dataLoggerGui?.setLanguage(a_language);
        }
        /// <summary>
        /// Decodes one block given as a hex string (two characters per byte) and merges its samples
        /// into the series. All of the work runs inside the `invokeObject` call. The last byte is
        /// the block number, bytes 0–3 the start time, and the bytes between form records.
        /// </summary>
        internal void decompressAndAddData(string a_strData, double a_fSamplingTime) {
            invokeObject.invoke(new System.Action(() => {
                // `xPoints` stays the same list object even after `clear` or `RemoveRange`, so its
                // `Count` tracks every later change.
                System.Collections.Generic.IList<IXRIRIO.IGfAllBase.TGraphPoint> xPoints = dataCoreDict[parameters[0].id].graphPoints;
                isModified = true;
                byte[] data = new byte[a_strData.Length / 2];
                for (int i = 0; i < data.Length; i++) {
                    data[i] = System.Convert.ToByte(a_strData.Substring(i * 2, 2), 16);
                }
                int blockNr = data[data.Length - 1];
                // Going from a higher block back to block 0 starts a new recording.
                if (blockNr == 0 && m_nLastBlockNr > 0) {
                    clear();
                }
                m_nLastBlockNr = blockNr;
                // Start time is a little-endian 32-bit count of tenths of a second; for example,
                // raw 12345 gives 1234.5 s.
                uint rawStartTime = data[3];
                rawStartTime = (rawStartTime << 8) + data[2];
                rawStartTime = (rawStartTime << 8) + data[1];
                rawStartTime = (rawStartTime << 8) + data[0];
                double startTime = rawStartTime * 0.1;
                // With no base yet, this block's start becomes the zero point.
                if (m_fT == 0d) {
                    m_fT = startTime;
                    updateComment();
                } else if (startTime < m_fT) {
                    double shift = m_fT - startTime;
                    m_fT = startTime;
                    updateComment();
                    foreach (IXRIRIO.CoreObjects.IBaseParameter parameter in parameters) {
                        IXRIRIO.IGfAllBase.IDataCore dataCore = dataCoreDict[parameter.id];
                        for (int i = 0; i < dataCore.graphPoints.Count; i++) {
                            IXRIRIO.IGfAllBase.TGraphPoint point = dataCore.graphPoints[i];
                            dataCore.graphPoints[i] = new IXRIRIO.IGfAllBase.TGraphPoint(){x = point.x + shift, y = point.y, isVisible = point.isVisible};
                        }
                    }
                    reinitXCoordinateDictionary();
                }
                // The first record starts right after the start time with an implied offset of 0.
                // Each later record is prefixed by a one-byte offset counted in sampling periods.
                int pos = 4;
                while (pos < data.Length - 1) {
                    byte timeOffset = 0;
                    if (pos > 4) {
                        timeOffset = data[pos];
                        pos++;
                    }
                    // In block 0 decoding stops when an offset byte is read at position 171. That
                    // happens after 24 records: one 6-byte record, then 7-byte records starting at
                    // position 10.
                    if (blockNr == 0 && pos == 172) {
                        break;
                    }
                    // Relative time of the sample, for example start 100 s, offset 3, period 0.5 s
                    // and `m_fT` 90 give 11.5.
                    double time = startTime + timeOffset * a_fSamplingTime - m_fT;
                    // Four little-endian bytes. The lowest byte packs the high parts of x, w and
                    // e, and the upper three bytes hold their low bytes.
                    uint packed = data[pos + 3];
                    packed = (packed << 8) + data[pos + 2];
                    packed = (packed << 8) + data[pos + 1];
                    packed = (packed << 8) + data[pos];
                    pos += 4;
                    // The lowest byte is split as x*50 + w*10 + e; for example, 123 gives xHigh 2,
                    // wHigh 2, eHigh 3.
                    uint xHigh = (packed & 0xFFu) / 50u;
                    uint remainder = (packed & 0xFFu) % 50u;
                    uint wHigh = remainder / 10u;
                    uint eHigh = remainder % 10u;
                    uint xLow = (packed & 0xFF000000u) >> 24;
                    uint wLow = (packed & 0x00FF0000u) >> 16;
                    uint eLow = (packed & 0x0000FF00u) >> 8;
                    // Each value joins its high part and low byte into tenths and subtracts a
                    // fixed offset. For example, xHigh 2 with xLow 100 gives 612/10 − 7.5 = 53.7.
                    double xValue = (xHigh * 256u + xLow) / 10d - 7.5;
                    double wValue = (wHigh * 256u + wLow) / 10d - 7.5;
                    double eValue = (eHigh * 256u + eLow) / 10d - 127.5;
                    // y is a little-endian 16-bit value, stored as thousandths of a unit in
                    // pressure mode and as a raw count otherwise.
                    int rawY = data[pos + 1];
                    rawY = (rawY << 8) + data[pos];
                    pos += 2;
                    double yValue = m_bPressure ? rawY / 1000d : rawY;
                    uint key = (uint)System.Math.Round(time * 10d);
                    // A sample whose tenth-of-a-second time is already known replaces the four
                    // points in place. This is how `onRead` re-feeds blocks without creating
                    // duplicates.
                    if (m_XCoordinateDictionary.ContainsKey(key)) {
                        int index = m_XCoordinateDictionary[key];
                        dataCoreDict[parameters[0].id].graphPoints[index] = new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = xValue, isVisible = true};
                        dataCoreDict[parameters[1].id].graphPoints[index] = new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = wValue, isVisible = true};
                        dataCoreDict[parameters[2].id].graphPoints[index] = new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = eValue, isVisible = true};
                        dataCoreDict[parameters[3].id].graphPoints[index] = new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = yValue, isVisible = true};
                    } else {
                        // Trimming the oldest points also shifts `time`, so the key has to be
                        // recomputed.
                        if (xPoints.Count > MAX_POINTS) {
                            removePoints(ref time);
                            key = (uint)System.Math.Round(time * 10d);
                        }
                        if (xPoints.Count != 0) {
                            // A sample older than the last stored point cuts off every point whose
                            // key is greater. Later samples then append in order again, keeping
                            // the lists sorted by time.
                            if (key < (uint)System.Math.Round(xPoints[xPoints.Count - 1].x * 10d)) {
                                int cutIndex = xPoints.Count - 1;
                                while (cutIndex >= 0 && key < (uint)System.Math.Round(xPoints[cutIndex].x * 10d)) {
                                    cutIndex--;
                                }
                                // `cutIndex` now names the first point to drop; it is 0 if all
                                // points are newer than the sample.
                                cutIndex++;
                                removePointsAtEnd(dataCoreDict[parameters[0].id], cutIndex);
                                removePointsAtEnd(dataCoreDict[parameters[1].id], cutIndex);
                                removePointsAtEnd(dataCoreDict[parameters[2].id], cutIndex);
                                removePointsAtEnd(dataCoreDict[parameters[3].id], cutIndex);
                                reinitXCoordinateDictionary();
                            }
                        }
                        if (xPoints.Count > 0) {
                            // A gap larger than four sampling periods plus 10 s starts a fresh
                            // recording. For example, with a 1 s period, a gap over 14 s discards
                            // the old points and makes this sample time 0.
                            if (time - xPoints[xPoints.Count - 1].x > 4d * a_fSamplingTime + 10d) {
                                clear();
                                m_fT = startTime + timeOffset * a_fSamplingTime;
                                updateComment();
                                time = 0d;
                                key = 0u;
                            }
                        }
                        // The new sample's index is the current count, recorded before the four
                        // appends.
                        m_XCoordinateDictionary.Add(key, xPoints.Count);
                        dataCoreDict[parameters[0].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = xValue, isVisible = true});
                        dataCoreDict[parameters[1].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = wValue, isVisible = true});
                        dataCoreDict[parameters[2].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = eValue, isVisible = true});
                        dataCoreDict[parameters[3].id].graphPoints.Add(new IXRIRIO.IGfAllBase.TGraphPoint(){x = time, y = yValue, isVisible = true});
                    }
                }
                update();
            } ));
        }
        /// <summary>
        /// Drops the oldest `MAX_POINTS_REMOVE` points from every series and moves the zero point
        /// to the first point that remains. Remaining points and the caller's time are shifted back
        /// by the same offset, so their absolute times are unchanged.
        /// </summary>
        private void removePoints(ref double a_fTime) {
            double offset = dataCoreDict[parameters[0].id].graphPoints[MAX_POINTS_REMOVE].x;
            m_fT += offset;
            a_fTime = a_fTime - offset;
            updateComment();
            foreach (IXRIRIO.CoreObjects.IBaseParameter parameter in parameters) {
                System.Collections.Generic.IList<IXRIRIO.IGfAllBase.TGraphPoint> points = dataCoreDict[parameter.id].graphPoints;
                ((System.Collections.Generic.List<IXRIRIO.IGfAllBase.TGraphPoint>)points).RemoveRange(0, MAX_POINTS_REMOVE);
                for (int i = 0; i < points.Count; i++) {
                    IXRIRIO.IGfAllBase.TGraphPoint point = points[i];
                    points[i] = new IXRIRIO.IGfAllBase.TGraphPoint(){x = point.x - offset, y = point.y, isVisible = true};
                }
            }
            // All keys changed with the shift, so the index is rebuilt from scratch.
            reinitXCoordinateDictionary();
        }
        /// <summary>
        /// Removes every point from `a_nPos` to the end; a position equal to the count removes
        /// nothing.
        /// </summary>
        private void removePointsAtEnd(IXRIRIO.IGfAllBase.IDataCore a_dataCore, int a_nPos) {
            ((System.Collections.Generic.List<IXRIRIO.IGfAllBase.TGraphPoint>)a_dataCore.graphPoints).RemoveRange(a_nPos, a_dataCore.graphPoints.Count - a_nPos);
        }
        /// <summary>
        /// Reports progress steps 0, 1, 2, then 6, 11 and 16 for the extra blocks, then 21. It
        /// returns the first read error and leaves the points decoded so far in place.
        /// </summary>
        protected override IXRIRIO.BaseInterfacesAndTypes.TParameterErrorInfo onRead(System.Collections.Generic.IList<IXRIRIO.CoreObjects.ITreeItem> a_params, IXRIRIO.CoreObjects.IApplicationInfo a_applicationInfo, IXRIRIO.TV4Interfaces.progressDelegate a_ProgressDelegate) {
            a_ProgressDelegate.Invoke(0, IXRIRIO.BaseInterfacesAndTypes.TParameterErrorInfo.NO_ERROR, IXRIRIO.StandardTrovisCommonSIF.CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
            clear();
            string[] blocks = new string[4];
            double samplingTime = 0d;
            // The sampling period is the device's integer value times the configured factor; for
            // example, 5 with factor 0.1 gives 0.5 s.
            IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter samplingTimeItem = base.readItem(m_strSamplingTimeSSPID);
            if (!samplingTimeItem.error.hasError) {
                samplingTime = int.Parse(samplingTimeItem.data) * m_fSamplingTimeConversion;
            }
            a_ProgressDelegate.Invoke(1, samplingTimeItem.error, IXRIRIO.StandardTrovisCommonSIF.CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
            if (samplingTimeItem.error.hasError) {
                return samplingTimeItem.error;
            }
            IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter dataItem = base.readItem(m_strKompDataLoggerSSPID);
            blocks[0] = dataItem.data;
            a_ProgressDelegate.Invoke(2, dataItem.error, IXRIRIO.StandardTrovisCommonSIF.CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
            if (dataItem.error.hasError) {
                return dataItem.error;
            }
            // The last two hex characters are the same block-number byte that
            // `decompressAndAddData` reads.
            int blockNr = System.Convert.ToInt32(blocks[0].Substring(blocks[0].Length - 2), 16);
            decompressAndAddData(blocks[0], samplingTime);
            // A nonzero first block means three more reads of the same item follow.
            if (blockNr > 0) {
                for (int i = 0; i < 3; i++) {
                    dataItem = base.readItem(m_strKompDataLoggerSSPID);
                    blocks[i + 1] = dataItem.data;
                    if (!dataItem.error.hasError) {
                        decompressAndAddData(blocks[i + 1], samplingTime);
                    }
                    a_ProgressDelegate.Invoke(6 + i * 5, dataItem.error, IXRIRIO.StandardTrovisCommonSIF.CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
                    if (dataItem.error.hasError) {
                        return dataItem.error;
                    }
                }
                // All four blocks are decoded a second time in order 0 to 3. The second pass can
                // add points that the first pass rejected and overwrites times that already exist.
                for (int i = 0; i < 4; i++) {
                    decompressAndAddData(blocks[i], samplingTime);
                }
            }
            // The GUI refresh is passed through `invokeObject`, after the data is marked as
            // changed.
            a_ProgressDelegate.Invoke(21, IXRIRIO.BaseInterfacesAndTypes.TParameterErrorInfo.NO_ERROR, IXRIRIO.StandardTrovisCommonSIF.CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
            isModified = true;
            invokeObject.invoke(new System.Action(() => {
                dataLoggerGui?.updateXAxe();
                dataLoggerGui?.updateYAxes();
                update();
            } ));
            return IXRIRIO.BaseInterfacesAndTypes.TParameterErrorInfo.NO_ERROR;
        }
        /// <summary>
        /// Only the title is taken over; the ids and axes set in `onCreateDataCore` stay as they
        /// are.
        /// </summary>
        protected override void onUpdateFromSIF(System.Collections.Generic.IList<IXRIRIO.CoreObjects.ITreeItem> a_params, IXRIRIO.CoreObjects.IApplicationInfo a_applicationInfo) {
            m_strTitle = a_params[0].Value;
        }
        protected override void onUpdateToSIF(System.Collections.Generic.IList<IXRIRIO.CoreObjects.ITreeItem> a_params, IXRIRIO.CoreObjects.IApplicationInfo a_applicationInfo) {
        }
        /// <summary>
        /// With a write item count of 0, writing reports success without touching the device.
        /// </summary>
        protected override IXRIRIO.BaseInterfacesAndTypes.TParameterErrorInfo onWrite(System.Collections.Generic.IList<IXRIRIO.CoreObjects.ITreeItem> a_params, IXRIRIO.CoreObjects.IApplicationInfo a_applicationInfo, IXRIRIO.TV4Interfaces.progressDelegate a_ProgressDelegate) {
            return IXRIRIO.BaseInterfacesAndTypes.TParameterErrorInfo.NO_ERROR;
        }
        /// <summary>
        /// Maps each parameter id to its y-axis group, filled once in `onCreateDataCore`.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, int> parameterGroupsDict {
            get;
        } = new System.Collections.Generic.Dictionary<int, int>();
        /// <summary>
        /// A sorted list so that groups 0, 1 and 2 come out in key order.
        /// </summary>
        public System.Collections.Generic.SortedList<int, IXRIRIO.IGfAllBase.CPureAxeCore> groupYAxeList {
            get;
        } = new System.Collections.Generic.SortedList<int, IXRIRIO.IGfAllBase.CPureAxeCore>();
        public System.Collections.Generic.Dictionary<int, IXRIRIO.IGfAllBase.IDataCore> dataCoreDict {
            get;
        } = new System.Collections.Generic.Dictionary<int, IXRIRIO.IGfAllBase.IDataCore>();
        /// <summary>
        /// Key is the relative time in tenths of a second, value the shared index into all four
        /// point lists.
        /// </summary>
        private System.Collections.Generic.Dictionary<uint, int> m_XCoordinateDictionary = new System.Collections.Generic.Dictionary<uint, int>();
        private string m_strKompDataLoggerSSPID = "";
        private string m_strSamplingTimeSSPID = "";
        /// <summary>
        /// Multiplies the device's integer sampling value into seconds in `onRead`; it can be
        /// replaced by the optional last configuration item.
        /// </summary>
        private double m_fSamplingTimeConversion = 0.1;
    }
}
