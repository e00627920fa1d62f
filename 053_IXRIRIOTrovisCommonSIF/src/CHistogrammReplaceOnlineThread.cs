/*
 * Polls a cyclic read group over a client connection on a worker thread and copies fresh values
 * into the parent's bar graph. The parent supplies the group name and item ids, and the thread
 * registers one CReadWriteParameter per item for cyclic reading. Until termination is requested,
 * each pass collects the entries that carry a nonzero timestamp and no error, then applies them in
 * a delegate that runs through the invoke object when invoke is required and directly otherwise.
 * The group is cleared when the loop ends, and also after an exception once the group exists.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisCommonSIF
{
    /// <summary>
    /// Serves as a worker thread that is polling controller parameters
    /// from the controler unit
    /// </summary>
    public class CHistogrammReplaceOnlineThread :
        CMyWorkerThread
    {
        /// <summary>
        /// Obtain a reference to the parent
        /// </summary>
        private CHistogrammReplaceSIF m_parentSif;

        /// <summary>
        /// Keeps reference to the protocol adapter that is used by this thread.
        /// </summary>
        private IClientConnection m_protocolAdapter;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_protocolAdapter">The protocol adapter used for reading.</param>
        /// <param name="a_parentSif">The parent SIF.</param>
        public CHistogrammReplaceOnlineThread(
            IClientConnection a_protocolAdapter,
            CHistogrammReplaceSIF a_parentSif)
            : base(a_parentSif.invokeObject)
        {
            m_parentSif = a_parentSif;
            m_protocolAdapter = a_protocolAdapter;
        }

        /// <summary>
        /// Parameterless delegate type for the graph update closure handed to the invoke object.
        /// </summary>
        public delegate void MethodInvoker();

        /// <summary>
        /// Perform the commincation in a separate thread
        /// </summary>
        protected override int workerMain()
        {
            Dictionary<string, int> itemDict;
            List<string> items;

            // Stays null until createReadGroup returns, so the catch block clears a group only if
            // one was created.
            string group = null;

            try
            {
                group = m_parentSif.createReadGroup(out items, out itemDict);
                // Polling interval in milliseconds; for example, a server command delay of 100
                // gives 100 * 4 + 250 = 650.
                int delay = m_protocolAdapter.getServerProperties().nServerCommandDelay * 4 + 250;

                List<CReadWriteParameter> rwPars =
                    new List<CReadWriteParameter>(items.Count);

                foreach (string item in items)
                {
                    // Only the id is set here; the loop reads timeStamp, error and data back from
                    // these same instances.
                    rwPars.Add(new CReadWriteParameter { id = item });
                }

                m_protocolAdapter.readGroupCyclicRegister(
                    group, rwPars);

                while (!m_bTerminate)
                {
                    string[] strItems = null;
                    string[] strData = null;
                    byte[] nResults = null;
                    List<string> lstItems = new List<string>();
                    List<string> lstData = new List<string>();
                    foreach (CReadWriteParameter rwPar in rwPars)
                    {
                        if (rwPar.timeStamp != 0 && (rwPar.error.hasError == false))
                        {
                            lstItems.Add(rwPar.id);
                            lstData.Add(rwPar.data);
                            // Resetting the timestamp marks the value as consumed, so it is not
                            // reported again until the timestamp becomes nonzero again.
                            rwPar.timeStamp = 0;
                        }
                    }
                    strItems = lstItems.ToArray();
                    strData = lstData.ToArray();
                    // Freshly allocated and zero-filled, so the bit-0 test below takes the parse
                    // branch for every collected item.
                    nResults = new Byte[strData.Length];
                    if (strItems.Length > 0)
                    {
                        MethodInvoker upd = delegate
                        {
                            // Maps each collected id to its position in strItems and strData, so
                            // graph ids can be looked up without a linear search.
                            Dictionary<string, int> keyToIndex = new Dictionary<string, int>(strItems.Length);
                            for (int i = 0; i < strItems.Length; i++)
                            {
                                keyToIndex.Add(strItems[i], i);
                            }

                            CWPFGraphInfo myGraphInfo = m_parentSif.graphInfo;
                            // The position of an id in YCommIDs is the bar index, so bar i gets x
                            // = i; ids with no new value leave their bar untouched.
                            for (int i = 0; i < myGraphInfo.YCommIDs.Count; i++)
                            {
                                if (keyToIndex.ContainsKey(myGraphInfo.YCommIDs[i]))
                                {
                                    int a_nIndex = keyToIndex[myGraphInfo.YCommIDs[i]];
                                    if ((nResults[a_nIndex] & 1) == 0)
                                    {
                                        double res = 0;
                                        // Invariant culture makes "2.5" parse the same on any
                                        // locale; a value that fails to parse is drawn as 0.
                                        bool b = Double.TryParse(strData[a_nIndex], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out res);
                                        // Fills the bar list with defaults when it is empty, so
                                        // the indexed assignments below have entries to replace.
                                        if (myGraphInfo.barGraph.values.Count == 0)
                                        {
                                            m_parentSif.initDefaultBarGraphValues();
                                        }
                                        if (b == true)
                                        {
                                            // For example, data "2.5" with a convertFactorY of 10
                                            // gives y = 25.
                                            myGraphInfo.barGraph.values[i] = new TBarGraphValue { x = i, y = res * myGraphInfo.convertFactorY };
                                        }
                                        else
                                        {
                                            myGraphInfo.barGraph.values[i] = new TBarGraphValue { x = i, y = 0 };
                                        }
                                    }
                                    else
                                    {
                                        myGraphInfo.barGraph.values[i] = new TBarGraphValue { x = i, y = 0 };
                                    }
                                }

                            }
                            // Lets the parent refresh once, after all bars of this pass have been
                            // updated.
                            m_parentSif.invokedUpdate();
                        };

                        // Marshals the update onto the invoke object's thread when the caller is
                        // not already on it.
                        if (m_IInvokeObject.isInvokeRequired)
                        {
                            m_IInvokeObject.invoke(upd);
                        }
                        else
                        {
                            upd();
                        }

                    }
                    // Waits the same interval after every pass, whether or not any values arrived.
                    sleep(delay);
                }

                // Unregisters the cyclic group on a normal exit from the loop.
                m_protocolAdapter.clearGroup(group);
            }
            catch
            {
                // Cleanup errors are swallowed, so the thread still returns 0 after a failure.
                try
                {
                    if (group != null)
                        m_protocolAdapter.clearGroup(group);
                }
                catch { }
            }
            return 0;
        }

    }
}
