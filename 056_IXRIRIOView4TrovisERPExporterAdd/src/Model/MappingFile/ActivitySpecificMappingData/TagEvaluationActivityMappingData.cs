/*
 * Loads the tag evaluation table into a dictionary that maps each trimmed ERP property name to a
 * length, one entry per row. A missing table yields an empty dictionary.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.ActivitySpecificMappingData;

/// <summary>
/// This classes in inheriting of the <see cref="ActivitySpecificMappingData"/> helps with retrieving
/// more informative mapping data for the tag evaluation activity.
/// </summary>
internal class TagEvaluationActivityMappingData : ActivitySpecificMappingData
{
	public Dictionary<String, Int32> TagEvaluationInfo { get; private set; }

	private const string TAG_EVALUATION_ACTIVITY_TABLE_NAME = "TagEvaluationActivity";
	private const string ERP_PROPERTY_NAME_COLUMN_NAME = "ERPPropertyName";
	private const string LENGTH_COLUMN_NAME = "Length";

	public override void LoadFromTurboDataSet(CTurboDataSet a_turboDataSet)
	{
		// Recreated on each load so earlier entries do not remain.
		TagEvaluationInfo = new ();

		CTurboDataTable resetTable = a_turboDataSet.getTable(TAG_EVALUATION_ACTIVITY_TABLE_NAME);
		if (resetTable == null)
		{
			return;
		}

		int erpPrpertyNameColumnIndex = resetTable.indexOfColumn(ERP_PROPERTY_NAME_COLUMN_NAME);
		int LengthColumnIndex = resetTable.indexOfColumn(LENGTH_COLUMN_NAME);

		resetTable.foreachRowDo(delegate (string[] a_rowData)
		{
			// Dictionary.Add throws ArgumentException when two rows share a trimmed property name,
			// and Convert.ToInt32 throws FormatException on a non-numeric length.
			TagEvaluationInfo.Add(a_rowData[erpPrpertyNameColumnIndex].Trim(), 
				Convert.ToInt32(a_rowData[LengthColumnIndex].Trim())
			);
		}, false);
	}
}
