using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The online mode met a problem.
    /// </summary>
    public class COnlineProblemEventArgs : EventArgs
    {
        public enum OnlineModeProblemType
        {
            error,
            deviceBusy
        }

        public COnlineProblemEventArgs(OnlineModeProblemType a_problem)
        {
            onlineModeProblem = a_problem;
        }

        public OnlineModeProblemType onlineModeProblem { get; }
    }
}
