using System;
using System.Text;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A text parameter (Type STRING): MaxLength in bytes (none: no limit), StringType ASCII,
    /// UTF8 or UTF16.
    /// </summary>
    public class CStringParameter : CBaseParameter, IBaseStringParameter
    {
        public CStringParameter(CBaseDatabase a_database, int a_nId)
            : base(a_database, a_nId)
        {
        }

        protected internal override void load(CTurboDataTable a_table, int a_nRow)
        {
            base.load(a_table, a_nRow);
            maxStringByteLength = CBaseDatabase.parseInt(CBaseDatabase.getItem(a_table, "MaxLength", a_nRow), int.MaxValue);
            stringType = Enum.TryParse(CBaseDatabase.getItem(a_table, "StringType", a_nRow), true, out StringType type) ? type : StringType.ASCII;
        }

        public int maxStringByteLength { get; private set; } = int.MaxValue;

        public StringType stringType { get; private set; }

        /// <summary>
        /// An ASCII string takes the printable characters 32 to 126.
        /// </summary>
        public bool isCharInRange(char a_char)
        {
            return stringType != StringType.ASCII || (a_char >= ' ' && a_char <= '~');
        }

        /// <summary>
        /// The text if it fits the string type and length; null otherwise.
        /// </summary>
        protected override string parseProcessed(string a_strProcessed)
        {
            foreach (char c in a_strProcessed)
            {
                if (!isCharInRange(c))
                {
                    return null;
                }
            }
            int nBytes = stringType == StringType.UTF8 ? Encoding.UTF8.GetByteCount(a_strProcessed)
                : stringType == StringType.UTF16 ? Encoding.Unicode.GetByteCount(a_strProcessed)
                : a_strProcessed.Length;
            return nBytes <= maxStringByteLength ? a_strProcessed : null;
        }
    }
}
