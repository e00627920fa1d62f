using System;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData
{
    /// <summary>
    /// A class that encapsulates data that is specific to the Application Specific
    /// Import AddOn's Change User Level Activity.
    /// </summary>
    internal class ChangeUserLevelActivityMappingData : ActivitySpecificMappingData
    {
        /// <summary>
        /// The change user level activity's table name.
        /// </summary>
        private const string CHANGE_USER_ACTIVITY_TABLE_NAME = "ChangeUserLevelActivity";

        /// <summary>
        /// The TV4 use level value column's name.
        /// </summary>
        private const string TV4_USER_LEVEL_VALUE_COLUMN_NAME = "TV4UserLevelValue";

        /// <summary>
        /// Gets the TrovisView 4 user level value.
        /// </summary>
        public int TV4UserLevelValue { get; private set; }

        /// <summary>
        /// Loads the activity specific mapping data from the given <see cref="CTurboDataSet"/>-Object.
        /// </summary>
        /// <param name="a_turboDataSet">
        /// The <see cref="CTurboDataSet"/>-Object to load the data from.
        /// </param>
        public override void LoadFromTurboDataSet(CTurboDataSet a_turboDataSet)
        {
            // Resetting first means a table with no rows leaves the level at 0 rather than a value
            // from an earlier load.
            this.TV4UserLevelValue = 0;

            // A missing table leaves the value at its default.
            CTurboDataTable changeUserLevelActivityTable = a_turboDataSet.getTable(CHANGE_USER_ACTIVITY_TABLE_NAME);
            if (changeUserLevelActivityTable == null)
            {
                return;
            }
            int tv4UserLevelValueColumnIndex = changeUserLevelActivityTable.indexOfColumn(TV4_USER_LEVEL_VALUE_COLUMN_NAME);

            // Every row overwrites the value, so with several rows the last one wins.
            changeUserLevelActivityTable.foreachRowDo((string[] a_rowData) =>
            {
                // The text is parsed as a 16-bit value, so anything outside -32768 to 32767 or
                // non-numeric throws here.
                this.TV4UserLevelValue = Convert.ToInt16(a_rowData[tv4UserLevelValueColumnIndex]);
            }, false);
        }
    }
}
