using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Platform side of the program logic: communication libraries, screen modules, version
     * information, help files, local files and file name settings.
     **/
    public interface ITrovisView4LogicProvider
    {
        bool showStringIDs { get; }

        ISdcBaseGUI createCommunicationInterface(String a_strLibrary, CTV4BaseDatabase a_database);

        int onlineTimerPeriod { get; }

        int onlineReactivationTime { get; }

        CTV4VersionInfo getVersionInfo(CTV4BaseDatabase a_database);

        IfSIF4DataCore createSIFDataCore(string a_strCoreTypeName, string a_strAssemblyName);

        IEnumerable<string> getHelpFileDirectories(CTV4BaseDatabase a_database);

        bool isHelpFileAvailable(string a_strPathOrName);

        void newFile(String a_strModuleKey, Int32 a_nVersionNr, String[] a_strAddCommandLineArgs);

        void setIsFilenameFormatEnabled(CTV4BaseDatabase a_database, bool a_bEnabled);

        bool getIsFilenameFormatEnabled(CTV4BaseDatabase a_database);

        string getFilenameFormatString(CTV4BaseDatabase a_database);

        void setFilenameFormatString(CTV4BaseDatabase a_database, string a_strFileNameFormatString);

        string lastUsedModule { get; set; }

        string localFilesPath { get; }

        string getLocalFamilyFilesPath(string a_strModuleFullKey);

        string getLocalModuleFilesPath(string a_strModuleFullKey);

        bool isInGUIMode { get; }

        string getScs2InfoPath(CTV4BaseDatabase a_database);

        CSIFWrapper createSIFWrapper(IBaseDirectory a_Directory, IApplicationInfo a_appInfo);
    }
}
