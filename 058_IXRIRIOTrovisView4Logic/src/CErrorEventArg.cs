using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief A read or write of the EasyCommunicationAdapter that failed.
     **/
    public class CErrorEventArg : IErrorEventArg
    {
        public CErrorEventArg(string a_strItem, string a_strError)
        {
            item = a_strItem;
            error = a_strError;
        }

        public string item { get; }

        public string error { get; }
    }
}
