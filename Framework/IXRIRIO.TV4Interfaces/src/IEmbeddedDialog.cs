namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// An edit dialog that a hook hands to the program (as the editObject of its edit result) to
    /// be shown inside the program's window instead of as a window of its own. The program calls
    /// onShow when it shows it; the dialog tells the program through dialogCallbacks when it is
    /// closed.
    /// </summary>
    public interface IEmbeddedDialog
    {
        /// <summary>The WPF element that is shown.</summary>
        object frameworkElement { get; }

        object tag { get; set; }

        IEmbeddedDialogCallbacks dialogCallbacks { get; set; }

        bool isCloseButtonVisible { get; }

        /// <summary>True while the dialog holds changes not yet taken.</summary>
        bool isDataModified { get; }

        void onShow();

        string title { get; set; }
    }
}
