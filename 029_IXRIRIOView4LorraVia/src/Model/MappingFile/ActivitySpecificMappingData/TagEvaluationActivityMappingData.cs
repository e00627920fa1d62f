using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using IXRIRIO.Common.TypeExtensions;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData
{
    /// <summary>
    /// A class that encapsulates data that is specific to the Application Specific Import
    /// AddOn's Tag Evaluation Activity.
    /// </summary>
    internal class TagEvaluationActivityMappingData : ActivitySpecificMappingData
    {
        /// <summary>
        /// The tag evaluation activity's table name.
        /// </summary>
        private const string TAG_EVALUATION_ACTIVITY_TABLE_NAME = "TagEvaluationActivity";

        /// <summary>
        /// The oracle parameter id column's name.
        /// </summary>
        private const string ORACLE_PARAMETER_ID_COLUMN_NAME = "OracleParameterId";

        /// <summary>
        /// The length column's name.
        /// </summary>
        private const string LENGTH_COLUMN_NAME = "Length";

        /// <summary>
        /// Gets the tag evaluation information.
        /// </summary>
        public Dictionary<string, int> TagEvaluationInfo { get; private set; }

        /// <summary>
        /// Loads the activity specific mapping data from the given <see cref="CTurboDataSet"/>-Object.
        /// </summary>
        /// <param name="a_turboDataSet">
        /// The <see cref="CTurboDataSet"/>-Object to load the data from.
        /// </param>
        public override void LoadFromTurboDataSet(CTurboDataSet a_turboDataSet)
        {
            // A fresh dictionary per load so that earlier entries never survive a reload.
            this.TagEvaluationInfo = new Dictionary<string, int>();

            CTurboDataTable tagEvaluationActivityTable = a_turboDataSet.getTable(TAG_EVALUATION_ACTIVITY_TABLE_NAME);

            // A missing table is allowed and leaves the dictionary empty.
            if (tagEvaluationActivityTable == null)
            {
                return;
            }

            int oracleParameterIdColumnIndex = tagEvaluationActivityTable.indexOfColumn(ORACLE_PARAMETER_ID_COLUMN_NAME);
            int LengthColumnIndex = tagEvaluationActivityTable.indexOfColumn(LENGTH_COLUMN_NAME);

            // Each row maps a trimmed Oracle parameter id to a length.
            tagEvaluationActivityTable.foreachRowDo((string[] a_rowData) =>
            {
                // Dictionary.Add throws on a duplicate id, so each Oracle parameter id may appear
                // only once in the table; the length must be an integer.
                this.TagEvaluationInfo.Add(a_rowData[oracleParameterIdColumnIndex].Trim(),
                    Convert.ToInt32(a_rowData[LengthColumnIndex].Trim()));
            }, false);
        }
    }
}
