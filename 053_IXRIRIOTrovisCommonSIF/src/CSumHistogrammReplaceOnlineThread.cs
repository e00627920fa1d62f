/*
 * Polls a cyclic read group on a client connection and copies fresh values into the parent SIF's
 * rawValues, matched by position in YCommIDs. It then triggers the parent's point recalculation.
 * The group comes from the parent, its parameters are registered, and the loop runs until
 * m_bTerminate is set. Each pass takes the entries that have a new, error-free reading, consumes
 * them, and sleeps. The group is cleared on normal exit, and also after a CGetLastErrorException.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationUtils;
using IXRIRIO.PureBaseTools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IXRIRIO.TrovisCommonSIF
{
    public class CSumHistogrammReplaceOnlineThread : IXRIRIO.PureBaseTools.CMyWorkerThread
    {
        #region Fields
        private CSumHistogrammReplaceSIF m_parentSif;
        IClientConnection m_protocolAdapter; 

        #endregion

        /// <summary>
        /// The base worker gets the parent's invokeObject.
        /// </summary>
        public CSumHistogrammReplaceOnlineThread(IClientConnection a_protocolAdapter, CSumHistogrammReplaceSIF a_parentSif) : base(a_parentSif.invokeObject)
        {
            m_parentSif = a_parentSif;
            m_protocolAdapter = a_protocolAdapter;
        }
        protected override int workerMain()
        {
            Dictionary<string, int> idDict;
            List<string> idList;
            string groupName = null;
            try
            {
                groupName = m_parentSif.createReadGroup(out idList, out idDict);

                // For example, a server command delay of 50 gives 50 * 4 + 250 = 450.
                int nCycleTime = m_protocolAdapter.getServerProperties().nServerCommandDelay * 4 + 250;
                //create read array
                List<CReadWriteParameter> readArr = new List<CReadWriteParameter>(idList.Count);
                foreach (string item in idList)
                {
                    // One read parameter per id. The loop later reads timeStamp, error and data
                    // from these same objects after registering them with the connection.
                    readArr.Add(new CReadWriteParameter() { id = item });
                }

                m_protocolAdapter.readGroupCyclicRegister(groupName, readArr);

                while (!m_bTerminate)
                {
                    string[] values = null;
                    string[] dataArr = null;
                    byte[] rwStatusArr = null;
                    {
                        var valuesList = new List<string>();
                        var dataList = new List<string>();
                        foreach (CReadWriteParameter item in readArr)
                        {
                            // A zero timeStamp means the entry has nothing new since it was last
                            // consumed.
                            if (item.timeStamp != 0) //only if we have new data
                            {
                                if (item.error.hasError == false)
                                {
                                    valuesList.Add(item.id);
                                    dataList.Add(item.data);
                                    // Clearing timeStamp marks the reading as consumed, so it is
                                    // picked up again only when a new one arrives.
                                    item.timeStamp = 0;//reset timestamp otherwise new data is not detected
                                }
                            }
                        }
                        values = valuesList.ToArray();
                        dataArr = dataList.ToArray();
                        rwStatusArr = new byte[dataArr.Length];
                    }
                    // The update and recalculation are skipped on a pass with no new data.
                    if (values.Length > 0)//set values read only if we have data
                    {
                        //Get Indices from parameters
                        Dictionary<string, int> dict = new Dictionary<string, int>(values.Length);
                        for (int i = 0; i < values.Length; ++i)
                        {
                            // Add throws ArgumentException if the same id appears twice among the
                            // collected values.
                            dict.Add(values[i], i);
                        }
                        CWPFGraphInfo graphInfo = m_parentSif.graphInfo;

                        //set the new values
                        for (int i = 0; i < graphInfo.YCommIDs.Count; i++)
                        {
                            // i indexes both YCommIDs and rawValues. An id with no new value in
                            // this pass keeps its previous raw value.
                            if (dict.ContainsKey(graphInfo.YCommIDs[i]))
                            {
                                //get index
                                int index = dict[graphInfo.YCommIDs[i]];//data index
                                if ((rwStatusArr[index] & 0x01) == 0)//Readable
                                {
                                    double temp = -1;
                                    // Parses with the invariant culture; if parsing fails,
                                    // TryParse sets temp to 0. The cast truncates toward zero, so
                                    // "12.7" becomes 12 and "-3.9" becomes -3.
                                    bool ret = double.TryParse(dataArr[index], NumberStyles.Float, CultureInfo.InvariantCulture, out temp);
                                    m_parentSif.rawValues[i] = (int)temp;
                                }
                                else
                                {
                                    // -1 marks a value as unreadable.
                                    m_parentSif.rawValues[i] = -1;
                                }
                            }
                        }

                        //fire update of graphs
                        m_parentSif.calcualteAndUpdatePoints();
                    }
                    // Termination is checked only between passes, so stopping can take up to one
                    // cycle time.
                    base.sleep(nCycleTime);
                }

                m_protocolAdapter.clearGroup(groupName);
            }
            catch (CGetLastErrorException)
            {
                // groupName is still null if createReadGroup threw, so there is no group to clear.
                // Errors from clearGroup are ignored, and exception types other than
                // CGetLastErrorException are not caught here.
                try
                {
                    if (groupName != null)
                        m_protocolAdapter.clearGroup(groupName);
                }
                catch
                { }
            }

            // Returns 0 after both normal termination and a CGetLastErrorException.
            return 0;
        }
    }
}
