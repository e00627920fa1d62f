using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData
{
    /// <summary>
    /// A class that encapsulates data that is specific to the Application Specific
    /// Import AddOn's Reset Device To Delivery State Activity.
    /// </summary>
    internal class ResetDeviceToDeliveryStateActivityMappingData : ActivitySpecificMappingData
    {
        /// <summary>
        /// The reset activity's table name.
        /// </summary>
        private const string RESET_ACTIVITY_TABLE_NAME = "ResetDeviceToDeliveryStateActivity";

        /// <summary>
        /// The firmware version dependency column's name.
        /// </summary>
        private const string FIRMWARE_VERSION_DEPENDENCY_COLUMN_NAME = "FirmwareVersionDependency";

        /// <summary>
        /// The TV4 parameter id column's name.
        /// </summary>
        private const string TV4_PARAMETER_ID_COLUMN_NAME = "TV4ParameterId";

        /// <summary>
        /// The usage column's name.
        /// </summary>
        private const string USAGE_COLUMN_NAME = "Usage";

        /// <summary>
        /// The wait time in milliseconds' name.
        /// </summary>
        private const string WAIT_TIME_IN_MS_COLUMN_NAME = "WaitTimeInMilliseconds";

        /// <summary>
        /// A class that represents firmware version dependent reset information.
        /// </summary>
        public class FirmwareDependentResetInformation
        {
            /// <summary>
            /// Initializes the <see cref="FirmwareDependentResetInformation"/> instance
            /// using the given parameters.
            /// </summary>
            /// <param name="a_tv4ParameterId">
            /// The TrovisView parameter id to use.
            /// </param>
            /// <param name="a_usageValue">
            /// The usage value to use.
            /// </param>
            /// <param name="a_waitTimeInMilliseconds">
            /// The wait time in milliseconds to use.
            /// </param>
            public FirmwareDependentResetInformation(string a_tv4ParameterId, 
                string a_usageValue, int a_waitTimeInMilliseconds)
            {
                this.TV4ParameterId = a_tv4ParameterId;
                this.UsageValue = a_usageValue;
                this.WaitTimeInMilliseconds = a_waitTimeInMilliseconds;
            }

            /// <summary>
            /// Gets the TrovisView parameter id.
            /// </summary>
            public string TV4ParameterId { get; private set; }

            /// <summary>
            /// Gets the usage value.
            /// </summary>
            public string UsageValue { get; private set; }

            /// <summary>
            /// Gets the wait time in milliseconds.
            /// </summary>
            public int WaitTimeInMilliseconds { get; private set; }
        }

        /// <summary>
        /// Gets the firmware version dependent reset information.
        /// </summary>
        public List<FirmwareDependentResetInformation> FirmwareDependentResetInfo { get; private set; }

        /// <summary>
        /// Loads the activity specific mapping data from the given <see cref="CTurboDataSet"/>-Object.
        /// </summary>
        /// <param name="a_turboDataSet">
        /// The <see cref="CTurboDataSet"/>-Object to load the data from.
        /// </param>
        public override void LoadFromTurboDataSet(CTurboDataSet a_turboDataSet)
        {
            // A fresh list on each load keeps entries from a previous mapping file from
            // accumulating.
            this.FirmwareDependentResetInfo = new List<FirmwareDependentResetInformation>();

            CTurboDataTable resetActivityTable = a_turboDataSet.getTable(RESET_ACTIVITY_TABLE_NAME);

            // A mapping file without this table is allowed and yields an empty list.
            if (resetActivityTable == null)
            {
                return;
            }

            int firmwareVersionDependencyColumnIndex = resetActivityTable.indexOfColumn(FIRMWARE_VERSION_DEPENDENCY_COLUMN_NAME);
            int tv4ParamIdColumnIndex = resetActivityTable.indexOfColumn(TV4_PARAMETER_ID_COLUMN_NAME);
            int usageColumnIndex = resetActivityTable.indexOfColumn(USAGE_COLUMN_NAME);
            int waitTimeColumnIndex = resetActivityTable.indexOfColumn(WAIT_TIME_IN_MS_COLUMN_NAME);

            resetActivityTable.foreachRowDo((string[] a_rowData) =>
            {
                // An empty dependency cell means the row applies to every module version.
                if (!String.IsNullOrWhiteSpace(a_rowData[firmwareVersionDependencyColumnIndex]))
                {
                    bool versionDependencyMatched = false;
                    // The cell is a comma-separated list, e.g. "3, 4,5" matches module versions 3,
                    // 4 and 5; empty entries from ",," are dropped.
                    foreach (string firmwareVersion in a_rowData[firmwareVersionDependencyColumnIndex].Split(
                        new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Entries are trimmed so spaces after commas still match the version's
                        // decimal text.
                        if (firmwareVersion.Trim().Equals(this.TrovisViewModuleVersion.ToString(), 
                            StringComparison.InvariantCultureIgnoreCase))
                        {
                            versionDependencyMatched = true;
                            break;
                        }
                    }

                    // A listed dependency that names no matching version skips the row; this
                    // return leaves only the lambda, not the loop.
                    if (!versionDependencyMatched)
                    {
                        return;
                    }
                }

                // Row order is kept, so the list holds the reset steps in file order.
                this.FirmwareDependentResetInfo.Add(
                    new FirmwareDependentResetInformation(
                        a_rowData[tv4ParamIdColumnIndex].Trim(),
                        a_rowData[usageColumnIndex].Trim(),
                        int.Parse(a_rowData[waitTimeColumnIndex])));
            }, false);
        }
    }
}
