using System;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.ActivitySpecificMappingData;

/// <summary>
/// This classes in inheriting of the <see cref="ActivitySpecificMappingData"/> helps with retrieving
/// more informative mapping data for the change user level activity.
/// </summary>
internal class ChangeUserLevelActivityMappingData : ActivitySpecificMappingData
{
	public Int32 TV4UserLevelValue { get; private set; }

	private const string CHANGE_USER_ACTIVITY_TABLE_NAME = "ChangeUserLevelActivity";
	private const string TV4_USER_LEVEL_VALUE_COLUMN_NAME = "TV4UserLevelValue";

	public override void LoadFromTurboDataSet(CTurboDataSet a_turboDataSet)
	{
		TV4UserLevelValue = 0;

		// A missing table leaves the value at its default.
		CTurboDataTable parameterFlagsTable = a_turboDataSet.getTable(CHANGE_USER_ACTIVITY_TABLE_NAME);
		if (parameterFlagsTable == null)
		{
			return;
		}
		int tv4UserLevelValueColumnIndex = parameterFlagsTable.indexOfColumn(TV4_USER_LEVEL_VALUE_COLUMN_NAME);

		// Every row overwrites the value, so the last row wins; it is parsed as Int16 before being
		// widened.
		parameterFlagsTable.foreachRowDo(delegate (string[] a_rowData)
		{
			TV4UserLevelValue = Convert.ToInt16(a_rowData[tv4UserLevelValueColumnIndex]);
			return;
		}, false);
	}
}
