using System;
using System.Collections.Generic;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// The points of a graph. Whoever changes the points calls dataUpdated, which tells the graphs
    /// that show them to draw again.
    /// </summary>
    public interface IDataCore
    {
        IList<TGraphPoint> graphPoints { get; }

        void dataUpdated();

        event EventHandler dataUpdatedEvent;
    }
}
