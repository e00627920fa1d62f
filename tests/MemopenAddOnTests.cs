using System;
using System.IO;
using IXRIRIO.MemopenAddOn;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The memory pen add-on's logging database: the data block struct that a pen's logging records
    /// are split by (the logging dialog reads them block by block).
    /// </summary>
    public class MemopenAddOnTests : IDisposable
    {
        /// <summary>
        /// TIME takes 2 bytes, &amp;100 takes 2 and &amp;101 takes 1, so the struct is 5 bytes.
        /// </summary>
        private const string DATABASE =
            "<TurboDataSet>" +
            "<Table Name=\"Parameters\"><Column Name=\"ID\"/><Column Name=\"TYPE\"/>" +
            "<Row><Item>TIME</Item><Item>INTEL WORD</Item></Row>" +
            "<Row><Item>&amp;100</Item><Item>INTEL INT2</Item></Row>" +
            "<Row><Item>&amp;101</Item><Item>BYTE</Item></Row>" +
            "</Table>" +
            "<Table Name=\"Commands\"><Column Name=\"ID\"/><Column Name=\"STRUCT\"/><Column Name=\"READABLE\"/><Column Name=\"WRITEABLE\"/>" +
            "<Row><Item>STRUCT_DATABLOCK</Item><Item>TIME;&amp;100;&amp;101</Item><Item>0</Item><Item>0</Item></Row>" +
            "</Table>" +
            "</TurboDataSet>";

        private readonly string m_strFile = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(m_strFile);
        }

        [Fact]
        public void loggingBlockIsSplitOntoTheParametersOfTheDataBlockStruct()
        {
            // Each "&amp;" in the XML becomes "&", so the ids read back as "&100" and "&101".
            File.WriteAllText(m_strFile, DATABASE);
            CMempenLoggingDatabase database = new CMempenLoggingDatabase();
            database.loadXML(m_strFile);

            var structure = database.structDict["STRUCT_DATABLOCK"];
            Assert.Equal(5, structure.size.totalBytes);
            // Intel order is low byte first. 3C 00 gives 60; 38 FF gives 0xFF38, which is -200 as
            // a signed value; 07 gives 7.
            Assert.True(structure.setParameterValuesFromByteArray(new byte[] { 0x3C, 0x00, 0x38, 0xFF, 0x07 }, 0, 5, false));

            Assert.Equal(new[] { "TIME", "&100", "&101" }, structure.parameters.ConvertAll(p => p.id));
            Assert.Equal(new[] { "60", "-200", "7" }, structure.parameters.ConvertAll(p => p.parameterValue));
        }
    }
}
