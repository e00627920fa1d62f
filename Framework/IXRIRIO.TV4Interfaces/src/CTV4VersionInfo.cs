using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Versions of the program and of the loaded module.
    /// </summary>
    public class CTV4VersionInfo
    {
        public CTV4VersionInfo(string a_strTv4VersionText, Version a_tv4Version, bool a_bIsTv4Beta,
            string a_strModuleVersionText, Version a_moduleVersion, bool a_bIsModuleBeta, bool a_bIsDatabaseModified)
        {
            tv4VersionText = a_strTv4VersionText;
            tv4Version = a_tv4Version;
            isTv4Beta = a_bIsTv4Beta;
            moduleVersionText = a_strModuleVersionText;
            moduleVersion = a_moduleVersion;
            isModuleBeta = a_bIsModuleBeta;
            isDatabaseModified = a_bIsDatabaseModified;
        }

        public string tv4VersionText { get; }
        public Version tv4Version { get; }
        public bool isTv4Beta { get; }
        public string moduleVersionText { get; }
        public Version moduleVersion { get; }
        public bool isModuleBeta { get; }

        /// <summary>The module database was not loaded from the installation.</summary>
        public bool isDatabaseModified { get; }
    }
}
