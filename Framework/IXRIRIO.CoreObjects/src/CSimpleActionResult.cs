namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Result of a device hook: whether it succeeded.
    /// </summary>
    public class CSimpleActionResult : IActionResult
    {
        /// <summary>
        /// A result made without an argument is a success.
        /// </summary>
        public CSimpleActionResult()
            : this(true)
        {
        }

        public CSimpleActionResult(bool a_bSuccess)
        {
            success = a_bSuccess;
        }

        public virtual bool success { get; }

        /// <summary>
        /// Lets a hook return true or false where a result is expected.
        /// </summary>
        public static implicit operator CSimpleActionResult(bool a_bSuccess)
        {
            return new CSimpleActionResult(a_bSuccess);
        }
    }
}
