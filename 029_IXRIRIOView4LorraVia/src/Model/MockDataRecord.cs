using System.Collections.Generic;

namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// A data record of the mock data (see MockDataManager) with a note on what it tries.
    /// </summary>
    public class MockDataRecord : RenvirexExportDataRecord
    {
        public MockDataRecord(string a_description, IDictionary<string, string> a_oracleValues)
            : base(a_oracleValues)
        {
            Description = a_description;
        }

        public string Description { get; }
    }
}
