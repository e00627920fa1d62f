using System;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Raised by the communication manager when a communication command has ended.
     **/
    public class CCommandDoneEventArgs : EventArgs
    {
        public CCommandDoneEventArgs(string a_strCommandName, bool a_bSuccess, bool a_bCancelled, string a_strErrorText)
        {
            commandName = a_strCommandName;
            success = a_bSuccess;
            cancelled = a_bCancelled;
            errorText = a_strErrorText;
        }

        public string commandName { get; private set; }

        public bool success { get; private set; }

        public bool cancelled { get; private set; }

        public string errorText { get; private set; }
    }
}
