/*
 * Shows device histograms as a bar graph: several archives, each holding histogram sets of
 * intervalCount counters, with one set visible at a time. onCreateDataCore reads a positional
 * configuration list, builds the archive model, the axes and the read parameter names, then resets
 * to archive 0, set 0. Data reaches the archives from onRead with one device read per set, from
 * readFromFile with one table column per set, or from setNewData, which replaces only the selected
 * set. readFromFile and setNewData call updateData after storing; onRead calls it only once every
 * set is read. updateData copies the selected set into barGraphData on the invoke object and
 * rescales the y axis. Export, progress counts and the file layout all walk the sets in
 * archive-then-set order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.CalsaLor.Histogram
{
    /// <summary>
    /// remark: BarGraphData is like TrendViewCourse
    ///     It is the underlying data model for the graphical representation.
    /// remark: currentArchive is like TrendViewArchive, but more specific
    /// remark: updateData is like TrendViewCourse.updatedata
    /// remark: IExportSingleHistogramData is like IExportMultiTrendViewCourse
    /// remark: histogramSets ist like TrendViewArchiveSet
    /// </summary>
    public class CHistogramSIF : CHistogramSelfReadSIFBase, IHistogramArchivSIF_DataCore, IMultiHistogramExportData
    {
        /// <summary>
        /// Name of the selected archive set, appended to the title after ": "; updateTitle
        /// refreshes it.
        /// </summary>
        private string m_strTitleSecondPart = "";

        /// <summary>
        /// Last raw string applied by setNewData. It is cleared when the archive or set selection
        /// changes, so the next string is stored even if it equals the previous one.
        /// </summary>
        private string m_strData = "";
        /// <summary>
        /// Parameter names from the configuration, combined by createReadString into one read
        /// command.
        /// </summary>
        private string m_strReadObjectIDParameter;
        private string m_strReadFirstIndexParameter;
        private string m_strReadLastIndexParameter;
        private string m_strReadDataParameter;

        public override string title
        {
            // With title "Travel" and set name "Week 3" this gives "Travel: Week 3".
            get => m_strTitle + ": " + m_strTitleSecondPart;
        }

        internal CHistogramData histogramData { get; private set; }

        /// <summary> Gets or sets the current archive (similar to differences between the TrendCourses) </summary>
        /// <value> The current archive. </value>
        internal CHistogramArchive currentArchive { get; private set; }

        /// <summary> Gets or sets the index of the current set in the current archive. </summary>
        /// <value> The index of the current index in the current archive. </value>
        public int currentIndexInCurrentArchive { get; private set; }

        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            // One table named by the export name; the options give dot decimals, a single shared X
            // column and no time axis.
            CTurboDataTable table = new CTurboDataTable(m_strExportName);
            CExportOptions exportOptions = new CExportOptions
            {
                decimalSeparator = TExportDecimalSeparator.DOT,
                hasInvisiblePoints = false,
                hasMoreThanOneGraph = false,
                hasTimeXAxe = false,
                invisiblePoints = TExportInvisiblePoints.SKIP,
                XColumns = TExportXColumns.ONE_X_COLUMN,
            };
            CExporter exporter = new CExporter();
            IList<IValueTableGraph> graphs = generateExportGraphs();
            bool keepOriginalColumns;
            exporter.exportXMLOneTableOneXColumn(table, graphs, exportOptions, CValueTableHelper.generateRows(graphs, out keepOriginalColumns));
            a_dataSet.addTable(table);
        }

        /// <summary>
        /// Builds one export graph per histogram set, walking archives in order and, inside each
        /// archive, sets by index; archiveIndex counts sets within the current archive. x is the
        /// interval index and y the stored count, so a set with 10 intervals yields points x =
        /// 0..9.
        /// </summary>
        private IList<IValueTableGraph> generateExportGraphs()
        {
            List<IValueTableGraph> l = new List<IValueTableGraph>();
            foreach (var archive in histogramData.archives)
            {
                for (int archiveIndex = 0; archiveIndex < archive.histogramSets.Count; archiveIndex++)
                {
                    ObservableCollection<TBarGraphValue> exportValues = new ObservableCollection<TBarGraphValue>();

                    for (int indexOfInterval = 0; indexOfInterval < histogramData.intervalCount; indexOfInterval++)
                    {
                        exportValues.Add(new TBarGraphValue
                        {
                            x = indexOfInterval,
                            y = archive.getData(archiveIndex, indexOfInterval),
                        });
                    }
                    // Graph name and short name are both title_exportName_setIndex, e.g.
                    // "Travel_days_2". The format strings come from the displayed graph, and the
                    // axis bounds are shared through axeBound.
                    l.Add(new CExportBarGraph(new CBarGraphData() { values = exportValues }, new CGraphMetaData
                    {
                        fixedXFormatString = graphMetaData.fixedXFormatString,
                        fixedYFormatString = graphMetaData.fixedYFormatString,
                        graphName = m_strTitle + "_" + archive.exportName + "_" + archiveIndex.ToString(),
                        graphShortName = m_strTitle + "_" + archive.exportName + "_" + archiveIndex.ToString()            ,

                    }, axeBound));
                }
            }
            return l;

        }

        /// <summary> Gets the maximum raw data count per package. </summary>
        /// <returns> The maximum raw data count. </returns>
        public override int getReadItemCount()
        {
            // histogram set count of all archives * interval count
            int intervalSets = 0;
            // Example: archives with 1, 4 and 7 sets and 10 intervals give 12 * 10 = 120, the same
            // unit onRead reports progress in.
            foreach (CHistogramArchive archiv in histogramData.archives)
            {
                intervalSets += archiv.histogramSets.Count;
            }
            return intervalSets * histogramData.intervalCount;
        }

        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            base.setLanguage(a_applicationInfo.language);

            // Configuration is positional: title, export name, maximum set size and interval
            // length come first. The axis block read by createControlMetaData follows, then the
            // four read parameter names. paramPos carries the position through all three steps.
            int paramPos = 0;
            m_strTitle = a_params[paramPos].Value;
            paramPos = paramPos + 1;

            m_strExportName = a_params[paramPos].Value;
            paramPos = paramPos + 1;

            int maximumHistogramSetSize = a_params[paramPos].intValue;
            paramPos = paramPos + 1;

            int intervalLength = a_params[paramPos].intValue;
            paramPos = paramPos + 1;

            // histogramData must exist before createControlMetaData, which sizes the x-axis labels
            // from intervalCount and therefore from histogramData.
            histogramData = new CHistogramData(intervalLength, maximumHistogramSetSize, a_applicationInfo.getDatabase(), this.applicationRemoteControl);

            // First() throws InvalidOperationException if histogramData yields no archives.
            currentArchive = histogramData.archives.First();
            createControlMetaData(a_params, ref paramPos);

            storeCommunicationParameters(ref paramPos, a_params);

            // Resets to archive 0 and set 0, which also runs updateData and updateTitle.
            reinitialize();
        }

        /// <summary> Read the relevant CHistogramData from the devices and process the data </summary>
        /// <param name="a_params"> The parameter for the configuration </param>
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            // doneItems counts sets; multiplying by intervalCount reports progress in the units of
            // getReadItemCount.
            int doneItems = 0;
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", this.title));
            foreach (CHistogramArchive archive in histogramData.archives)
            {
                for (int setIndex = 0; setIndex < archive.histogramSets.Count; setIndex++)
                {
                    // Abort is checked before each set, so sets already read stay stored while
                    // updateData is skipped.
                    if (isCommunicationAborted)
                    {
                        return TParameterErrorInfo.CANCELED;
                    }

                    int firstProcessParameterID = archive.getFirstParameterIndex(setIndex);

                    CReadWriteParameter rwParameter;
                    // One read per set covers intervalCount consecutive parameters starting at the
                    // set's first parameter index.
                    rwParameter = readItem(createReadString(firstProcessParameterID, histogramData.intervalCount));
                    doneItems++;
                    a_ProgressDelegate(doneItems * histogramData.intervalCount, rwParameter.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", this.title));

                    // isModified is set before the error check, so a failed read still leaves it
                    // true. The first error ends the read, keeping earlier sets and skipping
                    // updateData.
                    this.isModified = true;
                    if (rwParameter.error.hasError)
                    {
                        return rwParameter.error;
                    }
                    else
                    {
                        archive.setData(setIndex, rwParameter.data);
                    }
                }
            }

            updateData();
            return TParameterErrorInfo.NO_ERROR;
        }

        public override void readFromFile(CTroFile a_file)
        {
            // Axes go back to defaults before loading so the scaling of earlier data does not
            // carry over; updateData later rescales y only if some loaded count is above 0.
            axeBound.xAxeCore.setToDefault();
            axeBound.yAxeCore.setToDefault();

            CTurboDataTable table = a_file.dataSet.getTable(m_strExportName);
            // Without a table named by the export name the archives keep their current data, but
            // isModified is still cleared and the view refreshed.
            if (table != null)
            {
                int dataIndex = 0;

                // dataIndex advances once per set in archive-then-set order, matching
                // generateExportGraphs, and the first getItem argument is the interval index. A
                // cell that does not parse as int stores 0 through the out variable.
                foreach (CHistogramArchive archive in histogramData.archives)
                {
                    for (int setIndex = 0; setIndex < archive.histogramSets.Count; setIndex++)
                    {
                        for (int itemIndex = 0; itemIndex < histogramData.intervalCount; itemIndex++)
                        {
                            bool valid = int.TryParse(table.getItem(itemIndex, dataIndex), out int histogramItemValue);
                            archive.setData(setIndex, itemIndex, histogramItemValue, TParameterDataSource.file);
                        }
                        dataIndex++;
                    }
                }
            }

            this.isModified = false;
            updateData();
        }

        /// <summary> Set the data of all archives to null and invokes an update of the GUI </summary>
        public override void reinitialize()
        {
            // Clears every archive and the bar values, then selects archive 0, set 0.
            // setArchivIndex and setArchivSetIndex both call updateData, which redraws from the
            // cleared archives.
            this.axeBound.xAxeCore.setToDefault();
            this.axeBound.yAxeCore.setToDefault();

            foreach (CHistogramArchive archive in histogramData.archives)
            {
                archive.clear();
            }
            barGraphData.values.Clear();
            this.setArchivIndex(0);
            this.setArchivSetIndex(0);
            this.isModified = false;
        }

        /// <summary> Gets the number of intervals </summary>
        /// <value> The number of intervals. </value>
        protected override int intervalCount
        {
            get
            {
                return histogramData.intervalCount;
            }
        }

        /// <summary> Verify if the thread of online-reading must be started or stopped </summary>
        public override void verifyOnlineMode()
        {
            // The online thread runs only while online mode is active and the gui exists and is
            // visible; any other state stops it.
            bool shouldRun = isOnlineModeActive && gui != null && gui.isVisible;
            if (shouldRun)
            {
                if (m_OnlineThread == null)
                {
                    // The selected archive is cleared before a new thread starts; an already
                    // running thread is left as it is.
                    this.currentArchive.clear();
                    m_OnlineThread = new CHistogramOnlineThread(clientConnection, this);
                    m_OnlineThread.startThread();
                    isModified = true;
                }
            }
            else
            {
                if (m_OnlineThread != null)
                {
                    // stopThread and waitForTerminate are called before the reference is dropped;
                    // a null m_OnlineThread is what lets the next call start a new thread.
                    m_OnlineThread.stopThread();
                    m_OnlineThread.waitForTerminate(true);
                    m_OnlineThread = null;
                }
            }
        }

        internal string createReadString(int a_nFirstParameterID, int a_nCount)
        {
            // The upper 16 bits of the ID select the object, the lower 16 the first index, and the
            // last index is first + count - 1. For example, 0x00030010 with 8 intervals writes 3,
            // 16 and 23, then appends the data parameter name.
            return "$[Write:" + m_strReadObjectIDParameter + "=" + (a_nFirstParameterID >> 16).ToString() + "]$" +
                                         "$[Write:" + m_strReadFirstIndexParameter + "=" + (a_nFirstParameterID & 0xffff).ToString() + "]$" +
                                         "$[Write:" + m_strReadLastIndexParameter + "=" + ((a_nFirstParameterID & 0xffff) + a_nCount - 1).ToString() + "]$" +
                                         "" + m_strReadDataParameter;
        }

        /// <summary> Reads all variables starting at a_nPos following into components </summary>
        private void storeCommunicationParameters(ref int a_nPos, IList<ITreeItem> a_params)
        {
            // Four names are consumed in this fixed order, and a_nPos is left just after the last
            // one.
            m_strReadObjectIDParameter = a_params[a_nPos].Value;
            a_nPos++;

            m_strReadFirstIndexParameter = a_params[a_nPos].Value;
            a_nPos++;

            m_strReadLastIndexParameter = a_params[a_nPos].Value;
            a_nPos++;

            m_strReadDataParameter = a_params[a_nPos].Value;
            a_nPos++;
        }

        /// <summary> Updates the data for the graphical representation </summary>
        private void updateData()
        {
            // The body runs through invokeObject, so bar values and axes change on the invoke
            // object's context rather than the caller's.
            MethodInvoker inv = () =>
            {
                barGraphData.values.Clear();
                int maxY = 0;

                for (int indexOfInterval = 0; indexOfInterval < histogramData.intervalCount; indexOfInterval++)
                {
                    // Only the counts of the selected set are shown.
                    int exportValue = currentArchive.getData(this.currentIndexInCurrentArchive, indexOfInterval);

                    barGraphData.values.Add(new TBarGraphValue
                    {
                        x = indexOfInterval,
                        y = exportValue,
                    });
                    if (exportValue > maxY)
                    {
                        maxY = exportValue;
                    }
                }

                // update the scaling
                if (maxY > 0)
                {
                    // Rounds up to the next multiple of 100 above maxY: 250 gives 300 and 300
                    // gives 400. When every count is 0 or less, the y range is left as it was.
                    axeBound.yAxeCore.absoluteRange = ((maxY / 100) + 1) * 100;
                    axeBound.yAxeCore.currentRange = axeBound.yAxeCore.absoluteRange;
                }

                // gui may be null; the value table is refreshed only when a gui exists.
                gui?.updateValueTable();
            };
            invokeObject.invoke(inv);
        }

        internal void setNewData(string a_strRawData)
        {
            // A string equal to the last one is ignored, so it neither marks the SIF modified nor
            // redraws.
            if (m_strData != a_strRawData)
            {
                m_strData = a_strRawData;
                isModified = true;
                // Only the selected set of the selected archive receives the data.
                currentArchive.setData(this.currentIndexInCurrentArchive, a_strRawData);
                updateData();
            }
        }

        /// <summary> Creates the definition of the axes presented by this sif i.e. units </summary>
        private void createControlMetaData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            // Consumes intervalCount + 18 items: x name and unit, one label per interval, eight
            // y-axis items, comment, legend flag, three grid items and three graph items. For
            // example, 10 intervals take 28 items.
            string xAxeName = a_params[a_nOffset].Value;
            a_nOffset++;
            string xAxeUnit = a_params[a_nOffset].Value;
            a_nOffset++;
            string[] xAxeItems = new string[intervalCount];
            for (int i = 0; i < xAxeItems.Length; i++)
            {
                xAxeItems[i] = a_params[a_nOffset].Value;
                a_nOffset++;
            }
            // The fixed x axis spans one unit per label starting at 0, so ten labels give a range
            // of 10.
            axeBound.xAxeCore = new CPureFixedAxeCore(xAxeItems, 1.0)
            {
                axeName = xAxeName,
                axeUnit = xAxeUnit,
                absoluteMin = 0,
                absoluteRange = xAxeItems.Length,
                currentMin = 0,
                currentRange = xAxeItems.Length,
                defaultMin = 0,
                defaultRange = xAxeItems.Length,
            };

            // The y-axis items are read by relative offset, and a_nOffset advances by 8
            // afterwards. Item +4 sets both current and default minimum, and item +5 both current
            // and default range.
            axeBound.yAxeCore = new CPureAxeCore()
            {
                axeName = a_params[a_nOffset].Value,
                axeUnit = a_params[a_nOffset + 1].Value,
                absoluteMin = a_params[a_nOffset + 2].doubleValue,
                absoluteRange = a_params[a_nOffset + 3].doubleValue,
                currentMin = a_params[a_nOffset + 4].doubleValue,
                defaultMin = a_params[a_nOffset + 4].doubleValue,
                currentRange = a_params[a_nOffset + 5].doubleValue,
                defaultRange = a_params[a_nOffset + 5].doubleValue,
                minimumRange = a_params[a_nOffset + 6].doubleValue,
                inverseScreenDirection = true,
            };
            graphMetaData.fixedYFormatString = a_params[a_nOffset + 7].Value;
            a_nOffset += 8;

            comment = a_params[a_nOffset].Value;
            a_nOffset++;
            // Flags are integers where any non-zero value means true.
            isLegendVisible = a_params[a_nOffset].intValue != 0;
            a_nOffset++;
            // grids parameter
            gridInfos = new CGridInfo[1];
            // A single grid bound to the same axeBound as the graph.
            gridInfos[0] = new CGridInfo();
            gridInfos[0].axeBound = axeBound;
            gridInfos[0].gridMetaData.color = a_params[a_nOffset].Value;
            a_nOffset++;
            gridInfos[0].gridMetaData.showXGrid = a_params[a_nOffset].intValue != 0;
            a_nOffset++;
            gridInfos[0].gridMetaData.showYGrid = a_params[a_nOffset].intValue != 0;
            a_nOffset++;

            // Graph configuration
            graphMetaData.graphName = a_params[a_nOffset].Value;
            a_nOffset++;

            graphMetaData.graphShortName = a_params[a_nOffset].Value; a_nOffset++;
            graphMetaData.color = a_params[a_nOffset].Value;
            a_nOffset++;
            barGraphData.borderColor = "Gray";
        }

        #region IPresentDataSetItem

        /// <summary> Gets an Iteratator for returning the implemented Interfaces. </summary>
        /// <value> The export interfaces. Currently only IMultiHistogramExportData. </value>
        public override IEnumerable<Type> exportInterfaces
        {
            get
            {
                // Only IMultiHistogramExportData is advertised, matching getExportInterface.
                return new Type[]
                {
                    typeof(IMultiHistogramExportData),
                };
            }
        }

        /// <summary> Gets an interface given by type T </summary>
        /// <typeparam name="T"> Generic type parameter. </typeparam>
        /// <returns> An enumator yielding the instance if the required type is implemented. </returns>
        public override T getExportInterface<T>()
        {
            // Any other type throws NotSupportedException instead of returning null.
            if (typeof(T) != typeof(IMultiHistogramExportData))
            {
                throw new NotSupportedException();
            }

            return this as T;
        }

        #endregion IPresentDataSetItem

        #region INFiFOData

        public int archivCount
        {
            get
            {
                return histogramData.archives.Count;
            }
        }

        /// <summary>
        /// Indices 0 to 4 map to resource strings, and any other index throws ArgumentException, so
        /// names exist only for the first five archives.
        /// </summary>
        public string getArchivName(int a_nIndex)
        {
            switch (a_nIndex)
            {
                case 0:
                    return CStaticLanguage.rm.getString("strLifetime");

                case 1:
                    return CStaticLanguage.rm.getString("strDays");

                case 2:
                    return CStaticLanguage.rm.getString("strWeeks");

                case 3:
                    return CStaticLanguage.rm.getString("strMonth");

                case 4:
                    return CStaticLanguage.rm.getString("strYears");

                default:
                    throw new ArgumentException();
            }
        }

        public void setArchivIndex(int a_nIndex)
        {
            m_strData = "";
            // Selecting an archive resets to its first set and clears m_strData, so setNewData
            // stores the next string even if it is unchanged.
            currentArchive = histogramData.archives[a_nIndex];
            currentIndexInCurrentArchive = 0;

            updateData();
            updateTitle();
        }

        protected override void updateTitle()
        {
            // Refreshes the set name that the title getter appends.
            m_strTitleSecondPart = this.getArchivSetName(this.currentIndexInCurrentArchive);
            base.updateTitle();
        }

        public int archivSetCount
        {
            get
            {
                return currentArchive.histogramSets.Count;
            }
        }

        public void setArchivSetIndex(int a_nIndex)
        {
            m_strData = "";
            // a_nIndex is not range-checked here; updateData and updateTitle use it as given.
            this.currentIndexInCurrentArchive = a_nIndex;
            updateData();
            updateTitle();
        }

        public string getArchivSetName(int a_nIndex)
        {
            // Returns an empty name while histogramData is null, as it is before onCreateDataCore
            // has built it.
            if (histogramData == null) return "";
            // IndexOf returns -1 if currentArchive is not in the list, which leads to
            // ArgumentException below.
            return getArchivSetName(histogramData.archives.IndexOf(currentArchive), a_nIndex);
        }

        private string getArchivSetName(int a_nArchivIndex, int a_nIndexInArchive)
        {
            // Archive 0 has one name whatever the set index. For the other archives the set index
            // is appended to the resource key, e.g. archive 2, set 3 looks up "strWeeks_3".
            switch (a_nArchivIndex)
            {
                case 0:
                    return CStaticLanguage.rm.getString("strLifetime");

                case 1:
                    return CStaticLanguage.rm.getString("strDays" + "_" + (a_nIndexInArchive).ToString());

                case 2:
                    return CStaticLanguage.rm.getString("strWeeks" + "_" + (a_nIndexInArchive).ToString());

                case 3:
                    return CStaticLanguage.rm.getString("strMonth" + "_" + (a_nIndexInArchive).ToString());

                case 4:
                    return CStaticLanguage.rm.getString("strYears" + "_" + (a_nIndexInArchive).ToString());

                default:
                    throw new ArgumentException();
            }
        }

        #endregion INFiFOData

        #region IMultiHistogramExportData

        IList<IExportSingleHistogramData> IMultiHistogramExportData.histograms
        {
            get
            {
                List<IExportSingleHistogramData> returnValue = new List<IExportSingleHistogramData>();
                foreach (var hA in histogramData.archives)
                {
                    foreach (var hS in hA.histogramSets)
                    {
                        // One entry per set, named title plus set name, in the same
                        // archive-then-set order as export and the file layout.
                        CExportSingleHistrogramData d = new CExportSingleHistrogramData
                        {
                            histogramName = this.m_strTitle + ": " + this.getArchivSetName(histogramData.archives.IndexOf(hA), hA.histogramSets.IndexOf(hS)),
                            values = new KeyValuePair<string, IBaseValueParameter>[histogramData.intervalCount],
                            xAxeName = axeBound.xAxeCore.axeName,
                            yAxeName = axeBound.yAxeCore.axeName,
                        };

                        for (int intervalIndex = 0; intervalIndex < histogramData.intervalCount; intervalIndex++)
                        {
                            // Pairs each x-axis label with the database parameter at the set's
                            // first parameter index plus the interval. The cast relies on
                            // createControlMetaData having installed a CPureFixedAxeCore.
                            d.values[intervalIndex] = new KeyValuePair<string, IBaseValueParameter>(((CPureFixedAxeCore)axeBound.xAxeCore).items[intervalIndex], (IBaseValueParameter)applicationInfo.getDatabase().currentParameterTable.parameters[hS.firstObjectParameterIndex + intervalIndex]);
                        }
                        returnValue.Add(d);
                    }
                }
                // A new read-only list is built on every access.
                return returnValue.AsReadOnly();
            }
        }

        #endregion IMultiHistogramExportData
    }
}
