/*
 * Shows a histogram whose bar heights come from database parameters, one parameter per X interval.
 * onCreateDataCore reads a flat item list in a fixed order into the header, the axes, the grid and
 * two per-interval lists: parameter IDs and comm IDs. Values arrive either from onRead, which
 * reads the distinct comm IDs as one async group, or from the online thread through
 * onlineParameterReaded. Both paths end in applyRWParameterValues, which parses each interval's
 * text into its parameter; updateData then rebuilds the bars and rescales the Y axis. Parameter
 * and GUI changes go through invokeObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// Histogram Custom 버전의 SIF
    /// </summary>
    public class CHistogramSelfReadSIF : CHistogramSelfReadSIFBase, IExportSingleHistogramData, IParentSifForOnlineThread
    {
        /// <summary>
        /// Holds the axes, bar data, graph meta data, YParameterIDs and YCommIDs. The axeBound,
        /// barGraphData and graphMetaData overrides return this object's members, so base-class
        /// code and this class share the same instances.
        /// </summary>
        protected CHistogramGraphInfo m_graphInfo = new CHistogramGraphInfo();
        /// <summary>
        /// Set only in createControlMetaData; the ID lists parsed after it must have exactly this
        /// many entries.
        /// </summary>
        private int m_nIntervalCount;

        public override CAxeBound axeBound { get { return m_graphInfo.axeBound; } }
        public override CBarGraphData barGraphData { get { return m_graphInfo.barGraphData; } }
        public override IGraphMetaData graphMetaData { get { return m_graphInfo.graphMetaData; } }

        public override IEnumerable<Type> exportInterfaces { get { return new[] { typeof(IExportSingleHistogramData) }; } }
        /// <summary>
        /// Only IExportSingleHistogramData is served; any other T throws NotSupportedException.
        /// </summary>
        public override T getExportInterface<T>()
        {
            if (typeof(T) != typeof(IExportSingleHistogramData))
                throw new NotSupportedException();
            return this as T;
        }
        public string histogramName { get { return title; } }
        public string xAxeName { get { return axeBound.xAxeCore.axeName; } }
        public string yAxeName { get { return axeBound.yAxeCore.axeName; } }
        /// <summary>
        /// X축 이름과 값의 테이블로 리턴한다.
        /// </summary>
        public KeyValuePair<string, IBaseValueParameter>[] values
        {
            get
            {
                // Builds one entry per interval, pairing the X axis label at index i with that
                // interval's database parameter. The cast requires xAxeCore to be the
                // CPureFixedAxeCore that createControlMetaData or onUpdateFromSIF builds.
                KeyValuePair<string, IBaseValueParameter>[] MyArray = new KeyValuePair<string, IBaseValueParameter>[intervalCount];
                for (int i = 0; i < intervalCount; i++)
                {
                    MyArray[i] = new KeyValuePair<string, IBaseValueParameter>(((CPureFixedAxeCore)axeBound.xAxeCore).items[i], getVisualParameter(i));
                }
                return MyArray;
            }
        }

        //////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// 테이블을 Export 할수 있게(Turbo Data Set 으로) 내보내 준다.
        /// </summary>
        /// <param name="a_dataSet">Export 된 테이블을 추가할 Data Set</param>
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            // The table takes the export name, which is the first header item parsed in
            // parseHeaderInfo.
            CTurboDataTable table = new CTurboDataTable(this.m_strExportName);

            // Fixed options for a single bar graph without a time axis: dot as decimal separator,
            // one shared X column, invisible points skipped.
            var a_exportOptions = new CExportOptions
            {
                decimalSeparator = TExportDecimalSeparator.DOT,
                hasInvisiblePoints = false,
                hasMoreThanOneGraph = false,
                hasTimeXAxe = false,
                invisiblePoints = TExportInvisiblePoints.SKIP,
                XColumns = TExportXColumns.ONE_X_COLUMN
            };

            var exporter = new CExporter();

            var graph = generateExportGraph();
            bool bContainsMoreThanOneSeparateXValueSet;
            // The rows come from CValueTableHelper over the same one-graph array, so columns and
            // rows describe the same bars.
            exporter.exportXMLOneTableOneXColumn(table,
                new[] { graph },
                a_exportOptions,
                CValueTableHelper.generateRows(new[] { graph }, out bContainsMoreThanOneSeparateXValueSet));

            a_dataSet.addTable(table);
        }

        private IValueTableGraph generateExportGraph()
        {
            return new CExportBarGraph(this.barGraphData, this.graphMetaData, this.axeBound);

        }

        /// <summary>
        /// Counts each comm ID once, matching createReadGroup; for example, comm IDs "10", "11",
        /// "10" give 2.
        /// </summary>
        public override int getReadItemCount()
        {
            IDictionary<string, string> commIDDic = new Dictionary<string, string>();
            foreach (var id in m_graphInfo.YCommIDs)
            {
                if (!commIDDic.ContainsKey(id))
                {
                    commIDDic.Add(id, id);
                }
            }
            return commIDDic.Count;
        }
            

        /// <summary>
        /// Resets both axes to their defaults, clears isModified and redraws the bars from the
        /// current parameter values; the Y parameter IDs stay as parsed.
        /// </summary>
        public override void readFromFile(CTroFile a_file)
        {
            // Histogram에 대한 설정을 초기화 한다. (Y축 Parameter ID 제외)

            this.axeBound.xAxeCore.setToDefault();
            this.axeBound.yAxeCore.setToDefault();

            this.isModified = false;

            updateData();
        }

        /// <summary>
        /// 갱신된 Y축 파라미터값을 BarGraph에 적용해준다.
        /// </summary>
        private void updateData()
        {
            // The bar list and the GUI are changed only inside the invoke, on invokeObject's
            // thread.
            invokeObject.invoke(new System.Action(() =>
            {
                barGraphData.values.Clear();
                double fMax = 0.0;
                // Bar x is the interval index; y is the parameter's processed value.
                for (int i = 0; i < intervalCount; i++)
                {
                    var parameter = getVisualParameter(i);
                    double value = parameter.getProcessedFromRaw(((ITreeItem)parameter).Value).convertedValue; //천이값에 적용된 unit, offset
                    barGraphData.values.Add(new TBarGraphValue() { x = i, y = value });
                    if (value > fMax)
                    {
                        fMax = value;
                    }
                }
                // The Y range rounds the largest bar up to the next multiple of 100: 250.7 gives
                // (250/100+1)*100 = 300, and exactly 200 also gives 300. If no bar is above 0, the
                // range is left unchanged.
                if (fMax > 0)
                {
                    this.axeBound.yAxeCore.absoluteRange = ((int)fMax / 100 + 1) * 100;
                    this.axeBound.yAxeCore.currentRange = this.axeBound.yAxeCore.absoluteRange;
                }
                gui?.updateValueTable();
            }
            ));
        }

        /// <summary>
        /// Interval의 표시 Parameter를 반환한다.
        /// </summary>
        /// <param name="a_nInterval">interval 위치</param>
        /// <returns>Interval 위치의 표시 Parameter</returns>
        protected virtual IBaseValueParameter getVisualParameter(int a_nInterval)
        {
            // Maps the interval to its parameter ID through YParameterIDs, then looks it up in the
            // current parameter table. The `as` cast yields null when the entry is not an
            // IBaseValueParameter.
            return applicationInfo.getDatabase().currentParameterTable.parameters[m_graphInfo.YParameterIDs[a_nInterval]] as IBaseValueParameter;
        }

        /// <summary>
        /// Interval의 표시 Parameter의 값으로 설정
        /// </summary>
        /// <param name="a_nInterval">interval 위치</param>
        protected virtual void setData(int a_nInterval, double a_fValue, TParameterDataSource a_source)
        {
            // Stores the value and its source on the interval's parameter. Constant-source writes,
            // which are the zeros used when clearing or when parsing fails, also reset the
            // modified flag; device writes leave it as it is.
            IBaseValueParameter visualParameter = getVisualParameter(a_nInterval);
            visualParameter.doubleValue = a_fValue;
            ((IBaseParameter)visualParameter).parameterSource = a_source;
            if (a_source == TParameterDataSource.constant)
            {
                ((IBaseParameter)visualParameter).modifiedFlag = false;
            }
        }

        protected override int intervalCount
        {
            get { return m_nIntervalCount; }
        }

        public bool isSifStartupComplete => true;

        /// <summary>
        /// Resets both axes, empties the bar list, zeroes every interval parameter through
        /// clearParameters and clears isModified.
        /// </summary>
        public override void reinitialize() //Parameter, BarGraph 제외하고 초기화
        {
            this.axeBound.xAxeCore.setToDefault();
            this.axeBound.yAxeCore.setToDefault();
            this.barGraphData.values.Clear();
            clearParameters();
            this.isModified = false;
        }

        private void clearParameters()
        {
            // Writes 0.0 as a constant to each of the intervalCount parameters on invokeObject's
            // thread.
            invokeObject.invoke(new System.Action(() =>
            {
                for (int i = 0; i < intervalCount; i++)
                {
                    setData(i, 0.0, TParameterDataSource.constant);
                }
            }
            ));
        }

        /// <summary>
        /// Online Mode에 따라 OnlineThread를 생성하거나 삭제한다.
        /// </summary>
        public override void verifyOnlineMode()
        {
            // Online reading runs only while online mode is active and a GUI exists and is
            // visible; any other state stops the thread.
            bool bOnlineMode = isOnlineModeActive && gui != null && gui.isVisible;
            if (bOnlineMode)
            {
                // At most one thread exists; a call while it is running changes nothing.
                // Parameters are zeroed first, so old values are not shown before the first online
                // read.
                if (m_OnlineThread == null)
                {
                    clearParameters();
                    m_OnlineThread = new CHistogramSelfReadOnlineThread(clientConnection, this, invokeObject);
                    m_OnlineThread.startThread();
                    this.isModified = true;
                }
            }
            else
            {
                if (m_OnlineThread != null)
                {
                    // Stops the thread, waits for it to end, then drops the reference so the next
                    // switch to online mode creates a new thread.
                    m_OnlineThread.stopThread();
                    m_OnlineThread.waitForTerminate(true); //true동안 beginScopeChange 호출.
                    m_OnlineThread = null;
                }
            }
        }

        /// <summary>
        /// [STEP 1] 코어 엔진이 현재 선택된 파일에 대한 생성 요청을 할 때 자동으로 호출됨.
        /// </summary>
        /// <param name="a_params">IDL - OnCreate 함수에서 정의한 items</param>
        /// <param name="a_applicationInfo">IXRIRIO 객체. Storage, Database 등을 컨트롤 할 수 있는 객체를 담고 있음.</param>
        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // Each parse step reads items from nOffset onward and advances it, so the call order
            // must match the item layout. createControlMetaData sets intervalCount, so it must run
            // before both ID lists, whose lengths are checked against that count.
            setLanguage(a_applicationInfo.language);
            int nOffset = 0;
            parseHeaderInfo(a_params, ref nOffset);
            createControlMetaData(a_params, ref nOffset);
            parseYParameterIDs(a_params, ref nOffset);
            parseYComm(a_params, ref nOffset);

            reinitialize();
        }

        protected void parseHeaderInfo(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            // Takes three items: the export name, the title, and a type item that is skipped.
            this.m_strExportName = a_params[a_nOffset].Value; a_nOffset++;
            this.m_strTitle = a_params[a_nOffset].Value; a_nOffset++;
            a_nOffset++; //m_strType 에 대해선 할당 안함.
        }

        protected void parseYComm(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            List<string> strIDs = new List<string> { };
            // IDs come from an inclusive start, end, step triple; for example, start 100, end 104,
            // step 2 gives "100", "102", "104", so intervalCount must be 3 or ArgumentException is
            // thrown.
            for (int i = a_params[a_nOffset].intValue; i <= a_params[a_nOffset + 1].intValue; i += a_params[a_nOffset + 2].intValue)
            {
                strIDs.Add(i.ToString());
            }
            a_nOffset += 3;

            if (strIDs.Count != intervalCount)
                throw new ArgumentException();

            m_graphInfo.YCommIDs = strIDs;
        }

        protected void parseYParameterIDs(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            List<int> YParameterIDs = new List<int> { };
            // Uses the same triple form as parseYComm, but keeps the values as ints. The item
            // after the triple is skipped too, so this step takes four items.
            for (int i = a_params[a_nOffset].intValue; i <= a_params[a_nOffset + 1].intValue; i += a_params[a_nOffset + 2].intValue)
            {
                YParameterIDs.Add(i);
            }
            a_nOffset += 3;
            a_nOffset++;

            if (YParameterIDs.Count != intervalCount)
                throw new ArgumentException();

            m_graphInfo.YParameterIDs = YParameterIDs;
        }

        /// <summary>
        /// Item layout: X name, X unit, interval count N, N X labels, eight Y axis items, comment,
        /// legend flag, grid color, X and Y grid flags, graph name, short name and color. Every
        /// flag is true when nonzero.
        /// </summary>
        protected void createControlMetaData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            string xAxeName = a_params[a_nOffset].Value; a_nOffset++;
            string xAxeUnit = a_params[a_nOffset].Value; a_nOffset++;
            m_nIntervalCount = a_params[a_nOffset].intValue; a_nOffset++;
            string[] xAxeItems = new string[intervalCount];
            for (int i = 0; i < xAxeItems.Length; i++)
            {
                xAxeItems[i] = a_params[a_nOffset].Value; a_nOffset++;
            }

            // The fixed X axis has one slot per label and starts at 0; for example, 5 labels give
            // absolute, current and default range 5.
            axeBound.xAxeCore = new CPureFixedAxeCore(xAxeItems)
            {
                axeName = xAxeName,
                axeUnit = xAxeUnit,
                absoluteMin = 0,
                absoluteRange = xAxeItems.Length,
                currentMin = 0,
                currentRange = xAxeItems.Length,
                defaultMin = 0,
                defaultRange = xAxeItems.Length
            };

            // Y items in order: name, unit, absolute min, absolute range, a min used as both
            // current and default, a range used as both current and default, and minimum range;
            // the eighth item is the Y format string.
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
            comment = a_params[a_nOffset].Value; a_nOffset++;
            isLegendVisible = a_params[a_nOffset].intValue != 0; a_nOffset++;

            // The single grid shares this axeBound instance, so later axis changes also apply to
            // the grid.
            gridInfos = new CGridInfo[1] { new CGridInfo() };
            gridInfos[0].axeBound = axeBound;
            gridInfos[0].gridMetaData.color = a_params[a_nOffset].Value; a_nOffset++;
            gridInfos[0].gridMetaData.showXGrid = a_params[a_nOffset].intValue != 0; a_nOffset++;
            gridInfos[0].gridMetaData.showYGrid = a_params[a_nOffset].intValue != 0; a_nOffset++;

            graphMetaData.graphName = a_params[a_nOffset].Value; a_nOffset++;
            graphMetaData.graphShortName = a_params[a_nOffset].Value; a_nOffset++;
            graphMetaData.color = a_params[a_nOffset].Value; a_nOffset++;
            barGraphData.borderColor = "Gray";
        }

        /// <summary>
        /// 읽기 그룹을 만든다.
        /// 읽기 그룹은  온라인 쓰레드에서만 사용된다.
        /// 온라인 쓰레드에서 사용되는 함수이다..
        /// </summary>
        /// <returns>그룹 파라메터</returns>
        internal IList<CNotifyReadWriteParameter> createReadGroup()
        {
            // Keeps each comm ID once, in order of first appearance. Intervals that share a comm
            // ID all receive that one read value in applyRWParameterValues.
            List<CNotifyReadWriteParameter> rwParameters = new List<CNotifyReadWriteParameter>();

            //Y Axe Comm 리스트에서 중복된 text 가 있는 경우를 제외하고 읽기 그룹을 만든다.
            HashSet<string> commIDsHash = new HashSet<string>();
            foreach (string p in m_graphInfo.YCommIDs)
            {
                if (!commIDsHash.Contains(p))
                {
                    commIDsHash.Add(p);
                    rwParameters.Add(new CNotifyReadWriteParameter { id = p });
                }
            }
            return rwParameters;
        }

        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", this.m_strTitle));

            // A fresh GUID names the async group so it can be polled and cleared on its own.
            string strGroupID = Guid.NewGuid().ToString();
            IList<CNotifyReadWriteParameter> rwParameters = createReadGroup();

            int nParameterCount = 0;
            AutoResetEvent completeEvent = new AutoResetEvent(false);
            for (int i = 0; i < rwParameters.Count; i++)
            {
                // Each processed parameter increments the counter under the lock. When the counter
                // reaches the group size, the event is set, so the wait below ends before its
                // one-second timeout.
                rwParameters[i].parameterProcessedEvent += (object s, EventArgs e) =>
                {
                    lock (completeEvent)
                    {
                        nParameterCount++;
                        if (nParameterCount == rwParameters.Count)
                        {
                            completeEvent.Set();
                        }
                    }
                };
            }
            clientConnection.readGroupAsync(strGroupID, rwParameters.Cast<CReadWriteParameter>().ToList());

            byte nState = 0;
            RWParameterErrorEnum groupErrorState = RWParameterErrorEnum.OK;
            // Polls until the group state reaches 100 or reports an error. Each pass first checks
            // for an abort, which clears the group and returns CANCELED, then waits up to one
            // second.
            while (nState < 100 && groupErrorState == RWParameterErrorEnum.OK)
            {
                if (isCommunicationAborted == true)
                {
                    clientConnection.clearGroup(strGroupID);
                    return TParameterErrorInfo.CANCELED;
                }
                completeEvent.WaitOne(1000);
                clientConnection.getAsyncGroupState(strGroupID, out groupErrorState, out nState);
                // Progress scales the state to the parameter count; for example, state 50 with 8
                // parameters reports 4.
                a_ProgressDelegate(nState * rwParameters.Count / 100, getParametersErrorInfo(rwParameters), CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", this.m_strTitle));
            }
            // The group is cleared before the error check; if any parameter failed, its error is
            // returned and no values are applied.
            clientConnection.clearGroup(strGroupID);
            if (getParametersErrorInfo(rwParameters).hasError)
            {
                return getParametersErrorInfo(rwParameters);
            }

            // Values are applied only after every parameter read without error; the final progress
            // report then gives the full count.
            applyRWParameterValues(rwParameters);
            a_ProgressDelegate(rwParameters.Count, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", this.m_strTitle));
            this.isModified = true;
            return TParameterErrorInfo.NO_ERROR;
        }

        public void onlineParameterReaded(IEnumerable<CReadWriteParameter> a_parameters)
        {
            // Online reads use the same path as onRead, so both parse and display values the same
            // way.
            applyRWParameterValues(a_parameters);
            //m_graphInfo.YCommIDs에서 Online으로 읽은 CommID에 출력을 하기 때문에 무조건 modified를 true로 준다.
            this.isModified = true;
        }


        private void applyRWParameterValues(IEnumerable<CReadWriteParameter> a_parameters)
        {
            invokeObject.invoke(new System.Action(() =>
            {
                int i = 0;
                while (i < intervalCount) //X축 size
                {
                    // For each interval, the first parameter with that interval's comm ID supplies
                    // the text. First throws InvalidOperationException if the comm ID is missing,
                    // so a_parameters must cover every interval's comm ID.
                    string data = a_parameters.First(p => p.id == (m_graphInfo.YCommIDs[i])).data;
                    double result;
                    bool IsValid;
                    // Invariant culture with Float style: "12.5" parses as 12.5, while "12,5"
                    // fails and stores 0 as a constant.
                    IsValid = double.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                    if (IsValid)
                    {
                        setData(i, result, TParameterDataSource.device);
                    }
                    else
                    {
                        setData(i, 0, TParameterDataSource.constant);
                    }
                    i++;
                }

                // Bars and the Y range are rebuilt only after all intervals have been written.
                updateData();
            }));
        }
    }
}
