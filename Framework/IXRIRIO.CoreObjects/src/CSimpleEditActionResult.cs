namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Result of an edit hook: true when the edit is to be taken and processed, false when the
    /// edit was cancelled.
    /// </summary>
    public class CSimpleEditActionResult : CSimpleActionResult, IEditActionResult
    {
        public CSimpleEditActionResult()
            : base(true)
        {
        }

        public CSimpleEditActionResult(bool a_bProcess)
            : base(a_bProcess)
        {
        }

        /// <summary>
        /// An edit made in place: the dialog or control (IEmbeddedDialog, IEmbeddedControl) that
        /// the program shows when it asked the hook for an inline edit; null for none.
        /// </summary>
        public object editObject { get; set; }

        public static implicit operator CSimpleEditActionResult(bool a_bProcess)
        {
            return new CSimpleEditActionResult(a_bProcess);
        }

        public static CSimpleEditActionResult Processed
        {
            get { return new CSimpleEditActionResult(true); }
        }

        public static CSimpleEditActionResult DoNotProcess
        {
            get { return new CSimpleEditActionResult(false); }
        }
    }
}
