/*
 * Small post-edit callbacks that adjust one or more items in a list from fixed positions in the
 * same list. They correct a code pair and set defaults for the nominal range, its limits and the
 * characteristic height. Each always returns true.
 */
using IXRIRIO.CoreObjects;
using System.Collections.Generic;

namespace IXRIRIO.StandardTrovis3730_TV4
{
    public class CPostEditSmallFunctions
    {
        #region // Routine um den Kv/Cv Wert zu korrigieren

        /// <summary>
        /// The combination item 0 == 1 and item 1 == 7 resets item 1 to 0. Every other pair is left
        /// unchanged.
        /// </summary>
        public static CSimpleActionResult correctBinary(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            if ((a_params[0].intValue == 1) && (a_params[1].intValue == 7))
            {
                a_params[1].intValue = 0;
            }
            return true;
        }
        #endregion

            #region //Routine um den Default Wert bei favored Nominalrange zu ändern
        /// <summary>
        /// The value is changed only while no characteristic is calculated. Otherwise item 1 is
        /// written back with its own value.
        /// </summary>
        public static CSimpleActionResult setFavouredNominalRangeDefaultValue(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            int TypeDesignation = a_params[0].intValue;
            double nominalRange = a_params[1].doubleValue;
            bool CharacteristicIsCalculated = (a_params[2].intValue != (int)TV4Interfaces.ECharacteristicState.CharacteristicStateIsOutOfRange) && (a_params[2].intValue != (int)TV4Interfaces.ECharacteristicState.CharacteristicStateNotCalculated);
            int NominalRangeUnit = a_params[3].intValue;
            double NominalRangeValue = a_params[4].doubleValue;

            if (!CharacteristicIsCalculated)
            {
                // Type 0 defaults to 100, and other types take item 4. A unit of 0 then overrides
                // this with item 4, so unit 0 gives item 4 for every type.
                if (TypeDesignation == 0)
                {
                    nominalRange = 100;
                }
                else
                {
                    nominalRange = NominalRangeValue;
                }

                if (NominalRangeUnit == 0)
                {
                    nominalRange = NominalRangeValue;
                }
            }
            a_params[1].doubleValue = nominalRange;

            return true;
        }
            #endregion

            #region //Routine um den Default Wert von nominalRange Limits zu ändern
        /// <summary>
        /// Item 1 is always reset to 0. Item 2 becomes 100 when item 5 is 0. Otherwise it takes the
        /// DN200 maximum from item 3, or the DN250 maximum from item 4 when the type is 1.
        /// </summary>
        public static CSimpleActionResult setNominalRangeLimitDefaultValue(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            int TypeDesignation = a_params[0].intValue;
            double maximumNominalRangeDn200 = a_params[3].doubleValue;
            double maximumNominalRangeDn250 = a_params[4].doubleValue;
            int NominalRangeValue = a_params[5].intValue;


            a_params[1].doubleValue = 0;
            if (NominalRangeValue == 0)
            {
                a_params[2].doubleValue = 100;
            }
            else
            {
                if (TypeDesignation != 1)
                {
                    a_params[2].doubleValue = maximumNominalRangeDn200;
                }
                else
                {
                    a_params[2].doubleValue = maximumNominalRangeDn250;
                }
            }

            return true;
        }

            #endregion




        /// <summary>
        /// A nominal range value of 0 gives 100. Units 0 and 255 take the inch maximum from item 1,
        /// and any other unit takes the millimetre maximum from item 2.
        /// </summary>
        public static CSimpleActionResult setCharacteristicHeight(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            double maxInch = a_params[1].doubleValue;
            double maxMm = a_params[2].doubleValue;
            int NominalRangeValue = a_params[3].intValue;
            int NominalRangeUnit = a_params[4].intValue;

            if (NominalRangeValue == 0)
            {
                a_params[0].doubleValue = 100;
            }
            else if ((NominalRangeUnit == 0) || (NominalRangeUnit == 255))
            {
                a_params[0].doubleValue = maxInch;
            }
            else
            {
                a_params[0].doubleValue = maxMm;
            }

            return true;
        }
    }
}
