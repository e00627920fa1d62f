using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Provides a rule for mapping the 'PRODUCTION_DAY', 'PRODUCTION_MONTH' and 'PRODUCTION_YEAR' oracle parameters, 
    /// whose value is always empty in the RENVIREX dump.
    /// For the year value the mapped offset is subtracted.
    /// </summary>
    internal class ProductionDateMappingRule : MappingRule
    {
        private const string PRODUCTION_DAY = "PRODUCTION_DAY";
        private const string PRODUCTION_MONTH = "PRODUCTION_MONTH";
        private const string PRODUCTION_YEAR = "PRODUCTION_YEAR";

        /// <inheritdoc/>
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            // SingleOrDefault adds null for a missing item, and the loop below then dereferences
            // it, so all three items must be present.
            List<RenvirexExportDataRecordItem> productionRecordItems = new List<RenvirexExportDataRecordItem>();
            // Get the production day record item
            productionRecordItems.Add(a_exportDataRecord.SourceItems
            .SingleOrDefault((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == PRODUCTION_DAY));

            // Get the production month record item
            productionRecordItems.Add(a_exportDataRecord.SourceItems
            .SingleOrDefault((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == PRODUCTION_MONTH));

            // Get the production year record item
            productionRecordItems.Add(a_exportDataRecord.SourceItems
            .SingleOrDefault((a_dataRecordItem) => a_dataRecordItem.OracleParameterId == PRODUCTION_YEAR));

            // Only items that are mapped to a parameter and have an empty Oracle value receive a
            // value based on today's date.
            foreach (var productionRecordItem in productionRecordItems)
            {
                // Overwrite an empty Oracle production value with data of today
                if (!string.IsNullOrWhiteSpace(productionRecordItem.TrovisViewParameterId) 
                    && string.IsNullOrWhiteSpace(productionRecordItem.OracleParameterValue))
                {
                    switch (productionRecordItem.OracleParameterId)
                    {
                        case PRODUCTION_DAY:
                            // Day and month are written without leading zeros, for example "5" for
                            // the 5th.
                            productionRecordItem.SetExportValue(DateTime.Today.Day.ToString(), nameof(ProductionDateMappingRule));
                            break;
                        case PRODUCTION_MONTH:
                            productionRecordItem.SetExportValue(DateTime.Today.Month.ToString(), nameof(ProductionDateMappingRule));
                            break;
                        case PRODUCTION_YEAR:
                            // Subtract the mapped year offset
                            int yearOffset = Convert.ToInt32(productionRecordItem.GetMappedTrovisViewValue("Offset"));
                            // The year is reduced by the mapped "Offset" value; with offset 2000
                            // in 2025 the export value is "25".
                            productionRecordItem.SetExportValue((DateTime.Today.Year - yearOffset).ToString(), nameof(ProductionDateMappingRule));
                            break;
                    }
                }
            }
        }
    }
}
