using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.CalsaLor.Histogram
{
    /// <summary>
    /// Base structure for all histograms with only one count (Basic, Travel)
    /// </summary>
    class CHistogramBasicData
    {
        #region members
        /// <summary>
        /// Archive data
        /// </summary>
        CHistogramArchive m_Archive;
        #endregion members

        #region constants
    
        /// <summary>
        /// Parameter size for the requeest telegram for the lifetime histogram
        /// </summary>
        public const int HISTOGRAM_SIZE_LIFETIME = 1;

        #endregion constants

        #region properties

        /// <summary>
        /// Get the count for all intervals
        /// </summary>
        public int intervalCount { get; private set; }
        
        /// <summary>
        /// Object of the histogram archive
        /// </summary>
        internal CHistogramArchive archive
        {
            get { return m_Archive; }
        }
        /// <summary>
        /// Parent object id.
        /// </summary>
        public int objectID
        {
            get { return m_nObjectID; }
        }

        #endregion properties

        #region Construction - initialization

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_nIntervalCount">count of the histogram intervals</param>
        /// <param name="a_nObjectParameterID">first parameter id of the object</param>
        /// <param name="a_database">database access</param>
        /// <param name="a_appRemoteControl">access to remote control</param>
        public CHistogramBasicData(int a_nIntervalCount, int a_nObjectParameterID, IBaseDatabase a_database, IApplicationControlManagerBase a_appRemoteControl)
        {
            intervalCount = a_nIntervalCount;

            // Upper 16 bits hold the object ID and lower 16 bits the first parameter ID, e.g.
            // 0x00120300 gives object 0x12 and parameter 0x0300.
            int nObjectId = (Int32)((a_nObjectParameterID & 0xFFFF0000) >> 16);
            UInt16 nObjectParameterId = (UInt16)(a_nObjectParameterID & 0xFFFF);

            // The basic histogram always has exactly one set, exported under the name "Lifetime".
            m_Archive = new CHistogramArchive(1, intervalCount, nObjectId, nObjectParameterId, "Lifetime", a_database, a_appRemoteControl);

            m_nObjectID = nObjectId;
        }

        #endregion construction - initialization

        /// <summary>
        /// Parent object id.
        /// </summary>
        int m_nObjectID;
    }
}
