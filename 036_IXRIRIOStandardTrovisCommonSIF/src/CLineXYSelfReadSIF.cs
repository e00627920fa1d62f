using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;
using System.Threading;
using System.Text;
using IXRIRIO.IGfAllBase;
using IXRIRIO.SSGUIF;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    public class CLineXYSelfReadSIF : CNewLineXYSIFBase, IParentSifForOnlineThread
    {
        /// <summary>
        /// stores state of the SIF regarding async reading
        /// </summary>
        enum ReadState
        {
            /// <summary>
            /// normal
            /// </summary>
            Nothing,
            /// <summary>
            /// waiting for data from other sif
            /// </summary>
            ReadItemCountRequested,
            /// <summary>
            /// got data from other sif
            /// </summary>
            NewDataSetFromOtherSIF,
        }

        private string m_strExportName = "";
        /// <summary>
        /// stores the raw data currently shown (! it is not necessarily connected to the parameters displayed in the sif)
        /// </summary>
        private string m_strRawData = "";
        /// <summary>
        /// stores the read data sent from other sifs while the sif is in none online mode as parameters
        /// </summary>
        private List<IEnumerable<CReadWriteParameter>> m_RWParametersFromOtherSIF = new List<IEnumerable<CReadWriteParameter>>();
        private int m_nCommunicationMaxReadSize = 32;
        /// <summary>
        /// are the parameters read through one big hex string (old commm) or each parameter itself (new comm)
        /// </summary>
        private bool m_bIsOldComm;
        /// <summary>
        /// reference to the online thread of this algo (used to reset the thread in case of sif configuration changes)
        /// </summary>
        private CLineSelfReadOnlineThread m_OnlineThread;
        /// <summary>
        /// saves the current async reading state
        /// </summary>
        private ReadState m_readState = ReadState.Nothing;

        /// <summary>
        /// GUI of the SIF as line XY GUI
        /// </summary>
        private ILineXYSIF_GUI lineGUI => (ILineXYSIF_GUI)SIFGui;

        /// <summary>
        /// retrieves the data from the trovis model
        /// </summary>
        /// <param name="a_params">list containing all parameters according to my erds-xml-file</param>
        /// <param name="a_applicationInfo">Unknown parameter </param>
        /// <remarks>
        /// <para>Structure of parameter list:</para>
        /// <para>index (0-based) explain</para>
        /// <para>0: desired name of exported data</para>
        /// <para>1: ComboBox value of count number of graphs, used as count variable for following information set (here &lt;c&gt;graphCount&lt;/c&gt;) </para>
        /// <para>for the indexes 2 - 2 + &lt;c&gt;graphCount&lt;/c&gt; * 23 (here &lt;c&gt;offset&lt;/c&gt;)</para>
        /// <para>information for each line which are shown simultaneously in the client</para>
        /// <para>for i = 2 to &lt;c&gt;graphCount&lt;/c&gt; :</para>
        /// <para>i * IS_GRAPH_COUNT + 1 (here i.g. &lt;c&gt;graphName&lt;/c&gt;)</para>
        /// <para>textBox value of graph name for graph at position i</para>
        /// <para>i * IS_GRAPH_COUNT + 2 (here &lt;c&gt;graphShortName&lt;/c&gt;)</para>
        /// <para>textBox value of graph short name for graph at position i</para>
        /// <para>i * IS_GRAPH_COUNT + 3 (here &lt;c&gt;yAxe&lt;/c&gt;) </para>
        /// <para>comboBox value of name of matching y-axe for graph at position i</para>
        /// <para>i * IS_GRAPH_COUNT + 4 (here &lt;c&gt;colorStyle&lt;/c&gt;)</para>
        /// <para>textBox value of color code for graph at position i as string containing 6 hex values following the scheme "#RRGGBB"</para>
        /// <para>i * IS_GRAPH_COUNT + 5 (here &lt;c&gt;dashAndconnectStyle&lt;/c&gt;, obsolete use index &lt;c&gt;i * IS_GRAPH_COUNT + 22&lt;/c&gt;)</para>
        /// <para>comboBox Value for conjunction style of graph at position i</para>
        /// <para>i * IS_GRAPH_COUNT + 6 (here &lt;c&gt;isChangeableAllowed&lt;/c&gt;)</para>
        /// <para>comboBox value of the point renderer style of graph at position i</para>
        /// <para>i * IS_GRAPH_COUNT + 7 (here &lt;c&gt;parameterCount&lt;/c&gt;)</para>
        /// <para>readonlyTextBox value of the point count: here used as "count" variable for the following communication parameter</para>
        /// <para>for IS_GRAPH_COUNT + 8 - IS_GRAPH_COUNT + 8 + &lt;c&gt;numIds&lt;/c&gt; * 3 (here &lt;c&gt;communicationParameterOffset&lt;/c&gt;) </para>
        /// <para>contains the information about the communication parameter for the graph at position i</para>
        /// <para>subrange for index count 3 * l and 4 * l's content describes one dimension of the coordinates for the hex-values for graph at index l, numIds should be 2 = size of x and y dimension for the coordinates</para>
        /// <para>obsolete for the indexes smaller or equal to &lt;c&gt;communicationParameterOffset&lt;/c&gt;</para>
        /// <para>3 * l + 8 (here obsolete &lt;c&gt;startIdValue&lt;/c&gt;)</para>
        /// <para>start communication parameter</para>
        /// <para>3 * l + 9 (here obsolete &lt;c&gt;strStartIdValue1&lt;/c&gt;)</para>
        /// <para>deprecated (fake) start communication parameter descriptor, has to be empty string</para>
        /// <para>3 * l + 10 (here obsolete &lt;c&gt;stepValue&lt;/c&gt;)</para>
        /// <para>step-stepping-value for listing the other communication parameter</para>
        /// <para>3 * l + 11 (here obsolete &lt;c&gt;isChangeableAllowed&lt;/c&gt;)</para>
        /// <para>factor for hex2Float conversion</para>
        /// <para>4 * l + 9 (here obsolete &lt;c&gt;endIdValue&lt;/c&gt;)</para>
        /// <para>end communication parameter - greater or equal then start communication p. - is used to abort listing of communication ids</para>
        /// <para>4 * l + 10 (here obsolete &lt;c&gt;strStopIdValue1&lt;/c&gt;)</para>
        /// <para>deprecated (fake) end communication parameter descriptor, has to be empty string</para>
        /// <para>4 * l + 11 (here &lt;c&gt;devTypeName&lt;/c&gt;)</para>
        /// <para>device type: used for finding potential missing parameter in device description (which would abort reading)</para>
        /// <para>for IS_GRAPH_COUNT + 9 + (4 * numIds) to communicationParameterOffset + parameterCount * 3 + (numIds * 4) + 1</para>
        /// <para>communication ids for visible graphs</para>
        /// <para>IS_GRAPH_COUNT + 11 + (4 * numIds) (here &lt;c&gt;dataTypeClientValue&lt;/c&gt;, is named "number type" in GUI)</para>
        /// <para>type of the source value, currently supported unsigned 8bit int (= byte), signed and unsigned 16 bit int (=signed, unsigned short), signed and unsigned 32 bit int (= signed, unsigned int, long), 32 bit float (= float) </para>
        /// <para>IS_GRAPH_COUNT + 12 + (4 * numIds) (here &lt;c&gt;dataTypeClientValue&lt;/c&gt;, is named "byte order" in GUI)</para>
        /// <para>order of the message: intel == x0 x1 x2 x3 (x4) and motorola == x3 x2 x1 x0 (x4) for x0 bis x3 next four bytes</para>
        /// <para>IS_GRAPH_COUNT + 13 + (4 * numIds) (here &lt;c&gt;conversionFactor&lt;/c&gt;)</para>
        /// <para>conversion factor converts returned value into corresponding value in unit system</para>
        /// <para>graphPoints</para>
        /// <para>the following for tuples of values for each small circle designating one point of a line in the graph</para>
        /// <para>
        /// MACRO GEN_EXPORT_LINE_XY_SIF Algorithm
        /// # Selbstlesendes Zeilen-XY-SIF
        ///
        ///
        /// Value string is comma separated list with the following items.
        ///
        /// +-----------------+----------------------------------------------------------+
        /// | STRING          | Type                                                     |
        /// +-----------------+----------------------------------------------------------+
        /// | EXPORT_NAME     | textBox value of name of exported data                   |
        /// +-----------------+----------------------------------------------------------+
        /// | GR_COUNT        | comboBox Value for count of lines that will be displayed |
        /// |                 | in the client                                            |
        /// +-----------------+----------------------------------------------------------+
        ///
        /// Loop over all lines &lt;i&gt; = 1 to GR_COUNT:
        ///
        /// +--------------------+----------------------------------------------------------+
        /// | STRING             | Type                                                     |
        /// +--------------------+----------------------------------------------------------+
        /// | GRAPHITEM_NAME     | textBox value of graph name for graph at position _&lt;i&gt;_ |
        /// +--------------------+----------------------------------------------------------+
        /// | GRAPH_SHORT_NAME   | textBox value of graph short name for graph at position  |
        /// |                    | _&lt;i&gt;_                                                  |
        /// +--------------------+----------------------------------------------------------+
        /// | Y_AXE              | comboBox value of name of matching y-axe for graph at    |
        /// |                    | position _&lt;i&gt;_                                         |
        /// +--------------------+----------------------------------------------------------+
        /// | COLOR_CODE         | textBox value of color code for graph at position        |
        /// |                    | _&lt;i&gt;_ as string containing 6 hex values following the |
        /// |                    | scheme "#RRGGBB"                                         |
        /// +--------------------+----------------------------------------------------------+
        /// | CONJUNCTION_STYLE  | comboBox Value for dash and conjunction style of graph   |
        /// |                    | at position _&lt;i&gt;_. Old representation                  |
        /// +--------------------+----------------------------------------------------------+
        /// | POINT_RENDER_STYLE | comboBox value of the   point renderer style of graph at |
        /// |                    | position _&lt;i&gt;_                                         |
        /// +--------------------+----------------------------------------------------------+
        /// | POINT_COUNT        | readonlyTextBox value of the point count: here used as   |
        /// |                    | "count" variable for the following communication         |
        /// |                    | parameter                                                |
        /// +--------------------+----------------------------------------------------------+
        /// | [XYP, XYP]^*count  | where XYP is a tuple of              |
        /// |                    | $[ParameterName, ParameterComm, NP, Nstep, kx, ky, nx]$  |
        /// |                    | delimited by comma and the subrange may be repeated as   |
        /// |                    | often until all parameters where listed. For each x and  | 
        /// |                    | y dimension there is exactly one tuple.                  |
        /// +--------------------+----------------------------------------------------------+
        /// | [$[DATA_TYPE]$,    | where $[DATA_TYPE]$ equals x or y contents are repeated   |
        /// |  $n[DATA_TYPE]$,   | for each dimension.                              |
        /// |  $[DATA_TYPE]$,    | DATA_TYPE                                                |
        /// |  endian,           |    $[P]$ is this the name of the parameter that was      |
        /// |  $[value]$]^*      |    read                                                  |
        /// |                    |    $[ParameterName]$ is the name of the parameter that   |
        /// |                    |    was read                                              |
        /// |                    |    $[ParameterComm]$ is the communication name of the    |
        /// |                    |    parameter that is read                                |
        /// |                    |    $[NP]$ is the starting communication id of the        |
        /// |                    |    respective parameter                                  |
        /// |                    |    $[Nstep]$ is the communication id step of the         |
        /// |                    |    respective parameter                                  |
        /// |                    |    $[N\_u\_x]$ max number of parameters to be read in    |
        /// |                    |    one read in the x dimension                           |
        /// |                    |    $[N\_u\_y]$ max number of parameters to be read in    |
        /// |                    |    one read in the y dimension                           |
        /// |                    |    $[kx]$ x axis conversion factor                       |
        /// |                    |    $[ky]$ y axis conversion factor                       |
        /// |                    |    $[nx]$ 0 - x Value is the Value of the parameter      |
        /// |                    |    Defined above.                                        |
        /// |                    |    1 - x Value is the index                              |
        /// |                    |    $[DATA\_TYPE]$ is the data type of the communicated   |
        /// |                    |    Value, can be uint8, uint16, int16, uint32, int32,    |
        /// |                    |    float. Use the same parameter names with u or s and   |
        /// |                    |    no limit within GEN_MATH_FUNCTION_VECTOR_DISCRETE for |
        /// |                    |    handling unsigned and signed.                         |
        /// |                    |    $endian$ byte order, same for all values. Can either  |
        /// |                    |    be intel or motorola.                                 |
        /// |                    |    $[value]$ Wert, der gelesen wurde.                    |
        /// +--------------------+----------------------------------------------------------+
        /// 
        /// MACRO END
        /// </para>
        /// </remarks>
        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nCurrentPos = 0;
            //exported data name
            m_strExportName = a_params[nCurrentPos].Value;
            nCurrentPos++;
            // Order matters here: createInternal consumes its entries first, and createGraphInfos
            // continues at the shared position.
            createInternal(a_params, ref nCurrentPos);
            createGraphInfos(a_params, ref nCurrentPos);
            reinitialize();
            // Read results from any panel of this type arrive through this command, including this
            // panel's own reads, which are sent in onRead.
            applicationRemoteControl.registerCommand("CLineXYSelfReadSIF.parameterReaded", new Action<IEnumerable<CReadWriteParameter>>(parameterReadedCommandHandler));
        }

        private void createGraphInfos(IList<ITreeItem> a_params, ref int a_nPos)
        {
            this.graphInfos = new CPointLineGraphInfo[a_params[a_nPos].intValue];
            a_nPos++;

            // The remaining parameter count tells which old layout is used. A multiple of 23 means
            // the layout with the extra dummy string entries, which are then skipped while
            // parsing.
            var hasXAxeParameterDescription = (a_params.Count - a_nPos) % 23 == 0;

            for (int i = 0; i < graphInfos.Length; i++)
            {
                graphInfos[i] = new CPointLineGraphInfo();
                graphInfos[i].graphMetaData.fixedXFormatString = m_strFixedXFormatString;
                graphInfos[i].graphMetaData.fixedYFormatString = m_strFixedYFormatString;
                graphInfos[i].graphMetaData.graphName = a_params[a_nPos].Value.Replace('¶', ' ');
                a_nPos++;
                graphInfos[i].graphMetaData.graphShortName = a_params[a_nPos].Value;
                a_nPos++;
                graphInfos[i].axeBound.yAxeCore = yAxesPureCores[a_params[a_nPos].intValue];
                a_nPos++;
                graphInfos[i].axeBound.xAxeCore = this.xAxePureCore;

                // Colors can be given as "line;point". When only one color is given, it is used
                // for the points too.
                string[] tmpCombinedColors = a_params[a_nPos].Value.Split(';');
                a_nPos++;
                graphInfos[i].graphMetaData.color = tmpCombinedColors[0];
                
                if (tmpCombinedColors.Length > 1)
                    graphInfos[i].pointLineGraphMetaData.drawPointColor = tmpCombinedColors[1];
                else
                    graphInfos[i].pointLineGraphMetaData.drawPointColor = tmpCombinedColors[0];

                String dashAndconnectStyle = a_params[a_nPos].Value;
                a_nPos++;
                // The format "dash:connect" carries the newer connect style after the colon. Only
                // the dash part before it is parsed as an int.
                if (dashAndconnectStyle.Contains(":"))      //handle changed dash and connect style
                {
                    graphInfos[i].pointLineGraphMetaData.lineConnectStyle = (TLineConnectStyle)Enum.Parse(typeof(TLineConnectStyle), dashAndconnectStyle.Substring(dashAndconnectStyle.IndexOf(':') + 1));
                    dashAndconnectStyle = dashAndconnectStyle.Substring(0, dashAndconnectStyle.IndexOf(':'));
                }
                graphInfos[i].lineGraphMetaData.dashStyle = (DashStyle)int.Parse(dashAndconnectStyle);
                graphInfos[i].pointLineGraphMetaData.drawPointStyle = (TDrawPointStyles)a_params[a_nPos].intValue;
                a_nPos++;
                graphInfos[i].parameterCount = a_params[a_nPos].intValue;
                a_nPos++;
                graphInfos[i].dataTypeX = CValueTableGraphInfo.DataType.BYTE;

                // The first communication entry chooses the protocol. A non-zero value means old
                // comm. The field is overwritten for each graph, so the last graph decides.
                m_bIsOldComm = a_params[a_nPos].intValue != 0;
                if (m_bIsOldComm)
                {
                    parseOldCommGraphInfoCommParameters(a_params, ref a_nPos, graphInfos[i], hasXAxeParameterDescription);
                }
                else
                {
                    parseNewGraphInfoCommParameters(a_params, ref a_nPos, graphInfos[i]);
                }
                                
                graphInfos[i].dataCore = new CLoggingDataCore();
            }
        }

        private void parseOldCommGraphInfoCommParameters(IList<ITreeItem> a_params, ref int a_nPos, CPointLineGraphInfo a_graphInfo, bool a_bDummyStringParameters)
        {
            //parse replace parameter strings
            List<int> xIDs = new List<int>();
            // The id list is built from an inclusive range: start, end, step. Example: 10..20 step
            // 5 gives 10, 15, 20. A step of 0 would loop forever.
            for (int j = a_params[a_nPos].intValue; j <= a_params[a_nPos + 1].intValue; j += a_params[a_nPos + 2].intValue)
            {
                xIDs.Add(j);
            }
            a_nPos += 3;
            a_graphInfo.XParameterIDs = xIDs;
            a_graphInfo.parameterCount = xIDs.Count;

            a_graphInfo.convertFactorX = a_params[a_nPos].doubleValue;
            a_nPos++;
            if (a_bDummyStringParameters)
            {
                a_nPos++;       //start value parameter 1
            }

            var commIDs = new List<string>();
            for (int j = a_params[a_nPos].intValue; j <= a_params[a_nPos + 1].intValue; j += a_params[a_nPos + 2].intValue)
            {
                commIDs.Add(j.ToString());
            }
            a_nPos += 3;

            a_graphInfo.XCommIDs = commIDs;
            // The x parameter ids, x comm ids, y parameter ids and y comm ids must all have the
            // same count, because points are paired by index.
            if (a_graphInfo.parameterCount != commIDs.Count)
                throw new ArgumentException();

            List<int> yIDs = new List<int>();
            for (int j = a_params[a_nPos].intValue; j <= a_params[a_nPos + 1].intValue; j += a_params[a_nPos + 2].intValue)
            {
                yIDs.Add(j);
            }
            a_nPos += 3;
            a_graphInfo.YParameterIDs = yIDs;
            if (a_graphInfo.parameterCount != yIDs.Count)
                throw new ArgumentException();

            //parse y axis information
            a_graphInfo.convertFactorY = a_params[a_nPos].doubleValue;
            a_nPos++;

            if (a_bDummyStringParameters)
            {
                a_nPos++;       //skip stop value parameter 2
            }

            commIDs = new List<string>();
            for (int j = a_params[a_nPos].intValue; j <= a_params[a_nPos + 1].intValue; j += a_params[a_nPos + 2].intValue)
            {
                commIDs.Add(j.ToString());
            }
            a_nPos += 3;

            a_graphInfo.YCommIDs = commIDs;
            if (a_graphInfo.parameterCount != commIDs.Count)
                throw new ArgumentException();
        }

        private void parseNewGraphInfoCommParameters(IList<ITreeItem> a_params, ref int a_nPos, CPointLineGraphInfo a_graphInfo)
        {
            //load x axis information
            a_graphInfo.xValuesType = (CValueTableGraphInfo.XValuesType)Enum.Parse(typeof(CValueTableGraphInfo.XValuesType), a_params[a_nPos].Value, true);
            a_nPos++;
            if (a_graphInfo.xValuesType == CValueTableGraphInfo.XValuesType.CONST)
            {
                a_graphInfo.xValuesOffset = a_params[a_nPos].doubleValue;
                a_nPos++;
                a_graphInfo.xValuesInc = a_params[a_nPos].doubleValue;
                a_nPos++;
            }
            else
            {
                a_graphInfo.XParameterIDs = new int[] { (Int32)a_params[a_nPos].intValue };
                a_nPos++;
                string name = a_params[a_nPos].Value;
                a_nPos++;
                string commName = a_params[a_nPos].Value;
                a_nPos++;
                string commName2 = a_params[a_nPos].Value;
                a_nPos++;
                a_graphInfo.XCommIDs = new[] { name, commName, commName2 };
                a_graphInfo.dataTypeX = (CValueTableGraphInfo.DataType)Enum.Parse(typeof(CValueTableGraphInfo.DataType), a_params[a_nPos].Value, true);
                a_nPos++;
                if (a_params[a_nPos].Value.StartsWith("0x", StringComparison.Ordinal))
                {
                    // The hex prefix marks an array parameter. Its high 16 bits come from this
                    // value and its low bits from the parameter id, giving the base index into the
                    // parameter table. It replaces the conversion factor.
                    a_graphInfo.arrayParameterX = (Int32)a_params[a_nPos].intValue << 16 | a_graphInfo.XParameterIDs[0];
                }
                else
                {
                    a_graphInfo.convertFactorX = a_params[a_nPos].doubleValue;
                }
                a_nPos++;
            }

            //load y axis information
            a_graphInfo.YParameterIDs = new int[] { a_params[a_nPos].intValue };
            a_nPos++;
            {   //scope for local variable names
                string name = a_params[a_nPos].Value;
                a_nPos++;
                string commName = a_params[a_nPos].Value;
                a_nPos++;
                string commName2 = a_params[a_nPos].Value;
                a_nPos++;
                a_graphInfo.YCommIDs = new[] { name, commName, commName2 };
            }
            //should be locale independent as it does not contain "."
            a_graphInfo.dataTypeY = (CValueTableGraphInfo.DataType)Enum.Parse(typeof(CValueTableGraphInfo.DataType), a_params[a_nPos].Value, true);
            a_nPos++;
            if (a_params[a_nPos].Value.StartsWith("0x", StringComparison.Ordinal))
            {
                // Same array index packing as for x. arrayParameterY stays -1 when a factor is
                // given.
                a_graphInfo.arrayParameterY = (Int32)a_params[a_nPos].intValue << 16 | a_graphInfo.YParameterIDs[0];
            }
            else
            {
                a_graphInfo.convertFactorY = a_params[a_nPos].doubleValue;
            }
            a_nPos++;
            a_graphInfo.maxParametersPerReadX = 1;
            a_graphInfo.maxParametersPerReadY = 1;
        }

        /// <summary>
        /// exports the graph data as table to the data set
        /// </summary>
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            CTurboDataTable exportTable = new CTurboDataTable(m_strExportName);
            CExportOptions aExportOptions = new CExportOptions //use csv default export options
            {
                decimalSeparator = TExportDecimalSeparator.DOT,
                hasInvisiblePoints = false,
                hasMoreThanOneGraph = true,
                hasTimeXAxe = false,
                invisiblePoints = TExportInvisiblePoints.SKIP,
                XColumns = TExportXColumns.EACH_GRAPH_HAS_SEPERATE_XCOLUMN
            };
            CExporter exporter = new CExporter();
            var exportGraphs = generateExportGraphs();
            exporter.exportXMLOneTableOneXColumn(exportTable, exportGraphs, aExportOptions, CValueTableHelper.generateRows(exportGraphs, out bool isSameXValueInAllGraphs));

            a_dataSet.addTable(exportTable);
        }

        private IList<IValueTableGraph> generateExportGraphs()
        {
            var result = new List<IValueTableGraph>(graphInfos.Length);
            foreach(var graphInfo in graphInfos)
            {
                var temp = new CExportPointLineGraph(graphInfo.dataCore, graphInfo.graphMetaData, graphInfo.axeBound);
                result.Add(temp);
            }
            return result;
        }

        /// <summary>
        /// retrieves the amount of data transfered in the data set
        /// </summary>
        /// <remarks>
        /// currently not used (returns approx. average size of data sets written by this SIF)
        /// </remarks>
        public override int getReadItemCount()
        {
            // Asking for the item count opens a window. A parameterReaded command received after
            // this is stored, and the next onRead then uses it instead of reading from the device.
            m_readState = ReadState.ReadItemCountRequested;
            m_RWParametersFromOtherSIF.Clear();
            return 100;
        }

        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_dataList, IApplicationInfo a_appInfo, progressDelegate a_ProgressDelegate)
        {
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));

            // In new comm, the read list starts with per-graph entries: point count, and
            // offset/increment for CONST x. They must be applied before createReadGroup builds the
            // chunks.
            if (!m_bIsOldComm && a_dataList.Count > 0)
            {
                int nCurrentPos = 0;
                foreach (var graph in graphInfos)
                {
                    graph.parameterCount = a_dataList[nCurrentPos].intValue;
                    nCurrentPos++;
                    if (graph.xValuesType == CValueTableGraphInfo.XValuesType.CONST)
                    {
                        graph.xValuesOffset = a_dataList[nCurrentPos].doubleValue;
                        nCurrentPos++;
                        graph.xValuesInc = a_dataList[nCurrentPos].doubleValue;
                        nCurrentPos++;
                    }
                }
            }

            if (m_readState == ReadState.NewDataSetFromOtherSIF)
            {
                m_readState = ReadState.Nothing;
                // If the stored data does not fit the current configuration, the code falls
                // through to a normal device read.
                if (setDataFromOtherSIF())
                {
                    a_ProgressDelegate(100, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));
                    return TParameterErrorInfo.NO_ERROR;
                }
            }

            IList<CNotifyReadWriteParameter> rwParameters = createReadGroup();

            int nParameterCount = 0;
            AutoResetEvent completeEvent = new AutoResetEvent(false);

            foreach (var par in rwParameters)
            {
                // Each parameter signals when it is processed. The event is set once all have
                // reported, so WaitOne returns early instead of waiting the full second.
                par.parameterProcessedEvent += (s, e) =>
                {
                    lock (completeEvent)
                    {
                        nParameterCount++;
                        if (nParameterCount == rwParameters.Count)
                            completeEvent.Set();
                    }
                };
            }

            // An empty group is not sent. The panel is set to the empty data set instead.
            if (rwParameters.Count == 0)    //avoid crash due to empty group (workaround for actual read, maybe should be corrected in hmi)
            {
                a_ProgressDelegate(100, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));
                setNewData("");  //we try to set an empty data set
                return TParameterErrorInfo.NO_ERROR;
            }

            //DO READ
            string groupID = Guid.NewGuid().ToString();
            clientConnection.readGroupAsync(groupID, rwParameters.Distinct().Cast<CReadWriteParameter>().ToList());

            byte nProgress = 0;
            RWParameterErrorEnum result = RWParameterErrorEnum.OK;
            while (nProgress < 100 && result == RWParameterErrorEnum.OK)
            {
                if (isCommunicationAborted)
                {
                    clientConnection.clearGroup(groupID);
                    return TParameterErrorInfo.CANCELED;
                }
                // The one-second timeout keeps progress reporting and the cancel check running
                // even when no event arrives.
                completeEvent.WaitOne(1000);
                clientConnection.getAsyncGroupState(groupID, out result, out nProgress);
                a_ProgressDelegate(nProgress, getParametersErrorInfo(rwParameters.Cast<CReadWriteParameter>()),
                        CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));
            }
            clientConnection.clearGroup(groupID);

            //check if there are any errors
            if (rwParameters.Any(p => p.error.hasError))
            {
                return getParametersErrorInfo(rwParameters.Cast<CReadWriteParameter>());
            }

            //set the oldly read contents to the sif (protocoll version specific procedure)
            if (m_bIsOldComm)
                setAllDataFromParameters(rwParameters);
            else
            {
                StringBuilder stringBuilder = new StringBuilder();
                // The chunks are joined in list order, which matches the layout that updateData
                // reads: x blocks then y blocks for each graph.
                foreach (CReadWriteParameter par in rwParameters)
                    stringBuilder.Append(par.data);
                setNewData(stringBuilder.ToString());
            }

            //notify that read is completed and this sif has read data as parameters
            applicationRemoteControl.executeCommand("CLineXYSelfReadSIF.parameterReaded", rwParameters.Cast<CReadWriteParameter>());            

            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// gets the maximum readable size from IApplicationControlManagerBase instance
        /// </summary>
        private void updateMaxTelegramSize()
        {
            var applicationRemoteControl = applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationControlManagerBase;

            var readyToRead = applicationRemoteControl.getCommunicationParamameter("MaxCELReadStructSize");
            if (readyToRead != "")
            {
                m_nCommunicationMaxReadSize = int.Parse(readyToRead);
            }
        }

        /// <summary>
        /// handles the read events from other sifs over the remote control (should be registered to the command name)
        /// </summary>
        /// <param name="a_parameters">inform the sif that the app did read the parameter</param>
        public void parameterReadedCommandHandler(IEnumerable<CReadWriteParameter> a_parameters)
        {
            if (isOnlineModeActive)
            {
                // In online mode, data from other panels is applied at once.
                m_RWParametersFromOtherSIF.Add(a_parameters);
                setDataFromOtherSIF();
            }
            else if (m_readState == ReadState.ReadItemCountRequested)
            {
                m_RWParametersFromOtherSIF.Add(a_parameters);
                m_readState = ReadState.NewDataSetFromOtherSIF;
            }
        }

        /// <summary>
        /// sets sif content to the read data of other sif
        /// </summary>
        private bool setDataFromOtherSIF()
        {
            try
            {
                if (m_bIsOldComm)   //old communication protocol => hex string replaces it
                {
                    foreach (IEnumerable<CReadWriteParameter> curParameters in m_RWParametersFromOtherSIF)
                    {
                        if (setAllDataFromParameters(curParameters))
                            return true;
                    }
                }
                else    //new communication protocol => read group established 
                {
                    IList<CNotifyReadWriteParameter> rwParameters = createReadGroup();
                    foreach (IEnumerable<CReadWriteParameter> curParameters in m_RWParametersFromOtherSIF)
                    {
                        // Duplicate ids in one result set are ignored; the first occurrence is
                        // kept.
                        Dictionary<string, CReadWriteParameter> parameterDict = new Dictionary<string, CReadWriteParameter>();
                        foreach (CReadWriteParameter rwParameter in curParameters)
                        {
                            if (!parameterDict.ContainsKey(rwParameter.id))
                                parameterDict.Add(rwParameter.id, rwParameter);
                        }

                        StringBuilder hexString = new StringBuilder();
                        bool hasAllParameters = true;
                        foreach (CReadWriteParameter par in rwParameters)
                        {
                            // A result set that lacks any needed id is skipped, and the next
                            // stored set is tried.
                            if (!parameterDict.ContainsKey(par.id))
                            {
                                hasAllParameters = false;
                                break;
                            }
                            hexString.Append(parameterDict[par.id].data);
                        }

                        if (hasAllParameters && setNewData(hexString.ToString()))
                            return true;
                    }
                }
                return false;
            }
            finally
            {
                // Stored results are always discarded after one attempt, whether it succeeded or
                // not.
                m_RWParametersFromOtherSIF.Clear();
            }
        }

        public override void readFromFile(CTroFile a_file)
        {
            resetAxes();
            var troTable = a_file.dataSet.getTable(m_strExportName);
            // Without a table of its own in the file, points are rebuilt from the parameters. In
            // new comm this happens only when every graph maps to array parameters.
            if (troTable == null)
            {
                if (m_bIsOldComm)
                {
                    loadFromReplaceParameters(a_file);
                }
                else
                {
                    bool hasAllArrays = areAllArrayParameters();
                    if (hasAllArrays)
                    {
                        loadFromArrayParameters();
                    }
                }
            }
            else
            {
                loadFromOwnTable(troTable);
            }
            if(m_bAutoZoomXAxe)
            {
                lineGUI?.zoomXAxeToContent();
            }
            isModified = false;
        }

        private void loadFromReplaceParameters(CTroFile a_file)
        {
            foreach (var graphInfo in graphInfos)
            {
                graphInfo.dataCore.graphPoints.Clear();
                for (int i = 0; i < graphInfo.XParameterIDs.Count; i++)
                {
                    // Commas are replaced by dots so values written with either decimal separator
                    // parse invariantly. A value that fails to parse gives an invisible point at
                    // 0.
                    var xParameter = a_file.parameterData.getByTroItem(graphInfo.XParameterIDs[i].ToString()).Value.Replace(',', '.');
                    var yParameter = a_file.parameterData.getByTroItem(graphInfo.YParameterIDs[i].ToString()).Value.Replace(',', '.');
                    double x = 0.0;
                    double y = 0.0;
                    bool visible = true;
                    visible &= double.TryParse(xParameter, NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                    visible &= double.TryParse(yParameter, NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                    var graphPoint = new TGraphPoint { x = x * graphInfo.convertFactorX, y = y * graphInfo.convertFactorY, isVisible = visible };
                    graphInfo.dataCore.graphPoints.Add(graphPoint);
                }
                graphInfo.dataCore.dataUpdated();
            }
            isModified = false;
        }

        private void loadFromOwnTable(CTurboDataTable dataTable)
        {
            clearAllData();
            int graphInfoIndex = 0;
            foreach (var graphInfo in graphInfos)
            {
                for (int j = 0; j < dataTable.rowCount; j++)
                {
                    // Each graph owns two adjacent columns, Xn and Yn, in the order the graphs
                    // appear. This matches writeTableToFile.
                    string x = dataTable.getItem(graphInfoIndex * 2, j);
                    string y = dataTable.getItem(graphInfoIndex * 2 + 1, j);
                    // Rows where either cell is empty are skipped, because a shorter graph leaves
                    // blank cells in the shared rows.
                    if (!string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(y))
                    {
                        var graphPoint = new TGraphPoint { isVisible = true, x = double.Parse(x, System.Globalization.CultureInfo.InvariantCulture), y = double.Parse(y, System.Globalization.CultureInfo.InvariantCulture) };
                        graphInfo.dataCore.graphPoints.Add(graphPoint);
                        if (graphInfo.arrayParameterX != -1)
                        {
                            // The point is also written back to the array parameter at base +
                            // point index, so the parameters stay in sync with the loaded table.
                            IBaseParameter parameter = applicationInfo.getDatabase().currentParameterTable.parameters[graphInfo.arrayParameterX + graphInfo.dataCore.graphPoints.Count - 1];
                            parameter.setProcessed((graphPoint.x).ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                        if (graphInfo.arrayParameterY != -1)
                        {
                            IBaseParameter parameter = applicationInfo.getDatabase().currentParameterTable.parameters[graphInfo.arrayParameterY + graphInfo.dataCore.graphPoints.Count - 1];
                            parameter.setProcessed((graphPoint.y).ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
                graphInfoIndex++;
                graphInfo.dataCore.dataUpdated();
            }
        }

        private void loadFromArrayParameters()
        {
            clearGraphs();
            foreach (var graphInfo in graphInfos)
            {
                graphInfo.dataCore.graphPoints.Clear();
                for (int i = 0; i < graphInfo.parameterCount; i++)
                {
                    double x;
                    if (graphInfo.xValuesType == CValueTableGraphInfo.XValuesType.CONST)
                    {
                        x = graphInfo.xValuesOffset + i * graphInfo.xValuesInc;
                    }
                    else
                    {
                        IBaseParameter XParameter = applicationInfo.getDatabase().currentParameterTable.parameters[graphInfo.arrayParameterX + i];
                        x = double.Parse(XParameter.getProcessed().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    IBaseParameter YParameter = applicationInfo.getDatabase().currentParameterTable.parameters[graphInfo.arrayParameterY + i];
                    double y = double.Parse(YParameter.getProcessed().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);

                    var graphPoint = new TGraphPoint { isVisible = true, x = x, y = y };
                    graphInfo.dataCore.graphPoints.Add(graphPoint);
                }
                graphInfo.dataCore.dataUpdated();
            }
        }

        private void clearParameters()
        {
            foreach (var graphInfo in graphInfos)
            {
                if (graphInfo.arrayParameterX != -1)
                {
                    for (int i = 0; i < graphInfo.parameterCount; i++)
                    {
                        IBaseParameter XParameter = applicationInfo.getDatabase().currentParameterTable.parameters[graphInfo.arrayParameterX + i];
                        XParameter.loadDefault();
                    }
                }

                if (graphInfo.arrayParameterY != -1)
                {
                    for (int i = 0; i < graphInfo.parameterCount; i++)
                    {
                        IBaseParameter YParameter = applicationInfo.getDatabase().currentParameterTable.parameters[graphInfo.arrayParameterY + i];
                        YParameter.loadDefault();
                    }
                }
            }
        }
        
        /// <summary>
        /// removes all data from the sif
        /// </summary>
        protected override void clearAllData()
        {
            clearGraphs();
            clearParameters();
            m_RWParametersFromOtherSIF.Clear();
            m_strRawData = "";
        }
        /// <summary>
        /// updates the sif content and pushes the data to the sif client(does not do actual client read!!!)
        /// </summary>
        protected override void onUpdateToSIF(IList<ITreeItem> a_dataList, IApplicationInfo a_appInfo)
        {
            this.invokeObject.invoke(new Action(() =>
            {
                int nCurPos = 0;
                foreach (CPointLineGraphInfo graphInfo in graphInfos)
                {
                    graphInfo.graphMetaData.graphName = a_dataList[nCurPos].Value.Replace('¶', ' ');
                    nCurPos++;
                    graphInfo.graphMetaData.graphShortName = a_dataList[nCurPos].Value;
                    nCurPos++;
                    if (!m_bIsOldComm)
                    {
                        graphInfo.graphMetaData.isVisible = a_dataList[nCurPos].Value.ToLowerInvariant() != "invisible";
                        // The point count is read from the same entry as the visibility text.
                        // Setting it to 0 clears all data, and any change restarts the online
                        // thread's configuration.
                        if (graphInfo.parameterCount != a_dataList[nCurPos].intValue)
                        {
                            if (a_dataList[nCurPos].intValue == 0)
                            {
                                clearAllData();
                            }
                            graphInfo.parameterCount = a_dataList[nCurPos].intValue;
                            if (m_OnlineThread != null)
                            {
                                m_OnlineThread.setConfigChanged();
                            }
                        }
                        nCurPos++;
                        if (graphInfo.xValuesType == CValueTableGraphInfo.XValuesType.CONST)
                        {
                            // Changing the offset or increment makes the existing x values wrong,
                            // so all data is cleared.
                            if (graphInfo.xValuesOffset != a_dataList[nCurPos].doubleValue)
                            {
                                graphInfo.xValuesOffset = a_dataList[nCurPos].doubleValue;
                                clearAllData();
                            }
                            nCurPos++;
                            if (graphInfo.xValuesInc != a_dataList[nCurPos].doubleValue)
                            {
                                graphInfo.xValuesInc = a_dataList[nCurPos].doubleValue;
                                clearAllData();
                            }
                            nCurPos++;
                        }
                        else
                        {
                            getMaxParametersAndByteOrder(a_dataList, a_appInfo, ref nCurPos, out int nMaxParametersPerRead, out CValueTableGraphInfo.ByteOrder byteOrder);
                            graphInfo.byteOrderX = byteOrder;
                            graphInfo.maxParametersPerReadX = nMaxParametersPerRead;
                        }
                        getMaxParametersAndByteOrder(a_dataList, a_appInfo, ref nCurPos, out int maxParametersPerReadY, out CValueTableGraphInfo.ByteOrder byteOrderY);
                        graphInfo.byteOrderY = byteOrderY;
                        graphInfo.maxParametersPerReadY = maxParametersPerReadY;
                    }
                }

                gui?.updateValueTable();
                // Shade marks follow all graph entries and use the position left after them.
                updateShadeMarks(a_dataList, ref nCurPos);
            }));
        }

        public override void verifyOnlineMode()
        {
            // The online thread runs only while online mode is active and the GUI is visible.
            // Stopping waits for the thread to end before the reference is dropped.
            bool shouldRun = isOnlineModeActive && gui != null && gui.isVisible;
            if (shouldRun)
            {
                if (m_OnlineThread == null)
                {
                    updateMaxTelegramSize();
                    m_OnlineThread = new CLineSelfReadOnlineThread(this.clientConnection, this, this.invokeObject);
                    m_OnlineThread.startThread();
                    isModified = true;
                }
            }
            else
            {
                if (m_OnlineThread != null)
                {
                    m_OnlineThread.stopThread();
                    m_OnlineThread.waitForTerminate(true);
                    m_OnlineThread = null;
                }
            }
        }

        public override void writeToFile(IXRIRIO.TroFileManager.CTroFile a_file)
        {
            if (m_bIsOldComm)
            {
                writeReplaceParametersToFile(a_file);
            }
            else
            {
                // When every graph maps to array parameters, the values are held in the parameters
                // themselves, so no table is written.
                bool hasAllArrays = areAllArrayParameters();
                if(!hasAllArrays)
                {
                    writeTableToFile(a_file);
                }
            }
            isModified = false;
        }

        private void writeReplaceParametersToFile(CTroFile a_file)
        {
            foreach (var graphInfo in graphInfos)
            {
                for (int i = 0; i < graphInfo.XParameterIDs.Count; i++)
                {
                    int visibleID = 1;
                    // Points missing from the list are written as 0 with visibility id 1. Present
                    // points get id 2 when visible.
                    if (graphInfo.dataCore.graphPoints.Count <= i)
                    {
                        a_file.parameterData.add(new CTroParameter(graphInfo.XParameterIDs[i].ToString(), (0.0).ToString(System.Globalization.CultureInfo.InvariantCulture), graphInfo.XCommIDs[i].ToString(), visibleID));
                        a_file.parameterData.add(new CTroParameter(graphInfo.YParameterIDs[i].ToString(), (0.0).ToString(System.Globalization.CultureInfo.InvariantCulture), graphInfo.YCommIDs[i].ToString(), visibleID));
                    }
                    else
                    {
                        if (graphInfo.dataCore.graphPoints[i].isVisible)
                        {
                            visibleID = 2;
                        }
                        // Dividing by the factor reverses the scaling applied on load, so the file
                        // holds raw device values.
                        a_file.parameterData.add(new CTroParameter(graphInfo.XParameterIDs[i].ToString(), (graphInfo.dataCore.graphPoints[i].x / graphInfo.convertFactorX).ToString(System.Globalization.CultureInfo.InvariantCulture), graphInfo.XCommIDs[i].ToString(), visibleID));
                        a_file.parameterData.add(new CTroParameter(graphInfo.YParameterIDs[i].ToString(), (graphInfo.dataCore.graphPoints[i].y / graphInfo.convertFactorY).ToString(System.Globalization.CultureInfo.InvariantCulture), graphInfo.YCommIDs[i].ToString(), visibleID));
                    }
                }
            }
        }

        private void writeTableToFile(CTroFile a_file)
        {
            var table = new CTurboDataTable(m_strExportName);
            foreach(var graphInfo in graphInfos)
            {
                var graphColumnStart = table.columnCount;
                string columnNameX = "X" + (graphColumnStart / 2).ToString();
                string columnNameY = "Y" + (graphColumnStart / 2).ToString();
                table.addColumn(columnNameX); 
                table.addColumn(columnNameY);
                for(int i = 0; i < graphInfo.dataCore.graphPoints.Count; i++)
                {
                    // Rows are added only as needed, so the table grows to the largest graph.
                    // Cells of shorter or invisible points stay empty.
                    if(table.rowCount <= i)
                    { //prevent error in CTurboDataTable
                        table.addRow();
                    }
                    if(graphInfo.dataCore.graphPoints[i].isVisible)
                    {
                        // The "r" format round-trips the double, so reading the table back
                        // restores the same values.
                        table.setItem(graphColumnStart, i, graphInfo.dataCore.graphPoints[i].x.ToString("r", CultureInfo.InvariantCulture));
                        table.setItem(graphColumnStart + 1, i, graphInfo.dataCore.graphPoints[i].y.ToString("r", CultureInfo.InvariantCulture));
                    }
                }
            }
            a_file.dataSet.addTable(table);
        }

        private bool areAllArrayParameters()
        {
            return graphInfos.All(g => (g.xValuesType == CValueTableGraphInfo.XValuesType.CONST || g.arrayParameterX != -1) && g.arrayParameterY != -1);
        }

        private static void getMaxParametersAndByteOrder(IList<ITreeItem> a_dataList, IApplicationInfo a_appInfo, ref int a_nOffset, out int a_nMaxRead, out CValueTableGraphInfo.ByteOrder a_byteOrder)
        {
            var applicationRemoteControl = a_appInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationControlManagerBase;

            var curCommParameter = a_dataList[a_nOffset].Value;
            a_nOffset++;
            a_nMaxRead = 1;
            // The max read count is either a number or a communication parameter name. When the
            // name gives no result, it stays 0 and createReadGroup throws.
            if (!int.TryParse(curCommParameter, out a_nMaxRead))
            {
                curCommParameter = applicationRemoteControl.getCommunicationParamameter(curCommParameter);
                if (!string.IsNullOrEmpty(curCommParameter))
                {
                    a_nMaxRead = int.Parse(curCommParameter);
                }
            }
            var byteOrderString = a_dataList[a_nOffset].Value;
            a_nOffset++;
            // Any byte order text other than intel or motorola is looked up as a communication
            // parameter. Anything unresolved falls back to Intel.
            if (byteOrderString.ToLowerInvariant() != "intel" && byteOrderString.ToLowerInvariant() != "motorola")
            {
                byteOrderString = applicationRemoteControl.getCommunicationParamameter(byteOrderString) ?? "";
            }
            a_byteOrder = CValueTableGraphInfo.ByteOrder.Intel;
            if (byteOrderString.ToLowerInvariant() == "motorola")
            { 
                a_byteOrder = CValueTableGraphInfo.ByteOrder.Motorola;
            }
        }

        private bool setAllDataFromParameters(IEnumerable<CReadWriteParameter> a_rwParameters)
        {
            return (bool)invokeObject.invoke(new Func<bool>(() =>
            {
                // Parameters are keyed by id. Any id in the list that is still duplicated after
                // Distinct makes ToDictionary throw.
                var idToParameter = a_rwParameters.Distinct().ToDictionary(rwp => rwp.id);
                foreach (var graphInfo in graphInfos)
                {
                    //take all read parameters and convert to TGraphPoint
                    TGraphPoint[] graphPoints = new TGraphPoint[graphInfo.parameterCount];
                    for (int i = 0; i < graphPoints.Length; i++)
                    {
                        graphPoints[i].isVisible = true;
                        if (graphInfo.xValuesType == CValueTableGraphInfo.XValuesType.CONST)
                        {
                            graphPoints[i].x = graphInfo.xValuesOffset + i * graphInfo.xValuesInc;
                        }
                        else
                        {
                            // A missing id fails the whole set without changing any graph, except
                            // graphs already updated earlier in this loop.
                            if (!idToParameter.ContainsKey(graphInfo.XCommIDs[i]))
                            {
                                return false;
                            }
                            // A read error or unparsable data keeps the point but hides it.
                            graphPoints[i].isVisible &= !idToParameter[graphInfo.XCommIDs[i]].error.hasError;
                            double xContent;
                            graphPoints[i].isVisible &= double.TryParse(idToParameter[graphInfo.XCommIDs[i]].data, NumberStyles.Float, CultureInfo.InvariantCulture, out xContent);
                            graphPoints[i].x = xContent * graphInfo.convertFactorX;
                        }
                        if (!idToParameter.ContainsKey(graphInfo.YCommIDs[i]))
                        {
                            return false;
                        }
                        graphPoints[i].isVisible &= !idToParameter[graphInfo.YCommIDs[i]].error.hasError;
                        double yContent;
                        graphPoints[i].isVisible &= double.TryParse(idToParameter[graphInfo.YCommIDs[i]].data, NumberStyles.Float, CultureInfo.InvariantCulture, out yContent);
                        graphPoints[i].y = yContent * graphInfo.convertFactorY;
                    }
                    // Points are built completely before the old ones are cleared, so the graph is
                    // never left half-filled.
                    isModified = true;
                    //clear old data 
                    graphInfo.dataCore.graphPoints.Clear();

                    foreach (var gp in graphPoints)
                        graphInfo.dataCore.graphPoints.Add(gp);

                    graphInfo.dataCore.dataUpdated();
                }
                if(m_bAutoZoomXAxe)
                {
                    lineGUI?.zoomXAxeToContent();
                }
                return true;
            }));
        }
        private void updateData()
        {
            var invoker = new PureBaseTools.MethodInvoker(() =>
            {
                if (string.IsNullOrEmpty(m_strRawData))
                    return;

                // The string is checked again because the point counts may have changed since it
                // was stored. On a mismatch it is dropped rather than risk Substring reading past
                // its end.
                if (!checkStringLength(m_strRawData))
                {
                    m_strRawData = "";
                    return;
                }

                isModified = true;
                int nOffset = 0;
                foreach (var graphInfo in graphInfos)
                {
                    //convert m_strRawData to values convert to x and y coordinates
                    TGraphPoint[] graphPoints = new TGraphPoint[graphInfo.parameterCount];
                    for (int i = 0; i < graphPoints.Length; i++)
                    {
                        graphPoints[i].isVisible = true;
                        if (graphInfo.xValuesType == CValueTableGraphInfo.XValuesType.CONST)
                        {
                            graphPoints[i].x = graphInfo.xValuesOffset + i * graphInfo.xValuesInc;
                        }
                        else
                        {
                            // x and y values lie in the raw hex string as whole blocks, graph by
                            // graph: all x values of a graph, then all y values. nOffset must
                            // advance in exactly that order, or the values are read out of place.
                            string xSubString = m_strRawData.Substring(nOffset, getDataTypeSize(graphInfo.dataTypeX) * 2);
                            if (graphInfo.arrayParameterX != -1)
                            {
                                double xResult = getRawDouble(xSubString, graphInfo.dataTypeX, graphInfo.byteOrderX);

                                IBaseParameter XParameter = applicationInfo.getDatabase().currentParameterTable.parameters[graphInfo.arrayParameterX + i];
                                XParameter.doubleValue = xResult;
                                XParameter.parameterSource = TParameterDataSource.device;
                                // The point shows the processed parameter value, so the
                                // parameter's own conversion applies instead of convertFactorX.
                                graphPoints[i].x = double.Parse(XParameter.getProcessed().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                graphPoints[i].x = getValueWithTypeConversion(xSubString, graphInfo.dataTypeX, graphInfo.convertFactorX, graphInfo.byteOrderX);
                            }
                            nOffset += getDataTypeSize(graphInfo.dataTypeX) * 2;
                        }
                    }

                    for (int i = 0; i < graphPoints.Length; i++)
                    {
                        string ySubString = m_strRawData.Substring(nOffset, getDataTypeSize(graphInfo.dataTypeY) * 2);
                        if (graphInfo.arrayParameterY != -1)
                        {
                            double yResult = getRawDouble(ySubString, graphInfo.dataTypeY, graphInfo.byteOrderY);

                            IBaseParameter YParameter = applicationInfo.getDatabase().currentParameterTable.parameters[graphInfo.arrayParameterY + i];
                            YParameter.doubleValue = yResult;
                            YParameter.parameterSource = TParameterDataSource.device;
                            graphPoints[i].y = double.Parse(YParameter.getProcessed().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            graphPoints[i].y = getValueWithTypeConversion(ySubString, graphInfo.dataTypeY, graphInfo.convertFactorY, graphInfo.byteOrderY);
                        }
                        nOffset += getDataTypeSize(graphInfo.dataTypeY) * 2;
                    }

                    //clear old data 
                    graphInfo.dataCore.graphPoints.Clear();

                    foreach (var graphPoint in graphPoints)
                        graphInfo.dataCore.graphPoints.Add(graphPoint);

                    graphInfo.dataCore.dataUpdated();
                }
                if (m_bAutoZoomXAxe)
                {
                    lineGUI?.zoomXAxeToContent();
                }
            });
            this.invokeObject.invoke(invoker);
        }

        private int getDataTypeSize(CValueTableGraphInfo.DataType a_dataType)
        {
            switch (a_dataType)
            {
                case CValueTableGraphInfo.DataType.BYTE:
                    return 1;

                case CValueTableGraphInfo.DataType.INT16:
                case CValueTableGraphInfo.DataType.WORD:
                    return 2;

                case CValueTableGraphInfo.DataType.INT32:
                case CValueTableGraphInfo.DataType.DWORD:
                case CValueTableGraphInfo.DataType.FLOAT32:
                    return 4;

                default:
                    throw new ArgumentException();
            }
        }

        private double getRawDouble(string a_strHexString, CValueTableGraphInfo.DataType a_dataType, CValueTableGraphInfo.ByteOrder a_byteOrder)
        {

            // Each pair of hex characters becomes one byte. Example: "01F4" gives {0x01, 0xF4},
            // which is 500 as a Motorola WORD.
            byte[] data = new byte[a_strHexString.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(a_strHexString.Substring(i * 2, 2), 16);
            }
            // This relies on the ByteOrder enum order: Intel maps to 0 for little-endian hosts and
            // Motorola to 1. Bytes are reversed only when the device order differs from the host
            // order.
            var system = (CValueTableGraphInfo.ByteOrder)(BitConverter.IsLittleEndian ? 0 : 1);
            if (a_byteOrder != system)
            {
                Array.Reverse(data);
            }

            switch (a_dataType)
            {
                case CValueTableGraphInfo.DataType.BYTE:
                    return (double)data[0];
                case CValueTableGraphInfo.DataType.WORD:
                    return (double)BitConverter.ToUInt16(data, 0);
                case CValueTableGraphInfo.DataType.INT16:
                    return (double)BitConverter.ToInt16(data, 0);
                case CValueTableGraphInfo.DataType.INT32:
                    return (double)BitConverter.ToInt32(data, 0);
                case CValueTableGraphInfo.DataType.DWORD:
                    return (double)BitConverter.ToUInt32(data, 0);
                case CValueTableGraphInfo.DataType.FLOAT32:
                    return (double)BitConverter.ToSingle(data, 0);
                default:
                    throw new ArgumentException();
            }
        }

        private double getValueWithTypeConversion(string a_strHexString, CValueTableGraphInfo.DataType a_dataType, double a_fConversionFactor, CValueTableGraphInfo.ByteOrder a_byteOrder)
        {
            double value = getRawDouble(a_strHexString, a_dataType, a_byteOrder);
            return value * a_fConversionFactor;
        }

        /// <summary>
        /// create group of parameters that shall be read in a read group
        /// </summary>
        /// <remarks>it is attempted to find the join of parameters which yields to less reads, i.e. each parameter is in the list once at most</remarks>
        /// <returns>list of parameters ready for sequenced read</returns>
        internal IList<CNotifyReadWriteParameter> createReadGroup()
        {
            List<CNotifyReadWriteParameter> rwParameters = new List<CNotifyReadWriteParameter>();
            if (m_bIsOldComm) // old comm, only read parameter IDs once
            {
                var commIDs = new HashSet<string>();
                foreach (var graphInfo in graphInfos)
                {
                    foreach (string commID in graphInfo.XCommIDs.Concat(graphInfo.YCommIDs))
                    {
                        if (!commIDs.Contains(commID))
                        {
                            rwParameters.Add(new CNotifyReadWriteParameter { id = commID });
                            commIDs.Add(commID);
                        }
                    }
                }
            }
            else    //crucial optimization step for communication param generation (supports large communication parameter packages)
            {
                updateMaxTelegramSize();

                foreach (var graphInfo in graphInfos)
                {
                    if (graphInfo.xValuesType == CValueTableGraphInfo.XValuesType.COMM)
                    {
                        for (int j = 0; j < graphInfo.parameterCount;)
                        {
                            // A value of 0 or less here would stop the loop from advancing, so it
                            // is rejected instead.
                            int nCount = graphInfo.maxParametersPerReadX;
                            if (nCount <= 0)
                            {
                                throw new InvalidOperationException(title + ":maxParametersPerReadX is :" + nCount);
                            }
                            // The chunk is capped by the telegram size in bytes divided by the
                            // element size. Example: 32 bytes of FLOAT32 (4 bytes) allows at most
                            // 8 values per read, even if maxParametersPerReadX is larger.
                            nCount = Math.Min(nCount, m_nCommunicationMaxReadSize / getDataTypeSize(graphInfo.dataTypeX));
                            if (nCount > (graphInfo.parameterCount - j))
                            {
                                nCount = graphInfo.parameterCount - j;
                            }

                            var newPar = new CNotifyReadWriteParameter { id = createReadString(graphInfo.XCommIDs[0], graphInfo.XCommIDs[1], graphInfo.XCommIDs[2], j, nCount, graphInfo.XParameterIDs[0]) };
                            // A request id that is already present is added again as the same
                            // object instead of as a new one. The list then keeps one entry per
                            // chunk, in order, so onRead can join the data by position, while
                            // Distinct() still sends each id only once.
                            int sameParIndex = rwParameters.FindIndex(rwP => rwP.id == newPar.id);
                            if (sameParIndex >= 0)
                                rwParameters.Add(rwParameters[sameParIndex]);
                            else
                                rwParameters.Add(newPar);

                            // The loop advances by the chunk size just used. Because nCount is at
                            // least 1 after the check above, the loop always terminates.
                            j += nCount;
                        }
                    }

                    for (int j = 0; j < graphInfo.parameterCount;)
                    {
                        int nCount = graphInfo.maxParametersPerReadY;
                        if (nCount <= 0)
                            throw new InvalidOperationException(title + ":maxParametersPerReadY is :" + nCount);
                        nCount = Math.Min(nCount, m_nCommunicationMaxReadSize / getDataTypeSize(graphInfo.dataTypeY));
                        if (nCount > (graphInfo.parameterCount - j))
                            nCount = graphInfo.parameterCount - j;

                        var newPar = new CNotifyReadWriteParameter { id = createReadString(graphInfo.YCommIDs[0], graphInfo.YCommIDs[1], graphInfo.YCommIDs[2], j, nCount, graphInfo.YParameterIDs[0]) };
                        int sameParIndex = rwParameters.FindIndex(rwP => rwP.id == newPar.id);
                        if (sameParIndex >= 0)
                            rwParameters.Add(rwParameters[sameParIndex]);
                        else
                            rwParameters.Add(newPar);

                        j += nCount;
                    }
                }
            }
            return rwParameters;
        }

        /// <summary>
        /// Builds a read id that first writes the start and end index, then reads the range.
        /// Example: start parameter index 100, position 16, count 8 gives
        /// "$[Write:S=116]$$[Write:E=123]$P", where S, E and P are the three comm names passed in.
        /// </summary>
        private string createReadString(string a_strStartParameter, string a_strEndParameter, string a_strParameter, int a_nStartPos, int a_nParametersToRead, int a_nStartParameterIndex)
        {
            return "$[Write:" + a_strStartParameter + "=" + (a_nStartPos + a_nStartParameterIndex) + "]$" +
                    "$[Write:" + a_strEndParameter + "=" + (a_nStartPos + a_nStartParameterIndex + a_nParametersToRead - 1) + "]$" +
                        a_strParameter;
        }

        #region IParentSifForOnlineThread Members

        /// <summary>
        /// whether the startup of the sif is complete (always true for this sif)
        /// </summary>
        public bool isSifStartupComplete
            => true;

        /// <summary>
        /// Hands over the read data (data is already incorporated in the client communication).
        /// This method is registered with the ControlManager of the kernel 
        /// to be invoked if the read finished of a parameter that is registered as deviceData of the control manager.
        /// </summary>
        public void onlineParameterReaded(IEnumerable<CReadWriteParameter> a_parameters)
        {
            applicationRemoteControl.executeCommand("CLineXYSelfReadSIF.parameterReaded", a_parameters);
        }

        #endregion IParentSifForOnlineThread
        /// <summary>
        /// sets the string for next sif update (the actual update is done in the OnlineThread
        /// so we do not invoke the operation in a Windows.Form context)
        /// </summary>
        /// <param name="a_strNewData">string with which to update the sif (is used if the builded string is empty</param>
        public bool setNewData(string a_strNewData)
        {
            lock (this)
            {
                // The same data is taken as success without redrawing. Data of the wrong length is
                // refused and the current data is kept.
                if (m_strRawData == a_strNewData)
                {
                    return true;
                }
                if (!checkStringLength(a_strNewData))
                {
                    return false;
                }
                m_strRawData = a_strNewData;
                updateData();
                return true;
            }
        }

        /// <summary>
        /// checks rown data length (should be called while having lock on lock(this)
        /// </summary>
        private bool checkStringLength(string a_strNewData)
        {
            // An empty string always passes. It stands for "no data", and updateData ignores it.
            if (a_strNewData == "")
                return true;

            int nMaxDataSize = 0;
            foreach (var graphInfo in graphInfos)
            {
                if (graphInfo.xValuesType == CValueTableGraphInfo.XValuesType.COMM)
                {
                    nMaxDataSize += graphInfo.parameterCount * getDataTypeSize(graphInfo.dataTypeX) * 2;
                }
                nMaxDataSize += graphInfo.parameterCount * getDataTypeSize(graphInfo.dataTypeY) * 2;
            }
            // The string must match the exact total of all graphs: two hex characters per byte, x
            // counted only for COMM graphs. Example: 10 points with a WORD y and no COMM x require
            // 10*2*2 = 40 characters.
            if (a_strNewData.Length != nMaxDataSize)
            {
                return false;
            }
            return true;
        }
    }
}
