/*
 * Loads, shows and exports one histogram object whose interval counts are kept in the application
 * database behind histogramData.archive. onCreateDataCore reads a flat parameter list in a fixed
 * order, builds histogramData, the axes and the read parameter names, and then reinitialize clears
 * the archive and selects set 0. Values reach the archive in three ways: onRead fetches each set
 * with one request built by createReadString, readFromFile copies them from a stored table, and
 * the online thread started in verifyOnlineMode delivers raw strings through setNewData. Each way
 * ends in updateData, which rebuilds the bar graph for currentIndexInCurrentArchive on the invoke
 * object.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.IGfAllBase;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.StandardTrovisCommonSIF;
using System.Collections.ObjectModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CalsaLor.Histogram
{
    public class CHistogramBasicSIF : CHistogramSelfReadSIFBase, IHistogramArchivSIF_DataCore, IMultiHistogramExportData
    {
        /// <summary>
        /// Text shown after ": " in title; updateTitle fills it from getArchivSetName, and it stays
        /// empty until then.
        /// </summary>
        private string m_strTitleSecondPart="";

        /// <summary>
        /// Last raw string passed to setNewData, kept so an unchanged online cycle neither rewrites
        /// the archive nor redraws. It is reset to "" whenever the archive or set is selected, so
        /// the next string always counts as new.
        /// </summary>
        private string m_strData = "";
        /// <summary>
        /// Names of the four device parameters that createReadString splices into its request;
        /// storeCommunicationParameters fills them from the last four creation parameters.
        /// </summary>
        private string m_strReadObjectIDParameter;
        private string m_strReadFirstIndexParameter;
        private string m_strReadLastIndexParameter;
        private string m_strReadDataParameter;

        public override string title { get { return m_strTitle + ": " + m_strTitleSecondPart; } }
        internal CHistogramBasicData histogramData { get; private set; }
        internal CHistogramArchive currentArchive { get; private set; }
        /// <summary>
        /// Set within currentArchive that updateData draws and setNewData writes to; it changes
        /// only through setArchivIndex and setArchivSetIndex.
        /// </summary>
        public int currentIndexInCurrentArchive { get; private set; }

        /// <summary>
        /// Writes every set into one table named m_strExportName, the same name readFromFile looks
        /// up, with a comma decimal separator and one shared X column of interval indices.
        /// </summary>
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            CTurboDataTable table = new CTurboDataTable(m_strExportName);

            CExportOptions options = new CExportOptions();
            options.decimalSeparator = TExportDecimalSeparator.COMMA;
            options.hasInvisiblePoints = false;
            options.hasMoreThanOneGraph = false;
            options.hasTimeXAxe = false;
            options.invisiblePoints = TExportInvisiblePoints.REPLACE_IN_Y_IN_TABLE_RANGEVALUE_MIN;
            options.XColumns = TExportXColumns.ONE_X_COLUMN;
            CExporter exporter = new CExporter();
            // One graph per histogram set, in set order.
            IList<IValueTableGraph> graphs = generateExportGraphs();

            bool hasData;
            exporter.exportXMLOneTableOneXColumn(table, graphs, options, CValueTableHelper.generateRows(graphs, out hasData));
            a_dataSet.addTable(table);
        }

        /// <summary>
        /// For each set, x is the interval index from 0 to intervalCount - 1 and y is the stored
        /// count. Each graph is named title_exportName_setIndex, so the third set gets the suffix
        /// "_2". Format strings come from graphMetaData, and all graphs share axeBound.
        /// </summary>
        private IList<IValueTableGraph> generateExportGraphs()
        {
            List<IValueTableGraph> columnDatas = new List<IValueTableGraph>();

            //Create export columns
            for (int nCurrentHistrogramArchiveSet = 0; nCurrentHistrogramArchiveSet < histogramData.archive.histogramSets.Count; nCurrentHistrogramArchiveSet++)
            {
                //Gather Data
                ObservableCollection<TBarGraphValue> values = new ObservableCollection<TBarGraphValue>();
                for (int nCurrentHistogramValue = 0; nCurrentHistogramValue < histogramData.intervalCount; nCurrentHistogramValue++)
                {
                    values.Add(new TBarGraphValue()
                    {
                        x = nCurrentHistogramValue,
                        y = histogramData.archive.getData(nCurrentHistrogramArchiveSet, nCurrentHistogramValue)
                    });
                }

                columnDatas.Add(new CExportBarGraph(new CBarGraphData()
                {
                    values = values
                }, new CGraphMetaData()
                {
                    fixedXFormatString = graphMetaData.fixedXFormatString,
                    fixedYFormatString = graphMetaData.fixedYFormatString,
                    graphName = m_strTitle + "_" + histogramData.archive.exportName + "_" + nCurrentHistrogramArchiveSet.ToString(),
                    graphShortName = m_strTitle + "_" + histogramData.archive.exportName + "_" + nCurrentHistrogramArchiveSet.ToString()
                }, axeBound));
            }
            return columnDatas;
        }

        /// <summary>
        /// Total number of values onRead fetches, e.g. 3 sets of 10 intervals give 30. onRead
        /// reports progress as sets done times intervalCount, so its last report equals this total.
        /// </summary>
        public override int getReadItemCount()
        {
            int sets = histogramData.archive.histogramSets.Count;
            return sets * histogramData.intervalCount;
        }

        /// <summary>
        /// Parameter layout: 0 title, 1 export name, 2 object ID, 3 report data type name, 4
        /// interval count, then the entries read by createControlMetaData, then the four read
        /// parameter names. histogramData must exist before createControlMetaData runs, because the
        /// intervalCount property reads it.
        /// </summary>
        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            setLanguage(a_applicationInfo.language);

            int nPos =0;
            m_strTitle = a_params[nPos].Value;
            ++nPos;
            m_strExportName = a_params[nPos].Value;
            ++nPos;

            int nObjectID = a_params[nPos].intValue;
            ++nPos;
            CDataDescriptorBase.ReportDataType eReportDataType;
            // A name that does not parse leaves eReportDataType at the enum default, because
            // TryParse assigns the default on failure; no error is raised.
            Enum.TryParse<CDataDescriptorBase.ReportDataType>(a_params[nPos].Value, out eReportDataType);
            ++nPos;
            int intervalCount = a_params[nPos].intValue;
            ++nPos;
            histogramData = new CHistogramBasicData(intervalCount,  nObjectID, a_applicationInfo.getDatabase(), this.applicationRemoteControl);
            histogramData.archive.setDataType(eReportDataType);
            // currentArchive is the same object as histogramData.archive.
            currentArchive = histogramData.archive;

            // Both helpers advance nPos, so each one continues where the previous one stopped.
            createControlMetaData(a_params, ref nPos);
            storeCommunicationParameters(ref nPos, a_params);
            reinitialize();;
        }

        /// <summary>
        /// The work runs through invokeObject, so graph and axis changes go through the object's
        /// invoke context even when the call comes from the online thread.
        /// </summary>
        private void updateData()
        {
            MethodInvoker inv = new MethodInvoker(delegate ()
            {
                // Rebuilds the bars from the selected set only.
                barGraphData.values.Clear();
                int nMaxValue = 0;
                for (int nCurrentValue = 0; nCurrentValue < histogramData.intervalCount; nCurrentValue++)
                {
                    int nData = currentArchive.getData(currentIndexInCurrentArchive, nCurrentValue);
                    barGraphData.values.Add(new TBarGraphValue()
                    {
                        x = nCurrentValue,
                        y = nData
                    });
                    if (nData > nMaxValue)
                    {
                        nMaxValue = nData;
                    }
                }
                // Rounds the maximum up to the hundred above it: 250 gives 300, 300 gives 400, and
                // 7 gives 100. When every value is 0 or below, the y range keeps its previous
                // value.
                if (nMaxValue > 0)
                {
                    axeBound.yAxeCore.absoluteRange = (nMaxValue / 100 + 1) * 100;
                    axeBound.yAxeCore.currentRange = axeBound.yAxeCore.absoluteRange;
                }
                // gui can be null when no view is attached; the bar data is updated anyway.
                gui?.updateValueTable();
            });
            invokeObject.invoke(inv);
        }

        /// <summary>
        /// Reads the sets one after another, one request per set covering all of its intervals. It
        /// returns early on cancel or on the first request that fails.
        /// </summary>
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            int nPos = 0;
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));

            for (int nCurrentHistrogramArchiveSet = 0; nCurrentHistrogramArchiveSet < histogramData.archive.histogramSets.Count; nCurrentHistrogramArchiveSet++)
            {
                // Checked before each request, so a cancel takes effect at the next set.
                if (isCommunicationAborted)
                {
                    return TParameterErrorInfo.CANCELED;
                }
                int nParameterID = histogramData.archive.getFirstParameterIndex(nCurrentHistrogramArchiveSet);
                CReadWriteParameter parameter = readItem(createReadString(nParameterID, histogramData.intervalCount));
                ++nPos;
                a_ProgressDelegate(nPos * histogramData.intervalCount, parameter.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));
                // Set even when the request failed. Sets read before a failure keep their new
                // values, but updateData is not called in that case.
                isModified = true;
                if (parameter.error.hasError)
                {
                    return parameter.error;
                }
                // The archive decodes the raw response string for this set.
                histogramData.archive.setData(nCurrentHistrogramArchiveSet, parameter.data);
            }
            // Reached only when every set was read without error.
            updateData();
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// Restores the axis defaults, then takes set n from column n of the table with the export
        /// name, row r holding interval r. A cell that does not parse as an int stores 0, because
        /// TryParse sets the out value to 0. If the table is missing, the archive keeps its values
        /// but is still redrawn and marked unmodified.
        /// </summary>
        public override void readFromFile(CTroFile a_file)
        {
            axeBound.xAxeCore.setToDefault();
            axeBound.yAxeCore.setToDefault();
            CTurboDataTable dataTable = a_file.dataSet.getTable(m_strExportName);
            if (dataTable != null)
            {
                int nCol = 0;
                for (int nCurrentHistrogramArchiveSet = 0; nCurrentHistrogramArchiveSet < histogramData.archive.histogramSets.Count; nCurrentHistrogramArchiveSet++)
                {
                    for (int nCurrentHistogramValue = 0; nCurrentHistogramValue < histogramData.intervalCount; nCurrentHistogramValue++)
                    {
                        int nValue;
                        int.TryParse(dataTable.getItem(nCurrentHistogramValue, nCol), out nValue);
                        histogramData.archive.setData(nCurrentHistrogramArchiveSet, nCurrentHistogramValue, nValue, (TParameterDataSource)130);
                    }
                    nCol++;
                }
            }
            isModified = false;
            updateData();
        }

        /// <summary>
        /// Clears all stored values and bars, resets both axes, and selects set 0, which also
        /// refreshes the title.
        /// </summary>
        public override void reinitialize()
        {            
            axeBound.xAxeCore.setToDefault();
            axeBound.yAxeCore.setToDefault();
            histogramData.archive.clear();
            barGraphData.values.Clear();

            // Both calls set the index to 0 and run updateData and updateTitle.
            setArchivIndex(0);
            setArchivSetIndex(0);

            isModified = false;
        }

        protected override int intervalCount { get { return histogramData.intervalCount; } }
        /// <summary>
        /// Runs the online thread only while online mode is on and a visible gui exists, and stops
        /// it otherwise. Repeated calls change nothing when the thread state already matches.
        /// </summary>
        public override void verifyOnlineMode()
        {
            bool bShouldStartThread = isOnlineModeActive && gui != null && gui.isVisible;
            if (bShouldStartThread)
            {
                if (m_OnlineThread == null)
                {
                    // clear this title archive we are showing right now
                    currentArchive.clear();

                    // Created only when no thread exists, so at most one runs per object.
                    m_OnlineThread = new CHistogramBasicOnlineThread(clientConnection, this);
                    m_OnlineThread.startThread();
                    isModified = true;
                }
            }
            else
            {
                if (m_OnlineThread != null)
                {
                    m_OnlineThread.stopThread();
                    // Waits for the worker to end before dropping the reference, so a later call
                    // cannot start a second thread while the first is still running.
                    m_OnlineThread.waitForTerminate(true);
                    m_OnlineThread = null;
                }
            }
        }

        /// <summary>
        /// Splits a_nFirstParameterID into the object ID (upper 16 bits) and the first index (lower
        /// 16 bits); the last index is first + a_nCount - 1. Example: 0x00051000 with count 10
        /// writes 5, 4096 and 4105 into the three write parameters, then appends the data parameter
        /// name to read.
        /// </summary>
        internal string createReadString(int a_nFirstParameterID, int a_nCount)
        {
            string ret = "$[Write:" + this.m_strReadObjectIDParameter + "=" + ((a_nFirstParameterID >> 16)).ToString() + "]$$[Write:"
                + this.m_strReadFirstIndexParameter + "=" + ((a_nFirstParameterID & 0xFFFF)).ToString() + "]$$[Write:"
                + this.m_strReadLastIndexParameter + "=" + (((a_nFirstParameterID & 0xFFFF) + a_nCount - 1)).ToString() + "]$" + this.m_strReadDataParameter;
            return ret;
        }


        /// <summary>
        /// Reads four consecutive entries into the read parameter names and leaves a_nPos just
        /// after them.
        /// </summary>
        private void storeCommunicationParameters(ref int a_nPos,IList<ITreeItem> a_params)
        {
            m_strReadObjectIDParameter = a_params[a_nPos].Value;
            ++a_nPos;
            m_strReadFirstIndexParameter = a_params[a_nPos].Value;
            ++a_nPos;
            m_strReadLastIndexParameter = a_params[a_nPos].Value;
            ++a_nPos;
            m_strReadDataParameter = a_params[a_nPos].Value;
            ++a_nPos;
        }
        /// <summary>
        /// Receives the whole raw string for the selected set and does nothing when it equals the
        /// previous one.
        /// </summary>
        internal void setNewData(string a_strRawData)
        {
            if (m_strData != a_strRawData)
            {
                // only do anything, if the data has changed
                m_strData = a_strRawData;
                isModified = true;
                currentArchive.setData(currentIndexInCurrentArchive, a_strRawData);
                updateData();
            }
            return;
        }

        /// <summary>
        /// Layout from a_nOffset: X axis name, X unit, one label per interval, then Y name, Y unit,
        /// absolute min, absolute range, min (current and default), range (current and default),
        /// minimum range and Y format, then comment, legend flag, grid color, X grid flag, Y grid
        /// flag, graph name, short name and graph color. With 10 intervals this uses 28 entries.
        /// Each flag is true for any nonzero integer.
        /// </summary>
        private void createControlMetaData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            //Fill current axe with data
            string axeXName = a_params[a_nOffset].Value;
            ++a_nOffset;
            string strXAxeUnit = a_params[a_nOffset].Value;
            ++a_nOffset;
            string[] kindOfAxeValues = new string[intervalCount];
            for (int i = 0; i < kindOfAxeValues.Length; ++i)
            {
                kindOfAxeValues[i] = a_params[a_nOffset].Value;
                ++a_nOffset;
            }
            // The X axis has exactly one slot per interval, from 0 to intervalCount.
            axeBound.xAxeCore = new CPureFixedAxeCore(kindOfAxeValues) { axeName = axeXName, axeUnit = strXAxeUnit, absoluteMin = 0, absoluteRange = kindOfAxeValues.Length, currentMin = 0, currentRange = kindOfAxeValues.Length, defaultMin = 0, defaultRange = kindOfAxeValues.Length };// create in any case a fixed axe
            axeBound.yAxeCore = new CPureAxeCore()
            {
                axeName = (a_params[a_nOffset].Value),
                axeUnit = (a_params[a_nOffset+1].Value),
                absoluteMin = a_params[a_nOffset+2].doubleValue,
                absoluteRange = a_params[a_nOffset+3].doubleValue,
                currentMin = a_params[a_nOffset+4].doubleValue,
                defaultMin = a_params[a_nOffset+4].doubleValue,
                currentRange = a_params[a_nOffset+5].doubleValue,
                defaultRange = a_params[a_nOffset+5].doubleValue,
                minimumRange = a_params[a_nOffset+6].doubleValue,
                inverseScreenDirection = true,
                
            };
            graphMetaData.fixedYFormatString = a_params[a_nOffset+7].Value;
            // The eight Y axis entries were read by relative offset, so the offset moves past them
            // only here.
            a_nOffset += 8;

            comment = a_params[a_nOffset].Value;
            ++a_nOffset;

            isLegendVisible = a_params[a_nOffset].intValue != 0;
            ++a_nOffset;
            gridInfos = new CGridInfo[] { new CGridInfo() };
            gridInfos[0].axeBound = axeBound;
            gridInfos[0].gridMetaData.color = a_params[a_nOffset].Value;
            ++a_nOffset;
            gridInfos[0].gridMetaData.showXGrid = a_params[a_nOffset].intValue != 0;
            ++a_nOffset;
            gridInfos[0].gridMetaData.showYGrid = a_params[a_nOffset].intValue != 0;
            ++a_nOffset;

            graphMetaData.graphName = a_params[a_nOffset].Value;
            ++a_nOffset;
            graphMetaData.graphShortName = a_params[a_nOffset].Value;
            ++a_nOffset;
            graphMetaData.color = a_params[a_nOffset].Value;
            ++a_nOffset;

            barGraphData.borderColor = "Gray";
        }

        public override IEnumerable<Type> exportInterfaces { get { return new Type[] { typeof(IMultiHistogramExportData) }; } }

        /// <summary>
        /// Only IMultiHistogramExportData is offered; any other type argument throws
        /// NotSupportedException.
        /// </summary>
        public override T getExportInterface<T>()
        {
            if (typeof(T) != typeof(IMultiHistogramExportData)) throw new NotSupportedException();
            return this as T;
        }

        public int archivCount { get { return 1; } }

        /// <summary>
        /// Indices 0 to 4 map to localized names; any other index throws ArgumentException.
        /// </summary>
        public string getArchivName(int a_nIndex)
        {
            switch (a_nIndex)
            {
                case 0: return CStaticLanguage.rm.getString("strLifetime");
                case 1: return CStaticLanguage.rm.getString("strDays");
                case 2: return CStaticLanguage.rm.getString("strWeeks");
                case 3: return CStaticLanguage.rm.getString("strMonth");
                case 4: return CStaticLanguage.rm.getString("strYears");
                default: throw new ArgumentException();
            }
        }

        /// <summary>
        /// Selects the single archive and its set 0, then redraws and updates the title.
        /// </summary>
        public void setArchivIndex(int a_nIndex)
        {
            // Clearing the last raw string makes the next setNewData call always store the data
            // and redraw.
            m_strData = "";
            currentArchive = histogramData.archive;
            currentIndexInCurrentArchive = 0;

            updateData();
            updateTitle();
        }

        protected override void updateTitle()
        {
            m_strTitleSecondPart = getArchivSetName(currentIndexInCurrentArchive);
            base.updateTitle();
        }

        public int archivSetCount { get { return currentArchive.histogramSets.Count; } }

        public void setArchivSetIndex(int a_nIndex)
        {
            m_strData = "";
            currentIndexInCurrentArchive = a_nIndex;

            updateData();
            updateTitle();
        }

        /// <summary>
        /// Returns "" before onCreateDataCore has created histogramData, and the localized lifetime
        /// name for every index after that.
        /// </summary>
        public string getArchivSetName(int a_nIndex)
        {
            if (histogramData==null)
            {
                return "";
            }
            return CStaticLanguage.rm.getString("strLifetime");
        }

        /// <summary>
        /// Gives one entry per set, pairing each X axis label with the live database parameter for
        /// that interval at firstObjectParameterIndex + interval. Every entry gets the name built
        /// from getArchivSetName(0). The cast relies on the fixed X axis that createControlMetaData
        /// installs, and the list is returned read-only.
        /// </summary>
        IList<IExportSingleHistogramData> IMultiHistogramExportData.histograms
        {
            get
            {
                List<IExportSingleHistogramData> list = new List<IExportSingleHistogramData>();

                foreach (CHistogramSet set in histogramData.archive.histogramSets)
                {
                    CExportSingleHistrogramData histogram = new CExportSingleHistrogramData()
                    {
                        histogramName = m_strTitle+": "+getArchivSetName(0),
                        values = new KeyValuePair<string, IBaseValueParameter>[histogramData.intervalCount],
                        xAxeName = axeBound.xAxeCore.axeName,
                        yAxeName = axeBound.yAxeCore.axeName,
                    };
                    for (int nCurrentValue = 0; nCurrentValue < histogramData.intervalCount; nCurrentValue++)
                    {
                        histogram.values[nCurrentValue] = new KeyValuePair<string, IBaseValueParameter>(((CPureFixedAxeCore)(axeBound.xAxeCore)).items[nCurrentValue],
                            (IBaseValueParameter)applicationInfo.getDatabase().currentParameterTable.parameters[set.firstObjectParameterIndex + nCurrentValue]);

                    }
                    list.Add(histogram);
                }
                return list.AsReadOnly();
            }
        }        
    }
}
