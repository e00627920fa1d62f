using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// What the firmware update manager shows of the update and asks of the user.
    /// </summary>
    internal interface IFirmwareUpdateGUI
    {
        CWPFLanguageResourceManager rm { get; }

        IBaseDatabase database { get; }

        /// <summary>The folder for the update's log and backup files.</summary>
        string getUserFolderDirectory();

        void updateSubFunctionText(string a_strText);

        /// <summary>Percent done; -1 while the time is unknown.</summary>
        void setProgressUpdate(int a_nPercent);

        void showInformation(string a_strText);

        /// <summary>Asks the user to restart the device by hand; false when the user cancels.</summary>
        bool showRestartMessage();

        /// <summary>The update stopped: a_bByUser when the user aborted it.</summary>
        void updateCanceled(bool a_bByUser);

        void processError(string a_strError);

        void completed();
    }
}
