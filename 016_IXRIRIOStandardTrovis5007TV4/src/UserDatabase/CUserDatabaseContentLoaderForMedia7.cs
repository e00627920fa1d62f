/*
 * Converts between the Media 7 user database layout and CUserDatabaseMediumInfo and
 * CUserDatabaseTankInfo records. That layout has a Gas table of media and a Tank table of tanks,
 * with every cell held as a string. The two load methods find columns by name and parse each row,
 * numbers going through CUserDatabaseFile.convertStringToDouble. Absent or empty optional columns
 * become defaults or null. The save methods build fresh tables from the createEmpty methods and
 * write every column back as text. saveMainTable adds the _Main key/value table;
 * CUserDatabaseFile.determineUserDatabaseVersion reads its SupportedDevices and FileVersion rows
 * to choose a loader.
 */
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.TurboDataSet;
using System.Collections.Generic;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
    /// <summary>
    /// Holds only constants and static methods, so it keeps no state between calls.
    /// CUserDatabaseFile.Save calls saveMediumInfo, saveTankInfo and saveMainTable, in that order,
    /// on one data set.
    /// </summary>
    internal class CUserDatabaseContentLoaderForMedia7
    {
        #region Fields

        // Strings
        internal const string MAIN_TABLE_NAME = "_Main";
        /// <summary>
        /// _Main is a two-column key/value table: the ID column holds keys such as FileVersion and
        /// SupportedDevices, and the Value column holds the matching value in the same row.
        /// </summary>
        internal const string MAIN_TABLE__FILE_VERSION_NAME = "FileVersion";
        internal const string MAIN_TABLE__ID_COLUMN_NAME = "ID"; // Spaltenname mit Kennungen

        /// <summary>
        /// Key of the _Main row whose value must equal SUPPORTED_DEVICE_MEDIA_NAME. Otherwise
        /// determineUserDatabaseVersion returns null, and the file cannot be loaded.
        /// </summary>
        internal const string MAIN_TABLE__SUPPORTED_DEVICES_NAME = "SupportedDevices";

        internal const string MAIN_TABLE__VALUE_COLUMN_NAME = "Value";

        /// <summary>
        /// Used twice: as the value of the SupportedDevices row in _Main, and as the column name in
        /// the Gas and Tank tables that holds each record's mediaId.
        /// </summary>
        internal const string SUPPORTED_DEVICE_MEDIA_NAME = "Media";

        /// <summary>
        /// Lowest file version of a Media 7 user database file.
        /// Files with a lower version are Media 6 files.
        /// </summary>
        internal const string MEDIA7_DEFAULT_VERSION = "2.0";

        // Column names of the Gas table since 2.0
        internal const string GAS_TABLE__GAS_COLUMN_CORRECTION_COLUMN_NAME = "Gassäulenkorrektur";
        /// <summary>
        /// The loader reads these Gas columns through getOptionalCell, so a file may lack any of
        /// them; saveMediumInfo always writes all of them.
        /// </summary>
        internal const string GAS_TABLE__DENSITY_CALCULATION_COLUMN_NAME = "Dichteberechnung";
        internal const string GAS_TABLE__MEDIUM_FOR_DENSITY_CORRECTION_COLUMN_NAME = "MediumDichtekorrektur";
        internal const string GAS_TABLE__OPERATING_FILLING_LIMIT_COLUMN_NAME = "Betriebsfüllgrenze";
        internal const string GAS_TABLE__SHRINK_FACTOR_COLUMN_NAME = "Schrumpffaktor";
        internal const string GAS_TABLE__AMBIENT_TEMPERATURE_COLUMN_NAME = "Umgebungstemperatur";

        // Column names of the Tank table since 2.0
        internal const string TANK_TABLE__LENGTH_HEIGHT_OF_MEASURING_LINE_COLUMN_NAME = "LaengeMessleitung";
        /// <summary>
        /// The loader reads these Tank columns through getOptionalCell, so a file may lack any of
        /// them; saveTankInfo always writes all of them.
        /// </summary>
        internal const string TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_COLUMN_NAME = "LageMinusleitung";
        internal const string TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_FACTOR_X_COLUMN_NAME = "LageMinusleitungFaktorX";
        internal const string TANK_TABLE__OWN_WEIGHT_COLUMN_NAME = "Eigengewicht";
        internal const string TANK_TABLE__PERMISSIBLE_TOTAL_WEIGHT_COLUMN_NAME = "Zul_Gesamtgewicht";
        internal const string TANK_TABLE__TOTAL_VOLUME_COLUMN_NAME = "Gesamtvolumen";
        internal const string TANK_TABLE__TRANSPORT_VEHICLE_COLUMN_NAME = "Transportfahrzeug";
        internal const string TANK_TABLE__VOLUME_AT_20_MA_COLUMN_NAME = "VolumenBei20mA";

        // Default Values
        internal const double LENGTH_HEIGHT_OF_MEASURING_LINE_DEFAULT_VALUE = 0;
        internal const int OWN_WEIGHT_DEFAULT_VALUE = 15000;
        internal const int PERMISSIBLE_TOTAL_WEIGHT_DEFAULT_VALUE = 40000;
        internal const bool IS_TRANSPORT_VEHICLE_DEFAULT_VALUE = false;

        #endregion

        #region Methods

        /// <summary>
        /// Fixes the order of the 15 Gas columns in saved files. The loaders look columns up by
        /// name, so they also accept files whose columns are in another order. saveMediumInfo fills
        /// each of these 15 columns, so adding a column here also needs a matching cell assignment
        /// there.
        /// </summary>
        internal static CTurboDataTable createEmptyMedia7GasTurboDataTable()
        {
            // Gas table
            CTurboDataTable returnTable = new CTurboDataTable("Gas");
            returnTable.addColumn("Hersteller");
            returnTable.addColumn("Gas");
            returnTable.addColumn("Druck");
            returnTable.addColumn("DichteGN");
            returnTable.addColumn("DichteFL");
            returnTable.addColumn("DichteGB");
            returnTable.addColumn("DichteGL");
            returnTable.addColumn("Mischdichte");
            returnTable.addColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            returnTable.addColumn(GAS_TABLE__DENSITY_CALCULATION_COLUMN_NAME);
            returnTable.addColumn(GAS_TABLE__MEDIUM_FOR_DENSITY_CORRECTION_COLUMN_NAME);
            returnTable.addColumn(GAS_TABLE__OPERATING_FILLING_LIMIT_COLUMN_NAME);
            returnTable.addColumn(GAS_TABLE__SHRINK_FACTOR_COLUMN_NAME);
            returnTable.addColumn(GAS_TABLE__GAS_COLUMN_CORRECTION_COLUMN_NAME);
            returnTable.addColumn(GAS_TABLE__AMBIENT_TEMPERATURE_COLUMN_NAME);
            return returnTable;
        }

        /// <summary>
        /// Fixes the order of the 17 Tank columns in saved files. Columns are matched by name on
        /// load, so order matters only for the written output. saveTankInfo fills each of these 17
        /// columns, and a new column needs a matching assignment there.
        /// </summary>
        internal static CTurboDataTable createEmptyMedia7TankTurboDataTable()
        {
            // Tank table
            CTurboDataTable returnTable = new CTurboDataTable("Tank");
            returnTable.addColumn("Kennzeichen");
            returnTable.addColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            returnTable.addColumn("Durchmesser");
            returnTable.addColumn("Laenge");
            returnTable.addColumn("Winkel");
            returnTable.addColumn("Bodenform"); // bottom shape
            returnTable.addColumn("Radius_R");
            returnTable.addColumn("Radius_rho");
            returnTable.addColumn("Zul_Fuellgrad(%)");
            returnTable.addColumn(TANK_TABLE__TOTAL_VOLUME_COLUMN_NAME);
            returnTable.addColumn(TANK_TABLE__VOLUME_AT_20_MA_COLUMN_NAME);
            returnTable.addColumn(TANK_TABLE__TRANSPORT_VEHICLE_COLUMN_NAME);
            returnTable.addColumn(TANK_TABLE__PERMISSIBLE_TOTAL_WEIGHT_COLUMN_NAME);
            returnTable.addColumn(TANK_TABLE__OWN_WEIGHT_COLUMN_NAME);
            returnTable.addColumn(TANK_TABLE__LENGTH_HEIGHT_OF_MEASURING_LINE_COLUMN_NAME);
            returnTable.addColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_COLUMN_NAME);
            returnTable.addColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_FACTOR_X_COLUMN_NAME);
            return returnTable;
        }

        /// <summary>
        /// An iterator: nothing, not even the table lookup, runs until the caller enumerates. A
        /// parse exception in a later row therefore surfaces mid-enumeration, after earlier records
        /// have already been handed out. Required cells go through convertStringToDouble and throw
        /// on empty or malformed text. Optional cells fall back to a default enum value or null.
        /// </summary>
        internal static IEnumerable<CUserDatabaseMediumInfo> loadMediumInfo (CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable gasTable = a_turboDataSet.getTable("Gas");
            // Stops before any column lookup, so an empty Gas table yields no records even if its
            // columns differ from the expected set.
            if (gasTable.rowCount == 0)
            {
                yield break;
            }

            //
            // Find column indices
            //

            // NOTE: This tool is only importing/exporting data from apps for which the column index positions might
            //       change between major versions (or won't change at all).

            // These columns are always used

            int containerDensityColumnIndex = gasTable.indexOfColumn("DichteGB");
            int fluidDensityColumnIndex = gasTable.indexOfColumn("DichteFL");
            int gasColumnIndex = gasTable.indexOfColumn("Gas");
            int mediaIdColumnIndex = gasTable.indexOfColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            int manufacturerColumnIndex = gasTable.indexOfColumn("Hersteller");
            int measuringLineDensityColumnIndex = gasTable.indexOfColumn("DichteGL");
            int mixedDensityColumnIndex = gasTable.indexOfColumn("Mischdichte");
            int operatingPressureColumnIndex = gasTable.indexOfColumn("Druck");
            int standardGasDensityColumnIndex = gasTable.indexOfColumn("DichteGN");

            // These columns are nullable columns which a can be filled or be empty
            // By default those columns will be ignored and only used if a file with each of these columns have been loaded
            int densityCalculationColumnIndex = gasTable.indexOfColumn(GAS_TABLE__DENSITY_CALCULATION_COLUMN_NAME);
            int mediumForDensityCorrectionColumnIndex = gasTable.indexOfColumn(GAS_TABLE__MEDIUM_FOR_DENSITY_CORRECTION_COLUMN_NAME);
            int operatingFillingLimitColumnIndex = gasTable.indexOfColumn(GAS_TABLE__OPERATING_FILLING_LIMIT_COLUMN_NAME);
            int shrinkFactorColumnIndex = gasTable.indexOfColumn(GAS_TABLE__SHRINK_FACTOR_COLUMN_NAME);
            int gasColumnCorrectionColumnIndex = gasTable.indexOfColumn(GAS_TABLE__GAS_COLUMN_CORRECTION_COLUMN_NAME);
            int ambientTemperatureColumnIndex = gasTable.indexOfColumn(GAS_TABLE__AMBIENT_TEMPERATURE_COLUMN_NAME);

            // Yields one record per row in table order. Duplicates are not filtered here;
            // CUserDatabaseFile.addMediumInfo does that.
            for (int i = 0; i < gasTable.rowCount; ++i)
            {
                string[] oneRow = gasTable.getRow(i);

                double containerDensity = CUserDatabaseFile.convertStringToDouble(oneRow[containerDensityColumnIndex]);
                double fluidDensity = CUserDatabaseFile.convertStringToDouble(oneRow[fluidDensityColumnIndex]);
                string gas = oneRow[gasColumnIndex];
                string mediaId = oneRow[mediaIdColumnIndex];
                string manufacturer = oneRow[manufacturerColumnIndex];
                double measuringLineDensity = CUserDatabaseFile.convertStringToDouble(oneRow[measuringLineDensityColumnIndex]);
                double mixedDensity = CUserDatabaseFile.convertStringToDouble(oneRow[mixedDensityColumnIndex]);
                double operatingPressure = CUserDatabaseFile.convertStringToDouble(oneRow[operatingPressureColumnIndex]);
                double standardGasDensity = CUserDatabaseFile.convertStringToDouble(oneRow[standardGasDensityColumnIndex]);
                // MANUAL is kept when the column is absent (getOptionalCell gives null), the cell
                // is empty, or the text matches no member. Enum.TryParse also accepts a numeric
                // string, so "1" is accepted as well as a member name.
                EDensityCalculation densityCalculation = EDensityCalculation.MANUAL;
                if (System.Enum.TryParse(getOptionalCell(oneRow, densityCalculationColumnIndex), out EDensityCalculation densityCalcEnum))
                {
                    densityCalculation = densityCalcEnum;
                }
                EDensityMedium mediumForDensityCorrection = EDensityMedium.Unknown;
                if (System.Enum.TryParse(getOptionalCell(oneRow, mediumForDensityCorrectionColumnIndex), out EDensityMedium mediumForDensityCorrectionEnum))
                {
                    mediumForDensityCorrection = mediumForDensityCorrectionEnum;
                }
                // Stays null when the column is absent or the cell is empty. Non-empty text must
                // parse as a number, or convertStringToDouble throws; for example "0,95" becomes
                // 0.95.
                double? operatingFillingLimit = null;
                if (!string.IsNullOrEmpty(getOptionalCell(oneRow, operatingFillingLimitColumnIndex)))
                {
                    // Indexing oneRow directly is valid here because a non-empty result from
                    // getOptionalCell means the column index was not negative.
                    operatingFillingLimit = CUserDatabaseFile.convertStringToDouble(oneRow[operatingFillingLimitColumnIndex]);
                }
                double? shrinkFactor = null;
                if (!string.IsNullOrEmpty(getOptionalCell(oneRow, shrinkFactorColumnIndex)))
                {
                    shrinkFactor = CUserDatabaseFile.convertStringToDouble(oneRow[shrinkFactorColumnIndex]);
                }
                // Manual is kept unless the cell holds text that Enum.TryParse maps to an
                // EGasColumnCorrection member or number.
                EGasColumnCorrection gasColumnCorrection = EGasColumnCorrection.Manual;
                if (System.Enum.TryParse(getOptionalCell(oneRow, gasColumnCorrectionColumnIndex), out EGasColumnCorrection gasColumnCorrectionEnum))
                {
                    gasColumnCorrection = gasColumnCorrectionEnum;
                }
                double? ambientTemperature = null;
                if (!string.IsNullOrEmpty(getOptionalCell(oneRow, ambientTemperatureColumnIndex)))
                {
                    ambientTemperature = CUserDatabaseFile.convertStringToDouble(oneRow[ambientTemperatureColumnIndex]);
                }

                yield return new CUserDatabaseMediumInfo
                {
                    containerDensity = containerDensity,
                    fluidDensity = fluidDensity,
                    gas = gas,
                    mediaId = mediaId,
                    manufacturer = manufacturer,
                    measuringLineDensity = measuringLineDensity,
                    mixedDensity = mixedDensity,
                    operatingPressure = operatingPressure,
                    standardGasDensity = standardGasDensity,
                    densityCalculation = densityCalculation,
                    mediumForDensityCorrection = mediumForDensityCorrection,
                    operatingFillingLimit = operatingFillingLimit,
                    shrinkFactor = shrinkFactor,
                    gasColumnCorrection = gasColumnCorrection,
                    ambientTemperature = ambientTemperature
                };
            }
        }

        /// <summary>
        /// Same lazy, name-based scheme as loadMediumInfo, but for the Tank table. Nine cells are
        /// required, and their parse errors throw during enumeration. The eight optional cells
        /// default to an enum member or null.
        /// </summary>
        internal static IEnumerable<CUserDatabaseTankInfo> loadTankInfo (CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable tankTable = a_turboDataSet.getTable("Tank");
            // An empty Tank table yields nothing and skips the column lookups.
            if (tankTable.rowCount == 0)
            {
                yield break;
            }

            //
            // Find column indices
            //

            // NOTE: This tool is only importing/exporting data from apps for which the column index positions might
            //       change between major versions (or won't change at all).

            // These columns are always used

            int angleColumnIndex = tankTable.indexOfColumn("Winkel");
            int bottomCornerRadiusColumnIndex = tankTable.indexOfColumn("Radius_rho");
            int bottomRadiusColumnIndex = tankTable.indexOfColumn("Radius_R");
            int bottomShapeColumnIndex = tankTable.indexOfColumn("Bodenform");
            int diameterColumnIndex = tankTable.indexOfColumn("Durchmesser");
            int fillingLimitColumnIndex = tankTable.indexOfColumn("Zul_Fuellgrad(%)");
            int lengthColumnIndex = tankTable.indexOfColumn("Laenge");
            int mediaIdColumnIndex = tankTable.indexOfColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            int tankIdColumnIndex = tankTable.indexOfColumn("Kennzeichen");

            // These columns are nullable columns which a can be filled or be empty
            // By default those columns will be ignored and only used if a file with each of these columns have been loaded
            int lengthOfMeasuringLineColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LENGTH_HEIGHT_OF_MEASURING_LINE_COLUMN_NAME);
            int lowerPressurePipePositionColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_COLUMN_NAME);
            int lowerPressurePipePositionFactorXColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_FACTOR_X_COLUMN_NAME);
            int ownWeightColumnIndex = tankTable.indexOfColumn(TANK_TABLE__OWN_WEIGHT_COLUMN_NAME);
            int permissibleTotalWeightColumnIndex = tankTable.indexOfColumn(TANK_TABLE__PERMISSIBLE_TOTAL_WEIGHT_COLUMN_NAME);
            int totalVolumeColumnIndex = tankTable.indexOfColumn(TANK_TABLE__TOTAL_VOLUME_COLUMN_NAME);
            int transportVehicleColumnIndex = tankTable.indexOfColumn(TANK_TABLE__TRANSPORT_VEHICLE_COLUMN_NAME);
            int volumeAt20MAColumnIndex = tankTable.indexOfColumn(TANK_TABLE__VOLUME_AT_20_MA_COLUMN_NAME);

            for (int i = 0; i < tankTable.rowCount; ++i)
            {
                string[] oneRow = tankTable.getRow(i);

                double angle = CUserDatabaseFile.convertStringToDouble(oneRow[angleColumnIndex]);
                double bottomCornerRadius = CUserDatabaseFile.convertStringToDouble(oneRow[bottomCornerRadiusColumnIndex]);
                double bottomRadius = CUserDatabaseFile.convertStringToDouble(oneRow[bottomRadiusColumnIndex]);
                // Strict integer parse: an empty or non-integer cell throws. The cast accepts any
                // integer, including one that names no EContainerBottomShape member. saveTankInfo
                // writes this cell as an integer so that it parses back.
                EContainerBottomShape bottomShape = (EContainerBottomShape)int.Parse(oneRow[bottomShapeColumnIndex]);
                double diameter = CUserDatabaseFile.convertStringToDouble(oneRow[diameterColumnIndex]);
                double fillingLimit = CUserDatabaseFile.convertStringToDouble(oneRow[fillingLimitColumnIndex]);
                double length = CUserDatabaseFile.convertStringToDouble(oneRow[lengthColumnIndex]);
                string mediaId = oneRow[mediaIdColumnIndex];
                string label = oneRow[tankIdColumnIndex];
                double? lengthOfMeasuringLine = null;
                if(!string.IsNullOrEmpty(getOptionalCell(oneRow, lengthOfMeasuringLineColumnIndex)))
                {
                    lengthOfMeasuringLine = CUserDatabaseFile.convertStringToDouble(oneRow[lengthOfMeasuringLineColumnIndex]);
                } 
                // INSIDE is kept when the cell is absent, empty or unrecognised. saveTankInfo
                // writes the integer value, which Enum.TryParse also accepts.
                ELowerPressurePipePosition lowerPressurePipePosition = ELowerPressurePipePosition.INSIDE;
                if (System.Enum.TryParse(getOptionalCell(oneRow, lowerPressurePipePositionColumnIndex), out ELowerPressurePipePosition lowerPressurePipePositionEnum))
                {
                    lowerPressurePipePosition = lowerPressurePipePositionEnum;
                }
                double? lowerPressurePipePositionFactorX = null;
                if (!string.IsNullOrEmpty(getOptionalCell(oneRow, lowerPressurePipePositionFactorXColumnIndex)))
                {
                    lowerPressurePipePositionFactorX = CUserDatabaseFile.convertStringToDouble(oneRow[lowerPressurePipePositionFactorXColumnIndex]);
                }
                int? ownWeight = null;
                // int.TryParse leaves ownWeight null for an absent, empty or non-integer cell. For
                // example, "15000" gives 15000, but "15000,5" gives null instead of throwing.
                if (int.TryParse(getOptionalCell(oneRow, ownWeightColumnIndex), out int ownWeightResult))
                {
                    ownWeight = ownWeightResult;
                }
                int? permissibleTotalWeight = null;
                // Same rule as ownWeight: only whole-number text is accepted; anything else leaves
                // the value null.
                if (int.TryParse(getOptionalCell(oneRow, permissibleTotalWeightColumnIndex), out int permissibleTotalWightResult))
                {
                    permissibleTotalWeight = permissibleTotalWightResult;
                }
                double? totalVolume = null;
                if (!string.IsNullOrEmpty(getOptionalCell(oneRow, totalVolumeColumnIndex)))
                {
                    totalVolume = CUserDatabaseFile.convertStringToDouble(oneRow[totalVolumeColumnIndex]);
                }
                bool? isTransportVehicle = null;
                // bool.TryParse accepts "True" or "false" in any letter case. An empty or absent
                // cell leaves null, which matches the empty string saveTankInfo writes for a null
                // value.
                if (bool.TryParse(getOptionalCell(oneRow, transportVehicleColumnIndex), out bool transportVehicleResult))
                {
                    isTransportVehicle = transportVehicleResult;
                }
                // NONE is kept unless the cell parses as an EVolumeAt20MA name or number;
                // saveTankInfo writes the number.
                EVolumeAt20MA volumeAt20MA = EVolumeAt20MA.NONE;
                if (System.Enum.TryParse(getOptionalCell(oneRow, volumeAt20MAColumnIndex), out EVolumeAt20MA volumeAt20MAEnum))
                {
                    volumeAt20MA = volumeAt20MAEnum;
                }

                yield return new CUserDatabaseTankInfo
                {
                    angle = angle,
                    bottomCornerRadius = bottomCornerRadius,
                    bottomRadius = bottomRadius,
                    bottomShape = bottomShape,
                    diameter = diameter,
                    mediaId = mediaId,
                    fillingLimit = fillingLimit,
                    label = label,
                    length = length,
                    lengthOfMeasuringLine = lengthOfMeasuringLine,
                    lowerPressurePipePosition = lowerPressurePipePosition,
                    lowerPressurePipePositionFactorX = lowerPressurePipePositionFactorX,
                    ownWeight = ownWeight,
                    permissibleTotalWeight = permissibleTotalWeight,
                    isTransportVehicle = isTransportVehicle,
                    totalVolume = totalVolume,
                    volumeAt20MA = volumeAt20MA
                };
            }
        }

        /// <summary>
        /// Builds a new Gas table, fills one row per record in enumeration order, and only then
        /// adds it to the data set. An exception while writing rows therefore leaves the data set
        /// without a Gas table.
        /// </summary>
        internal static void saveMediumInfo (CTurboDataSet a_newTurboDataSet, IEnumerable<CUserDatabaseMediumInfo> a_mediumInfo)
        {
            CTurboDataTable gasTable = createEmptyMedia7GasTurboDataTable();
            // Indices come from the table just created, so they always match the array positions
            // sized by columnCount below.
            int containerDensityColumnIndex = gasTable.indexOfColumn("DichteGB");
            int fluidDensityColumnIndex = gasTable.indexOfColumn("DichteFL");
            int gasColumnIndex = gasTable.indexOfColumn("Gas");
            int mediaIdColumnIndex = gasTable.indexOfColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            int manufacturerColumnIndex = gasTable.indexOfColumn("Hersteller");
            int measuringLineDensityColumnIndex = gasTable.indexOfColumn("DichteGL");
            int mixedDensityColumnIndex = gasTable.indexOfColumn("Mischdichte");
            int operatingPressureColumnIndex = gasTable.indexOfColumn("Druck");
            int standardGasDensityColumnIndex = gasTable.indexOfColumn("DichteGN");
            int densityCalculationColumnIndex = gasTable.indexOfColumn(GAS_TABLE__DENSITY_CALCULATION_COLUMN_NAME);
            int mediumForDensityCorrectionColumnIndex = gasTable.indexOfColumn(GAS_TABLE__MEDIUM_FOR_DENSITY_CORRECTION_COLUMN_NAME);
            int operatingFillingLimitColumnIndex = gasTable.indexOfColumn(GAS_TABLE__OPERATING_FILLING_LIMIT_COLUMN_NAME);
            int shrinkFactorColumnIndex = gasTable.indexOfColumn(GAS_TABLE__SHRINK_FACTOR_COLUMN_NAME);
            int gasColumnCorrectionColumnIndex = gasTable.indexOfColumn(GAS_TABLE__GAS_COLUMN_CORRECTION_COLUMN_NAME);
            int ambientTemperatureColumnIndex = gasTable.indexOfColumn(GAS_TABLE__AMBIENT_TEMPERATURE_COLUMN_NAME);

            foreach (CUserDatabaseMediumInfo mediumInfo in a_mediumInfo)
            {
                // Every one of the table's columns is assigned below, so no cell stays null.
                string[] row = new string[gasTable.columnCount];
                // double.ToString uses the current culture, so 1.5 may be written as "1,5".
                // convertStringToDouble turns the comma back into a point, so the value loads as
                // 1.5.
                row[containerDensityColumnIndex] = mediumInfo.containerDensity.ToString();
                row[fluidDensityColumnIndex] = mediumInfo.fluidDensity.ToString();
                row[gasColumnIndex] = mediumInfo.gas;
                row[mediaIdColumnIndex] = mediumInfo.mediaId;
                row[manufacturerColumnIndex] = mediumInfo.manufacturer;
                row[measuringLineDensityColumnIndex] = mediumInfo.measuringLineDensity.ToString();
                row[mixedDensityColumnIndex] = mediumInfo.mixedDensity.ToString();
                row[operatingPressureColumnIndex] = mediumInfo.operatingPressure.ToString();
                row[standardGasDensityColumnIndex] = mediumInfo.standardGasDensity.ToString();
                // Writes enum member names, which Enum.TryParse in loadMediumInfo maps back to the
                // same member.
                row[densityCalculationColumnIndex] = mediumInfo.densityCalculation.ToString();
                row[mediumForDensityCorrectionColumnIndex] = mediumInfo.mediumForDensityCorrection.ToString();
                // A null nullable double writes as an empty string. The loader's IsNullOrEmpty
                // check turns that back into null.
                row[operatingFillingLimitColumnIndex] = mediumInfo.operatingFillingLimit.ToString();
                row[shrinkFactorColumnIndex] = mediumInfo.shrinkFactor.ToString();
                row[gasColumnCorrectionColumnIndex] = mediumInfo.gasColumnCorrection.ToString();
                row[ambientTemperatureColumnIndex] = mediumInfo.ambientTemperature.ToString();
                gasTable.addRow(row);
            }
            a_newTurboDataSet.addTable(gasTable);
        }

        /// <summary>
        /// Tank counterpart of saveMediumInfo. It writes all 17 columns of
        /// createEmptyMedia7TankTurboDataTable, one row per record, and adds the table to the data
        /// set after the loop.
        /// </summary>
        internal static void saveTankInfo (CTurboDataSet a_newTurboDataSet, IEnumerable<CUserDatabaseTankInfo> a_tankInfo)
        {
            // Tank table

            CTurboDataTable tankTable = createEmptyMedia7TankTurboDataTable();
            int angleColumnIndex = tankTable.indexOfColumn("Winkel");
            int bottomCornerRadiusColumnIndex = tankTable.indexOfColumn("Radius_rho");
            int bottomRadiusColumnIndex = tankTable.indexOfColumn("Radius_R");
            int bottomShapeColumnIndex = tankTable.indexOfColumn("Bodenform");
            int diameterColumnIndex = tankTable.indexOfColumn("Durchmesser");
            int fillingLimitColumnIndex = tankTable.indexOfColumn("Zul_Fuellgrad(%)");
            int lengthColumnIndex = tankTable.indexOfColumn("Laenge");
            int mediaIdColumnIndex = tankTable.indexOfColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            int tankIdColumnIndex = tankTable.indexOfColumn("Kennzeichen");
            int lengthOfMeasuringLineColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LENGTH_HEIGHT_OF_MEASURING_LINE_COLUMN_NAME);
            int lowerPressurePipePositionColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_COLUMN_NAME);
            int lowerPressurePipePositionFactorXColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_FACTOR_X_COLUMN_NAME);
            int ownWeightColumnIndex = tankTable.indexOfColumn(TANK_TABLE__OWN_WEIGHT_COLUMN_NAME);
            int permissibleTotalWeightColumnIndex = tankTable.indexOfColumn(TANK_TABLE__PERMISSIBLE_TOTAL_WEIGHT_COLUMN_NAME);
            int totalVolumeColumnIndex = tankTable.indexOfColumn(TANK_TABLE__TOTAL_VOLUME_COLUMN_NAME);
            int transportVehicleColumnIndex = tankTable.indexOfColumn(TANK_TABLE__TRANSPORT_VEHICLE_COLUMN_NAME);
            int volumeAt20MAColumnIndex = tankTable.indexOfColumn(TANK_TABLE__VOLUME_AT_20_MA_COLUMN_NAME);

            foreach (CUserDatabaseTankInfo tankInfo in a_tankInfo)
            {
                string[] tableRow = new string[tankTable.columnCount];
                tableRow[angleColumnIndex] = tankInfo.angle.ToString();
                tableRow[bottomCornerRadiusColumnIndex] = tankInfo.bottomCornerRadius.ToString();
                tableRow[bottomRadiusColumnIndex] = tankInfo.bottomRadius.ToString();
                // Written as an integer because loadTankInfo reads this cell with int.Parse, which
                // would reject a member name.
                tableRow[bottomShapeColumnIndex] = ((int)tankInfo.bottomShape).ToString();
                tableRow[diameterColumnIndex] = tankInfo.diameter.ToString();
                tableRow[fillingLimitColumnIndex] = tankInfo.fillingLimit.ToString();
                tableRow[lengthColumnIndex] = tankInfo.length.ToString();
                tableRow[mediaIdColumnIndex] = tankInfo.mediaId.ToString();
                tableRow[tankIdColumnIndex] = tankInfo.label;
                tableRow[lengthOfMeasuringLineColumnIndex] = tankInfo.lengthOfMeasuringLine.ToString();
                // These two enums are written as integers. Enum.TryParse in loadTankInfo accepts
                // numeric text, so they read back to the same value.
                tableRow[lowerPressurePipePositionColumnIndex] = ((int)tankInfo.lowerPressurePipePosition).ToString();
                tableRow[lowerPressurePipePositionFactorXColumnIndex] = tankInfo.lowerPressurePipePositionFactorX.ToString();
                // A null int? writes as "", which int.TryParse rejects, so the loader restores
                // null.
                tableRow[ownWeightColumnIndex] = tankInfo.ownWeight.ToString();
                tableRow[permissibleTotalWeightColumnIndex] = tankInfo.permissibleTotalWeight.ToString();
                tableRow[totalVolumeColumnIndex] = tankInfo.totalVolume.ToString();
                // A bool? writes as "True", "False" or "" for null; bool.TryParse reads these back
                // as true, false and null.
                tableRow[transportVehicleColumnIndex] = tankInfo.isTransportVehicle.ToString();
                tableRow[volumeAt20MAColumnIndex] = ((int)tankInfo.volumeAt20MA).ToString();

                tankTable.addRow(tableRow);
            }
            a_newTurboDataSet.addTable(tankTable);
        }

        /// <summary>
        /// Writes FileVersion and SupportedDevices rows, the two keys determineUserDatabaseVersion
        /// looks up. A saved file is therefore always detected as Media 7.
        /// </summary>
        internal static void saveMainTable (CTurboDataSet a_newTurboDataSet, System.Version a_version)
        {
            CTurboDataTable mainTable = new CTurboDataTable(MAIN_TABLE_NAME);
            mainTable.addColumn(MAIN_TABLE__ID_COLUMN_NAME);
            mainTable.addColumn(MAIN_TABLE__VALUE_COLUMN_NAME);

            string versionString = MEDIA7_DEFAULT_VERSION;
            // Keeps the caller's version only when it is above 2.0. For example, 1.0 from a Media
            // 6 file, or null, is written as "2.0", while 2.1 stays "2.1". System.Version treats
            // "2.0.0" as greater than "2.0", so it is kept as "2.0.0".
            if (a_version != null && a_version > new System.Version(MEDIA7_DEFAULT_VERSION))
            {
                versionString = a_version.ToString();
            }
            mainTable.addRow(new string[] { MAIN_TABLE__FILE_VERSION_NAME, versionString });

            mainTable.addRow(new string[] { MAIN_TABLE__SUPPORTED_DEVICES_NAME, SUPPORTED_DEVICE_MEDIA_NAME });

            a_newTurboDataSet.addTable(mainTable);
        }

        /// <summary>
        /// Returns the cell of an optional column, or null if the column is not in the table.
        /// </summary>
        private static string getOptionalCell (string[] a_row, int a_columnIndex)
        {
            // The null returned for a missing column makes Enum.TryParse, int.TryParse and
            // bool.TryParse fail, so the default is kept. It also makes IsNullOrEmpty true, so the
            // nullable result stays null.
            return a_columnIndex < 0 ? null : a_row[a_columnIndex];
        }

        #endregion
    }
}
