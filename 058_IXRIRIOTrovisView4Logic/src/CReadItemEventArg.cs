using System.Globalization;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief The value an asynchronous read of the EasyCommunicationAdapter returned.
     **/
    public class CReadItemEventArg : IReadItemEventArg
    {
        public CReadItemEventArg(string a_strItem, string a_strValue)
        {
            item = a_strItem;
            Value = a_strValue;
        }

        public string item { get; }

        public string Value { get; }

        public double doubleValue
        {
            get
            {
                double dValue;
                double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
                return dValue;
            }
        }

        public int intValue
        {
            get { return (int)doubleValue; }
        }

        public override string ToString()
        {
            return item + "=" + Value;
        }
    }
}
