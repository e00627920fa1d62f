/*
 * Keeps a histogram whose bars are computed from raw integer counts, and saves both the bars and
 * the counts. onCreate builds the bar graph and the parameter ID lists, then calls reinitialize to
 * size the raw count array to the Y parameter count. That call must come before any read or
 * calculation uses the array. Device reads fill the raw counts and then turn them into percentage
 * bars, while file reads load the stored bar values and counts as they are. If the current user
 * level appears in the update data, the value table shows a second graph of raw counts next to the
 * bars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using System.Resources;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Threading;
using IXRIRIO.CoreObjects;
using System.Globalization;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TroFileManager;
using IXRIRIO.CommonWPFControls;
using System.ComponentModel.Design;

namespace IXRIRIO.TrovisCommonSIF
{
    public class CSumHistogrammReplaceSIF : CHistogrammReplaceSIF
    {
        /// <summary>
        /// Holds one entry per Y parameter and is replaced by reinitialize. The file and device
        /// reads index it with the same i as the X and Y ID lists.
        /// </summary>
        private int[] m_nRawValues = null;
        /// <summary>
        /// Set by onUpdateToSIF from the current user level; it decides which graphs
        /// updateValueTable shows.
        /// </summary>
        private bool m_bShowRawValues = false;
        /// <summary>
        /// The graph named "n" carries the raw counts. It appears only in the value table, and only
        /// while m_bShowRawValues is true.
        /// </summary>
        private CRawValuesGraph m_rawValuesGraph;
        internal int[] rawValues
        {
            get { return this.m_nRawValues; }
            set { this.m_nRawValues = value; }
        }
        /// <summary>
        /// Calls itself again on the control's dispatcher when it is entered from another thread.
        /// Only positive counts go into the sum, but every count produces a bar. For counts {2, 6,
        /// 0}, the sum is 8 and the bars are 25, 75 and 0 percent, each multiplied by
        /// convertFactorY.
        /// </summary>
        internal void calcualteAndUpdatePoints()
        {
            if (!m_ctrlIGfWPFControl.Dispatcher.CheckAccess())
            {
                m_ctrlIGfWPFControl.Dispatcher.Invoke(new IXRIRIO.PureBaseTools.MethodInvoker(calcualteAndUpdatePoints));
                return;
            }

            this.graphInfo.barGraph.values.Clear();
            
            double sum = 0;
            for (int i = 0; i < this.m_nRawValues.Length; i++)
            {
                if (this.m_nRawValues[i] > 0)
                {
                    sum += (double)this.m_nRawValues[i];
                }
            }
            
            // When no count is positive, the division is skipped and reinitialize resets the graph
            // and replaces the raw array with zeros.
            if (sum == 0)
            {
                this.reinitialize();
            }
            else
            {
                for (int i = 0; i < this.m_nRawValues.Length; i++)
                {
                    this.graphInfo.barGraph.values.Add(new TBarGraphValue() { x = i, y = ((double)this.m_nRawValues[i] / sum * 100.0) * this.graphInfo.convertFactorY });
                }
            }

            // The bar values list has changed, so a redraw is requested.
            m_graphInfo.barGraph.InvalidateVisual();
        }
        /// <summary>
        /// reinitialize runs first so the raw array is sized before it is indexed. Commas become
        /// dots, so "12,5" parses as 12.5 under the invariant culture. A bar value that cannot be
        /// parsed becomes 0. Raw values are cut toward zero by the int cast, so "3.9" becomes 3,
        /// and a failed parse leaves 0.
        /// </summary>
        public override void readFromFile(CTroFile a_file)
        {
            this.reinitialize();

            this.m_graphInfo.barGraph.values.Clear();
            for (int i = 0; i < this.m_graphInfo.XParameterIDs.Count; i++)
            {
                string strValue = a_file.parameterData.getByTroItem(this.m_graphInfo.XParameterIDs[i].ToString()).Value.Replace(',', '.');
                double tempVal = 0;
                bool bparseOk = true;
                bparseOk &= double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out tempVal);
                if (bparseOk)
                {
                    this.m_graphInfo.barGraph.values.Add(new TBarGraphValue() { x = i, y = tempVal * this.m_graphInfo.convertFactorY });
                }
                else
                {
                    this.m_graphInfo.barGraph.values.Add(new TBarGraphValue() { x = i, y = 0 });
                }

                string strRawValue = a_file.parameterData.getByTroItem(this.m_graphInfo.YParameterIDs[i].ToString()).Value.Replace(',', '.');
                double dRawValue = 0;
                bparseOk &= double.TryParse(strRawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dRawValue);
                this.m_nRawValues[i] = (int)dRawValue;
            }

            // Data that matches the file counts as unmodified.
            this.isModified = false;

            this.update();
            this.updateValueTable();
        }
        /// <summary>
        /// Writes two parameters for each X ID: the bar value divided back by convertFactorY under
        /// its X ID, and the raw count under its Y ID with the matching comm ID. Example: a bar of
        /// 50 with factor 2 is written as "25". An index with no bar is written with state 1 and
        /// zero values; an index with a bar uses state 2.
        /// </summary>
        public override void writeToFile(CTroFile a_file)
        {
            for (int i = 0; i < this.m_graphInfo.XParameterIDs.Count; i++)
            {
                int n_state = 1;
                double fVal = 0;
                int nRawVal = 0;

                if (i < this.m_graphInfo.barGraph.values.Count)
                {
                    n_state = 2;
                    fVal = this.m_graphInfo.barGraph.values[i].y;
                    nRawVal = this.m_nRawValues[i];
                }

                a_file.parameterData.add(new CTroParameter(this.m_graphInfo.XParameterIDs[i].ToString(), (fVal / this.m_graphInfo.convertFactorY).ToString(CultureInfo.InvariantCulture), "", n_state));
                a_file.parameterData.add(new CTroParameter(this.m_graphInfo.YParameterIDs[i].ToString(), (nRawVal).ToString(), this.m_graphInfo.YCommIDs[i].ToString(), n_state));
            }
            this.isModified = false;
        }
        protected override void createOnlineThread()
        {
            this.m_OnlineThread = new CSumHistogrammReplaceOnlineThread(this.clientConnection, this);
        }
        /// <summary>
        /// Reads YParameterIDs, so it can only be called after m_graphInfo has been assigned;
        /// onCreate keeps that order. The array is replaced before the base reset runs.
        /// </summary>
        public override void reinitialize()
        {
            this.m_nRawValues = new int[this.m_graphInfo.YParameterIDs.Count];

            for (int i = 0; i < this.m_nRawValues.Length; i++)
            {
                this.m_nRawValues[i] = 0;
            }
            base.reinitialize();
        }
        /// <summary>
        /// Throws if a control already exists, so creation happens once per instance. createControl
        /// uses up the leading parameters and moves i forward. The rest are read in this order: a Y
        /// ID range, the Y factor, an X ID range, the X factor, and a Y comm ID range.
        /// </summary>
        protected override object onCreate(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            if (m_ctrlFrameworkElement != null)
            {
                throw new System.InvalidOperationException();
            }

            this.m_rawValuesGraph = new CRawValuesGraph(this)
            {
                graphName = "n",
                graphShortName = "n"
            };

            int i = 0;

            CBarGraph barGraph = this.createControl(a_params, ref i);

            // The raw graph shares the bar control's X axis but has its own unitless "n" Y axis,
            // with labels formatted as whole numbers.
            this.m_rawValuesGraph.xAxeCore = this.m_ctrlIGfWPFControl.XAxes[0].axeCore;
            this.m_rawValuesGraph.yAxeCore = (new CYAxe() { axeName = "n", axeUnit = "" }).axeCore;
            this.m_rawValuesGraph.fixedYFormatString = "0";

            
            List<int> yParameterIDs = new List<int>();
            // Each range is a triple of first, last and step, and last is included: 10, 14, 2
            // gives 10, 12, 14.
            for(int j =  a_params[i].intValue; j <= a_params[i+1].intValue; j+= a_params[i+2].intValue)
            {
                yParameterIDs.Add(j);
            }
            i += 3;
            
            double convertFactorY = a_params[i].doubleValue;
            i++;
            List<int> xParameterIDs = new List<int>();
            for (int j = a_params[i].intValue; j <= a_params[i+1].intValue; j += a_params[i+2].intValue)
            {
                xParameterIDs.Add(j);
            }
            i += 3;

            double convertFactorX = a_params[i].doubleValue;
            i++;
            List<string> yCommIDs = new List<string>();
            for (int j = a_params[i].intValue; j <= a_params[i+1].intValue; j+= a_params[i+2].intValue)
            {
                yCommIDs.Add(j.ToString());
            }
            i += 3;

            // Passes 0 as the X factor and no X comm IDs. Bars are placed by index, as the x = i
            // values elsewhere show.
            this.m_graphInfo = new CWPFGraphInfo(barGraph, xParameterIDs, yParameterIDs, 0, convertFactorY, null, yCommIDs);
            
            this.reinitialize();
            return m_ctrlFrameworkElement;
        }
        /// <summary>
        /// Starts an asynchronous group read of the requested comm IDs and polls it once a second
        /// until progress reaches 100 or the state is no longer OK. An abort clears the group and
        /// returns CANCELED. Progress is reported against the parameter count, so 50 percent of 40
        /// parameters is reported as 20.
        /// </summary>
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IXRIRIO.TV4Interfaces.progressDelegate a_ProgressDelegate)
        {
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, this.m_strTitle);
            Dictionary<string, int> mapCommIDsToIndex;
            List<string> requestedCommIDs;
            string strGroupName = this.createReadGroup(out requestedCommIDs, out mapCommIDsToIndex);

            CReadWriteParameter[] Parameters = new CReadWriteParameter[requestedCommIDs.Count];
            for (int k = 0; k < Parameters.Length; k++)
            {
                Parameters[k] = new CReadWriteParameter() { id = requestedCommIDs[k] };
            }

            this.clientConnection.readGroupAsync(strGroupName, Parameters);

            Byte progress = 0;

            RWParameterErrorEnum state = RWParameterErrorEnum.OK;
            while (progress < 100 && state == RWParameterErrorEnum.OK)
            {
                if (this.isCommunicationAborted)
                {
                    this.clientConnection.clearGroup(strGroupName);
                    return TParameterErrorInfo.CANCELED;
                }

                Thread.Sleep(1000);
                this.clientConnection.getAsyncGroupState(strGroupName, out state, out progress);
                a_ProgressDelegate((progress * requestedCommIDs.Count / 100), this.getParametersErrorInfo(Parameters), this.m_strTitle);
            }

            this.clientConnection.clearGroup(strGroupName);

            for (Int32 i = 0; i < this.graphInfo.YParameterIDs.Count; i++)
            {
                double tempYValueRaw = 0;
                // mapCommIDsToIndex finds the slot in Parameters that holds each Y comm ID. A
                // value that cannot be parsed becomes 0, and the int cast cuts decimals toward
                // zero.
                bool yOK = !Parameters[mapCommIDsToIndex[this.graphInfo.YCommIDs[i]]].error.hasError;
                string strYVal = (Parameters[mapCommIDsToIndex[this.graphInfo.YCommIDs[i]]].data);
                yOK &= double.TryParse(strYVal, NumberStyles.Float, CultureInfo.InvariantCulture, out tempYValueRaw);
                this.m_nRawValues[i] = (int)tempYValueRaw;

            }
            // The bars are recomputed from the new counts and replace any values loaded from a
            // file.
            this.calcualteAndUpdatePoints();
            this.invokedUpdate();

            this.updateValueTable();

            a_ProgressDelegate(Parameters.Length, this.getParametersErrorInfo(Parameters), this.m_strTitle);

            // Unlike a file read, a device read marks the data as modified.
            this.isModified = true;
            return this.getParametersErrorInfo(Parameters);
        }
        /// <summary>
        /// Runs on the UI thread through invokeObject. The list starts with an optional "Extended"
        /// marker followed by a level count, then the user levels, then the data that
        /// updateShadeMarks reads from index. For ["Extended", 2, 3, 5, …] with user level 5, raw
        /// values are shown and index ends at 4. Without the marker, the first item is skipped and
        /// every other item is treated as a level.
        /// </summary>
        protected override void onUpdateToSIF(IList<ITreeItem> a_dataList, IApplicationInfo a_appInfo)
        {
            Action onUpdateDlg = delegate
            {
                bool oldShowRawValues = this.m_bShowRawValues;
                this.m_bShowRawValues = false;

                int symbolCount = a_dataList.Count - 1;
                int index = 0;
                if(a_dataList[index].Value == "Extended")
                {
                    symbolCount = a_dataList[index + 1].intValue;
                    index++;
                }
                index++;
                TV4Interfaces.IOperatingMode mode = a_appInfo.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode;
                int nUserLevel = mode.getUserLevel();
                for (int i = 0; i < symbolCount; i++)
                {
                    if (nUserLevel == a_dataList[index].intValue)
                    {
                        this.m_bShowRawValues = true;
                    }
                    index++;
                }


                // The table is refreshed only when the flag has changed.
                if (oldShowRawValues != this.m_bShowRawValues)
                {
                    this.updateValueTable();
                }


                this.updateShadeMarks(a_dataList, ref index);
            };

            this.applicationRemoteControl.invokeObject.invoke(onUpdateDlg);
        }
        /// <summary>
        /// Moves the call to the dispatcher when needed. With raw values on, the table shows both
        /// the bar graph and the raw count graph; otherwise the base table is used.
        /// </summary>
        protected override void updateValueTable()
        {
            if (!m_ctrlIGfWPFControl.Dispatcher.CheckAccess())
            {
                m_ctrlIGfWPFControl.Dispatcher.Invoke(new IXRIRIO.PureBaseTools.MethodInvoker(updateValueTable));
                return;
            }
            if (this.m_bShowRawValues)
            {
                base.m_ctrlValueTableControl.refreshRows(new IValueTableGraph[] { m_graphInfo.barGraph, m_rawValuesGraph });
            }
            else
            {
                base.updateValueTable();
            }
        }
    }
}
