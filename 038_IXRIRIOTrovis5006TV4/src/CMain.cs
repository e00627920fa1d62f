/*
 * Static action handlers for a parameter tree, each taking a positional list of ITreeItem values
 * and returning a CSimpleActionResult. Most handlers pick one TSetDataType and forward to
 * SetData_200, SetData_300 or SetData_310, with one handler per kind and per suffix. The rest
 * build a CContainer or a CObject5006_200/300/310 and fill it by reading the list from index 0
 * with a shared ref cursor. They then recompute values and write them back into the same list,
 * again starting from index 0. Reading and writing both walk the list by position, so the order of
 * the extract and update calls must match the order in which the caller lays out the items.
 */
using System;
using System.Runtime;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Summary description for CMain.
    /// </summary>
    public partial class CMain
    {
        // Definitions/Constants
        const int NUM_GAS = 4;

        // Helper methods
        internal static bool isOperatingModeFillingLevel(TOperatingMode a_nMode)
        {
            // Only the two filling-level modes, MODE_FILLING_LEVEL and MODE_FILLING_LEVEL_TRUCK,
            // count; any other TOperatingMode value gives false.
            if (a_nMode == TOperatingMode.MODE_FILLING_LEVEL || a_nMode == TOperatingMode.MODE_FILLING_LEVEL_TRUCK)
                return true;

            return false;
        }

        /// <summary>
        /// Converts the first tree item's text to upper case in place. The edit is made on the item
        /// itself, so the result only signals success.
        /// </summary>
        public static CSimpleActionResult PostEditText(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            String strValue = a_params[0].Value;
            // The invariant culture gives the same result on every machine, whereas a
            // culture-sensitive ToUpper can map letters such as 'i' differently under some
            // locales.
            a_params[0].Value = strValue.ToUpper(CultureInfo.InvariantCulture);

            // The bool is converted to the CSimpleActionResult return type, as in every handler
            // here that returns true or false.
            return true;
        }

        /// <summary>
        /// Recomputes the container's characteristic flow from three numbers that sit in the list
        /// directly after the container's own items, then writes the container back.
        /// </summary>
        public static CSimpleActionResult PostEditSneak(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CContainer sv = new CContainer();
            int i = 0;

            // extractData advances i past every item it reads, so afterwards i points at the first
            // of the three numeric inputs. For example, if the container occupies items 0 to 9,
            // then dV0, dT and dP are read from items 10, 11 and 12.
            sv.extractData(a_params, ref i);

            double dV0 = a_params[i].doubleValue;
            i++;
            double dT = a_params[i].doubleValue;
            i++;
            double dP = a_params[i].doubleValue;
            i++;

            // The inputs are passed in the order V0, T, P. Reordering the reads above would feed
            // the wrong values into the calculation without any error.
            sv.ComputeCharacteristicFlow(dV0, dT, dP);
            // The cursor is reset so the container is written back over the same positions it was
            // read from.
            i = 0;

            // Only the container is written back. This method assigns nothing to the three input
            // items that follow it.
            sv.updateData(a_params, ref i);
            i += 3;

            return true;
        }

        /// <summary>
        /// Answers a yes/no question from the list without writing to it. The first item holds the
        /// operating mode, and the container's items start at index 1.
        /// </summary>
        public static CSimpleActionResult PreReadWriteCharacteristic(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CContainer sv = new CContainer();
            int i = 0;

            // Any int casts to the enum. A value matching neither filling-level mode just makes
            // the test below false.
            TOperatingMode nModeLevel = (TOperatingMode)a_params[i].intValue;
            i++;

            // Reading starts at index 1 because the mode item has already been consumed. Starting
            // at 0 would shift every container field by one position.
            sv.extractData(a_params, ref i);

            // Both conditions must hold: the mode must be one of the filling-level modes, and
            // isTypeFromCharacteristic must report true for the container just read.
            if (isOperatingModeFillingLevel(nModeLevel) && sv.isTypeFromCharacteristic())
                return true;

            // False is an ordinary answer here, not an error result.
            return false;
        }

        /// <summary>
        /// The updateAll family passes SET_UPLOAD, and each Set_* wrapper below passes its own
        /// TSetDataType. A handler without a suffix calls SetData_200, one ending in _300 calls
        /// SetData_300, and one ending in _310 calls SetData_310.
        /// </summary>
        public static CSimpleActionResult updateAll(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_UPLOAD, a_applicationInfo);
        }

        public static CSimpleActionResult updateAll_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_UPLOAD, a_applicationInfo);
        }

        public static CSimpleActionResult updateAll_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_UPLOAD, a_applicationInfo);
        }


        /// <summary>
        /// Same three-way forwarding with SET_TYPE. The parameter list is handed on untouched, so
        /// its layout is whatever the SetData method expects.
        /// </summary>
        public static CSimpleActionResult Set_Type(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_TYPE, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Type_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_TYPE, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Type_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_TYPE, a_applicationInfo);
        }


        /// <summary>
        /// Forwards SET_BOTTOM; as with all the wrappers, the application info is passed on and the
        /// delayed-operation list is not used.
        /// </summary>
        public static CSimpleActionResult Set_Bottom(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_BOTTOM, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Bottom_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_BOTTOM, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Bottom_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_BOTTOM, a_applicationInfo);
        }


        public static CSimpleActionResult Set_Diameter(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_DIAMETER, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Diameter_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_DIAMETER, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Diameter_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_DIAMETER, a_applicationInfo);
        }


        public static CSimpleActionResult Set_Length(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_LENGTH, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Length_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_LENGTH, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Length_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_LENGTH, a_applicationInfo);
        }


        /// <summary>
        /// Forwards SET_V16 to the SetData method that matches the suffix.
        /// </summary>
        public static CSimpleActionResult Set_V16(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_V16, a_applicationInfo);
        }

        public static CSimpleActionResult Set_V16_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_V16, a_applicationInfo);
        }

        public static CSimpleActionResult Set_V16_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_V16, a_applicationInfo);
        }

        /// <summary>
        /// Forwards SET_HMAX; the _300 and _310 forms below differ only in which SetData method
        /// they call.
        /// </summary>
        public static CSimpleActionResult Set_Hmax(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_HMAX, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Hmax_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_HMAX, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Hmax_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_HMAX, a_applicationInfo);
        }


        public static CSimpleActionResult Set_Vmax(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_VMAX, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Vmax_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_VMAX, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Vmax_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_VMAX, a_applicationInfo);
        }


        public static CSimpleActionResult Set_Angle(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_ANGLE, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Angle_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_ANGLE, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Angle_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_ANGLE, a_applicationInfo);
        }


        public static CSimpleActionResult Set_Reference(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_REFERENCE, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Reference_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_REFERENCE, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Reference_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_REFERENCE, a_applicationInfo);
        }


        public static CSimpleActionResult Set_Rate(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_RATE, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Rate_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_RATE, a_applicationInfo);
        }

        public static CSimpleActionResult Set_Rate_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_RATE, a_applicationInfo);
        }


        /// <summary>
        /// Set_R forwards SET_RADIUSR with an upper-case R. The Set_r family below sends
        /// SET_RADIUSr, so the two handler names must stay paired with their own enum values.
        /// </summary>
        public static CSimpleActionResult Set_R(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_RADIUSR, a_applicationInfo);
        }

        public static CSimpleActionResult Set_R_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_RADIUSR, a_applicationInfo);
        }

        public static CSimpleActionResult Set_R_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_RADIUSR, a_applicationInfo);
        }



        /// <summary>
        /// Differs from Set_R only by letter case. This family sends SET_RADIUSr, the other sends
        /// SET_RADIUSR.
        /// </summary>
        public static CSimpleActionResult Set_r(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_RADIUSr, a_applicationInfo);
        }

        public static CSimpleActionResult Set_r_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_RADIUSr, a_applicationInfo);
        }

        public static CSimpleActionResult Set_r_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_310(a_params, TSetDataType.SET_RADIUSr, a_applicationInfo);
        }

        /// <summary>
        /// Copies the first item's value into the second as-is, with no conversion or
        /// recomputation. The list must hold at least two items.
        /// </summary>
        public static CSimpleActionResult Set_constant(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            a_params[1].Value = a_params[0].Value;

            return true;
        }


        /// <summary>
        /// Recomputes densities for one medium of a CObject5006_200, then writes the container and
        /// medium data back into the list.
        /// </summary>
        public static CSimpleActionResult Set_Rho_GN(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_200 co = new CObject5006_200();
            int i = 0;

            // The container's items come first. After this call, i points at the item holding the
            // medium index.
            co.container.extractData(a_params, ref i);

            // This index selects which medium getMedium returns, and the same index is later given
            // to SetDensity.
            int nMedIndex = a_params[i].intValue;
            i++;

            CMedium m = co.getMedium(nMedIndex);
            // ExtractData continues from the shared cursor, so the medium's fields are read from
            // the items right after the index item.
            m.ExtractData(a_params, ref i);

            // SetDensity is called only after both the container and the medium have been filled
            // from the list.
            co.SetDensity(nMedIndex);
            // The reset makes the output overwrite the same positions the inputs came from.
            i = 0;

            co.container.updateData(a_params, ref i);
            // updateMediumData continues from where updateData left i. The medium's items must
            // therefore follow the container's in the list, just as they did when reading.
            co.updateMediumData(a_params, ref i);

            return true;
        }

        /// <summary>
        /// Same sequence as Set_Rho_GN, but on a CObject5006_300.
        /// </summary>
        public static CSimpleActionResult Set_Rho_GN_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_300 co = new CObject5006_300();
            int i = 0;

            co.container.extractData(a_params, ref i);

            int nMedIndex = a_params[i].intValue;
            i++;

            CMedium m = co.getMedium(nMedIndex);
            m.ExtractData(a_params, ref i);

            co.SetDensity(nMedIndex);
            i = 0;

            co.container.updateData(a_params, ref i);
            co.updateMediumData(a_params, ref i);

            return true;
        }

        /// <summary>
        /// Same sequence as Set_Rho_GN, but on a CObject5006_310.
        /// </summary>
        public static CSimpleActionResult Set_Rho_GN_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_310 co = new CObject5006_310();
            int i = 0;

            co.container.extractData(a_params, ref i);

            int nMedIndex = a_params[i].intValue;
            i++;

            CMedium m = co.getMedium(nMedIndex);
            m.ExtractData(a_params, ref i);

            co.SetDensity(nMedIndex);
            i = 0;

            co.container.updateData(a_params, ref i);
            co.updateMediumData(a_params, ref i);

            return true;
        }


        /// <summary>
        /// Works like Set_Rho_GN, with one extra step: the medium's reference end value is derived
        /// from the container before densities are recomputed.
        /// </summary>
        public static CSimpleActionResult Set_Unit(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_200 co = new CObject5006_200();
            int i = 0;

            co.container.extractData(a_params, ref i);

            int nMedIndex = a_params[i].intValue;
            i++;

            CMedium m = co.getMedium(nMedIndex);
            m.ExtractData(a_params, ref i);

            // get_vRef receives the medium's factor from getSFactor, so the reference value
            // depends on both the container data and the selected medium.
            double unitRef = co.container.get_vRef(m.getSFactor());
            // The value is stored on the medium before SetDensity runs and before any data is
            // written back.
            m.SetReferenceValueEnd(unitRef);

            co.SetDensity(nMedIndex);
            i = 0;

            co.container.updateData(a_params, ref i);
            co.updateMediumData(a_params, ref i);

            return true;
        }

        /// <summary>
        /// Same sequence as Set_Unit, on a CObject5006_300.
        /// </summary>
        public static CSimpleActionResult Set_Unit_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_300 co = new CObject5006_300();
            int i = 0;

            co.container.extractData(a_params, ref i);

            int nMedIndex = a_params[i].intValue;
            i++;

            CMedium m = co.getMedium(nMedIndex);
            m.ExtractData(a_params, ref i);

            double unitRef = co.container.get_vRef(m.getSFactor());
            m.SetReferenceValueEnd(unitRef);

            co.SetDensity(nMedIndex);
            i = 0;

            co.container.updateData(a_params, ref i);
            co.updateMediumData(a_params, ref i);

            return true;
        }

        /// <summary>
        /// Same sequence as Set_Unit, on a CObject5006_310.
        /// </summary>
        public static CSimpleActionResult Set_Unit_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_310 co = new CObject5006_310();
            int i = 0;

            co.container.extractData(a_params, ref i);

            int nMedIndex = a_params[i].intValue;
            i++;

            CMedium m = co.getMedium(nMedIndex);
            m.ExtractData(a_params, ref i);

            double unitRef = co.container.get_vRef(m.getSFactor());
            m.SetReferenceValueEnd(unitRef);

            co.SetDensity(nMedIndex);
            i = 0;

            co.container.updateData(a_params, ref i);
            co.updateMediumData(a_params, ref i);

            return true;
        }


        /// <summary>
        /// Forces the medium's rPressure to 1, then recomputes its densities on a CObject5006_200
        /// and writes everything back.
        /// </summary>
        public static CSimpleActionResult Set_AddPression(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_200 co = new CObject5006_200();
            int i = 0;

            co.container.extractData(a_params, ref i);

            int nMedIndex = a_params[i].intValue;
            i++;

            CMedium m = co.getMedium(nMedIndex);
            m.ExtractData(a_params, ref i);

            // This overwrites the value just read from the list, so whatever the caller supplied
            // for rPressure does not reach the density steps.
            m.rPressure = 1;

            // This variant calls Set_rho_FL, Set_rho_GB and Set_rho_GL one at a time, all with the
            // same medium index. The _300 and _310 variants call SetDensity instead.
            co.Set_rho_FL(nMedIndex);
            co.Set_rho_GB(nMedIndex);
            co.Set_rho_GL(nMedIndex);

            i = 0;

            co.container.updateData(a_params, ref i);
            co.updateMediumData(a_params, ref i);

            return true;
        }

        /// <summary>
        /// The medium data, with rPressure set to 1, has its densities recomputed before it is
        /// written back.
        /// </summary>
        public static CSimpleActionResult Set_AddPression_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Reads the same list layout as Set_AddPression, but uses a CObject5006_300.
            CObject5006_300 co = new CObject5006_300();
            int i = 0;

            co.container.extractData(a_params, ref i);

            int nMedIndex = a_params[i].intValue;
            i++;

            CMedium m = co.getMedium(nMedIndex);
            m.ExtractData(a_params, ref i);

            // Set after ExtractData so that the forced value replaces the one read from the list.
            m.rPressure = 1;

            // A single SetDensity call takes the place of the three separate Set_rho_* calls used
            // in the unsuffixed variant.
            co.SetDensity(nMedIndex);

            // The cursor is reset so the container and medium are written back over the positions
            // they were read from.
            i = 0;

            co.container.updateData(a_params, ref i);
            co.updateMediumData(a_params, ref i);

            return true;
        }

        /// <summary>
        /// Same steps as Set_AddPression_300, but on a CObject5006_310.
        /// </summary>
        public static CSimpleActionResult Set_AddPression_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_310 co = new CObject5006_310();
            int i = 0;

            co.container.extractData(a_params, ref i);

            int nMedIndex = a_params[i].intValue;
            i++;

            CMedium m = co.getMedium(nMedIndex);
            m.ExtractData(a_params, ref i);

            // Assigned after extraction, as in the other variants, so the caller's value is
            // replaced before the recompute.
            m.rPressure = 1;

            co.SetDensity(nMedIndex);

            i = 0;

            co.container.updateData(a_params, ref i);
            co.updateMediumData(a_params, ref i);

            return true;
        }

        /// <summary>
        /// Forwards SET_DATAINPUT to SetData_200. The _300 form below does the same with
        /// SetData_300.
        /// </summary>
        public static CSimpleActionResult Set_Calculation(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_200(a_params, TSetDataType.SET_DATAINPUT, a_applicationInfo);
        }

        /// <summary>
        /// Same forwarding with SET_DATAINPUT, sent to SetData_300.
        /// </summary>
        public static CSimpleActionResult Set_Calculation_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return SetData_300(a_params, TSetDataType.SET_DATAINPUT, a_applicationInfo);
        }
    }
}
