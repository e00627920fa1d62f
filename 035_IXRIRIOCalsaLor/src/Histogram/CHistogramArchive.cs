using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.CalsaLor.Histogram
{
    /// <summary>
    /// Stores all histogram-relevant data of an archive: histogram sets (current, min, max) and informations
    /// </summary>
    class CHistogramArchive
    {

        #region members

        /// <summary>
        /// Access to TV main application.
        /// </summary>
        IApplicationControlManagerBase m_appRemoteControl;

        #endregion members

        #region properties

        /// <summary>
        /// Name of archive as used by exporting. Value is wrriten by master object.
        /// </summary>
        public String exportName { get; internal set; }

        /// <summary>
        /// Get the current histogram sets collection.
        /// </summary>
        public IList<CHistogramSet> histogramSets { get; private set; }
        /// <summary>
        /// Gets the data type of the intervall elements.
        /// </summary>
        public CDataDescriptorBase.ReportDataType dataType { get { return m_dataDescriptor.dataType; } }
        /// <summary>
        /// Gets the data size of the intervall elements in byte.
        /// </summary>
        public int dataSize { get { return m_dataDescriptor.size; } }
        /// <summary>
        /// Gets the data type of the interval elements.
        /// Fixed to int32_t because IEEE float elements are converted to int32_t in internal data model.
        /// </summary>
        CDataDescriptorBase m_dataDescriptor = new CDataDescriptorBase(CDataDescriptorBase.ReportDataType.INT32);

        #endregion properties

        #region construction - initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_nSetsCount">Count of the histogram sets (current, min, max).</param>
        /// <param name="a_nObjectId">Id of parent object.</param>
        /// <param name="a_nFirstParameterId">Id of first parameter for readin/writing.</param>
        /// <param name="a_strExportName">Name of archive used by exporting.</param>
        /// <param name="a_database">Access to a sample database.</param>
        /// <param name="a_appRemoteControl">Access to TV main application.</param>
        public CHistogramArchive(int a_nSetsCount, int a_nIntervalCount, int a_nObjectID, UInt16 a_nFirstParameterID,String a_strExportName, IBaseDatabase a_database, IApplicationControlManagerBase a_appRemoteControl)
        {
            // The sets count gives the length of a fixed-size array, so histogramSets can never
            // grow.
            histogramSets = new CHistogramSet[a_nSetsCount];
            for (int i = 0; i < a_nSetsCount; i++)
            {
                //------------> id calc: ObjectId 16 bit a_nFirstParameterId(already shifted) 16 bit a_nIntervalCount
                histogramSets[i] = new CHistogramSet(a_nObjectID, (UInt16)(a_nFirstParameterID | (i << 8)), a_nIntervalCount, a_database);
            }
            m_appRemoteControl = a_appRemoteControl;
            exportName = a_strExportName;
        }

        /// <summary>
        /// Sets the data type of the histogram data.
        /// </summary>
        public void setDataType(CDataDescriptorBase.ReportDataType a_DataType)
        {
            // Replaces the descriptor object. setData calls already queued keep using whatever
            // descriptor is current when they run.
            m_dataDescriptor = new CDataDescriptorBase(a_DataType);
        }

        #endregion construction - initialization


        #region public methods

        /// <summary>
        /// Sets the data of the histogramm element.
        /// </summary>
        /// <param name="a_nSetIndex">Set of the handled histogram element(Start, Min, Max).</param>
        /// <param name="a_strData">String with the already formated data.</param>
        public void setData(int a_nSetIndex, String a_strData)
        {
            // The update is marshalled through the application's invoke object so histogram sets
            // are only changed on that context, not on the polling thread.
            MethodInvoker st = new MethodInvoker(delegate()
            {
                histogramSets[a_nSetIndex].setData(a_strData, m_dataDescriptor);
            });

            m_appRemoteControl.invokeObject.invoke(st);
        }

        /// <summary>
        /// Sets the data of the histogramm element.
        /// </summary>
        /// <param name="a_nSetIndex">Set of the handled histogram element(Start, Min, Max).</param>
        /// <param name="a_nIntercal">Index of the histogram element.</param>
        /// <param name="a_nValue">New value of the histogram element.</param>
        /// <param name="a_source">Source of the value (online, archive, file).</param>
        public void setData(int a_nSetIndex, int a_nIntercal, int a_nValue, TParameterDataSource a_source)
        {
            // Unlike the string overload, this writes directly on the calling thread without
            // invoking.
            histogramSets[a_nSetIndex].setData(a_nIntercal, a_nValue, a_source);
        }

        /// <summary>
        /// Returns the data of the histogramm element.
        /// </summary>
        /// <param name="a_nSetIndex">Set of the handled histogram element(Start, Min, Max).</param>
        /// <param name="a_nIntercal">Index of the histogram element.</param>
        /// <returns>Value of the histogram element.</returns>
        public int getData(int a_nSetIndex, int a_nInverval)
        {
            return histogramSets[a_nSetIndex].getData(a_nInverval);
        }

        /// <summary>
        /// Gets the first parameter index of an archive.
        /// </summary>
        /// <param name="a_nSetIndex">Index of the histrgram set inside the histogram.</param>
        public int getFirstParameterIndex(int a_nSetIndex)
        {
            return histogramSets[a_nSetIndex].firstObjectParameterIndex;
        }

        /// <summary>
        //  Clears the data of the all histogram sets inside the archive.
        /// </summary>
        public void clear()
        {
            // Clearing is marshalled the same way as setData so it does not overlap updates queued
            // there.
            MethodInvoker st = new MethodInvoker(delegate()
            {
                foreach (CHistogramSet histogramSet in histogramSets)
                {
                    histogramSet.clear();
                }
            });

            m_appRemoteControl.invokeObject.invoke(st);
        }

        #endregion public methods
    }
}
