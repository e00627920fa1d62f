using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// What a screen module knows of one graph of a value table: its meta data and axes, and where
    /// its points come from (the parameters or communication items of the x and y values, their
    /// data type, byte order and conversion factor).
    /// </summary>
    public class CValueTableGraphInfo
    {
        /// <summary>Data type of the values in a byte array read from the device.</summary>
        public enum DataType
        {
            BYTE,
            WORD,
            DWORD,
            INT16,
            INT32,
            FLOAT32
        }

        /// <summary>Byte order of multi-byte values: Intel (least significant first) or Motorola.</summary>
        public enum ByteOrder
        {
            Intel,
            Motorola
        }

        /// <summary>Whether the x values are read (COMM) or run from an offset by a constant step (CONST).</summary>
        public enum XValuesType
        {
            CONST,
            COMM
        }

        public CValueTableGraphInfo()
        {
        }

        public CValueTableGraphInfo(IGraphMetaData a_graphMetaData, CAxeBound a_axeBound, IEnumerable<int> a_nXParameterIDs, IEnumerable<int> a_nYParameterIDs, double a_fConvertFactorX, double a_fConvertFactorY, IEnumerable<string> a_strXCommIDs, IEnumerable<string> a_strYCommIDs)
        {
            graphMetaData = a_graphMetaData;
            axeBound = a_axeBound;
            XParameterIDs = a_nXParameterIDs?.ToList() ?? new List<int>();
            YParameterIDs = a_nYParameterIDs?.ToList() ?? new List<int>();
            convertFactorX = a_fConvertFactorX;
            convertFactorY = a_fConvertFactorY;
            XCommIDs = a_strXCommIDs?.ToList() ?? new List<string>();
            YCommIDs = a_strYCommIDs?.ToList() ?? new List<string>();
            parameterCount = YParameterIDs.Count;
        }

        public IGraphMetaData graphMetaData { get; set; } = new CGraphMetaData();

        public CAxeBound axeBound { get; set; } = new CAxeBound();

        public IList<int> XParameterIDs { get; set; } = new List<int>();

        public IList<int> YParameterIDs { get; set; } = new List<int>();

        public IList<string> XCommIDs { get; set; } = new List<string>();

        public IList<string> YCommIDs { get; set; } = new List<string>();

        public double convertFactorX { get; set; } = 1.0;

        public double convertFactorY { get; set; } = 1.0;

        /// <summary>Number of points (values) of the graph.</summary>
        public int parameterCount { get; set; }

        public DataType dataTypeX { get; set; }

        public DataType dataTypeY { get; set; }

        public ByteOrder byteOrderX { get; set; }

        public ByteOrder byteOrderY { get; set; }

        public XValuesType xValuesType { get; set; } = XValuesType.COMM;

        /// <summary>First x value and step for XValuesType.CONST.</summary>
        public double xValuesOffset { get; set; }

        public double xValuesInc { get; set; } = 1.0;

        /// <summary>Values read in one request (byte arrays).</summary>
        public int maxParametersPerReadX { get; set; } = 1;

        public int maxParametersPerReadY { get; set; } = 1;

        /// <summary>
        /// The parameter that holds the values as an array: its index in the upper 16 bits, the
        /// parameter id in the lower ones; -1 when the values are single parameters.
        /// </summary>
        public int arrayParameterX { get; set; } = -1;

        public int arrayParameterY { get; set; } = -1;
    }
}
