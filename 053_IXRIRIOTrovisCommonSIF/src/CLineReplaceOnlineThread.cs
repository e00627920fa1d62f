/*
 * Keeps the line graphs of a CLineXYReplaceSIF in step with live device values on a worker thread.
 * workerMain asks the parent for its deduplicated item list, registers it once as a cyclic read
 * group and then polls the registered CReadWriteParameter entries, taking only those with a
 * nonzero timeStamp and no error. Each pass hands the fresh ids and values to a delegate that
 * rewrites the matching graph points and calls the parent's invokedUpdate to redraw; the delegate
 * runs through the invoke object when required. When the loop ends, normally or by an exception,
 * the group is cleared, and the method returns 0 in both cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;
using System.Windows;
using System.Globalization;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;


namespace IXRIRIO.TrovisCommonSIF
{
    /// <summary>
    /// Created, started and stopped by CLineXYReplaceSIF.verifyOnlineMode; it reads the parent's
    /// graphInfos and item layout and writes into the parent's graph points.
    /// </summary>
    public class CLineReplaceOnlineThread : CMyWorkerThread
    {
        /// <summary>
        /// Parameterless delegate type that wraps one pass's graph update, so it can be handed to
        /// the invoke object or called directly.
        /// </summary>
        public delegate void MethodInvoker();

        /// <summary>
        /// Parent whose graphInfos are rewritten and whose createReadGroup fixes the order of the
        /// items.
        /// </summary>
        private CLineXYReplaceSIF m_parentSif = null;
        /// <summary>
        /// Connection used to register, poll and clear the cyclic read group.
        /// </summary>
        private IClientConnection m_protocolAdapter = null;

        /// <summary>
        /// The base receives the parent SIF's invokeObject; workerMain later checks m_IInvokeObject
        /// to decide whether the update must be invoked.
        /// </summary>
        public CLineReplaceOnlineThread(IClientConnection a_protocolAdapter,
            CLineXYReplaceSIF a_parentSif)
            : base(a_parentSif.invokeObject)
        {
            this.m_parentSif = a_parentSif;
            this.m_protocolAdapter = a_protocolAdapter;
        }

        protected override int workerMain()
        {
            Dictionary<string, int> dictItems;
            // Declared outside the try so the catch block can still clear the group if it was
            // already created.
            string strGroup = null;

            try
            {
                List<String> strItems;
                // strItems is the deduplicated id list and dictItems maps each id to its position
                // in it; rwItems below is built in the same order, so a dictItems index is also an
                // rwItems index.
                strGroup = m_parentSif.createReadGroup(out strItems, out dictItems);

                // The poll interval grows with the server command delay: a delay of 100 gives 100
                // * 4 + 250 = 650, which is passed to sleep at the end of each pass.
                int iWaitTime = (m_protocolAdapter.getServerProperties().nServerCommandDelay * 4)
                    + 250;


                // start the cyclic register counter
                List<CReadWriteParameter> rwItems = new List<CReadWriteParameter>(strItems.Count);
                foreach (String item in strItems)
                {
                    rwItems.Add(new CReadWriteParameter() { id = item });
                }
                // The loop below never requests values itself; it relies on these same entries
                // being updated in place after registration.
                m_protocolAdapter.readGroupCyclicRegister(strGroup, rwItems);

                // Repeats until the worker's terminate flag is set; each pass collects changes,
                // applies them, then sleeps.
                while (!m_bTerminate)
                {
                    string[] strItems0 = null;
                    string[] strData = null;
                    byte[] nResults = null;

                    List<string> strItemList = new List<string>();
                    List<string> strDataList = new List<string>();

                    foreach (CReadWriteParameter rw in rwItems)
                    {
                        // A nonzero timeStamp marks a value delivered since the last pass, and
                        // resetting it to 0 consumes it, so unchanged items are not applied twice.
                        // An entry with an error keeps its timeStamp and is checked again on every
                        // pass.
                        if (rw.timeStamp != 0)
                        {
                            if (!rw.error.hasError)
                            {
                                strItemList.Add(rw.id);
                                strDataList.Add(rw.data);

                                rw.timeStamp = 0;
                            }
                        }
                    }
                    strItems0 = strItemList.ToArray();
                    strData = strDataList.ToArray();

                    nResults = new byte[strData.Length];

                    // With nothing changed, no UI call is made and the thread only sleeps.
                    if (strItems0.Length > 0)
                    {
                        // translate a_strItems to dictionary
                        MethodInvoker invoker = delegate
                        {
                            // Maps each changed id to its slot in strItems0 and strData. The ids
                            // are unique because createReadGroup drops duplicates, so Add never
                            // meets a repeated key.
                            Dictionary<string, int> strItemsToIndexDict = new Dictionary<string, int>(strItems0.Length);

                            for (int i = 0; i < strItems0.Length; i++)
                            {
                                strItemsToIndexDict.Add(strItems0[i], i);
                            }

                            foreach (CWPFGraphInfo info in m_parentSif.graphInfos)
                            {
                                // Point j of the graph pairs with XCommIDs[j]; only ids that
                                // changed in this pass touch their point.
                                for (int j = 0; j < info.XCommIDs.Count; j++)
                                {
                                    if (strItemsToIndexDict.ContainsKey(info.XCommIDs[j]))
                                    {
                                        int index = strItemsToIndexDict[info.XCommIDs[j]];

                                        if ((nResults[index] & (byte)TSifParameterType.OUT) == 0)
                                        {
                                            double value = 0.0;
                                            bool successfulConverted =
                                                double.TryParse(strData[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value);

                                            // Sets only x, scaled by convertFactorX, and keeps the
                                            // old y. A value that fails to parse gives x = 0 and
                                            // hides the point.
                                            info.lineGraph.dataCore.graphPoints[j] =
                                                new TGraphPoint()
                                                {
                                                    x = value * info.convertFactorX,
                                                    y = info.lineGraph.dataCore.graphPoints[j].y,
                                                    isVisible = successfulConverted
                                                };
                                        }
                                        else
                                        {
                                            info.lineGraph.dataCore.graphPoints[j] =
                                                new TGraphPoint()
                                                {
                                                    x = info.lineGraph.dataCore.graphPoints[j].x,
                                                    y = info.lineGraph.dataCore.graphPoints[j].y,
                                                    isVisible = false
                                                };
                                        }
                                    }
                                }

                                double xZero = 0.0;
                                // The first X item is looked up through dictItems, the full-list
                                // index, and read from rwItems, which follows the same full-list
                                // order and keeps the latest value even if it did not change now.
                                string strXZero = rwItems[dictItems[info.XCommIDs[0]]].data;
                                // If the first X value is missing or is not a number, TryParse
                                // leaves xZero at 0.
                                double.TryParse(strXZero, NumberStyles.Float, CultureInfo.InvariantCulture, out xZero);
                                for (int j = 0; j < info.YCommIDs.Count; j++)
                                {
                                    // Y ids are matched the same way, with point j pairing with
                                    // YCommIDs[j].
                                    if (strItemsToIndexDict.ContainsKey(info.YCommIDs[j]))
                                    {
                                        int index = strItemsToIndexDict[info.YCommIDs[j]];

                                        if ((nResults[index] & (byte)TSifParameterType.OUT) == 0)
                                        {
                                            double value = 0.0;
                                            bool successfulConverted =
                                                double.TryParse(strData[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value);

                                            // check XCommIDs.Count
                                            if (info.XCommIDs.Count > 1)
                                            {
                                                // With several X items, each point keeps the x set
                                                // by the X loop above and only its y changes.
                                                info.lineGraph.dataCore.graphPoints[j] =
                                                    new TGraphPoint()
                                                    {
                                                        x = info.lineGraph.dataCore.graphPoints[j].x,
                                                        y = value * info.convertFactorY,
                                                        isVisible = successfulConverted
                                                    };
                                            }
                                            else
                                            {
                                                // With a single X item, its value is the spacing
                                                // between points: an xZero of 2.5 puts point 3 at x
                                                // = 7.5, and point 0 is always at 0. convertFactorX
                                                // is not applied here.
                                                info.lineGraph.dataCore.graphPoints[j] =
                                                    new TGraphPoint()
                                                    {
                                                        x = xZero * j,
                                                        y = value * info.convertFactorY,
                                                        isVisible = successfulConverted
                                                    };
                                            }
                                        }
                                        else
                                        {
                                            // check XCommIDs.Count
                                            if (info.XCommIDs.Count > 1)
                                            {
                                                info.lineGraph.dataCore.graphPoints[j] =
                                                    new TGraphPoint()
                                                    {
                                                        x = info.lineGraph.dataCore.graphPoints[j].x,
                                                        y = info.lineGraph.dataCore.graphPoints[j].y,
                                                        isVisible = false
                                                    };
                                            }
                                            else
                                            {
                                                info.lineGraph.dataCore.graphPoints[j] =
                                                    new TGraphPoint()
                                                    {
                                                        x = xZero * j,
                                                        y = info.lineGraph.dataCore.graphPoints[j].y,
                                                        isVisible = false
                                                    };
                                            }
                                        }
                                    }
                                }
                            }

                            // Redraws once after all graphs are updated, so a pass triggers a
                            // single update of every graph.
                            m_parentSif.invokedUpdate();
                        };

                        if (m_IInvokeObject.isInvokeRequired)
                        {
                            m_IInvokeObject.invoke(invoker);
                        }
                        else
                        {
                            invoker();
                        }
                    }

                    // Sleeps after every pass, including passes with no changes.
                    sleep(iWaitTime);
                }

                // Normal exit after termination releases the server group.
                m_protocolAdapter.clearGroup(strGroup);
            }
            catch
            {
                
                // Any exception ends the thread. The group is still released if createReadGroup
                // succeeded, and a failure while clearing it is ignored.
                try
                {
                    if (strGroup != null)
                    {
                        m_protocolAdapter.clearGroup(strGroup);
                    }
                }
                catch
                {

                }
            }

            // Returns 0 whether the loop ended normally or by an exception.
            return 0;
        }
    }
}
