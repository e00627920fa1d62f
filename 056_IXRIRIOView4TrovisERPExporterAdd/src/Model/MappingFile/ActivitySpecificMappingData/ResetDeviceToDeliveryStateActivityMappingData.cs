/*
 * Reads the reset activity table of a mapping data set into a list of reset steps, one per row.
 * Only rows whose firmware dependency names the TrovisViewModuleVersion set before loading are
 * kept. Each kept row yields the trimmed parameter ID and usage value, the parsed wait time and
 * the operating hours limit.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.ActivitySpecificMappingData;

/// <summary>
/// This classes in inheriting of the <see cref="ActivitySpecificMappingData"/> helps with retrieving
/// more informative mapping data for the reset device to delivery state activity.
/// </summary>
internal class ResetDeviceToDeliveryStateActivityMappingData : ActivitySpecificMappingData
{
	public List<FirmwareDependentResetInformation> FirmwareDependentResetInfo { get; private set; }

	private const string RESET_ACTIVITY_TABLE_NAME = "ResetDeviceToDeliveryStateActivity";
	private const string TV4_PARAMETER_ID_COLUMN_NAME = "TV4ParameterId";
	private const string USAGE_COLUMN_NAME = "Usage";
	private const string FIRMWARE_VERSION_DEPENDENCY_COLUMN_NAME = "FirmwareVersionDependency";
	private const string WAIT_TIME_IN_MS_COLUMN_NAME = "WaitTimeInMilliseconds";
	private const string OPERATING_HOURS_COUNTER_LIMIT_COLUMN_NAME = "OperatingHoursCounterLimit";

	/// <summary>
	/// Immutable record of one kept table row; its values are only set through the constructor.
	/// </summary>
	public class FirmwareDependentResetInformation
	{
		public FirmwareDependentResetInformation(String a_tv4ParameterId, string a_usageValue, int a_waitTimeInMilliseconds, int a_operatingHoursLimit)
		{
			TV4ParameterId = a_tv4ParameterId;
			UsageValue = a_usageValue;
			WaitTimeInMilliseconds = a_waitTimeInMilliseconds;
			OperatingHoursLimit = a_operatingHoursLimit;
		}

		public int OperatingHoursLimit { get; private set; }
		public string TV4ParameterId { get; private set; }
		public string UsageValue { get;private set; }
		public int WaitTimeInMilliseconds { get; private set; }
	}

	public override void LoadFromTurboDataSet(CTurboDataSet a_turboDataSet)
	{
		// A fresh list on every call, so loading twice replaces rather than appends, and a missing
		// table leaves it empty instead of null.
		FirmwareDependentResetInfo = new();

		CTurboDataTable resetTable = a_turboDataSet.getTable(RESET_ACTIVITY_TABLE_NAME);
		if (resetTable == null)
		{
			return;
		}

		// Column positions are looked up once by name and reused for every row.
		int firmwareVersionDependencyColumnIndex = resetTable.indexOfColumn(FIRMWARE_VERSION_DEPENDENCY_COLUMN_NAME);
		int operatingHoursLimitColumnIndex = resetTable.indexOfColumn(OPERATING_HOURS_COUNTER_LIMIT_COLUMN_NAME);
		int tv4ParamIdColumnIndex = resetTable.indexOfColumn(TV4_PARAMETER_ID_COLUMN_NAME);
		int usageColumnIndex = resetTable.indexOfColumn(USAGE_COLUMN_NAME);
		int waitTimeColumnIndex = resetTable.indexOfColumn(WAIT_TIME_IN_MS_COLUMN_NAME);

		resetTable.foreachRowDo(delegate (string[] a_rowData)
		{
			//Check if the given firmware version is required for this activity
			string firmwareVersionDependency = a_rowData[firmwareVersionDependencyColumnIndex];
			// A blank dependency cell means the row applies to every module version. Otherwise the
			// cell is split on commas, and each trimmed entry is compared case-insensitively with
			// the version as text. For example, "3, 4" keeps the row for version 4 and drops it
			// for version 5.
			if (!String.IsNullOrWhiteSpace(firmwareVersionDependency))
			{
				bool includeDependency = false;
				foreach (String requiredVersion in firmwareVersionDependency.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (requiredVersion.Trim().Equals(this.TrovisViewModuleVersion.ToString(), StringComparison.InvariantCultureIgnoreCase))
					{
						includeDependency = true;
						break;
					}
				}

				if (!includeDependency) { return; }
			}

			// An empty limit cell becomes Int32.MaxValue, so no counter value can exceed it. The
			// wait time has no such default and must parse as an integer.
			int operatingHoursLimit = String.IsNullOrEmpty(a_rowData[operatingHoursLimitColumnIndex]) ? Int32.MaxValue : Int32.Parse(a_rowData[operatingHoursLimitColumnIndex]);

			FirmwareDependentResetInfo.Add(new FirmwareDependentResetInformation(
				a_rowData[tv4ParamIdColumnIndex].Trim(),
				a_rowData[usageColumnIndex].Trim(),
				Int32.Parse(a_rowData[waitTimeColumnIndex]),
				operatingHoursLimit
				)
			);
		}, false);
	}
}
