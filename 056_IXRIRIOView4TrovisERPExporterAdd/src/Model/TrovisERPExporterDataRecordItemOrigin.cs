using System;
using System.Linq;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// Enumerates the possible origins of a <see cref="TrovisERPExporterDataRecordItem"/> object.
    /// </summary>
    [Flags]
    public enum TrovisERPExporterDataRecordItemOrigin
    {
        /// <summary>
        /// The data record item was created from the mapping file.
        /// </summary>
        MappingFile = 0x01,

        /// <summary>
        /// The data record item was created from the database.
        /// </summary>
        Database = 0x02,

        /// <summary>
        /// The data record item was created from mapping file and the database.
        /// </summary>
        Both = MappingFile | Database
    }
}
