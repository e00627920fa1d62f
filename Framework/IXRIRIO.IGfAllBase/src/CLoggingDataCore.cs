using System;
using System.Collections.Generic;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// Points kept in the order they were logged, in a plain List&lt;TGraphPoint&gt;.
    /// </summary>
    public class CLoggingDataCore : IDataCore
    {
        private readonly List<TGraphPoint> m_graphPoints = new List<TGraphPoint>();

        public IList<TGraphPoint> graphPoints
        {
            get { return m_graphPoints; }
        }

        public event EventHandler dataUpdatedEvent;

        public void dataUpdated()
        {
            dataUpdatedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
