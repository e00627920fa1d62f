/*
 * Holds the medium and tank records of a user database and converts them to and from a turbo data
 * set. Load reads the file version from _Main and maps it to Media 6 (below 2.0) or Media 7. It
 * then adds the matching loader's records, skipping any that Equals finds already present. Save
 * always writes the Media 7 layout through CUserDatabaseContentLoaderForMedia7. It passes along
 * the version that Load stored, so Load must run first for a version above 2.0 to be kept.
 */
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
    public class CUserDatabaseFile : TurboDataSetFileBase<CUserDatabaseFile>
    {
        #region Fields

        internal const string MEDIA6_TURBO_DATASET_NAME = "_Media_5006_Data";
        public const string MEDIA7_TURBO_DATASET_NAME = "_Media_5007_Data";
        private List<CUserDatabaseMediumInfo> m_mediaInfo = new List<CUserDatabaseMediumInfo>();
        private List<CUserDatabaseTankInfo> m_tanksInfo = new List<CUserDatabaseTankInfo>();
        /// <summary>
        /// Set by Load and used only by Save. It is null before Load runs, and Save then writes
        /// version "2.0".
        /// </summary>
        private System.Version m_version;

        #endregion

        #region Properties

        public IEnumerable<CUserDatabaseMediumInfo> mediaInfo
        {
            get { return m_mediaInfo; }
        }

        public IEnumerable<CUserDatabaseTankInfo> tanksInfo
        {
            get { return m_tanksInfo; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Records are appended to the current lists, not replaced. A null version, meaning an
        /// unsupported _Main, maps to Unknown and throws NotSupportedException. The loaders are
        /// lazy, so records parsed before a failing row are already added when the exception
        /// surfaces.
        /// </summary>
        protected override void Load (CTurboDataSet a_turboDataSet)
        {
            m_version = determineUserDatabaseVersion(a_turboDataSet);
            var fileType = determineUserDatabaseType(m_version);
            if (fileType == EMediaDeviceTypes.Media6)
            {
                addMediaInfo(CUserDatabaseContentLoaderForMedia6.loadMediumInfo(a_turboDataSet));
                addTanksInfo(CUserDatabaseContentLoaderForMedia6.loadTankInfo(a_turboDataSet));
            }
            else if (fileType == EMediaDeviceTypes.Media7)
            {
                addMediaInfo(CUserDatabaseContentLoaderForMedia7.loadMediumInfo(a_turboDataSet));
                addTanksInfo(CUserDatabaseContentLoaderForMedia7.loadTankInfo(a_turboDataSet));
            }
            else
            {
                throw new System.NotSupportedException(CMediaResources.languageStrings.get_LanguageString("LoadingFailedDueToUnknownUserDatabaseType"));
            }
        }

        /// <summary>
        /// Each call adds one table to the data set, in the order Gas, Tank, _Main. The output is
        /// always Media 7 format, even for a file loaded as Media 6.
        /// </summary>
        protected override void Save (CTurboDataSet a_newTurboDataSet)
        {
            CUserDatabaseContentLoaderForMedia7.saveMediumInfo(a_newTurboDataSet, mediaInfo);
            CUserDatabaseContentLoaderForMedia7.saveTankInfo(a_newTurboDataSet, tanksInfo);
            CUserDatabaseContentLoaderForMedia7.saveMainTable(a_newTurboDataSet, m_version);
        }

        public void addMediaInfo (IEnumerable<CUserDatabaseMediumInfo> a_UserDatabaseMediumInfo)
        {
            foreach (CUserDatabaseMediumInfo userDatabaseMediumInfo in a_UserDatabaseMediumInfo)
            {
                addMediumInfo(userDatabaseMediumInfo);
            }
        }

        /// <summary>
        /// Skips a record if any stored one is Equal to it, using the record type's own Equals. The
        /// linear scan makes adding n records cost on the order of n² comparisons.
        /// </summary>
        public void addMediumInfo (CUserDatabaseMediumInfo a_UserDatabaseMediumInfo)
        {
            if (!System.Linq.Enumerable.Any(m_mediaInfo, mediumInfo => mediumInfo.Equals(a_UserDatabaseMediumInfo)))
            {
                m_mediaInfo.Add(a_UserDatabaseMediumInfo);
            }
        }

        public void addTankInfo (CUserDatabaseTankInfo a_UserDatabaseTankInfo)
        {
            if (!System.Linq.Enumerable.Any(m_tanksInfo, tankInfo => tankInfo.Equals(a_UserDatabaseTankInfo)))
            {
                m_tanksInfo.Add(a_UserDatabaseTankInfo);
            }
        }

        public void addTanksInfo (IEnumerable<CUserDatabaseTankInfo> a_UserDatabaseTankInfo)
        {
            foreach (CUserDatabaseTankInfo tankInfo in a_UserDatabaseTankInfo)
            {
                addTankInfo(tankInfo);
            }
        }

        /// <summary>
        /// Replaces every comma with a point and parses with the invariant culture. For example,
        /// "3,5" becomes 3.5 and "1e3" becomes 1000. Text that then holds two points, such as
        /// "1.234,5", throws, and so does empty text.
        /// </summary>
        internal static double convertStringToDouble (string a_stringValue)
        {
            return double.Parse(a_stringValue.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Versions below 2.0, such as 1.0 or 1.9, map to Media6; 2.0 and above map to Media7. A
        /// null version maps to Unknown.
        /// </summary>
        internal static EMediaDeviceTypes determineUserDatabaseType (System.Version a_version)
        {
            if (a_version == null)
            {
                return EMediaDeviceTypes.Unknown;
            }

            if (a_version < new System.Version(CUserDatabaseContentLoaderForMedia7.MEDIA7_DEFAULT_VERSION))
            {
                return EMediaDeviceTypes.Media6;
            }
            else
            {
                return EMediaDeviceTypes.Media7;
            }
        }

        internal static System.Version determineUserDatabaseVersion (CTurboDataSet a_turboDataSet)
        {
            // Both formats locate _Main through the names of the Media 7 loader.
            CTurboDataTable mainTable = a_turboDataSet.getTable(CUserDatabaseContentLoaderForMedia7.MAIN_TABLE_NAME);

            if (mainTable is null)
            {
                // There is no main table so this is an pretty old version 1.0
                return new System.Version("1.0");
            }
            else
            {

                if (!mainTable.containsColumn(CUserDatabaseContentLoaderForMedia7.MAIN_TABLE__ID_COLUMN_NAME))
                {
                    throw new ArgumentException("Could not find Column 'ID' in _Main-table?");
                }
                int idColumnIndex = mainTable.indexOfColumn(CUserDatabaseContentLoaderForMedia7.MAIN_TABLE__ID_COLUMN_NAME);

                if (!mainTable.containsColumn(CUserDatabaseContentLoaderForMedia7.MAIN_TABLE__VALUE_COLUMN_NAME))
                {
                    throw new ArgumentException("Could not find Column 'Value' in _Main-table?");
                }

                int valueColumnIndex = mainTable.indexOfColumn(CUserDatabaseContentLoaderForMedia7.MAIN_TABLE__VALUE_COLUMN_NAME);

                int rowIndexSupportedDevices = mainTable.findRowIndex(idColumnIndex, CUserDatabaseContentLoaderForMedia7.MAIN_TABLE__SUPPORTED_DEVICES_NAME);

                if(rowIndexSupportedDevices<0 || mainTable.getItem(valueColumnIndex, rowIndexSupportedDevices) != CUserDatabaseContentLoaderForMedia7.SUPPORTED_DEVICE_MEDIA_NAME)
                {
                    // SupportedDevices is missing or is not Media. This is a Media UserDatabase but it is in a version we don't support
                    return null;
                }

                // A missing FileVersion row also yields null, which Load turns into a
                // NotSupportedException.
                int rowIndexFileVersion = mainTable.findRowIndex(idColumnIndex, CUserDatabaseContentLoaderForMedia7.MAIN_TABLE__FILE_VERSION_NAME);
                if(rowIndexFileVersion < 0)
                {
                    return null;
                }

                // Version.Parse needs at least major.minor, such as "2.0" or "2.1.3", and throws
                // on text like "2" or an empty cell.
                return System.Version.Parse(mainTable.getItem(valueColumnIndex, rowIndexFileVersion));
            }
        }

        #endregion
    }
}
