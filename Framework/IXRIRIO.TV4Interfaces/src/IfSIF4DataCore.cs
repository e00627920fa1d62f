using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The data part of a screen module (SIF) of a directory.
    /// </summary>
    public interface IfSIF4DataCore
    {
        void create(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
        void updateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
        void updateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
        void setLanguage(string a_language);

        /// <summary>The connection to the device that read, write and online mode use.</summary>
        void setCommunication(IClientConnection a_Sdc);

        /// <summary>Reads the screen's data from the device (after its directory's parameters).</summary>
        TParameterErrorInfo read(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate);

        /// <summary>The number of progress steps of read.</summary>
        int getReadItemCount();

        /// <summary>Online mode started or ended.</summary>
        void setOperatingMode(bool a_isOnlineActive);

        /// <summary>Set by the program: the data core asks for its GUI to be created.</summary>
        createGUIRequestedDelegate createGUIRequestedEvent { get; set; }

        /// <summary>Set by the program: the data core tells that its data changed.</summary>
        WM_UpdateDelegate WM_UpdateEvent { get; set; }

        /// <summary>Adds the data of the screen module to a data set (export of the directory).</summary>
        void exportToDataSet(CTurboDataSet a_dataSet);
    }
}
