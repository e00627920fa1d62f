using System;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A hook of the module database could not be found or failed; names the hook.
    /// </summary>
    public class CHookException : Exception
    {
        public CHookException(string a_strHook, Exception a_innerException)
            : base("Hook " + a_strHook + ": " + a_innerException.Message, a_innerException)
        {
            hook = a_strHook;
        }

        public string hook { get; }
    }
}
