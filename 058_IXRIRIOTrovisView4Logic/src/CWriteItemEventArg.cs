using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief An asynchronous write of the EasyCommunicationAdapter that succeeded.
     **/
    public class CWriteItemEventArg : IWriteItemEventArg
    {
        public CWriteItemEventArg(string a_strItem, string a_strValue)
        {
            item = a_strItem;
            Value = a_strValue;
        }

        public string item { get; }

        public string Value { get; }
    }
}
