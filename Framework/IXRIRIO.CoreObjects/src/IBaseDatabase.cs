using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A loaded module database: its tables, language, user level and the additional values
    /// (services) that the program registers for add-ons and device modules.
    /// </summary>
    public interface IBaseDatabase
    {
        string moduleName { get; }
        string language { get; set; }
        int userLevel { get; set; }

        /// <summary>The version of the format of the module database.</summary>
        Version databaseVersion { get; }

        IBaseTreeTable currentTreeTable { get; }
        IBaseMainTable currentMainTable { get; }
        IBaseLevelTable currentLevelTable { get; }
        IBaseVersionTable versionTable { get; }
        IBaseParameterTable currentParameterTable { get; }
        IBaseMenuTable currentMenuTable { get; }
        IBaseDirectoryTable directoryTable { get; }

        object getAdditionalValue(string a_strKey);
        void setAdditionalValue(string a_strKey, object a_value);

        event EventHandler languageChangedEvent;
        event EventHandler userLevelChangedEvent;
    }
}
