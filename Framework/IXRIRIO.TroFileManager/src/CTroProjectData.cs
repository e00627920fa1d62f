using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TroFileManager
{
    /// <summary>
    /// The customer data of a parameter file: when it was made and last changed, the project,
    /// where and by whom, further remarks, whether its values come from one consistent source,
    /// and the files stored with it.
    /// </summary>
    public class CTroProjectData : IProjectData
    {
        public DateTime creationTime { get; set; } = DateTime.Now;

        public DateTime lastModifiedTime { get; set; } = DateTime.Now;

        public string projectName { get; set; } = "";

        public string location { get; set; } = "";

        public string author { get; set; } = "";

        public string description { get; set; } = "";

        public bool consistentDataSet { get; set; } = true;

        public List<CAdditionalFileEntry> additionalFileEntries { get; } = new List<CAdditionalFileEntry>();
    }
}
