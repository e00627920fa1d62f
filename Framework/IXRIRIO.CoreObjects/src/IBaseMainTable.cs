using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// The main settings of the current module version.
    /// </summary>
    public interface IBaseMainTable
    {
        bool alarmSystem { get; }
        bool onlineModus { get; }

        /// <summary>Tolerance within which two converted values of the module count as equal.</summary>
        double precision { get; }
        IBaseSdcTable currentSdcProtocolTable { get; }
        IBaseSdcTable[] sdcProtcolTables { get; }
        int sdcCurrentProtocolIndex { get; set; }
        bool autoTreeDep { get; set; }
        IEnumerable<IBaseParameter> fileNameParameters { get; }
        string getIconFilename(int a_nIconIndex);

        /// <summary>
        /// Runs the module's global validation (hook "GlobalValidate" of table "_Main"), which
        /// checks the values against each other.
        /// </summary>
        void globalValidate();
    }
}
