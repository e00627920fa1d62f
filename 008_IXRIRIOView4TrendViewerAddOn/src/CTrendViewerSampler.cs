using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// Records the online values of a trend viewer tab: each time one of its parameters is read
    /// from the device (lastDeviceTimeChangedEvent), a point of its value at the device time,
    /// relative to the first read after going online (t0), is added to the data core of each graph
    /// of the parameter, and the axes grow to hold it. Free of WPF types; the tab hands the
    /// events to the GUI thread through invokeObject and redraws the updated data cores when it
    /// calls flushUpdates.
    /// </summary>
    internal class CTrendViewerSampler
    {
        /// <summary>
        /// OFFLINE ignores device events; ONLINE_START waits for the first event to fix t0; ONLINE
        /// then records points relative to t0.
        /// </summary>
        private enum TOnlineModeState
        {
            OFFLINE,
            ONLINE_START,
            ONLINE
        }

        /// <summary>
        /// Hard cap of points per graph before the oldest block is trimmed.
        /// </summary>
        internal const int MAX_POINT_COUNT = 1048576;
        internal const int REMOVE_POINT_COUNT = 16384;

        private readonly CAxeCore m_xAxeCore;
        private TOnlineModeState m_onlineState = TOnlineModeState.OFFLINE;
        private DateTime m_onlineStartTime = DateTime.MinValue;
        private readonly Dictionary<int, List<KeyValuePair<IDataCore, CAxeCore>>> m_targets = new Dictionary<int, List<KeyValuePair<IDataCore, CAxeCore>>>();
        private readonly HashSet<IBaseTreeNode> m_lastDeviceTimeChangedEventHashSet = new HashSet<IBaseTreeNode>();
        private readonly HashSet<IDataCore> m_pendingUpdates = new HashSet<IDataCore>();

        public CTrendViewerSampler(CAxeCore a_xAxeCore)
        {
            m_xAxeCore = a_xAxeCore;
        }

        /// <summary>
        /// Raised when the first read after going online fixed t0 (onlineStartTime).
        /// </summary>
        public event EventHandler onlineStartedEvent;

        /// <summary>
        /// The thread the points are recorded on (the GUI thread); null records them on the thread
        /// of the device event.
        /// </summary>
        public IInvokeObject invokeObject { get; set; }

        /// <summary>
        /// The least distance in seconds of two points of a graph; a sample closer to the last
        /// point is dropped. Null for none.
        /// </summary>
        public Func<double> minimumSampleDistance { get; set; }

        /// <summary>
        /// Told with each sample whether its parameter has an error.
        /// </summary>
        public Action<bool> setOnlineError { get; set; }

        public DateTime onlineStartTime
        {
            get { return m_onlineStartTime; }
        }

        /// <summary>
        /// The state is set before clearing so the first event after this sets the new t0.
        /// </summary>
        public void start()
        {
            m_onlineState = TOnlineModeState.ONLINE_START;
        }

        public void stop()
        {
            m_onlineState = TOnlineModeState.OFFLINE;
        }

        /// <summary>
        /// The samples of the parameter go into the data core, within the y axis.
        /// </summary>
        public void addTarget(int a_nParameterId, IDataCore a_dataCore, CAxeCore a_yAxeCore)
        {
            if (!m_targets.ContainsKey(a_nParameterId))
            {
                m_targets.Add(a_nParameterId, new List<KeyValuePair<IDataCore, CAxeCore>>(1));
            }
            m_targets[a_nParameterId].Add(new KeyValuePair<IDataCore, CAxeCore>(a_dataCore, a_yAxeCore));
        }

        public void clearTargets()
        {
            m_targets.Clear();
        }

        /// <summary>
        /// Keeps exactly one lastDeviceTimeChanged subscription per child node: new nodes are
        /// subscribed and nodes no longer under the tab are unsubscribed.
        /// </summary>
        public void updateSubscriptions(IList<IBaseTreeNode> a_childNodes)
        {
            foreach (IBaseTreeNode treeNode in a_childNodes)
            {
                if (!m_lastDeviceTimeChangedEventHashSet.Contains(treeNode))
                {
                    ((ITV4Parameter)treeNode.treeItemParameter).lastDeviceTimeChangedEvent += parameter_lastDeviceTimeChangedEvent;
                    m_lastDeviceTimeChangedEventHashSet.Add(treeNode);
                }
            }

            // Removal is collected first because the hash set cannot be modified while it is being
            // enumerated.
            List<IBaseTreeNode> removeNodes = new List<IBaseTreeNode>();
            foreach (IBaseTreeNode treeNode in m_lastDeviceTimeChangedEventHashSet)
            {
                if (!a_childNodes.Contains(treeNode))
                {
                    removeNodes.Add(treeNode);
                }
            }
            foreach (IBaseTreeNode treeNode in removeNodes)
            {
                m_lastDeviceTimeChangedEventHashSet.Remove(treeNode);
                ((ITV4Parameter)treeNode.treeItemParameter).lastDeviceTimeChangedEvent -= parameter_lastDeviceTimeChangedEvent;
            }
        }

        /// <summary>
        /// Tells the data cores that got points since the last call that they changed.
        /// </summary>
        public void flushUpdates()
        {
            foreach (IDataCore dataCore in m_pendingUpdates)
            {
                dataCore.dataUpdated();
            }
            m_pendingUpdates.Clear();
        }

        private void parameter_lastDeviceTimeChangedEvent(object sender, EventArgs e)
        {
            if (m_onlineState == TOnlineModeState.OFFLINE)
            {
                return;
            }

            ITV4Parameter parameter = (ITV4Parameter)sender;
            MethodInvoker mi = delegate
            {
                sample(parameter);
            };

            // Device events can arrive off the UI thread; the work is marshalled so the
            // collections and axes are touched only on the dispatcher.
            if (invokeObject != null && invokeObject.isInvokeRequired) invokeObject.invoke(mi);
            else mi();
        }

        private void sample(ITV4Parameter parameter)
        {
            if (m_onlineState == TOnlineModeState.ONLINE_START)
            {
                // The first device timestamp after going online becomes t0; every x value is
                // seconds relative to it.
                m_onlineStartTime = parameter.lastDeviceTime;
                m_onlineState = TOnlineModeState.ONLINE;
                onlineStartedEvent?.Invoke(this, EventArgs.Empty);
            }
            if (!m_targets.ContainsKey(parameter.id))
            {
                return;
            }
            foreach (KeyValuePair<IDataCore, CAxeCore> target in m_targets[parameter.id])
            {
                IDataCore dataCore = target.Key;
                CAxeCore yAxeCore = target.Value;
                bool hasError = !string.IsNullOrEmpty(parameter.errorMessage);
                // The window-wide error flag follows the most recent parameter event, so
                // one good sample clears an error set by another parameter.
                setOnlineError?.Invoke(hasError);
                bool isOkay = !hasError;

                double fX = (parameter.lastDeviceTime - m_onlineStartTime).TotalSeconds;
                double fMinimumDistance = minimumSampleDistance == null ? 0.0 : minimumSampleDistance();
                if (dataCore.graphPoints.Count > 0 && fMinimumDistance > 0.0)
                {
                    double fDiff = fX - dataCore.graphPoints[dataCore.graphPoints.Count - 1].x;
                    if (fDiff < fMinimumDistance)
                    {
                        // This return leaves the whole sample, so the remaining graphs of this
                        // parameter get no point for this event either.
                        return;
                    }
                }

                double fY = 0.0;
                if (isOkay)
                {
                    CPureFixedAxeCore fixedAxeCore = yAxeCore.pureAxeCore as CPureFixedAxeCore;
                    if (fixedAxeCore != null)
                    {
                        // Combo values are plotted as the index of their text on the fixed
                        // axis; text not on the axis is stored as an invisible point.
                        int nIndex = Array.IndexOf(fixedAxeCore.items, parameter.getProcessed());
                        if (nIndex >= 0)
                        {
                            fY = nIndex;
                        }
                        else
                        {
                            isOkay = false;
                        }
                    }
                    else
                    {
                        // Non-finite converted values are kept as hidden points so gaps
                        // show in the line instead of the axis being scaled to infinity.
                        fY = parameter.getProcessedFromRaw(parameter.Value).convertedValue;
                        isOkay = !double.IsInfinity(fY) && !double.IsNaN(fY);
                    }
                }

                // Once a graph holds 1048576 points the oldest 16384 are dropped before
                // appending, so memory per graph stays bounded.
                if (dataCore.graphPoints.Count >= MAX_POINT_COUNT)
                {
                    if (dataCore is COptimizingLoggingDataCore)
                    {
                        (dataCore.graphPoints as COptimizingLoggingList).RemoveRange(0, REMOVE_POINT_COUNT);
                    }
                    else
                    {
                        (dataCore.graphPoints as List<TGraphPoint>).RemoveRange(0, REMOVE_POINT_COUNT);
                    }
                }

                dataCore.graphPoints.Add(new TGraphPoint
                {
                    x = fX,
                    y = fY,
                    isVisible = isOkay
                });

                // The x axis grows for every point, the y axis only for valid ones, so
                // hidden points never stretch the y scale.
                checkMaxXAxe(m_xAxeCore, fX);
                if (isOkay)
                {
                    checkMaxYAxe(fY, yAxeCore);
                }

                // Data cores are only marked dirty here; flushUpdates redraws them in a batch
                // instead of once per sample.
                m_pendingUpdates.Add(dataCore);
            }
        }

        /// <summary>
        /// Überprüft die Maximum der X-Achse.
        /// </summary>
        /// <param name="a_fX">der zu überpfüfende x-Wert.</param>
        internal static void checkMaxXAxe(CAxeCore xAxeCore, double a_fX)
        {
            // Auto-scroll only when the visible window ends within 1% of the absolute range from
            // the right edge; with absoluteRange 100 the view follows new data only if absoluteMax
            // - currentMax < 1.
            bool bAutoScroll = (xAxeCore.absoluteMax - xAxeCore.currentMax) < (xAxeCore.absoluteRange / 100.0);
            if (a_fX > xAxeCore.absoluteMax)
            {
                // Grow the absolute range to just past the new x, plus a tenth of the visible
                // range as headroom; e.g. absoluteMin 0, currentRange 50, x 120 gives
                // absoluteRange 125.
                xAxeCore.absoluteRange = a_fX - xAxeCore.absoluteMin + xAxeCore.currentRange / 10.0;
                if (bAutoScroll)
                {
                    // absoluteMax already reflects the enlarged range here, so the visible window
                    // is shifted to end exactly at the new maximum.
                    xAxeCore.currentMin = xAxeCore.absoluteMax - xAxeCore.currentRange; 
                }
            }
        }

        /// <summary>
        /// Überprueft und paßt die Y-Achse an.
        /// </summary>
        /// <param name="a_fY">der zu überprüfende y-Wert.</param>
        /// <param name="a_AxeCore">die zu überprüfende Achse.</param>
        private static void checkMaxYAxe(double a_fY, CAxeCore a_AxeCore)
        {
            if (a_fY > a_AxeCore.absoluteMax)
            {
                // The view counts as pinned to the top edge when its maximum lies within the axis
                // precision of the absolute maximum; only then does it grow along with the data.
                bool bAutoScroll = Math.Abs(a_AxeCore.currentMax - a_AxeCore.absoluteMax) < a_AxeCore.currentPrecition;
                // Extend past the new value by 5% of the old absolute range; e.g. absoluteMax 100,
                // range 110, y 120 gives fDiff 20 + 5.5 = 25.5.
                double fDiff = a_fY - a_AxeCore.absoluteMax + (a_AxeCore.absoluteRange * 0.05);
                a_AxeCore.absoluteRange += fDiff;
                if (bAutoScroll)
                {
                    a_AxeCore.currentRange += fDiff;
                }
            }
            if (a_fY < a_AxeCore.absoluteMin)
            {
                // Same rule for the lower edge: the visible window follows only if its minimum
                // sits at the absolute minimum.
                bool bAutoScroll = Math.Abs(a_AxeCore.currentMin - a_AxeCore.absoluteMin) < a_AxeCore.currentPrecition;
                double fDiff = a_AxeCore.absoluteMin - a_fY + (a_AxeCore.absoluteRange * 0.05);
                // Lowering the minimum and widening the range by the same amount keeps the
                // absolute maximum in place.
                a_AxeCore.absoluteMin -= fDiff;
                a_AxeCore.absoluteRange += fDiff;
                if (bAutoScroll)
                {
                    a_AxeCore.currentMin -= fDiff;
                    a_AxeCore.currentRange += fDiff;
                }
            }
        }
    }
}
