/*
 * Loads dynamic test reports and their value-course diagrams from a device, keeps them in memory,
 * and exports them to and imports them from a data set. onCreateDataCore consumes a fixed-order
 * parameter list that defines the descriptors, command IDs, offsets and diagram-view layout.
 * onRead then fetches configuration, flag bits, every report, the diagram links, the courses and
 * the sampling rates in that order. In online mode, requestReadReport and requestWriteProtection
 * queue CReadWriteParameter requests and raise an update. updateReportDiagramData and
 * updateWriteProtection then consume the answers, so the queue order is a contract between the two
 * sides. Most state changes are marshalled through invokeObject.invoke.
 */
namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    using IXRIRIO.BaseInterfacesAndTypes;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.PureBaseTools;
    using IXRIRIO.StandardTrovisCommonSIF;
    using IXRIRIO.SSGUIF;
    using IXRIRIO.StandardTrovisCommonTools3;
    using IXRIRIO.TurboDataSet;
    using IXRIRIO.TroFileManager;
    using IXRIRIO.TV4Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Base for report SIFs; a derived class supplies createReportInternal, which must fill
    /// m_reports and m_configData from the descriptors parsed in onCreateDataCore.
    /// </summary>
    public abstract class CReportSif : CBaseSIFDataCore, IReportOverview
    {
        /// <summary>
        /// Receives the reports and the active-report index list in updateData and is exposed to
        /// the report view through ReportViewLinkResolver.
        /// </summary>
        private CReportLinkResolver m_reportViewLinkResolver = new CReportLinkResolver();

        /// <summary>
        /// Selects how multi-byte values in device answers are decoded; every extraction call
        /// passes true for Intel and false for Motorola.
        /// </summary>
        public enum ByteOrder
        {
            Intel,
            Motorola
        }

        /// <summary>
        /// Column positions in the "_DIAGRAM" export table; writeToDataSet adds RelatedReport,
        /// Course, SamplingRate and ParameterID in exactly this order, so indices 0 to 3 match the
        /// header, and values start at column 4.
        /// </summary>
        private const int TABLE_DIAGRAM_COL_REPORT_INDEX = 0;
        private const int TABLE_DIAGRAM_COL_COURSE_INDEX = 1;
        private const int TABLE_DIAGRAM_COL_SAMPLING_RATE_INDEX = 2;
        private const int TABLE_DIAGRAM_COL_PARAMETER_ID_INDEX = 3;
        private const int TABLE_DIAGRAM_COL_VALUE_START_INDEX = 4;
        /// <summary>
        /// Sentinel course value; isDiagramViewValueValid treats any value equal to it as a gap in
        /// the diagram.
        /// </summary>
        public const int GRAF_INVALID_VALUE = 0x7FFF;
        /// <summary>
        /// First device index of the sampling-rate block; one entry per diagram is read from here
        /// upwards.
        /// </summary>
        private const int DIAGRAM_SAMPLING_RATE_OFFSET = 0xF000;
        /// <summary>
        /// Used as a stride: it is the start index of the related-report block, the distance
        /// between the three flag blocks in onRead, and the ID offset of the write-protection
        /// parameters.
        /// </summary>
        private const int DIAGRAM_RELATED_REPORT_OFFSET = 0x100;
        /// <summary>
        /// Progress weight of one course read; reading a full course counts as 20 simple reads in
        /// both getReadItemCount and onRead.
        /// </summary>
        private const int COURSE_PROGRESS_FACTOR = 20;
        protected string m_strExportName;

        /// <summary>
        /// Difference between the device's absolute report numbers and the positions in m_reports;
        /// it is subtracted by calculateRelativeReportIndex.
        /// </summary>
        private int m_nReportDiagramOffset;
        protected ObservableCollection<CReportData> m_reports;
        protected CConfigData m_configData;

        /// <summary>
        /// Sum of the byte sizes of all report descriptors, built up in onCreateDataCore.
        /// </summary>
        private int m_nReportSize;

        /// <summary>
        /// Report indices shown in the diagram view. The three active-report arrays are allocated
        /// with the same length in onCreateDataCore, and the dash and point-style arrays keep the
        /// same positions as the index array.
        /// </summary>
        private int[] m_activeReportIndexArray;
        private int[] m_activeReportDashStyleArray;
        private int[] m_activeReportDrawPointStyleArray;

        private int m_nCurrentReportIndex;

        /// <summary>
        /// Descriptors for one report record; updateData toggles their enabled flag from the
        /// "Visible" entries.
        /// </summary>
        private CDataDescriptor[] m_reportDataDescriptors;

        // Definitions for the Statuslist view
        private bool m_bLastActiveReport; 	// new report has been acquired if set to true
        private int m_nLastActiveReport;		// last reacquired report

        private string m_strReportViewConfigFileName;

        private CMultiGraphicDiagramDataModel m_reportViewDataModel;

        /// <summary>
        /// One entry per diagram; position n answers to device index n in the related-report and
        /// sampling-rate blocks and to n times m_nCommunicationDiagramOffset in the course blocks.
        /// </summary>
        private CDiagramData[] m_diagrams;
        private int m_nCourseCount;
        private int m_nCourseSize;

        private string m_strWriteIndexCommandID;
        private string m_strReadReportFlagsCommandID;
        private string m_strReadReportValuesCommandID;

        private string m_strWriteFirstIndexCommandID;
        private string m_strWriteLastIndexCommandID;
        private string m_strConfigReadValuesCommandID;
        private string m_strDiagramReadValuesCommandID;
        private int m_nCommunicationDiagramCourseStartID;
        /// <summary>
        /// Device index stride between the courses of a diagram; the reference-ID block of course c
        /// starts 16 below the end of course c's stride.
        /// </summary>
        private int m_nCommunicationDiagramCourseOffset;
        private int m_nCommunicationDiagramOffset;
        private int m_nCommunicationConfigOffset;
        private int m_nCommunicationFlagsStartID;
        private int m_nDiagramParameterIDOffset;

        private ITreeItem m_parameterReportWriteProtectionSetID;
        private ITreeItem m_parameterReportWriteProtectionResetID;

        /// <summary>
        /// Largest number of values per device read; it starts at 1 and is replaced in
        /// onUpdateToSIF. A value of 0 or less makes requestReadReport throw.
        /// </summary>
        private int m_nCommunicationMaxRead;
        private ByteOrder m_CommunicationByteOrder;

        private int m_nObjectID;

        /// <summary>
        /// Shared descriptors that only give the element type for decoding device answers; the ID
        /// -1 marks them as not bound to a parameter.
        /// </summary>
        private static readonly CDataDescriptor PARAMETER_ID_DATA_DESCRIPTOR = new CDataDescriptor(-1, CDataDescriptor.ReportDataType.DWORD);
        private static readonly CDataDescriptor TEST_STATUS_ID_DATA_DESCRIPTOR = new CDataDescriptor(-1, CDataDescriptor.ReportDataType.INT16);
        private static readonly CDataDescriptor ABSOLUTE_REPORT_INDEX_ID_DATA_DESCRIPTOR = new CDataDescriptor(-1, CDataDescriptor.ReportDataType.INT16);
        private static readonly CDataDescriptor SAMPLING_RATE_ID_DATA_DESCRIPTOR = new CDataDescriptor(-1, CDataDescriptor.ReportDataType.INT32);
        /// <summary>
        /// Byte budget of one device read; chunk sizes are limited to this divided by the element
        /// size, so 240 bytes of INT16 data allow at most 120 values per read.
        /// updateMaxTelegramSize may replace it.
        /// </summary>
        private int m_nCommunicationMaxReadSize = 240;

        protected CMyWorkerThread m_OnlineThread;

        //--------
        // Properties
        //--------

        public IReportSIF_GUI gui => (IReportSIF_GUI)SIFGui;

        //--------
        // Constructor
        //--------
        public CReportSif()
        {
            // -1 means no report read is pending; setReportData puts it back to -1 once the
            // requested report has been filled.
            relativeRequestedReportIndex = -1;
            RequestedRWParameterReportDiagramData = new List<CReadWriteParameter>();
            RequestedRWParameterWriteProtection = null;
        }

        //--------
        // Public methods
        //--------

        #region IReportSIF implementation

        protected abstract void createReportInternal(int a_nReportCount, CDataDescriptor[] a_dataDescriptors, CDataDescriptor[] a_configDescriptors);

        /// <summary>
        /// Needs m_reports, which onCreateDataCore creates before createReportInternal runs.
        /// </summary>
        public int ReportCount => m_reports.Count;

        /// <summary>
        /// Counting the array gives its length, which onCreateDataCore fixes from the parameter
        /// list.
        /// </summary>
        public int ActiveReportsCount => System.Linq.Enumerable.Count(m_activeReportIndexArray);

        public int[] ActiveReportsDashStyle => m_activeReportDashStyleArray;

        public int[] ActiveReportsDrawPointStyle => m_activeReportDrawPointStyleArray;

        /// <summary>
        /// Throws if the application info has no "ModuleDirectory" value, because ToString is
        /// called on the result directly.
        /// </summary>
        public string ModuleDirectory => applicationInfo.getAdditionalValue("ModuleDirectory").ToString();

        public string DiagramViewTitle { get; private set; }
        public TGraphViewFlags DiagramViewGraphViewFlags { get; private set; }
        public TGraphPresentationFlags DiagramViewGraphPresentationFlags { get; private set; }

        public CAxisParameterData DiagramViewXAxisParameterData { get; private set; }
        public List<CAxisParameterData> DiagramViewYAxisParameterDataList { get; private set; }

        public List<Dictionary<int, CDiagramParameter>> DiagramViewListAxisParameter { get; private set; }

        /// <summary>
        /// Returns false only for the 0x7FFF sentinel; every other value, negative ones included,
        /// counts as drawable.
        /// </summary>
        public bool isDiagramViewValueValid(int a_nValue)
        {
            return a_nValue != GRAF_INVALID_VALUE;
        }

        public CReportData getReportData(int a_nIndex)
        {
            return m_reports[a_nIndex];
        }

        /// <summary>
        /// Maps a position in the active-report list to a report index; the argument must be below
        /// ActiveReportsCount.
        /// </summary>
        public int getCurrentReportIndex(int a_nCurrentReportIndex)
        {
            return m_activeReportIndexArray[a_nCurrentReportIndex];
        }

        public CMultiGraphicDiagramDataModel ReportViewDataModel => m_reportViewDataModel;

        public CReportLinkResolver ReportViewLinkResolver => m_reportViewLinkResolver;

        public ObservableCollection<CReportData> reports => m_reports;

        public int[] activeReports => m_activeReportIndexArray;

        public int currentReportIndex => m_nCurrentReportIndex;

        #endregion IReportSIF implementation

        #region Online mode

        /// <summary>
        /// Relative index of the report whose read is queued; updateReportDiagramData uses it to
        /// know which report and diagram the answers belong to.
        /// </summary>
        public int relativeRequestedReportIndex { get; private set; }
        public List<CReadWriteParameter> RequestedRWParameterReportDiagramData { get; private set; }
        public CReadWriteParameter RequestedRWParameterWriteProtection { get; private set; }

        /// <summary>
        /// True from requestWriteProtection until updateWriteProtection clears the request in its
        /// finally block.
        /// </summary>
        public bool writingWriteProtection => RequestedRWParameterWriteProtection != null;
        public bool readingReportData => RequestedRWParameterReportDiagramData.Count > 0;

        /// <summary>
        /// Marks a freshly acquired report; the next updateData call with a GUI present appends it
        /// to the active list and clears the mark.
        /// </summary>
        public void setLastActiveReport(int a_nReportIndex)
        {
            m_bLastActiveReport = true;
            m_nLastActiveReport = a_nReportIndex;
        }

        /// <summary>
        /// Queues the reads for one report in the order updateReportDiagramData consumes them: the
        /// report record, one reference-ID block per course, the related-report block, the
        /// sampling-rate block, and then the chunked course values of the one diagram already
        /// linked to that report. Offline, only the index is stored, but the update is still
        /// raised.
        /// </summary>
        public void requestReadReport(int a_nIndex)
        {
            relativeRequestedReportIndex = a_nIndex;
            if (isOnlineModeActive)
            {
                RequestedRWParameterReportDiagramData.Add(new CReadWriteParameter()
                {
                    id = createReadReportString(relativeRequestedReportIndex)
                });

                // Diagram requests are added only when the report already has a diagram attached,
                // so a report without one queues a single request.
                if (m_reports[a_nIndex].diagram != null)
                {
                    for (int nCourse = 0; nCourse < m_nCourseCount; nCourse++)
                    {
                        // Start of the reference-ID block of one course, one entry per diagram.
                        // For example, start 0x200 and stride 0x400 put course 1 at 0x200 + 0x400
                        // + 0x3F0 = 0x9F0, reading through 0x9F0 plus the diagram count minus one.
                        int nCourseIDIndex = m_nCommunicationDiagramCourseStartID + nCourse * m_nCommunicationDiagramCourseOffset + (m_nCommunicationDiagramCourseOffset - 16);
                        RequestedRWParameterReportDiagramData.Add(new CReadWriteParameter()
                        {
                            id = createDiagramReadString(nCourseIDIndex, nCourseIDIndex + m_diagrams.Length - 1)
                        });
                    }

                    RequestedRWParameterReportDiagramData.Add(new CReadWriteParameter()
                    {
                        id = createDiagramRelatedReportsReadString()
                    });

                    RequestedRWParameterReportDiagramData.Add(new CReadWriteParameter()
                    {
                        id = createDiagramSamplingRateReadString()
                    });

                    // nDiagramIndex counts diagrams up to the first one linked to the report, and
                    // the break stops after that one, so at most one diagram's courses are queued.
                    int nDiagramIndex = 0;
                    foreach (CDiagramData diagramData in m_diagrams)
                    {
                        if (diagramData.getRelativRelatedReport() == a_nIndex)
                        {
                            for (int nCourse = 0; nCourse < m_nCourseCount; nCourse++)
                            {
                                // Device index of value 0 of this course in this diagram; chunks
                                // are added relative to it.
                                int nIndexOffset = m_nCommunicationDiagramCourseStartID + nCourse * m_nCommunicationDiagramCourseOffset + nDiagramIndex * m_nCommunicationDiagramOffset;
                                int nCourseIndex = 0;
                                while (nCourseIndex < m_nCourseSize - 1)
                                {
                                    int nMaxCoursePerRead = m_nCommunicationMaxRead;
                                    if (nMaxCoursePerRead <= 0)
                                    {
                                        throw new InvalidOperationException(DiagramViewTitle + ":maxParametersPerRead is :" + nMaxCoursePerRead);
                                    }
                                    // The chunk is limited by both the value-count limit and the
                                    // byte budget. With a limit of 50, a budget of 240 and INT16
                                    // values, min(50, 120) = 50, so a course of 100 values is
                                    // split into reads 0 to 49 and 50 to 99.
                                    nMaxCoursePerRead = Math.Min(nMaxCoursePerRead, m_nCommunicationMaxReadSize / diagramData.courses[nCourse].dataDescriptor.size);
                                    // Shortens the last chunk so that the read never runs past the
                                    // end of the course.
                                    if (nMaxCoursePerRead > m_nCourseSize - nCourseIndex)
                                    {
                                        nMaxCoursePerRead = m_nCourseSize - nCourseIndex;
                                    }
                                    RequestedRWParameterReportDiagramData.Add(new CReadWriteParameter()
                                    {
                                        id = createDiagramReadString(nIndexOffset + nCourseIndex, nIndexOffset + nCourseIndex + nMaxCoursePerRead - 1)
                                    });
                                    nCourseIndex += nMaxCoursePerRead;
                                }
                            }
                            break;
                        }
                        ++nDiagramIndex;
                    }
                }
            }
            invokedUpdate();
        }

        /// <summary>
        /// Consumes the queued answers in the order requestReadReport built them, with one
        /// enumerator step per request. Adding, removing or reordering requests on one side without
        /// the other misassigns every later answer. The last error seen is stored on the report,
        /// and the queue is cleared afterwards.
        /// </summary>
        internal void updateReportDiagramData()
        {
            int a_nIndex = relativeRequestedReportIndex;
            string strErrorText = "";
            // List<T>.Enumerator is a struct, so it is passed by ref to isNextRWParameterValid;
            // passing a copy would leave this position unchanged and read the same answer again.
            var posRWParameter = RequestedRWParameterReportDiagramData.GetEnumerator();

            if (isNextRWParameterValid(ref strErrorText, ref posRWParameter))
            {
                setReportData(a_nIndex, posRWParameter.Current.data);
            }

            // Checks the same diagram condition as requestReadReport, so both sides skip the
            // diagram part together as long as the report's diagram has not changed in between.
            if (m_reports[a_nIndex].diagram != null)
            {
                for (int nCourse = 0; nCourse < m_nCourseCount; nCourse++)
                {
                    if (isNextRWParameterValid(ref strErrorText, ref posRWParameter))
                    {
                        setCourseReferenceParamID(nCourse, posRWParameter.Current.data);
                    }
                }

                if (isNextRWParameterValid(ref strErrorText, ref posRWParameter))
                {
                    setRelatedReportsData(posRWParameter.Current.data);
                }

                if (isNextRWParameterValid(ref strErrorText, ref posRWParameter))
                {
                    setSamplingRatesData(posRWParameter.Current.data);
                }

                foreach (CDiagramData diagramData in m_diagrams)
                {
                    if (diagramData.getRelativRelatedReport() == a_nIndex)
                    {
                        for (int nCourse = 0; nCourse < m_nCourseCount; nCourse++)
                        {
                            string strData = "";
                            int nCourseIndex = 0;
                            while (nCourseIndex < m_nCourseSize - 1)
                            {
                                // Repeats the chunk arithmetic of requestReadReport, without the
                                // guard, so the number of answers taken here matches the number of
                                // requests queued there.
                                int nMaxCoursePerRead = Math.Min(m_nCommunicationMaxRead, m_nCommunicationMaxReadSize / diagramData.courses[nCourse].dataDescriptor.size);
                                if (nMaxCoursePerRead > m_nCourseSize - nCourseIndex)
                                {
                                    nMaxCoursePerRead = m_nCourseSize - nCourseIndex;
                                }
                                if (isNextRWParameterValid(ref strErrorText, ref posRWParameter))
                                {
                                    strData += posRWParameter.Current.data;
                                }
                                nCourseIndex += nMaxCoursePerRead;
                            }
                            // A course is applied only when the joined text holds exactly two
                            // characters per byte for all values. If any chunk failed, the length
                            // is short, and the course keeps its previous values.
                            if (strData.Length == m_nCourseSize * diagramData.courses[nCourse].dataDescriptor.size * 2)
                            {
                                m_reports[a_nIndex].diagram.courses[nCourse].setAllCourseDataInvoked(strData, 0, m_nCourseSize, m_CommunicationByteOrder == ByteOrder.Intel);
                            }
                        }
                        break;
                    }
                }
            }
            m_reports[a_nIndex].errorText = strErrorText;
            RequestedRWParameterReportDiagramData.Clear();
        }

        /// <summary>
        /// Advances to the next answer and returns true only if it exists and carries no error. On
        /// an error answer, its text is copied to strErrorText, so a later error replaces an
        /// earlier one; if the list is used up, the text is left unchanged.
        /// </summary>
        private static bool isNextRWParameterValid(ref string strErrorText,
            ref List<CReadWriteParameter>.Enumerator posRWParameter)
        {
            if (posRWParameter.MoveNext())
            {
                if (!posRWParameter.Current.error.hasError)
                {
                    return true;
                }
                else
                {
                    strErrorText = posRWParameter.Current.error.errorText;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the "set" item when the report is currently unprotected and the "reset" item when
        /// it is protected. The item value is the report index plus one, so report 0 is sent as 1.
        /// </summary>
        public void requestWriteProtection(int a_nIndex)
        {
            if (isOnlineModeActive)
            {
                ITreeItem itm;
                if (!m_reports[a_nIndex].getIsWriteProtected())
                {
                    itm = m_parameterReportWriteProtectionSetID;
                }
                else
                {
                    itm = m_parameterReportWriteProtectionResetID;
                }
                itm.intValue = a_nIndex + 1;
                RequestedRWParameterWriteProtection = new CReadWriteParameter()
                {
                    id = itm.communicationItem,
                    data = itm.Value
                };
            }
            invokedUpdate();
        }

        /// <summary>
        /// Completes a queued write-protection request on the invoke thread. On success, the local
        /// flag is toggled to mirror the device; on failure, the device error text is stored on the
        /// report. The finally block clears the request even when the data does not parse.
        /// </summary>
        internal void updateWriteProtection()
        {
            Action action = delegate
            {
                try
                {
                    int index = -1;
                    if (!int.TryParse(RequestedRWParameterWriteProtection.data, out index))
                    {
                        return;
                    }

                    // Undoes the +1 added in requestWriteProtection to get back the report
                    // position.
                    index--;

                    if (!RequestedRWParameterWriteProtection.error.hasError)
                    {
                        m_reports[index].errorText = "";
                        m_reports[index].setIsWriteProtected(!m_reports[index].getIsWriteProtected(),
                            TParameterDataSource.userAction);
                    }
                    else
                    {
                        m_reports[index].errorText = RequestedRWParameterWriteProtection.error.errorText;
                    }
                }
                finally
                {
                    RequestedRWParameterWriteProtection = null;
                }
            };
            invokeObject.invoke(action);
        }

        /// <summary>
        /// Reads the byte budget from the connection's "MaxCELReadStructSize" parameter; an empty
        /// answer keeps the current value, and any non-numeric text makes int.Parse throw.
        /// </summary>
        private void updateMaxTelegramSize()
        {
            string strMaxCELReadStructSize = applicationRemoteControl.getCommunicationParamameter("MaxCELReadStructSize");
            if (strMaxCELReadStructSize != "")
            {
                m_nCommunicationMaxReadSize = int.Parse(strMaxCELReadStructSize);
            }
        }

        internal void invokedUpdate()
        {
            WM_UpdateEvent(EventArgs.Empty, this);
        }

        #endregion Online mode

        #region CBaseSIFDataCore Implementation

        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            writeToDataSet(a_dataSet);
        }

        /// <summary>
        /// Must stay equal to the steps onRead reports: 1 config, 3 flag blocks, one per report, 1
        /// related-report block, one reference-ID block per course, 20 per course of each diagram,
        /// and 1 sampling-rate block. For example, 10 reports, 4 diagrams and 3 courses give 4 + 10
        /// + 240 + 3 + 1 + 1 = 259.
        /// </summary>
        public override int getReadItemCount()
        {
            return 4 + m_reports.Count + m_diagrams.Length * m_nCourseCount * COURSE_PROGRESS_FACTOR + m_nCourseCount + 1 + 1;
            // 4 -- config read, 3 flags, related and course IDs read, related report read
            // * COURSE_PROGRESS_FACTOR, the read of the diagram is taken into account by a factor of 20
        }

        public override int getWriteItemCount()
        {
            return 0;
        }

        /// <summary>
        /// Reads the setup list strictly in order, advancing nParamOffset once per entry consumed.
        /// Any extra or missing entry shifts every later field. The report descriptors must be
        /// parsed before createReportInternal, and the reports must exist before the
        /// parameter-table links near the end are set.
        /// </summary>
        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nParamOffset = 0;
            m_strExportName = a_params[nParamOffset].Value;
            nParamOffset++;

            int nReportCount = a_params[nParamOffset].intValue;
            nParamOffset++;

            m_nReportDiagramOffset = a_params[nParamOffset].intValue;
            nParamOffset++;

            int nReportDataCount = a_params[nParamOffset].intValue;
            nParamOffset++;

            m_reportDataDescriptors = new CDataDescriptor[nReportDataCount];
            m_nReportSize = 0;
            for (int nData = 0; nData < nReportDataCount; nData++)
            {
                int nID = a_params[nParamOffset].intValue;
                nParamOffset++;
                // Enum.Parse with case sensitivity; a type name that is not a ReportDataType
                // member throws and stops creation.
                CDataDescriptor.ReportDataType type =
                    (CDataDescriptor.ReportDataType)Enum.Parse(typeof(CDataDescriptor.ReportDataType), a_params[nParamOffset].Value);
                nParamOffset++;

                m_reportDataDescriptors[nData] = new CDataDescriptor(nID, type);
                m_nReportSize += m_reportDataDescriptors[nData].size;
            }
            int nConfigDataCount = a_params[nParamOffset].intValue;
            nParamOffset++;

            CDataDescriptor[] configDataDescriptors = new CDataDescriptor[nConfigDataCount];
            for (int nData = 0; nData < nConfigDataCount; nData++)
            {
                int nID = a_params[nParamOffset].intValue;
                nParamOffset++;
                CDataDescriptor.ReportDataType type =
                    (CDataDescriptor.ReportDataType)Enum.Parse(typeof(CDataDescriptor.ReportDataType), a_params[nParamOffset].Value);
                nParamOffset++;

                configDataDescriptors[nData] = new CDataDescriptor(nID, type);
            }

            m_reports = new ObservableCollection<CReportData>();
            createReportInternal(nReportCount, m_reportDataDescriptors, configDataDescriptors);

            int nDiagramCount = a_params[nParamOffset].intValue;
            nParamOffset++;
            m_nCourseCount = a_params[nParamOffset].intValue;
            nParamOffset++;
            m_nCourseSize = a_params[nParamOffset].intValue;
            nParamOffset++;

            m_strReadReportFlagsCommandID = a_params[nParamOffset].Value;
            nParamOffset++;
            m_strReadReportValuesCommandID = a_params[nParamOffset].Value;
            nParamOffset++;
            m_strConfigReadValuesCommandID = a_params[nParamOffset].Value;
            nParamOffset++;
            m_nCommunicationConfigOffset = a_params[nParamOffset].intValue;
            nParamOffset++;
            m_strWriteIndexCommandID = a_params[nParamOffset].Value;
            nParamOffset++;
            m_strDiagramReadValuesCommandID = a_params[nParamOffset].Value;
            nParamOffset++;

            m_strWriteFirstIndexCommandID = a_params[nParamOffset].Value;
            nParamOffset++;
            m_strWriteLastIndexCommandID = a_params[nParamOffset].Value;
            nParamOffset++;

            m_nCommunicationDiagramCourseStartID = a_params[nParamOffset].intValue;
            nParamOffset++;
            m_nCommunicationDiagramCourseOffset = a_params[nParamOffset].intValue;
            nParamOffset++;
            m_nCommunicationDiagramOffset = a_params[nParamOffset].intValue;
            nParamOffset++;

            m_nCommunicationFlagsStartID = a_params[nParamOffset].intValue;
            nParamOffset++;

            int nCurrentReportIDOffset = a_params[nParamOffset].intValue;
            nParamOffset++;
            m_nDiagramParameterIDOffset = a_params[nParamOffset].intValue;
            nParamOffset++;
            int nDiagramIDOffset = a_params[nParamOffset].intValue;
            nParamOffset++;
            int nDiagramRelatedIDOffset = a_params[nParamOffset].intValue;
            nParamOffset++;
            m_parameterReportWriteProtectionSetID = a_params[nParamOffset];
            nParamOffset++;
            m_parameterReportWriteProtectionResetID = a_params[nParamOffset];
            nParamOffset++;
            // Defaults until onUpdateToSIF delivers the configured byte order and read limit.
            m_CommunicationByteOrder = ByteOrder.Intel;
            m_nCommunicationMaxRead = 1;

            int activeReportsCount = a_params[nParamOffset].intValue;
            nParamOffset++;
            m_activeReportIndexArray = new int[activeReportsCount];
            m_activeReportDashStyleArray = new int[activeReportsCount];
            m_activeReportDrawPointStyleArray = new int[activeReportsCount];
            for (int i = 0; i < activeReportsCount; i++)
            {
                m_activeReportDashStyleArray[i] = a_params[nParamOffset].intValue;
                nParamOffset++;
                m_activeReportDrawPointStyleArray[i] = a_params[nParamOffset].intValue;
                nParamOffset++;
            }

            DiagramViewTitle = a_params[nParamOffset].Value;
            nParamOffset++;
            // Flag sets are written with "|" in the parameter list; replacing it with ", " gives
            // the comma-separated form Enum.Parse accepts for combined flags, ignoring case.
            DiagramViewGraphViewFlags = (TGraphViewFlags)Enum.Parse(typeof(TGraphViewFlags), a_params[nParamOffset].Value.Replace("|", ", "), true);
            nParamOffset++;
            DiagramViewGraphPresentationFlags = (TGraphPresentationFlags)Enum.Parse(typeof(TGraphPresentationFlags), a_params[nParamOffset].Value.Replace("|", ", "), true);
            nParamOffset++;
            // The X axis consumes five entries, of which positions 0, 1, 3 and 4 are read here.
            DiagramViewXAxisParameterData = new CAxisParameterData(a_params[nParamOffset].Value,
                a_params[nParamOffset + 1].Value, a_params[nParamOffset + 3].doubleValue,
                a_params[nParamOffset + 4].doubleValue);
            nParamOffset += 5;
            DiagramViewYAxisParameterDataList = new List<CAxisParameterData>();

            DiagramViewListAxisParameter = new List<Dictionary<int, CDiagramParameter>>();

            int nYAxisCount = a_params[nParamOffset].intValue;
            nParamOffset++;
            for (int nYAxis = 0; nYAxis < nYAxisCount; nYAxis++)
            {
                // Each Y axis consumes four entries, of which positions 0, 2 and 3 are read here,
                // followed by a count and four entries per plotted parameter.
                CAxisParameterData yAxisParameter = new CAxisParameterData("", a_params[nParamOffset].Value, a_params[nParamOffset + 2].doubleValue,
                    a_params[nParamOffset + 3].doubleValue);
                DiagramViewYAxisParameterDataList.Add(yAxisParameter);
                nParamOffset += 4;

                var diagramParameters = new Dictionary<int, CDiagramParameter>();

                int nValueCount = a_params[nParamOffset].intValue;
                nParamOffset++;
                for (int nValue = 0; nValue < nValueCount; nValue++)
                {
                    // The parameter is looked up by the numeric ID from the list, and its default
                    // color comes from its layout.
                    IBaseParameter parameter = applicationInfo.getDatabase().currentParameterTable.parameters[a_params[nParamOffset].intValue];
                    nParamOffset++;
                    int color = ((IParameterLayout)parameter).defaultColor;

                    // Format is "TYPE" or "TYPE,showIndex". Only INT16 is accepted; anything else
                    // throws NotSupportedException.
                    string[] dataInfo = a_params[nParamOffset].Value.Split(',');
                    nParamOffset++;

                    CDataDescriptor.ReportDataType dataType =
                        (CDataDescriptor.ReportDataType)
                            Enum.Parse(typeof(CDataDescriptor.ReportDataType), dataInfo[0]);

                    if (dataType != CDataDescriptor.ReportDataType.INT16)
                    {
                        throw new NotSupportedException();
                    }

                    CDataDescriptor descriptor = new CDataDescriptor(parameter.id, dataType);

                    int nShowIndex = 1;

                    if (dataInfo.Length > 1)
                    {
                        // Without a second field, the show index stays 1. A non-numeric second
                        // field makes TryParse set it to 0.
                        int.TryParse(dataInfo[1], out nShowIndex);
                    }

                    CDiagramParameter diagramParameter = new CDiagramParameter(parameter.id, descriptor, color, nShowIndex)
                    {
                        defaultAssignement =
                            (CDiagramParameter.ParameterDefaultAssignement)
                                Enum.Parse(typeof(CDiagramParameter.ParameterDefaultAssignement), a_params[nParamOffset].Value, true)
                    };

                    nParamOffset++;

                    diagramParameter.isDefaultVisible = a_params[nParamOffset].intValue == 1;
                    nParamOffset++;

                    // Dictionary.Add throws if the same parameter ID appears twice on one axis.
                    diagramParameters.Add(parameter.id, diagramParameter);
                }

                DiagramViewListAxisParameter.Add(diagramParameters);
            }

            //----------------
            // parameters from table
            //----------------

            m_nObjectID = a_params[nParamOffset].intValue;
            nParamOffset++;

            // Each report is linked to three table parameters whose IDs combine the object ID in
            // the upper 16 bits with an offset in the lower bits. With object 5, offset 0x10 and
            // report 2, validity is 0x50012, write protection 0x50112 and reference 0x50212;
            // addition binds tighter than the bitwise OR here.
            for (int i = 0; i < m_reports.Count; i++)
            {
                m_reports[i].setValidParameter(applicationInfo.getDatabase().currentParameterTable.parameters[
                    m_nObjectID << 16 | nCurrentReportIDOffset + i]);
                m_reports[i].setWriteProtectedParameter(applicationInfo.getDatabase().currentParameterTable.parameters[
                    m_nObjectID << 16 | nCurrentReportIDOffset + DIAGRAM_RELATED_REPORT_OFFSET + i]);
                m_reports[i].setReferenceParameter(applicationInfo.getDatabase().currentParameterTable.parameters[
                    m_nObjectID << 16 | nCurrentReportIDOffset + 512 + i]);
            }

            // Diagrams are created after m_nCourseCount, the course stride,
            // m_nCommunicationDiagramOffset and m_nObjectID are known, because
            // createDiagramDescriptors derives the course IDs from them.
            m_diagrams = new CDiagramData[nDiagramCount];

            for (int nDiagram = 0; nDiagram < nDiagramCount; nDiagram++)
            {
                CDiagramData diagram = new CDiagramData(nDiagram, m_nObjectID << 16 | nDiagramIDOffset + nDiagram, m_nObjectID << 16 | nDiagramRelatedIDOffset + nDiagram,
                    m_nCourseSize, createDiagramDescriptors(nDiagram), applicationInfo, applicationRemoteControl);
                diagram.initAllAndInvoke();
                m_diagrams[nDiagram] = diagram;
            }
        }

        /// <summary>
        /// Searches the Y-axis dictionaries in order and returns the first match; the out value is
        /// null when no axis holds the ID.
        /// </summary>
        private bool getDiagramParameter(int a_nID, out CDiagramParameter a_diagramParameter)
        {
            foreach (Dictionary<int, CDiagramParameter> diagramParameters in DiagramViewListAxisParameter)
            {
                if (diagramParameters.TryGetValue(a_nID, out a_diagramParameter))
                {
                    return true;
                }
            }

            a_diagramParameter = null;
            return false;
        }

        /// <summary>
        /// One INT16 descriptor per course. The ID places the object in the upper 16 bits and the
        /// parameter offset plus the course and diagram position of value 0 in the lower bits.
        /// </summary>
        private CDataDescriptor[] createDiagramDescriptors(int a_nDiagram)
        {
            CDataDescriptor[] descriptors = new CDataDescriptor[m_nCourseCount];
            for (int i = 0; i < m_nCourseCount; i++)
            {
                descriptors[i] = new CDataDescriptor(m_nObjectID << 16 | m_nDiagramParameterIDOffset + m_nCommunicationDiagramCourseStartID + i * m_nCommunicationDiagramCourseOffset + a_nDiagram * m_nCommunicationDiagramOffset,
                    CDataDescriptor.ReportDataType.INT16);
            }
            return descriptors;
        }

        /// <summary>
        /// Switches the shared and report-view resource managers before raising the update, so
        /// listeners redraw with the new texts. The view model may still be null if no view
        /// configuration has been loaded yet.
        /// </summary>
        protected override void onLanguageChanged(string a_language)
        {
            CStaticLanguage.rm.setLanguage(a_language);
            if (m_reportViewDataModel != null)
            {
                m_reportViewDataModel.rm.setLanguage(a_language);
            }
            WM_UpdateEvent?.Invoke(EventArgs.Empty, this);
            gui?.updateLanguage(a_language);
        }

        /// <summary>
        /// Full read from the device. The order matters: related reports are read before the course
        /// reference IDs and the course values, because those steps check isRelativRelatedValid.
        /// Each step reports progress, and the first error ends the read with that error.
        /// </summary>
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            try
            {
                int nProgressCount = 0;

                a_ProgressDelegate(nProgressCount, TParameterErrorInfo.NO_ERROR,
                    CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));

                updateMaxTelegramSize();

                CReadWriteParameter data = readItem(createConfigReadString());
                ++nProgressCount;

                a_ProgressDelegate(nProgressCount, data.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));
                if (data.error.hasError)
                {
                    return data.error;
                }

                m_configData.setAllDataInvoked(data.data);

                // Three flag blocks, 0x100 apart, with one bit per report. With 20 reports, 20 / 8
                // = 2 plus 1 for the remainder gives 3 bytes, so the read spans start to start +
                // 2.
                for (int i = 0; i < 3; i++)
                {
                    int nValidStart = m_nCommunicationFlagsStartID + i * DIAGRAM_RELATED_REPORT_OFFSET;
                    int nValidEnd = nValidStart + ReportCount / 8 - 1;
                    if (ReportCount % 8 > 0)
                    {
                        nValidEnd++;
                    }

                    data = readItem(createFlagsReadString(nValidStart, nValidEnd));
                    ++nProgressCount;

                    a_ProgressDelegate(nProgressCount, data.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));
                    if (data.error.hasError)
                    {
                        return data.error;
                    }

                    setParameterFlags(i, data.data);
                }

                for (int i = 0; i < m_reports.Count; i++)
                {
                    if (isCommunicationAborted)
                    {
                        return TParameterErrorInfo.CANCELED;
                    }

                    TParameterErrorInfo errorInfo = readReportData(i);
                    if (errorInfo.hasError)
                    {
                        return errorInfo;
                    }

                    ++nProgressCount;
                    a_ProgressDelegate(nProgressCount, errorInfo, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));
                }

                // Diagrams are reset before the links are read again, so diagrams that stay
                // unlinked carry no values from an earlier read.
                foreach (CDiagramData diagramData in m_diagrams)
                {
                    diagramData.initAllAndInvoke();
                }

                data = readItem(createDiagramRelatedReportsReadString());
                ++nProgressCount;

                a_ProgressDelegate(nProgressCount, data.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));
                if (data.error.hasError)
                {
                    return data.error;
                }

                setRelatedReportsData(data.data);

                for (int nCourse = 0; nCourse < m_nCourseCount; nCourse++)
                {
                    if (isCommunicationAborted)
                    {
                        return TParameterErrorInfo.CANCELED;
                    }

                    // Same reference-ID block arithmetic as requestReadReport: one entry per
                    // diagram for each course.
                    int nIndex = m_nCommunicationDiagramCourseStartID + nCourse * m_nCommunicationDiagramCourseOffset + (m_nCommunicationDiagramCourseOffset - 16);
                    data = readItem(createDiagramReadString(nIndex, nIndex + m_diagrams.Length - 1));

                    ++nProgressCount;
                    a_ProgressDelegate(nProgressCount, data.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));
                    if (data.error.hasError)
                    {
                        return data.error;
                    }
                    setCourseReferenceParamID(nCourse, data.data);
                }

                for (int nDiagram = 0; nDiagram < m_diagrams.Length; nDiagram++)
                {
                    if (isCommunicationAborted)
                    {
                        return TParameterErrorInfo.CANCELED;
                    }

                    // Unlinked diagrams are skipped, but their share of progress is still added,
                    // so the bar reaches the total from getReadItemCount.
                    if (!m_diagrams[nDiagram].isRelativRelatedValid)
                    {
                        nProgressCount += m_nCourseCount * COURSE_PROGRESS_FACTOR;
                        a_ProgressDelegate(nProgressCount, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));
                        // the '* COURSE_PROGRESS_FACTOR' is factored into the progress indicator because it's assumed that a complete read takes 20 times as long as a simple read.
                        continue;
                    }

                    for (int nCourse = 0; nCourse < m_nCourseCount; nCourse++)
                    {
                        if (isCommunicationAborted)
                        {
                            return TParameterErrorInfo.CANCELED;
                        }

                        string strData = "";
                        int nIndex = m_nCommunicationDiagramCourseStartID + nCourse * m_nCommunicationDiagramCourseOffset + nDiagram * m_nCommunicationDiagramOffset;

                        int nCourseIndex = 0;
                        while (nCourseIndex < m_nCourseSize - 1)
                        {
                            int nMaxCoursePerRead = Math.Min(m_nCommunicationMaxRead, m_nCommunicationMaxReadSize / m_diagrams[nDiagram].courses[nCourse].dataDescriptor.size);
                            if (nMaxCoursePerRead > m_nCourseSize - nCourseIndex)
                            {
                                nMaxCoursePerRead = m_nCourseSize - nCourseIndex;
                            }
                            data = readItem(createDiagramReadString(nIndex + nCourseIndex, nIndex + nCourseIndex + nMaxCoursePerRead - 1));

                            if (data.error.hasError)
                            {
                                a_ProgressDelegate(nProgressCount, data.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));
                                return data.error;
                            }

                            strData += data.data;
                            nCourseIndex += nMaxCoursePerRead;
                        }
                        nProgressCount += COURSE_PROGRESS_FACTOR;
                        // the '* COURSE_PROGRESS_FACTOR' is factored into the progress indicator because simporting a complete course takes 20 time as long as a simple read.

                        a_ProgressDelegate(nProgressCount, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));

                        // The course is kept only if every chunk arrived and the text length
                        // equals two characters per byte for all values; a chunk error has already
                        // ended the read above.
                        if (strData.Length == m_nCourseSize * m_diagrams[nDiagram].courses[nCourse].dataDescriptor.size * 2)
                        {
                            m_diagrams[nDiagram].courses[nCourse].setAllCourseDataInvoked(strData, 0, m_nCourseSize, m_CommunicationByteOrder == ByteOrder.Intel);
                        }
                    }
                }

                data = readItem(createDiagramSamplingRateReadString());
                ++nProgressCount;

                a_ProgressDelegate(nProgressCount, data.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));
                if (data.error.hasError)
                {
                    return data.error;
                }

                setSamplingRatesData(data.data);

                // Sets the progress to the total so that it ends full even if the running count
                // differs.
                a_ProgressDelegate(getReadItemCount(), TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", DiagramViewTitle));

                WM_UpdateEvent(EventArgs.Empty, this);

                return TParameterErrorInfo.NO_ERROR;
            }
            finally
            {
                // Only a cancelled read clears the reports and resets the diagrams; a read that
                // ended with an error keeps whatever was already set.
                if (isCommunicationAborted)
                {
                    foreach (CReportData reportData in m_reports)
                    {
                        reportData.clearAllDataInvoked();
                    }
                    foreach (CDiagramData diagramData in m_diagrams)
                    {
                        diagramData.initAllAndInvoke();
                    }
                }
            }
        }

        /// <summary>
        /// On success, the report is cleared before the new record is applied. On error, it is left
        /// unchanged and the error is returned to onRead.
        /// </summary>
        private TParameterErrorInfo readReportData(int a_nRelatriveReportIndex)
        {
            CReadWriteParameter data = readItem(createReadReportString(a_nRelatriveReportIndex));
            if (!data.error.hasError)
            {
                m_reports[a_nRelatriveReportIndex].clearAllDataInvoked();
                m_reports[a_nRelatriveReportIndex].setAllDataInvoked(data.data);
            }
            return data.error;
        }

        public override bool requiresParentDirectoryDataForReading => false;

        /// <summary>
        /// Nothing is sent to the device; getWriteItemCount also reports zero items.
        /// </summary>
        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// Reads two entries. The first is either "intel", "motorola" (in any case) or the name of
        /// a communication parameter holding one of them; any other result means Intel. The second
        /// is either a number or the name of a communication parameter holding one.
        /// </summary>
        private void getMaxParametersAndByteOrder(IList<ITreeItem> a_dataList, ref int a_nOffset, out int a_nMaxRead, out ByteOrder a_byteOrder)
        {
            string strData = a_dataList[a_nOffset].Value;
            a_nOffset++;

            if (strData.ToLowerInvariant() != "intel" &&
                strData.ToLowerInvariant() != "motorola")
            {
                strData = applicationRemoteControl.getCommunicationParamameter(strData);
                if (strData == null)
                {
                    strData = "";
                }
            }

            a_byteOrder = ByteOrder.Intel;

            if (strData.ToLowerInvariant() == "motorola")
            {
                a_byteOrder = ByteOrder.Motorola;
            }

            string strMaxParameterPerRead = a_dataList[a_nOffset].Value;
            a_nOffset++;

            // A failed TryParse sets a_nMaxRead to 0, so this 1 is replaced. If the named
            // parameter then resolves to null or empty, the limit stays 0, and requestReadReport
            // throws on its next use.
            a_nMaxRead = 1;
            if (!int.TryParse(strMaxParameterPerRead, out a_nMaxRead))
            {
                strMaxParameterPerRead = applicationRemoteControl.getCommunicationParamameter(strMaxParameterPerRead);
                if (!string.IsNullOrEmpty(strMaxParameterPerRead))
                {
                    a_nMaxRead = int.Parse(strMaxParameterPerRead);
                }
            }
        }

        /// <summary>
        /// Applies the update list in this order: the report read command, one "Visible" entry per
        /// report descriptor, the current report index, the active report indices, and the view
        /// config file name. The local offset is advanced inside the delegate and copied back to
        /// a_nOffset after invoke, and onUpdateFromSIF and onUpdateToSIF read their following
        /// entries from that value.
        /// </summary>
        private void updateData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            int nParamOffset = a_nOffset;
            MethodInvoker action = delegate
            {
                m_strReadReportValuesCommandID = a_params[nParamOffset].Value;
                nParamOffset++;

                foreach (CDataDescriptor descriptor in m_reportDataDescriptors)
                {
                    descriptor.enabled = (a_params[nParamOffset].Value == "Visible");
                    nParamOffset++;
                }

                m_nCurrentReportIndex = a_params[nParamOffset].intValue;
                nParamOffset++;

                for (int i = 0; i < ActiveReportsCount; i++)
                {
                    m_activeReportIndexArray[i] = a_params[nParamOffset + i].intValue;
                }

                // is a new report has acquired, replace the last report in the list with it
                if ((gui != null) && m_bLastActiveReport)
                {
                    // Moves the active list one place to the left and puts the new report last,
                    // writing each value back to the parameter list so the tree shows the same
                    // list. For example, [3, 7, 9] with new report 12 becomes [7, 9, 12].
                    for (int i = 0; i < ActiveReportsCount - 1; i++)
                    {
                        m_activeReportIndexArray[i] = m_activeReportIndexArray[i + 1];
                        a_params[nParamOffset + i].intValue = m_activeReportIndexArray[i];
                    }

                    m_activeReportIndexArray[ActiveReportsCount - 1] = m_nLastActiveReport;
                    a_params[nParamOffset + ActiveReportsCount - 1].intValue = m_activeReportIndexArray[ActiveReportsCount - 1];

                    m_bLastActiveReport = false;
                }

                // update list
                gui?.updateOverview(m_reports);

                nParamOffset += ActiveReportsCount;

                m_reportViewLinkResolver.applyData(m_reports, m_activeReportIndexArray);
                // The view configuration is loaded again only when the file name changes;
                // otherwise only the view is refreshed.
                if (m_strReportViewConfigFileName != a_params[nParamOffset].Value)
                {
                    m_strReportViewConfigFileName = a_params[nParamOffset].Value;
                    loadReportViewConfiguration();
                }
                else
                {
                    gui?.updateReportView();
                }

                nParamOffset++;

                gui?.updateDiagramView(m_activeReportIndexArray);
            };

            invokeObject.invoke(action);
            a_nOffset = nParamOffset;
        }

        /// <summary>
        /// Converts device numbering to a position in m_reports. With an offset of 10, absolute 12
        /// becomes 2.
        /// </summary>
        private int calculateRelativeReportIndex(int a_nAbsoluteIndex)
        {
            return a_nAbsoluteIndex - m_nReportDiagramOffset;
        }

        private int calculateAbsoluteReportIndex(int a_nRelativeIndex)
        {
            return a_nRelativeIndex + m_nReportDiagramOffset;
        }

        /// <summary>
        /// Converts to a relative index and accepts it only if it lies in 0 to ReportCount - 1.
        /// With an offset of 10 and 20 reports, absolute 10 to 29 pass and absolute 5 or 30 fail.
        /// </summary>
        private bool isIndexInRange(int a_nAbsolutIndex)
        {
            a_nAbsolutIndex = calculateRelativeReportIndex(a_nAbsolutIndex);

            if (a_nAbsolutIndex < 0)
            {
                return false;
            }

            if (a_nAbsolutIndex >= m_reports.Count)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a composite request: the write part sets the index register, then the read
        /// command runs. For index 3 the text is "$[Write:" + write command + "=3]$" followed by
        /// the read command.
        /// </summary>
        private string createReadReportString(int a_nRelativeIndex)
        {
            return "$[Write:" + m_strWriteIndexCommandID + "=" + a_nRelativeIndex + "]$" + m_strReadReportValuesCommandID;
        }

        /// <summary>
        /// Sets the first and last index registers, in that order, before the flags read command,
        /// so one request returns the whole range.
        /// </summary>
        private string createFlagsReadString(int a_nFirstIndex, int a_nLastIndex)
        {
            string strFirstIndexStatement = "$[Write:" + m_strWriteFirstIndexCommandID + "=" + a_nFirstIndex + "]$";
            string strLastIndexStatement = "$[Write:" + m_strWriteLastIndexCommandID + "=" + a_nLastIndex + "]$";
            return strFirstIndexStatement + strLastIndexStatement + m_strReadReportFlagsCommandID;
        }

        private string createDiagramReadString(int a_nFirstIndex, int a_nLastIndex)
        {
            string strFirstIndexStatement = "$[Write:" + m_strWriteFirstIndexCommandID + "=" + a_nFirstIndex + "]$";
            string strLastIndexStatement = "$[Write:" + m_strWriteLastIndexCommandID + "=" + a_nLastIndex + "]$";
            return strFirstIndexStatement + strLastIndexStatement + m_strDiagramReadValuesCommandID;
        }

        /// <summary>
        /// One related-report entry per diagram, starting at device index 0x100.
        /// </summary>
        internal string createDiagramRelatedReportsReadString()
        {
            return createDiagramReadString(DIAGRAM_RELATED_REPORT_OFFSET, DIAGRAM_RELATED_REPORT_OFFSET + m_diagrams.Length - 1);
        }

        /// <summary>
        /// One sampling-rate entry per diagram, starting at device index 0xF000.
        /// </summary>
        internal string createDiagramSamplingRateReadString()
        {
            return createDiagramReadString(DIAGRAM_SAMPLING_RATE_OFFSET, DIAGRAM_SAMPLING_RATE_OFFSET + m_diagrams.Length - 1);
        }

        private string createConfigReadString()
        {
            return m_strConfigReadValuesCommandID;
        }

        /// <summary>
        /// Applies a full report record and clears the pending-read mark if this was the requested
        /// report. The enabled-size sum computed first does not affect what setAllDataInvoked
        /// receives.
        /// </summary>
        internal void setReportData(int a_nRelativeIndex, string a_strData)
        {
            int nStartIndex = 0;
            foreach (CDataDescriptor dataDescriptor in m_reportDataDescriptors)
            {
                nStartIndex += (dataDescriptor.enabled ? dataDescriptor.size : 0);
            }

            var report = m_reports[a_nRelativeIndex];
            report.setAllDataInvoked(a_strData);

            if (a_nRelativeIndex == relativeRequestedReportIndex)
            {
                relativeRequestedReportIndex = -1;
            }
        }

        /// <summary>
        /// Splits the answer into slices of PARAMETER_ID_DATA_DESCRIPTOR.size * 2 characters, one
        /// per diagram in array order. Each linked diagram's course takes the decoded ID and, if a
        /// Y-axis parameter has that ID, its raw-value factor. An unlinked diagram's course gets ID
        /// 0 as a constant. The answer must hold at least one slice per diagram, or Substring
        /// throws.
        /// </summary>
        internal void setCourseReferenceParamID(int a_nCourse, string a_strData)
        {
            invokeObject.invoke(new Action(delegate
            {
                int nDiagram = 0;
                for (int nDataSize = PARAMETER_ID_DATA_DESCRIPTOR.size, i = 0;
                    i < m_diagrams.Length * nDataSize * 2;
                    i += nDataSize * 2)
                {
                    string strTempData = a_strData.Substring(i, nDataSize * 2);
                    if (m_diagrams[nDiagram].isRelativRelatedValid)
                    {
                        var descriptor = m_diagrams[nDiagram].courses[a_nCourse].referenceParameterDataDescriptor;
                        m_diagrams[nDiagram].courses[a_nCourse].setReferenceParameterID(
                            descriptor.extractInteger(strTempData, m_CommunicationByteOrder == ByteOrder.Intel), TParameterDataSource.userAction, false);
                        CDiagramParameter diagramParameter;
                        if (getDiagramParameter(m_diagrams[nDiagram].courses[a_nCourse].getReferenceParameterID(), out diagramParameter))
                        {
                            m_diagrams[nDiagram].courses[a_nCourse].factorRawValue = diagramParameter.factorRawValue;
                        }
                    }
                    else
                    {
                        m_diagrams[nDiagram].courses[a_nCourse].setReferenceParameterID(0, TParameterDataSource.constant, false);
                    }
                    ++nDiagram;
                }
            }));
        }

        /// <summary>
        /// Data IDs 0 to 2 are the three bit-flag blocks; 3 and above carry one test-status value
        /// per report instead of bits.
        /// </summary>
        internal void setParameterFlagStatus(int a_nDataID, string a_strData)
        {
            Action action = delegate
            {
                const int TEST_STATUS_ID = 3;
                if (a_nDataID >= TEST_STATUS_ID)
                {
                    setTestStatusData(a_strData);
                }
                else
                {
                    setParameterFlags(a_nDataID, a_strData);
                }
            };
            invokeObject.invoke(action);
        }

        /// <summary>
        /// Bits are taken least significant first, and report n is bit n % 8 of byte n / 8. For
        /// example, a first byte of value 5 sets the flag for reports 0 and 2 and clears it for
        /// reports 1 and 3 to 7. Bits past ReportCount in the last byte are ignored.
        /// </summary>
        private void setParameterFlags(int a_nFlag, string a_strData)
        {
            Action action = delegate
            {
                int nReport = 0;
                int nByteCount = ReportCount / 8;
                if (ReportCount % 8 > 0)
                {
                    nByteCount++;
                }

                for (int i = 0; i < nByteCount; i++)
                {
                    string strTemp = a_strData.Substring(i * 2, 2);
                    byte nData = CDataDescriptor.extractDataToBYTE(strTemp, m_CommunicationByteOrder == ByteOrder.Intel);

                    for (int j = 0; j < 8; j++)
                    {
                        if (nReport < ReportCount)
                        {
                            m_reports[nReport].setFlag(a_nFlag, (nData & 1) == 1, TParameterDataSource.userAction);
                        }
                        nData >>= 1;
                        nReport++;
                    }
                }
            };
            invokeObject.invoke(action);
        }

        /// <summary>
        /// Decodes one INT16 per report and stores it in the report's test-status field, starting
        /// with report 0.
        /// </summary>
        private void setTestStatusData(string a_strData)
        {
            List<int> nTestStatusIDs = new List<int>();
            nTestStatusIDs = TEST_STATUS_ID_DATA_DESCRIPTOR.extractByteArrayToListOfInteger(a_strData, m_CommunicationByteOrder == ByteOrder.Intel);

            int idx = 0;
            foreach (int nData in nTestStatusIDs)
            {
                m_reports[idx].setRawValue(m_reports[idx].testStatusID, nData.ToString(), TParameterDataSource.userAction);
                idx++;
            }
        }

        /// <summary>
        /// Decodes one absolute report number per diagram, stores the relative index for numbers in
        /// range and -1 as a constant otherwise, then relinks the reports. With an offset of 10, a
        /// value of 12 links the diagram to report 2.
        /// </summary>
        internal void setRelatedReportsData(string a_strData)
        {
            invokeObject.invoke(new Action(delegate
            {
                List<int> nAbsoluteReportIndexes = new List<int>();
                nAbsoluteReportIndexes = ABSOLUTE_REPORT_INDEX_ID_DATA_DESCRIPTOR.extractByteArrayToListOfInteger(a_strData, m_CommunicationByteOrder == ByteOrder.Intel);
                int nDiagram = 0;
                foreach (int nData in nAbsoluteReportIndexes)
                {
                    var diagram = m_diagrams[nDiagram];
                    ++nDiagram;
                    if (isIndexInRange(nData))
                    {
                        diagram.setRelativeRelatedReport(calculateRelativeReportIndex(nData), TParameterDataSource.userAction);
                    }
                    else
                    {
                        diagram.setRelativeRelatedReport(-1, TParameterDataSource.constant);
                    }
                }
                updateReportDiagramReferencesFromParameters();
            }));
        }

        /// <summary>
        /// Gives each report the first diagram, in array order, whose related report is that
        /// report, or null if none is. When two diagrams name the same report, only the
        /// lower-indexed one is attached.
        /// </summary>
        private void updateReportDiagramReferencesFromParameters()
        {
            for (int nReportIndex = 0; nReportIndex < m_reports.Count; ++nReportIndex)
            {
                CDiagramData diagram = m_diagrams.FirstOrDefault(d => d.getRelativRelatedReport() == nReportIndex);
                m_reports[nReportIndex].diagram = diagram;
            }
        }

        /// <summary>
        /// Decodes one INT32 rate per diagram. Linked diagrams take the device value; unlinked ones
        /// get a fixed constant marked as constant.
        /// </summary>
        internal void setSamplingRatesData(string a_strData)
        {
            invokeObject.invoke(new Action(delegate
            {
                List<int> nSamplingRates = new List<int>();
                nSamplingRates = SAMPLING_RATE_ID_DATA_DESCRIPTOR.extractByteArrayToListOfInteger(a_strData, m_CommunicationByteOrder == ByteOrder.Intel);
                int nDiagram = 0;
                foreach (int nData in nSamplingRates)
                {
                    var diagram = m_diagrams[nDiagram];
                    if (diagram.isRelativRelatedValid)
                    {
                        diagram.setSamplingRate(nData, TParameterDataSource.userAction);
                    }
                    else
                    {
                        diagram.setSamplingRate(1220, TParameterDataSource.constant);
                    }
                    ++nDiagram;
                }
            }));
        }

        #endregion CBaseSIFDataCore Implementation

        /// <summary>
        /// One report read request per report, in index order, using the same composite form as
        /// readReportData.
        /// </summary>
        internal List<CReadWriteParameter> createRWParameterReports()
        {
            List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter>();
            for (int i = 0; i < ReportCount; i++)
            {
                rwParameters.Add(new CReadWriteParameter()
                {
                    id = createReadReportString(i)
                });
            }
            return rwParameters;
        }

        /// <summary>
        /// Builds the three bit-flag block reads of onRead, plus a fourth at index 3 that starts at
        /// flags start + 1024 and spans one entry per report rather than one bit, matching how
        /// setParameterFlagStatus decodes IDs of 3 and above.
        /// </summary>
        internal List<CReadWriteParameter> createRWParameterFlags()
        {
            List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter>();
            for (int i = 0; i < 3; i++)
            {
                int nValidStart = m_nCommunicationFlagsStartID + i * DIAGRAM_RELATED_REPORT_OFFSET;
                int nValidEnd = nValidStart + ReportCount / 8 - 1;
                if (ReportCount % 8 > 0)
                {
                    nValidEnd++;
                }
                rwParameters.Add(new CReadWriteParameter()
                {
                    id = createFlagsReadString(nValidStart, nValidEnd)
                });
            }

            rwParameters.Add(new CReadWriteParameter()
            {
                id = createFlagsReadString(m_nCommunicationFlagsStartID + 1024, m_nCommunicationFlagsStartID + 1024 + ReportCount - 1)
            });
            return rwParameters;
        }

        #region parameters

        /// <summary>
        /// Writes three tables named after m_strExportName: "_CONFIG" with one row, the report
        /// table with three TRUE/FALSE columns followed by one column per descriptor, and
        /// "_DIAGRAM" with one row per course of each linked diagram. readFromFile reads these by
        /// the same names and positions.
        /// </summary>
        private bool writeToDataSet(CTurboDataSet a_dataSet)
        {
            // adding config data to dataset
            CTurboDataTable configTable = new CTurboDataTable(m_strExportName + "_CONFIG");

            for (int i = 0; i < m_configData.descriptorsCount; i++)
            {
                string strLabel = m_configData.getLabel(i);
                if (strLabel == "")
                {
                    strLabel = "Data" + i;
                }

                configTable.addColumn(strLabel);
            }

            int nRow = 0;
            configTable.addRow();
            for (int i = 0; i < m_configData.descriptorsCount; i++)
            {
                configTable.setItem(i, nRow, m_configData.getFormatedProcessedValue(i));
            }

            // adding reports data to dataset
            CTurboDataTable table = new CTurboDataTable(m_strExportName);

            int nColumn = 0;
            table.addColumn("Validity");
            nColumn++;
            table.addColumn("WriteProtected");
            nColumn++;
            table.addColumn("Reference");
            nColumn++;

            // Labels come from report 0, so every report is assumed to share its descriptor
            // layout. An empty label becomes "Data" plus the column number including the three
            // flag columns, so the first unnamed value column is "Data3".
            for (int i = 0; i < m_reports[0].descriptorsCount; i++)
            {
                string strLabel = m_reports[0].getLabel(i);
                if (strLabel == "")
                {
                    strLabel = "Data" + nColumn;
                }

                table.addColumn(strLabel);
                nColumn++;
            }

            nRow = 0;
            foreach (CReportData report in m_reports)
            {
                nColumn = 0;
                table.addRow();
                table.setItem(nColumn, nRow, report.getIsValid() ? "TRUE" : "FALSE");
                nColumn++;
                table.setItem(nColumn, nRow, report.getIsWriteProtected() ? "TRUE" : "FALSE");
                nColumn++;
                table.setItem(nColumn, nRow, report.getIsReference() ? "TRUE" : "FALSE");
                nColumn++;

                for (int i = 0; i < report.descriptorsCount; i++)
                {
                    table.setItem(nColumn, nRow, report.getFormatedProcessedValue(i));
                    nColumn++;
                }

                nRow++;
            }

            // adding diagrams to dataset

            CTurboDataTable diagramTable = new CTurboDataTable(m_strExportName + "_DIAGRAM");

            diagramTable.addColumn("RelatedReport");
            diagramTable.addColumn("Course");
            diagramTable.addColumn("SamplingRate");
            diagramTable.addColumn("ParameterID");

            // Value columns are named "0", "1" and so on; readFromFile looks them up by these
            // names.
            for (int i = 0; i < m_nCourseSize; i++)
            {
                diagramTable.addColumn(i.ToString());
            }

            nRow = 0;
            foreach (CDiagramData diagramData in m_diagrams)
            {
                // Diagrams without a linked report are left out, so the table holds m_nCourseCount
                // rows per linked diagram.
                if (diagramData.getRelativRelatedReport() >= 0)
                {
                    int nCourseIndex = 0;
                    foreach (CValueCourse course in diagramData.courses)
                    {
                        diagramTable.addRow();
                        diagramTable.setItem(TABLE_DIAGRAM_COL_REPORT_INDEX, nRow, diagramData.getRelativRelatedReport().ToString());
                        diagramTable.setItem(TABLE_DIAGRAM_COL_COURSE_INDEX, nRow, nCourseIndex.ToString());
                        nCourseIndex++;
                        diagramTable.setItem(TABLE_DIAGRAM_COL_PARAMETER_ID_INDEX, nRow, course.getReferenceParameterID().ToString());
                        diagramTable.setItem(TABLE_DIAGRAM_COL_SAMPLING_RATE_INDEX, nRow, diagramData.getSamplingRate().ToString());
                        for (int i = 0; i < diagramData.courseSize; i++)
                        {
                            diagramTable.setItem(TABLE_DIAGRAM_COL_VALUE_START_INDEX + i, nRow, course.getProcessedData(i).ToString());
                        }
                        nRow++;
                    }
                }
            }

            a_dataSet.addTable(configTable);
            a_dataSet.addTable(table);
            a_dataSet.addTable(diagramTable);

            return true;
        }

        /// <summary>
        /// Restores the state from the three tables. If "_CONFIG" is missing, nothing is loaded,
        /// but reports are still relinked and the views refreshed. Each report's diagram is set to
        /// null while rows are read and reattached at the end from the restored related-report
        /// values.
        /// </summary>
        public override void readFromFile(CTroFile a_file)
        {
            CTurboDataTable configTable = a_file.dataSet.getTable(m_strExportName + "_CONFIG");

            if (configTable != null)
            {
                for (int nColumn = 0; nColumn < configTable.columnCount; nColumn++)
                {
                    m_configData.setRawValue(nColumn, configTable.getItem(nColumn, 0), TParameterDataSource.file);
                }

                CTurboDataTable reportTable = a_file.dataSet.getTable(m_strExportName);
                for (int nRow = 0; nRow < reportTable.rowCount; nRow++)
                {
                    int nColumn = 0;
                    // Only the exact text "TRUE" counts as set; any other value, including other
                    // casings, reads as false.
                    m_reports[nRow].setIsValid(reportTable.getItem(nColumn, nRow) == "TRUE", TParameterDataSource.file);
                    nColumn++;
                    m_reports[nRow].setIsWriteProtected(reportTable.getItem(nColumn, nRow) == "TRUE", TParameterDataSource.file);
                    nColumn++;
                    m_reports[nRow].setIsReference(reportTable.getItem(nColumn, nRow) == "TRUE", TParameterDataSource.file);
                    nColumn++;
                    for (int nData = 0; nData < m_reports[0].descriptorsCount; nData++)
                    {
                        m_reports[nRow].setRawValue(nData, reportTable.getItem(nColumn, nRow), TParameterDataSource.file);
                        nColumn++;
                    }
                    m_reports[nRow].diagram = null;
                }

                CTurboDataTable diagramTable = a_file.dataSet.getTable(m_strExportName + "_DIAGRAM");
                Dictionary<int, CDiagramData> diagrams = new Dictionary<int, CDiagramData>();
                int nStartRow = 0;
                // Reads m_nCourseCount rows per diagram starting at nStartRow. An out-of-range
                // report number resets the diagram, marks it unlinked with rate 0, and skips its
                // block of rows.
                foreach (CDiagramData diagramData in m_diagrams)
                {
                    int nReportIndex = int.Parse(diagramTable.getItem(TABLE_DIAGRAM_COL_REPORT_INDEX, nStartRow));
                    if (!isIndexInRange(nReportIndex))
                    {
                        diagramData.initAllAndInvoke();
                        diagramData.setSamplingRate(0, TParameterDataSource.constant);
                        diagramData.setRelativeRelatedReport(-1, TParameterDataSource.constant);
                        nStartRow += m_nCourseCount;
                        continue;
                    }

                    diagramData.setRelativeRelatedReport(calculateRelativeReportIndex(nReportIndex), TParameterDataSource.file);
                    diagramData.setSamplingRate(int.Parse(diagramTable.getItem(TABLE_DIAGRAM_COL_SAMPLING_RATE_INDEX, nStartRow)), TParameterDataSource.file);

                    foreach (CValueCourse course in diagramData.courses)
                    {
                        // Reference IDs read from file pass true as the last argument, unlike the
                        // device path in setCourseReferenceParamID, which passes false.
                        course.setReferenceParameterID(int.Parse(diagramTable.getItem(TABLE_DIAGRAM_COL_PARAMETER_ID_INDEX, nStartRow)), TParameterDataSource.file, true);
                        for (int i = 0; i < m_nCourseSize; i++)
                        {
                            course.setCourseData(i, int.Parse(diagramTable.getItem(i.ToString(), nStartRow)), TParameterDataSource.file);
                        }
                        nStartRow++;
                    }
                }
            }

            // set diagram in data from the parameters.
            updateReportDiagramReferencesFromParameters();
            gui?.updateReportView();
            gui?.updateOverview(m_reports);
            gui?.updateDiagramView(m_activeReportIndexArray);
            isModified = false;
        }

        /// <summary>
        /// No data is written here; only the modified flag is cleared.
        /// </summary>
        public override void writeToFile(CTroFile a_file)
        {
            isModified = false;
        }

        /// <summary>
        /// Drops errors and diagram links from all reports and resets the diagram view; report
        /// values are left unchanged.
        /// </summary>
        public override void reinitialize()
        {
            foreach (CReportData report in m_reports)
            {
                report.errorText = "";
                report.diagram = null;
            }

            gui?.resetDiagramView();
            isModified = false;
        }

        /// <summary>
        /// Reads the common block through updateData, then takes the title from the entry that
        /// follows it.
        /// </summary>
        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nOffset = 0;
            updateData(a_params, ref nOffset);

            DiagramViewTitle = a_params[nOffset].Value;
        }

        /// <summary>
        /// Reads the common block, then the byte-order and read-limit entries that follow it, and
        /// stores them directly in the communication fields.
        /// </summary>
        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nOffset = 0;
            updateData(a_params, ref nOffset);

            getMaxParametersAndByteOrder(a_params, ref nOffset, out m_nCommunicationMaxRead, out m_CommunicationByteOrder);
        }

        #endregion parameters

        /// <summary>
        /// Runs the polling thread only while online mode is active and the GUI is visible. When
        /// starting, it refreshes the byte budget first and marks the data as modified. When
        /// stopping, it waits for the thread to end before dropping the reference, so a new thread
        /// cannot start alongside the old one.
        /// </summary>
        public override void verifyOnlineMode()
        {
            bool bIsOnline = isOnlineModeActive && gui != null && gui.isVisible;
            if (bIsOnline)
            {
                if (m_OnlineThread == null)
                {
                    updateMaxTelegramSize();
                    m_OnlineThread = new CReportOnlineThread(clientConnection, this);
                    m_OnlineThread.startThread();
                    isModified = true;
                }
            }
            else if (m_OnlineThread != null)
            {
                m_OnlineThread.stopThread();
                m_OnlineThread.waitForTerminate(true);
                m_OnlineThread = null;
            }
        }

        /// <summary>
        /// Loads the report view model from the module directory. If the file cannot be read, the
        /// previous model stays in place; if loading the data set fails after that, the new model
        /// is already assigned. Any exception is shown through the application's message box
        /// provider.
        /// </summary>
        private void loadReportViewConfiguration()
        {
            try
            {
                CTurboDataSet dataSet = new CTurboDataSet();

                dataSet.readXml(System.IO.Path.Combine(ModuleDirectory, m_strReportViewConfigFileName));
                m_reportViewDataModel = new CMultiGraphicDiagramDataModel();
                m_reportViewDataModel.loadFromDataset(dataSet);
                m_reportViewDataModel.rm.setLanguage(applicationInfo.language);
            }
            catch (Exception exception)
            {
                IMessageBoxProvider provider = applicationInfo.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                provider.Show(exception);
            }
        }
    }
}
