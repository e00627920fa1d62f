using System.Diagnostics;

namespace IXRIRIO.Trovis5578_2_TV4
{
    public static partial class Utility
    {
        /// <summary>
        /// A line of the module's trace output.
        /// </summary>
        public static void debugOut(string a_strText)
        {
            Trace.WriteLine(a_strText);
        }
    }
}
