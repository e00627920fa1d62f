using System;

namespace IXRIRIO.Common
{
    /// <summary>
    /// One step of a sequence of work (see CActivity); a step that fails or is cancelled ends the
    /// sequence.
    /// </summary>
    public interface IActivity
    {
        string name { get; }
        string errorMessage { get; }
        string message { get; }
        bool isFailed { get; }
        bool isCancelled { get; }
        bool isExecuted { get; }

        event EventHandler Executing;
        event EventHandler Executed;
        event EventHandler Reset;

        void execute();
        void cancel();
        void reset();
        void setError(string error);
    }
}
