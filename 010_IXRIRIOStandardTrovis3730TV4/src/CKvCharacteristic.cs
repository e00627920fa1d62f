/*
 * Looks up a valve's Kv characteristic in an XML table and copies it back into an item list.
 * CKvCharacteristic reads ten search keys from the list into a CKvCharacteristicParameter and asks
 * CKvCharacteristicLoader to find a matching row. It then writes the twelve characteristic points,
 * an upper limit, a type value, the row ID and a state. The loader keeps its data set between
 * calls and re-reads the file only when the directory changes. A failed search is reported as a
 * negative ID that names the deepest filter stage any row reached.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System.Globalization;

namespace IXRIRIO.StandardTrovis3730_TV4
{

    public class CKvCharacteristic
    {
        /// <summary>
        /// Held per instance, so a table loaded once is reused by later calls on the same
        /// CKvCharacteristic.
        /// </summary>
        private CKvCharacteristicLoader m_loader = new CKvCharacteristicLoader();

        /// <summary>
        /// Reads items 0 to 9 and writes 12 points plus four more items. The list needs at least 26
        /// entries.
        /// </summary>
        public CSimpleActionResult evaluateKVCharacteristic(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            m_loader.loadKvCharacteristic(a_info.getAdditionalValue("ModuleDirectory").ToString());

            CKvCharacteristicParameter kvParam = new CKvCharacteristicParameter();
            // Starts at -1 so the loader's error codes can apply. Each code is written only while
            // the ID is below 0, so the default 0 would block all of them.
            kvParam.nKvCharacteristicID = -1;

            int nIndex = 0;
            kvParam.fTypeDesignation = a_params[nIndex].doubleValue;
            nIndex++;
            kvParam.nDiscType = a_params[nIndex].intValue;
            nIndex++;
            kvParam.nKvsUnit = a_params[nIndex].intValue;
            nIndex++;
            kvParam.fKvsValue = a_params[nIndex].doubleValue;
            nIndex++;
            kvParam.nNominalRangeUnit = a_params[nIndex].intValue;
            nIndex++;
            kvParam.fNominalRangeValue = a_params[nIndex].doubleValue;
            nIndex++;
            kvParam.nSoundDecrease = a_params[nIndex].intValue;
            nIndex++;
            kvParam.fSeatBore = a_params[nIndex].doubleValue;
            nIndex++;
            kvParam.fTravel = a_params[nIndex].doubleValue;
            nIndex++;
            kvParam.nValveType = a_params[nIndex].intValue;
            nIndex++;

            m_loader.calculateCharacteristicData(kvParam);

            // Writes one item per point, into items 10 to 21 for the 12-entry array. If no row
            // matched, all of them are 0.
            for (int i = 0; i < kvParam.CharacteristicData.Length; i++)
            {
                a_params[nIndex].doubleValue = kvParam.CharacteristicData[i];
                nIndex++;
            }

            // The upper limit is 1% above the last point. For example, 40 gives 40.4. A last point
            // of 0, as after a failed search, gives 5000.
            if (kvParam.CharacteristicData[kvParam.CharacteristicData.Length - 1] != 0)
            {
                a_params[nIndex].doubleValue = 1.01 * kvParam.CharacteristicData[kvParam.CharacteristicData.Length - 1];
                nIndex++;
            }
            else
            {
                a_params[nIndex].doubleValue = 5000;
                nIndex++;
            }

            // Only the two listed Value strings, including their trailing spaces, copy item 0's
            // number into this item. Any other text writes 0.
            switch (a_params[0].Value)
            {
                case "3241                            ":
                    a_params[nIndex].doubleValue = a_params[0].doubleValue;
                    nIndex++;
                    break;
                case "3251                            ":
                    a_params[nIndex].doubleValue = a_params[0].doubleValue;
                    nIndex++;
                    break;
                default:
                    a_params[nIndex].doubleValue = 0;
                    nIndex++;
                    break;
            }

            // On success, the table ID and the Ok state are written. On failure, both items
            // receive the same negative error code.
            if (kvParam.nKvCharacteristicID >= 0)
            {
                a_params[nIndex].intValue = kvParam.nKvCharacteristicID;
                nIndex++;
                a_params[nIndex].intValue = (int)ECharacteristicState.CharacteristicStateOk;
                nIndex++;
            }
            else
            {
                a_params[nIndex].intValue = kvParam.nKvCharacteristicID;
                nIndex++;
                a_params[nIndex].intValue = kvParam.nKvCharacteristicID;
                nIndex++;
            }

            return true;
        }


        /// <summary>
        /// Runs the evaluation only when the operating mode's action is TTV4Action.All. Otherwise
        /// it returns true and leaves the list untouched.
        /// </summary>
        public CSimpleActionResult globalEvaluateKVCharacteristic(IList<ITreeItem> a_param, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            IOperatingMode mode = (IOperatingMode)a_info.getAdditionalValue("OperatingMode");
            if (mode.getAction() == TTV4Action.All)
            {
                return evaluateKVCharacteristic(a_param, a_info, a_delayedOperations);
            }

            return true;
        }

    }



    /// <summary>
    /// Owns the loaded data set and the path it came from. It answers lookups by scanning the table
    /// "Kv-Kennlinie" row by row.
    /// </summary>
    public class CKvCharacteristicLoader
    {
        private CTurboDataSet ds = new CTurboDataSet();
        private string m_strKvCharacteristicPath;
        public CKvCharacteristicLoader()
        {

        }
        /// <summary>
        /// An empty cell reads as 0. Commas become dots before parsing with the invariant culture,
        /// so text with a fraction, such as "3,5", makes int.Parse throw.
        /// </summary>
        private int getIntGridItem(CTurboDataTable a_table, string a_strItem, int a_nRow)
        {
            int columnID = a_table.indexOfColumn(a_strItem);
            string itemString = a_table.getItem(columnID, a_nRow);

            if (itemString == "") { return 0; }
            else { return int.Parse(itemString.Replace(',', '.'), CultureInfo.InvariantCulture); }
        }
        /// <summary>
        /// An empty cell gives 0. Otherwise a comma decimal, such as "12,5", is parsed as 12.5.
        /// </summary>
        private double getDoubleGridItem(CTurboDataTable a_table, string a_strItem, int a_nRow)
        {
            int columnID = a_table.indexOfColumn(a_strItem);
            string itemString = a_table.getItem(columnID, a_nRow);

            if (itemString == "") { return 0.0f; }
            else { return double.Parse(itemString.Replace(',', '.'), CultureInfo.InvariantCulture); }
        }
        /// <summary>
        /// Works like getDoubleGridItem, but takes a column index instead of a column name. This
        /// lets the caller walk consecutive columns.
        /// </summary>
        private double getDoubleGridItemIndex(CTurboDataTable a_table, int a_nColumnIndex, int a_nRow)
        {
            string itemString = a_table.getItem(a_nColumnIndex, a_nRow);

            if (itemString == "") { return 0.0f; }
            else { return double.Parse(itemString.Replace(',', '.'), CultureInfo.InvariantCulture); }
        }


        /// <summary>
        /// The file name is fixed and combined with the module directory. Calls with the same
        /// directory skip reading the file again.
        /// </summary>
        public void loadKvCharacteristic(string a_strPath)
        {
            string strPath = System.IO.Path.Combine(a_strPath, "Trovis3730_6__chc.xml");
            if (m_strKvCharacteristicPath != strPath)
            {
                m_strKvCharacteristicPath = strPath;// this is done to avoid CTurboDataSet errors
                ds.readXml(m_strKvCharacteristicPath);
            }
        }

        /// <summary>
        /// Returns true when every entry is 0, and also for an empty array.
        /// </summary>
        public bool checkIfCharacteristicDataIsNull(double[] a_fCharacteristicArray)
        {
            foreach (double item in a_fCharacteristicArray)
            {
                if (item != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the parameter's ID and points from the first fully matching row. Only valve type 0
        /// is searched; any other type gives -12. Each mismatch level writes its code only if the
        /// current ID lies between it and 0, so the most advanced failure wins. For example, a row
        /// that fails on travel gives -2, a later row that fails on seat bore gives -6, and a third
        /// row that fails on travel leaves -6.
        /// </summary>
        public void calculateCharacteristicData(CKvCharacteristicParameter a_CharacteristicParameter)
        {
            CTurboDataTable table = ds.getTable("Kv-Kennlinie");

            if (a_CharacteristicParameter.nValveType == 0)
            {
                int nColumnIndex;

                for (int row = 0; row < table.getRowCount(); row++)
                {
                    // Every numeric key matches within ±0.0001 of the cell value.
                    if ((getDoubleGridItem(table, "Hub", row) > a_CharacteristicParameter.fTravel - 0.0001) &&
                       (getDoubleGridItem(table, "Hub", row) < a_CharacteristicParameter.fTravel + 0.0001))
                    {

                        if ((getDoubleGridItem(table, "Typenbezeichnung", row) > a_CharacteristicParameter.fTypeDesignation - 0.0001) &&
                           (getDoubleGridItem(table, "Typenbezeichnung", row) < a_CharacteristicParameter.fTypeDesignation + 0.0001))
                        {

                            switch (a_CharacteristicParameter.nNominalRangeUnit)
                            {
                                case (int)ENominalRangeUnit.NominalRangeMillimeter: nColumnIndex = table.indexOfColumn("DN [mm]"); break;
                                case (int)ENominalRangeUnit.NominalRangeInch: nColumnIndex = table.indexOfColumn("DN\""); break;
                                default: nColumnIndex = -1; break;
                            }

                            // An unknown unit ends the whole search at once with -4, instead of
                            // moving to the next row.
                            if (nColumnIndex == -1)
                            {
                                if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -4)
                                {
                                    a_CharacteristicParameter.nKvCharacteristicID = -4;
                                }
                                return;
                            }

                            if ((getDoubleGridItemIndex(table, nColumnIndex, row) > a_CharacteristicParameter.fNominalRangeValue - 0.0001) &&
                               (getDoubleGridItemIndex(table, nColumnIndex, row) < a_CharacteristicParameter.fNominalRangeValue + 0.0001))
                            {

                                if ((getDoubleGridItem(table, "Sitzbohrung", row) > a_CharacteristicParameter.fSeatBore - 0.0001) &&
                                   (getDoubleGridItem(table, "Sitzbohrung", row) < a_CharacteristicParameter.fSeatBore + 0.0001))
                                {

                                    switch (a_CharacteristicParameter.nKvsUnit)
                                    {
                                        case (int)EKvsUnit.KvsUnitKv: nColumnIndex = table.indexOfColumn("Kvs"); break;
                                        case (int)EKvsUnit.KvsUnitCv: nColumnIndex = table.indexOfColumn("Cv"); break;
                                        default: nColumnIndex = -1; break;
                                    }

                                    // An unknown Kvs unit also stops the search, with -7.
                                    if (nColumnIndex == -1)
                                    {
                                        if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -7)
                                        {
                                            a_CharacteristicParameter.nKvCharacteristicID = -7;
                                        }
                                        return;
                                    }

                                    if ((getDoubleGridItemIndex(table, nColumnIndex, row) > a_CharacteristicParameter.fKvsValue - 0.0001) &&
                                       (getDoubleGridItemIndex(table, nColumnIndex, row) < a_CharacteristicParameter.fKvsValue + 0.0001))
                                    {

                                        // Disc type and sound decrease are compared as exact
                                        // integers.
                                        if (getIntGridItem(table, "Kennlinie", row) == a_CharacteristicParameter.nDiscType)
                                        {

                                            if (getIntGridItem(table, "Geraeuschminderung", row) == a_CharacteristicParameter.nSoundDecrease)
                                            {

                                                // A row with origin Ixririo and one that is
                                                // user-defined are handled the same way. Whichever
                                                // such row comes first in the table wins.
                                                if (getIntGridItem(table, "Herkunft", row) == (int)ECharacteristicOrigin.CharacteristicOriginIxririo)
                                                {
                                                    a_CharacteristicParameter.nKvCharacteristicID = getIntGridItem(table, "ID", row);

                                                    // The 12 points are read from the column named "0"
                                                    // and the columns after it. This relies on those
                                                    // columns lying next to each other in that order.
                                                    nColumnIndex = table.indexOfColumn("0");

                                                    for (int i = 0; i < a_CharacteristicParameter.CharacteristicData.Length; i++)
                                                    {
                                                        a_CharacteristicParameter.CharacteristicData[i] = getDoubleGridItemIndex(table, nColumnIndex + i, row);
                                                    }

                                                    return;
                                                }

                                                if (getIntGridItem(table, "Herkunft", row) == (int)ECharacteristicOrigin.CharacteristicOriginUserDefined)
                                                {
                                                    a_CharacteristicParameter.nKvCharacteristicID = getIntGridItem(table, "ID", row);

                                                    nColumnIndex = table.indexOfColumn("0");

                                                    for (int i = 0; i < a_CharacteristicParameter.CharacteristicData.Length; i++)
                                                    {
                                                        a_CharacteristicParameter.CharacteristicData[i] = getDoubleGridItemIndex(table, nColumnIndex + i, row);
                                                    }

                                                    return;
                                                }
                                                // A row that matches every key but has neither
                                                // origin gives -11, and the scan goes on.
                                                if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -11)
                                                {
                                                    a_CharacteristicParameter.nKvCharacteristicID = -11;
                                                }

                                                continue;

                                            }
                                            else
                                            {
                                                if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -10)
                                                {
                                                    a_CharacteristicParameter.nKvCharacteristicID = -10;
                                                }
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -9)
                                            {
                                                a_CharacteristicParameter.nKvCharacteristicID = -9;
                                            }
                                            continue;
                                        }

                                    }
                                    else
                                    {
                                        if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -8)
                                        {
                                            a_CharacteristicParameter.nKvCharacteristicID = -8;
                                        }
                                        continue;
                                    }

                                }
                                else
                                {
                                    if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -6)
                                    {
                                        a_CharacteristicParameter.nKvCharacteristicID = -6;
                                    }
                                    continue;
                                }
                            }
                            else
                            {
                                if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -5)
                                {
                                    a_CharacteristicParameter.nKvCharacteristicID = -5;
                                }
                                continue;
                            }
                        }
                        else
                        {
                            if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -3)
                            {
                                a_CharacteristicParameter.nKvCharacteristicID = -3;
                            }
                            continue;
                        }

                    }
                    else
                    {
                        if (a_CharacteristicParameter.nKvCharacteristicID < 0 && a_CharacteristicParameter.nKvCharacteristicID > -2)
                        {
                            a_CharacteristicParameter.nKvCharacteristicID = -2;
                        }
                        continue;
                    }
                }
            }
            else
            {
                a_CharacteristicParameter.nKvCharacteristicID = -12;
                return;
            }
        }
    }





    /// <summary>
    /// Carries the search keys into the loader and the result back out. nKvCharacteristicID starts
    /// at 0 unless the caller sets it.
    /// </summary>
    public class CKvCharacteristicParameter
    {

        private double[] fCharacteristicData;
        public CKvCharacteristicParameter()
        {
            // Always 12 points. Callers size their writes from Length, so an array of a different
            // length set through the setter changes how many items they write.
            fCharacteristicData = new double[12];
        }

        public int nKvCharacteristicID { get; set; }
        public double fTypeDesignation { get; set; }
        public int nDiscType { get; set; }
        public int nKvsUnit { get; set; }
        public double fKvsValue { get; set; }
        public int nNominalRangeUnit { get; set; }
        public double fNominalRangeValue { get; set; }
        public int nSoundDecrease { get; set; }
        public double fSeatBore { get; set; }
        public double fTravel { get; set; }
        public int nValveType { get; set; }
        public double[] CharacteristicData
        {
            get
            {
                return fCharacteristicData;
            }
            set
            {
                fCharacteristicData = value;
            }
        }
    }
}
