using System;
using System.Collections.Generic;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// Logged points in a COptimizingLoggingList: with optimization enabled, runs of the same value
    /// (to the precision of the logged parameter) keep only their first and last point.
    /// </summary>
    public class COptimizingLoggingDataCore : IDataCore
    {
        private readonly COptimizingLoggingList m_graphPoints = new COptimizingLoggingList();

        public IList<TGraphPoint> graphPoints
        {
            get { return m_graphPoints; }
        }

        public double precision
        {
            get { return m_graphPoints.precision; }
            set { m_graphPoints.precision = value; }
        }

        public bool isOptimizationEnabled
        {
            get { return m_graphPoints.isOptimizationEnabled; }
            set { m_graphPoints.isOptimizationEnabled = value; }
        }

        public event EventHandler dataUpdatedEvent;

        public void dataUpdated()
        {
            dataUpdatedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
