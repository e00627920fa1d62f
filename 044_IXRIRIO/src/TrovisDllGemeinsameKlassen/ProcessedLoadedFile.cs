/*
 * Serializable snapshot of a loaded file's header fields plus the rows of its Parameter table,
 * with row 0 holding the column titles.
 */
using IXRIRIO.TroFileManager;
using System;
using System.Collections.Generic;

namespace TrovisDllGemeinsameKlassen
{
    [Serializable]
    public class ProcessedLoadedFile
    {
        public string database { get; set; }

        public int fileVersion { get; set; }

        public bool state { get; set; }

        public string version { get; set; }

        public List<List<string>> lilisParameterItems;

        public ProcessedLoadedFile(CTroHeaderData HeaderData,List<List<string>> lilisParameterItems)
        {
            this.database = HeaderData.database;
            // A non-numeric or missing fileVersion becomes 0.
            this.fileVersion = int.TryParse(HeaderData.fileVersion, out int nFileVersion) ? nFileVersion : 0;
            // True for "1" or "true" in any case; anything else, including null, gives false.
            this.state = HeaderData.state == "1" || string.Equals(HeaderData.state, "true", StringComparison.OrdinalIgnoreCase);
            this.version = HeaderData.version;
            this.lilisParameterItems = lilisParameterItems;
        }
    }
}
