/*
 * Defines the column layout of a two-table user database, a gas table and a tank table, and turns
 * the rows of such a data set into medium and tank records. The create methods build an empty data
 * set with both tables and their columns in a fixed order. The load methods read a data set of
 * that shape, find each column by name and yield one record per row. Numeric cells are parsed
 * through CUserDatabaseFile.convertStringToDouble and text cells are trimmed. Both loaders are
 * lazy iterators, so no table is read until the caller enumerates the result.
 */
using System.Collections.Generic;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
    /// <summary>
    /// Helper class providing the user database content structure for <c>TROVIS 5000</c> with version <c>6.x</c>
    /// and methods to load this content from a turbo data set.
    /// </summary>
    internal class CUserDatabaseContentLoaderForMedia6
    {
        #region Definition of user database content structure

        // version

        internal const string MEDIA6_DEFAULT_VERSION = "1.0";

        // column and table names

        internal const string GAS_TABLE_NAME = "Gas";
        /// <summary>
        /// The create methods write these German strings as column headers, and the loaders match
        /// them exactly through indexOfColumn. Renaming any value here changes which stored column
        /// is read and which header new tables get.
        /// </summary>
        internal const string GAS_TABLE__CONTAINER_DENSITY_COLUMN_NAME = "DichteGB";
        internal const string GAS_TABLE__FLUID_DENSITY_COLUMN_NAME = "DichteFL";
        internal const string GAS_TABLE__GAS_COLUMN_NAME = "Gas";
        internal const string GAS_TABLE__INFO_FIELD_COLUMN_NAME = "Info Feld";
        internal const string GAS_TABLE__MANUFACTURER_COLUMN_NAME = "Hersteller";
        internal const string GAS_TABLE__MEASURING_LINE_DENSITY_COLUMN_NAME = "DichteGL";
        /// <summary>
        /// The gas and tank tables each have a column named "Media". Each is held in its own
        /// constant, so one table's name can change without the other.
        /// </summary>
        internal const string GAS_TABLE__MEDIA_ID_COLUMN_NAME = "Media";
        internal const string GAS_TABLE__MIXED_DENSITY_COLUMN_NAME = "Mischdichte";
        internal const string GAS_TABLE__OPERATING_PRESSURE_COLUMN_NAME = "Druck";
        internal const string GAS_TABLE__STANDARD_GAS_DENSITY_COLUMN_NAME = "DichteGN";
        internal const string TANK_TABLE_NAME = "Tank";
        internal const string TANK_TABLE__ANGLE_COLUMN_NAME = "Winkel";
        internal const string TANK_TABLE__BOTTOM_CORNER_RADIUS_COLUMN_NAME = "Radius_rho";
        internal const string TANK_TABLE__BOTTOM_RADIUS_COLUMN_NAME = "Radius_R";
        internal const string TANK_TABLE__BOTTOM_SHAPE_COLUMN_NAME = "Bodenform";
        internal const string TANK_TABLE__DIAMETER_COLUMN_NAME = "Durchmesser";
        internal const string TANK_TABLE__MEDIA_ID_COLUMN_NAME = "Media";
        /// <summary>
        /// The percent sign and parentheses are part of the column name and must match character
        /// for character for the loader to find the column.
        /// </summary>
        internal const string TANK_TABLE__FILLING_LIMIT_COLUMN_NAME = "Zul_Fuellgrad(%)";
        internal const string TANK_TABLE__LENGTH_COLUMN_NAME = "Laenge";
        internal const string TANK_TABLE__TANK_ID_COLUMN_NAME = "Kennzeichen";

        #endregion

        #region Create Media 6 Empty Content

        /// <summary>
        /// Builds the gas table with its columns in the order listed. The loader finds columns by
        /// name, so this order only sets the layout of newly created tables.
        /// </summary>
        internal static CTurboDataTable createEmptyMedia6GasTurboDataTable()
        {
            CTurboDataTable gasTable = new CTurboDataTable(GAS_TABLE_NAME);
            // The ID column has no constant and loadMediumInfo never reads it. The same holds for
            // the info field column added last.
            gasTable.addColumn("ID"); // internal
            gasTable.addColumn(GAS_TABLE__MANUFACTURER_COLUMN_NAME);
            gasTable.addColumn(GAS_TABLE__GAS_COLUMN_NAME);
            gasTable.addColumn(GAS_TABLE__OPERATING_PRESSURE_COLUMN_NAME);
            gasTable.addColumn(GAS_TABLE__STANDARD_GAS_DENSITY_COLUMN_NAME);
            gasTable.addColumn(GAS_TABLE__FLUID_DENSITY_COLUMN_NAME);
            gasTable.addColumn(GAS_TABLE__CONTAINER_DENSITY_COLUMN_NAME);
            gasTable.addColumn(GAS_TABLE__MEASURING_LINE_DENSITY_COLUMN_NAME);
            gasTable.addColumn(GAS_TABLE__MIXED_DENSITY_COLUMN_NAME);
            gasTable.addColumn(GAS_TABLE__MEDIA_ID_COLUMN_NAME);
            gasTable.addColumn(GAS_TABLE__INFO_FIELD_COLUMN_NAME);
            return gasTable;
        }

        /// <summary>
        /// Builds the tank table with nine columns. The first is the identifier column that
        /// loadTankInfo returns as the record's label.
        /// </summary>
        internal static CTurboDataTable createEmptyMedia6TankTurboDataTable()
        {
            CTurboDataTable sizeTable = new CTurboDataTable(TANK_TABLE_NAME);
            sizeTable.addColumn(TANK_TABLE__TANK_ID_COLUMN_NAME);
            sizeTable.addColumn(TANK_TABLE__ANGLE_COLUMN_NAME);
            sizeTable.addColumn(TANK_TABLE__BOTTOM_RADIUS_COLUMN_NAME);
            sizeTable.addColumn(TANK_TABLE__BOTTOM_CORNER_RADIUS_COLUMN_NAME);
            sizeTable.addColumn(TANK_TABLE__DIAMETER_COLUMN_NAME);
            sizeTable.addColumn(TANK_TABLE__LENGTH_COLUMN_NAME);
            sizeTable.addColumn(TANK_TABLE__BOTTOM_SHAPE_COLUMN_NAME);
            sizeTable.addColumn(TANK_TABLE__FILLING_LIMIT_COLUMN_NAME);
            sizeTable.addColumn(TANK_TABLE__MEDIA_ID_COLUMN_NAME);
            return sizeTable;
        }
        /// <summary>
        /// Puts both empty tables into one data set, gas first and tank second, so that the
        /// loaders' getTable lookups by GAS_TABLE_NAME and TANK_TABLE_NAME find them.
        /// </summary>
        internal static CTurboDataSet createEmptyMedia6TurboDataset()
        {
            CTurboDataTable gasTable = createEmptyMedia6GasTurboDataTable();
            CTurboDataTable tankTable = createEmptyMedia6TankTurboDataTable();
            // The data set name is passed as it stands, and neither loader looks it up.
            CTurboDataSet result = new CTurboDataSet("_Media_5006_Data");
            result.addTable(gasTable);
            result.addTable(tankTable);
            return result;
        }

        #endregion

        #region Load Gas Content

        /// <summary>
        /// Yields one CUserDatabaseMediumInfo per row of the gas table. As an iterator, it runs the
        /// table lookup, the empty check and every conversion only when the result is enumerated,
        /// and enumerating twice reads the table twice. An exception from a bad cell surfaces
        /// during enumeration, after the records before it have already been yielded.
        /// </summary>
        internal static IEnumerable<CUserDatabaseMediumInfo> loadMediumInfo(CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable gasTable = a_turboDataSet.getTable(GAS_TABLE_NAME);
            // An empty gas table ends the sequence before any column is looked up. A table without
            // rows therefore yields nothing, even if its columns differ from the expected ones.
            if (gasTable.rowCount == 0)
            {
                yield break;
            }

            // get column indices
            int containerDensityColumnIndex = gasTable.indexOfColumn(GAS_TABLE__CONTAINER_DENSITY_COLUMN_NAME);
            // All indices are resolved once by name before the loop and reused for every row, so
            // loading works whatever order the stored columns are in. Numeric cells go untrimmed
            // to convertStringToDouble, while text cells are trimmed.
            int fluidDensityColumnIndex = gasTable.indexOfColumn(GAS_TABLE__FLUID_DENSITY_COLUMN_NAME);
            int gasColumnIndex = gasTable.indexOfColumn(GAS_TABLE__GAS_COLUMN_NAME);
            // The media ID is trimmed like the gas and manufacturer names, so leading or trailing
            // spaces in stored text do not reach the record.
            int mediaIdColumnIndex = gasTable.indexOfColumn(GAS_TABLE__MEDIA_ID_COLUMN_NAME);
            int manufacturerColumnIndex = gasTable.indexOfColumn(GAS_TABLE__MANUFACTURER_COLUMN_NAME);
            int measuringLineDensityColumnIndex = gasTable.indexOfColumn(GAS_TABLE__MEASURING_LINE_DENSITY_COLUMN_NAME);
            int mixedDensityColumnIndex = gasTable.indexOfColumn(GAS_TABLE__MIXED_DENSITY_COLUMN_NAME);
            int operatingPressureColumnIndex = gasTable.indexOfColumn(GAS_TABLE__OPERATING_PRESSURE_COLUMN_NAME);
            int standardGasDensityColumnIndex = gasTable.indexOfColumn(GAS_TABLE__STANDARD_GAS_DENSITY_COLUMN_NAME);

            // load content
            for (int i = 0; i < gasTable.rowCount; i++)
            {
                // get the values from the table
                string[] values = gasTable.getRow(i);

                // determine the container density
                double containerDensity = CUserDatabaseFile.convertStringToDouble(values[containerDensityColumnIndex]);

                // determine the fluid density
                double fluidDensity = CUserDatabaseFile.convertStringToDouble(values[fluidDensityColumnIndex]);

                // determine the gas
                string gas = values[gasColumnIndex].Trim();

                // determine the media ID
                string mediaId = values[mediaIdColumnIndex].Trim();

                // determine the manufacturer
                string manufacturer = values[manufacturerColumnIndex].Trim();

                // determine the measuring line density
                double measuringLineDensity = CUserDatabaseFile.convertStringToDouble(values[measuringLineDensityColumnIndex]);

                // determine the mixed density
                double mixedDensity = CUserDatabaseFile.convertStringToDouble(values[mixedDensityColumnIndex]);

                // determine the operating pressure
                double operatingPressure = CUserDatabaseFile.convertStringToDouble(values[operatingPressureColumnIndex]);

                // determine the standard gas density
                double standardGasDensity = CUserDatabaseFile.convertStringToDouble(values[standardGasDensityColumnIndex]);

                // return the medium information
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
                    standardGasDensity = standardGasDensity
                };
            }
        }

        #endregion

        #region Load Tank Content

        /// <summary>
        /// Follows the same pattern as loadMediumInfo for the tank table. It is a lazy iterator
        /// that yields one CUserDatabaseTankInfo per row and reads nothing until enumerated.
        /// </summary>
        internal static IEnumerable<CUserDatabaseTankInfo> loadTankInfo(CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable tankTable = a_turboDataSet.getTable(TANK_TABLE_NAME);
            // No rows means an empty sequence, with no column lookups and no parsing.
            if (tankTable.rowCount == 0)
            {
                yield break;
            }

            // get column indices
            int angleColumnIndex = tankTable.indexOfColumn(TANK_TABLE__ANGLE_COLUMN_NAME);
            int bottomCornerRadiusColumnIndex = tankTable.indexOfColumn(TANK_TABLE__BOTTOM_CORNER_RADIUS_COLUMN_NAME);
            int bottomRadiusColumnIndex = tankTable.indexOfColumn(TANK_TABLE__BOTTOM_RADIUS_COLUMN_NAME);
            // The bottom shape cell is not converted like the other numbers. It is parsed with
            // int.Parse, which throws on a value such as "2.5" or on an empty cell. The integer is
            // then cast to EContainerBottomShape without checking that it names a defined member,
            // so a stored number outside the defined members passes through unchanged.
            int bottomShapeColumnIndex = tankTable.indexOfColumn(TANK_TABLE__BOTTOM_SHAPE_COLUMN_NAME);
            int diameterColumnIndex = tankTable.indexOfColumn(TANK_TABLE__DIAMETER_COLUMN_NAME);
            int mediaIdColumnIndex = tankTable.indexOfColumn(TANK_TABLE__MEDIA_ID_COLUMN_NAME);
            // The filling limit is read as a plain double. Despite the percent in the column name,
            // this loader applies no scaling of its own, so whatever convertStringToDouble returns
            // for the cell is stored as is.
            int fillingLimitColumnIndex = tankTable.indexOfColumn(TANK_TABLE__FILLING_LIMIT_COLUMN_NAME);
            int lengthColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LENGTH_COLUMN_NAME);
            // The identifier column is trimmed and returned in the record's label field rather
            // than under an ID name. Duplicate identifiers are not detected here: each row yields
            // its own record.
            int tankIdColumnIndex = tankTable.indexOfColumn(TANK_TABLE__TANK_ID_COLUMN_NAME);

            // load content
            for (int i = 0; i < tankTable.rowCount; i++)
            {
                // get the values from the table
                string[] values = tankTable.getRow(i);

                // determine the angle
                double angle = CUserDatabaseFile.convertStringToDouble(values[angleColumnIndex]);

                // determine the bottom corner radius
                double bottomCornerRadius = CUserDatabaseFile.convertStringToDouble(values[bottomCornerRadiusColumnIndex]);

                // determine the bottom radius
                double bottomRadius = CUserDatabaseFile.convertStringToDouble(values[bottomRadiusColumnIndex]);

                // determine the bottom shape
                EContainerBottomShape bottomShape = (EContainerBottomShape)int.Parse(values[bottomShapeColumnIndex]);

                // determine the diameter
                double diameter = CUserDatabaseFile.convertStringToDouble(values[diameterColumnIndex]);

                // determine the media ID
                string mediaId = values[mediaIdColumnIndex].Trim();

                // determine the filling limit
                double fillingLimit = CUserDatabaseFile.convertStringToDouble(values[fillingLimitColumnIndex]);

                // determine the length
                double length = CUserDatabaseFile.convertStringToDouble(values[lengthColumnIndex]);

                // determine the tank ID
                string label = values[tankIdColumnIndex].Trim();

                // return the tank information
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
                    length = length
                };
            }
        }

        #endregion
    }
}
