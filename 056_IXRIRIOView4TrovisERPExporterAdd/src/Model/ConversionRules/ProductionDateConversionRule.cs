/*
 * Splits the record's production date into separate day, month and year export values. It reads
 * the item named "productionDate", and if that value parses as a date, writes the day and month
 * into the matching items. The year, optionally reduced by an offset from the year item's
 * conversion settings, goes into the year item. Absent target items are skipped, and each write is
 * tagged with the rule's name.
 */
using System;
using System.Linq;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.ConversionRules
{
    internal class ProductionDateConversionRule:ConversionRule
    {
        internal const String PRODUCTION_DAY_COLUMN_NAME = "productionDay";
        internal const String PRODUCTION_MONTH_COLUMN_NAME = "productionMonth";
        internal const String PRODUCTION_YEAR_COLUMN_NAME = "productionYear";
        internal const String PRODUCTION_DATE_COLUMN_NAME = "productionDate";

        internal const String YEAR_CONVERSION_OFFSET_KEY = "Offset";


        public override void ApplyRuleForDataRecord(ITrovisERPExporterDataRecord a_exportDataRecord)
        {
            // SingleOrDefault returns null when no item has this name but throws when several do.
            TrovisERPExporterDataRecordItem? productionDateDataRecordItem = a_exportDataRecord.SourceItems.SingleOrDefault(a_dataRecordItem => a_dataRecordItem.ERPPropertyName == PRODUCTION_DATE_COLUMN_NAME);

            DateTime productionDate;
            // Nothing is written when the date item is missing or its value does not parse.
            // DateTime.TryParse here uses the current culture.
            if (productionDateDataRecordItem != null && DateTime.TryParse(productionDateDataRecordItem.ERPPropertyValue, out productionDate))
            {
                // Day and month are written without leading zeros, e.g. 2021-03-05 gives "5" and
                // "3".
                a_exportDataRecord.SourceItems.SingleOrDefault(a_dataRecordItem => a_dataRecordItem.ERPPropertyName == PRODUCTION_DAY_COLUMN_NAME)?.SetExportValue(productionDate.Day.ToString(), nameof(ProductionDateConversionRule));

                a_exportDataRecord.SourceItems.SingleOrDefault(a_dataRecordItem => a_dataRecordItem.ERPPropertyName == PRODUCTION_MONTH_COLUMN_NAME)?.SetExportValue(productionDate.Month.ToString(), nameof(ProductionDateConversionRule));


                TrovisERPExporterDataRecordItem? productionYearDataRecordItem = a_exportDataRecord.SourceItems.SingleOrDefault(a_dataRecordItem => a_dataRecordItem.ERPPropertyName == PRODUCTION_YEAR_COLUMN_NAME);

                if (productionYearDataRecordItem != null) 
                {
                    var year = 0;

                    // With an "Offset" entry the year is reduced by it, e.g. 2021 with offset
                    // "2000" gives 21. With no conversion map or no such entry, the full year is
                    // used.
                    if (productionYearDataRecordItem.ERPValueConversion?.TryGetValue(YEAR_CONVERSION_OFFSET_KEY, out String? offset) ?? false)
                    {
                        if (int.TryParse(offset, out Int32 offsetInt))
                        {
                            year = productionDate.Year - offsetInt;
                        }
                    }
                    else
                    {
                        year = productionDate.Year;
                    }

                    // The year item is written whenever it exists and the date parsed.
                    productionYearDataRecordItem.SetExportValue(year.ToString(), nameof(ProductionDateConversionRule));
                }
            } 
        }
    }
}
