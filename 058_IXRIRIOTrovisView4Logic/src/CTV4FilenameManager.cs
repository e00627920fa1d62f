using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief File names built from a format string: %T module key, %D date (yyyy-MMM-dd), %y year,
     * %m month, %d day, %1P, %2P ... the processed values of the module's file name parameters.
     **/
    public class CTV4FilenameManager
    {
        private readonly CTV4ApplicationControlManager m_applicationControlManager;

        public CTV4FilenameManager(CTV4ApplicationControlManager a_applicationControlManager)
        {
            m_applicationControlManager = a_applicationControlManager;
        }

        private CTV4BaseDatabase database
        {
            get { return m_applicationControlManager.database; }
        }

        /// <summary>
        /// Whether the file name is built from the format string.
        /// </summary>
        public bool enabled
        {
            get { return CTV4ApplicationControlManager.logicProvider.getIsFilenameFormatEnabled(database); }
            set { CTV4ApplicationControlManager.logicProvider.setIsFilenameFormatEnabled(database, value); }
        }

        /// <summary>
        /// The format string of the module's current version; empty when none is set.
        /// </summary>
        public string getFormatString()
        {
            return CTV4ApplicationControlManager.logicProvider.getFilenameFormatString(database) ?? "";
        }

        public void setFormatString(string a_strFormatString)
        {
            CTV4ApplicationControlManager.logicProvider.setFilenameFormatString(database, a_strFormatString);
        }

        /// <summary>
        /// The file name (without extension) the format string gives for the current values.
        /// </summary>
        public string getFilename(string a_strFormatString)
        {
            DateTime now = DateTime.Now;
            IBaseParameter[] fileNameParameters = database.currentMainTable.fileNameParameters.ToArray();
            return Regex.Replace(a_strFormatString ?? "", "%(\\d+)P|%[TDymd]", match => {
                switch (match.Value) {
                    case "%T":
                        return database.moduleKey;
                    case "%D":
                        return now.ToString("yyyy-MMM-dd", CultureInfo.InvariantCulture);
                    case "%y":
                        return now.ToString("yyyy", CultureInfo.InvariantCulture);
                    case "%m":
                        return now.ToString("MM", CultureInfo.InvariantCulture);
                    case "%d":
                        return now.ToString("dd", CultureInfo.InvariantCulture);
                }
                int nIndex = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) - 1;
                return nIndex >= 0 && nIndex < fileNameParameters.Length ? fileNameParameters[nIndex].getProcessed() : match.Value;
            });
        }

        /// <summary>
        /// When enabled, names the current file after the format string; a file that was saved
        /// before keeps its folder and extension.
        /// </summary>
        public void updateFilename()
        {
            if (!enabled) {
                return;
            }
            string strName = getFilename(getFormatString());
            if (strName.Length == 0) {
                return;
            }
            string strFileName = m_applicationControlManager.fileName;
            if (!String.IsNullOrEmpty(strFileName) && Path.IsPathRooted(strFileName)) {
                strName = Path.Combine(Path.GetDirectoryName(strFileName), strName + Path.GetExtension(strFileName));
            }
            m_applicationControlManager.fileName = strName;
        }
    }
}
