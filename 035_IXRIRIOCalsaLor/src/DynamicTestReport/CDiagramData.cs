/*
 * Holds the value courses of one diagram and reads and writes the diagram's sampling rate and
 * related-report setting in the application's current parameter table. The constructor creates one
 * CValueCourse per descriptor, each with a parameter ID derived from the descriptor and the
 * diagram number. It also creates two descriptors that locate the sampling and related-report
 * parameters. The getters read the table on every call, so they return whatever was last written
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    public class CDiagramData
    {
        private List<CValueCourse> m_courses;
        private IApplicationControlManagerBase m_appRemote;
        private IApplicationInfo m_appInfo;

        public CDiagramData(int a_nDiagramNr, int a_nSamplingParameterID, int a_nRelatedReportParameterID, int a_nSize, CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo, IApplicationControlManagerBase a_appRemote)
        {
            m_courses = new List<CValueCourse>(a_descriptors.Length);
            for (int i = 0; i < a_descriptors.Length; i++)
            {
                // Keeps the upper 20 bits of the start ID and adds 0xff0 plus the diagram number;
                // e.g. start ID 0x12345 in diagram 2 gives 0x12000 + 0xff0 + 2 = 0x12FF2.
                m_courses.Add(new CValueCourse(a_nSize, a_descriptors[i], a_appInfo, a_appRemote, (int)(a_descriptors[i].parameterStartID & 0xfffff000L) + 0xff0 + a_nDiagramNr));
            }
            m_appRemote = a_appRemote;
            m_appInfo = a_appInfo;
            samplingDataDesciptor = new CDataDescriptor(a_nSamplingParameterID, CDataDescriptor.ReportDataType.INT32);
            relatedReportDataDesciptor = new CDataDescriptor(a_nRelatedReportParameterID, CDataDescriptor.ReportDataType.INT16);
        }

        public CDataDescriptor samplingDataDesciptor { get; private set; }

        public void setSamplingRate(int a_nSampleRate, TParameterDataSource a_source)
        {
            // note: there is no SamplingRateChanged Event.
            // the c-Algorithm generates the new SamplingRate until the ReportData is complete.
            IBaseParameter p = m_appInfo.getDatabase().currentParameterTable.parameters[samplingDataDesciptor.parameterStartID];
            p.intValue = a_nSampleRate;
            p.parameterSource = a_source;
            // Device-sourced values get modifiedFlag cleared; for other sources the flag is left
            // as the parameter has it.
            if (a_source == TParameterDataSource.device)
            {
                p.modifiedFlag = false;
            }
        }

        public int getSamplingRate()
        {
            return m_appInfo.getDatabase().currentParameterTable.parameters[samplingDataDesciptor.parameterStartID].intValue;
        }

        public double samplingDuration
        {
            get
            {
                // Scales the stored rate by 100/1000, e.g. a stored 25 gives 2.5.
                return getSamplingRate() * 100.0 / 1000.0;
            }
        }

        public CDataDescriptor relatedReportDataDesciptor { get; private set; }

        public void setRelativeRelatedReport(int a_nRelatedReportID, TParameterDataSource a_source)
        {
            IBaseParameter p = m_appInfo.getDatabase().currentParameterTable.parameters[relatedReportDataDesciptor.parameterStartID];
            p.intValue = a_nRelatedReportID;
            p.parameterSource = a_source;
            if (a_source == TParameterDataSource.device)
            {
                p.modifiedFlag = false;
            }
        }

        public int getRelativRelatedReport()
        {
            return m_appInfo.getDatabase().currentParameterTable.parameters[relatedReportDataDesciptor.parameterStartID].intValue;
        }

        public bool isRelativRelatedValid
        {
            get
            {
                // A negative stored ID makes the related report invalid; 0 counts as valid.
                return getRelativRelatedReport() >= 0;
            }
        }

        public IList<CValueCourse> courses
        {
            get
            {
                // Callers get a read-only wrapper over the live list, not a copy.
                return m_courses.AsReadOnly();
            }
        }

        public int courseSize
        {
            get
            {
                // Size of the first course; First() throws InvalidOperationException when the
                // diagram was built with no descriptors.
                return m_courses.First().size;
            }
        }

        public void initAllAndInvoke()
        {
            // The loop runs later through beginInvoke, so this method can return before
            // initCourseData has run on any course.
            m_appRemote.invokeObject.beginInvoke(new Action(() =>
            {
                foreach (var c in m_courses)
                {
                    c.initCourseData();
                }
            }));
        }
    }
}
