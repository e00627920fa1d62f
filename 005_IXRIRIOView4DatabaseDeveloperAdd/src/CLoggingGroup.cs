using System.Collections.Generic;

using IXRIRIO.View4;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    /// <summary>
    /// One log entry: a headline with its detail lines.
    /// </summary>
    public class CLoggingGroup 
    {
        //Attributes
        public string mainText { get; set; }
        /// <summary>
        /// Null until assigned; the constructor never creates it.
        /// </summary>
        public List<string> subText { get; set; }

        //Constructor
        public CLoggingGroup()
        {

        }

    }
}
