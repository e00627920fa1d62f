/*
 * Two legacy callbacks that set the read-only, invisible and disabled flags of items in a list
 * from the values of other items in the same list, and in some places rewrite values. Both read
 * every input by fixed position, so the caller must pass the items in the expected order and with
 * enough entries. Neither checks the list length, and both always return true.
 */
using System;
using IXRIRIO.CoreObjects;
using System.Collections.Generic;

namespace IXRIRIO.StandardTrovis3730_TV4
{
    public class CGlobal
    {
        /// <summary>
        /// Local aliases for the flag masks, so the code below can add a flag with |= and remove
        /// one with &amp;= ~ without repeating the enum name.
        /// </summary>
        private const TParameterFlags FlagDisabled = TParameterFlags.FlagDisabled;
        private const TParameterFlags FlagInvisible = TParameterFlags.FlagInvisible;
        private const TParameterFlags FlagReadOnly = TParameterFlags.FlagReadOnly;

        #region  Routine um Parameterflags nach dem Hochladen der Datenbank zu setzen.
        [Obsolete("Diese Funktion wird mit aktuellen Datenbanken nicht mehr benötigt. Bool-Ausdrücke im Baum und bedingtes Setzen von Werten (MathSetCondInRange) ersetzten diese Funktion.")]
        public static CSimpleActionResult UpdateAfterUpload(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            int KVCharOrBounds = a_data[0].intValue;
            int BoundsSource = a_data[1].intValue;

            // Items 2 and 3 are shown but locked only when item 0 is 3 and item 1 is 0. Any other
            // pair hides them and unlocks them, so one branch always undoes the other.
            bool Accuracy = (KVCharOrBounds == 3) && (BoundsSource == 0);

            // The length of the list, not any value in it, decides whether the second block runs.
            bool ValveType = (a_data.Count > 4);

            if (Accuracy)
            {
                a_data[2].parameterFlags |= FlagReadOnly;
                a_data[3].parameterFlags |= FlagReadOnly;
                a_data[2].parameterFlags &= ~FlagInvisible;
                a_data[3].parameterFlags &= ~FlagInvisible;
            }
            else
            {
                a_data[2].parameterFlags |= FlagInvisible;
                a_data[3].parameterFlags |= FlagInvisible;
                a_data[2].parameterFlags &= ~FlagReadOnly;
                a_data[3].parameterFlags &= ~FlagReadOnly;
            }
            // Below 36000, item 4 is enabled and both items 4 and 5 are reset to 0. At 36000 or
            // more, item 4 is disabled with its value kept, and item 5 is set to 1.
            if (ValveType)
            {

                // Update des Parameters Dreifachventil und Axial
                if (a_data[4].intValue < 36000)
                {
                    a_data[4].parameterFlags &= ~FlagDisabled;
                    a_data[4].intValue = 0;
                    a_data[5].intValue = 0;
                }
                else
                {
                    a_data[4].parameterFlags |= FlagDisabled;
                    a_data[5].intValue = 1;
                }
            }

            return true;
        }
      
        #endregion

        // !!!!! ACHTUNG veraltet !!!!
        [Obsolete("Wird nur in ganz alten 373x Datenbanken noch verwendet und spielt direkt an den Flags herum")]
        public static CSimpleActionResult globalValidate(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            // Reads items 0 to 12 by position, so the list must hold at least 13 entries.
            int UpdateKVTable = a_data[0].intValue;
            double MaximumKvs = a_data[1].doubleValue;
            double MinimalKvs = a_data[2].doubleValue;
            double MaximumFlow = a_data[3].doubleValue;
            // Counts as calculated for every state except out-of-range and not-calculated.
            bool CharacteristicIsCalculated = (a_data[4].intValue != (int)TV4Interfaces.ECharacteristicState.CharacteristicStateIsOutOfRange) && (a_data[4].intValue != (int)TV4Interfaces.ECharacteristicState.CharacteristicStateNotCalculated);
            int FlowCharacteristics = a_data[6].intValue;
            double FlowRateToTravel = a_data[9].doubleValue;

            #region //Korrektur des eingegeben Werts in der Nenndurchflussleiste

            // First raised to the minimum, then capped at the maximum flow, so the cap wins on a
            // conflict. For example, minimum 5, maximum flow 3 and input 1 gives 5 and then 3.
            if (MaximumKvs < MinimalKvs)
            {
                MaximumKvs = MinimalKvs;
            }

            if (MaximumKvs > MaximumFlow)
            {
                MaximumKvs = MaximumFlow;
            }

            a_data[1].doubleValue = MaximumKvs;

            #endregion

            #region //Sichtbarkeit der REAL_TEXT 

            // Item 1 is locked only when the characteristic is not calculated, the table update
            // flag is nonzero and the flow characteristic is 1. Otherwise both flags are cleared
            // again.
            if ((!CharacteristicIsCalculated) && (UpdateKVTable != 0) && (FlowCharacteristics == 1))
            {
                a_data[1].parameterFlags |= FlagReadOnly | FlagDisabled;
            }
            else
            {
                a_data[1].parameterFlags &= ~(FlagReadOnly | FlagDisabled);
            }

            #endregion

            #region //Sichtbarkeit der LINEAR_NR_SIZE

            // Item 5 is disabled while a calculated characteristic exists and the table update
            // flag is set.
            if ((CharacteristicIsCalculated) && (UpdateKVTable != 0))
            {
                a_data[5].parameterFlags |= FlagDisabled;
            }
            else
            {
                a_data[5].parameterFlags &= ~FlagDisabled;
            }

            #endregion

            #region  //Sichtbarkeit Characteristik Height und Grund Wegkennlinie Senitve for Three Way Valves einstellen

            // For flow characteristic 3 with no calculated characteristic, items 7 and 8 become
            // visible but read-only. In every other case they are hidden and editable.
            if ((!CharacteristicIsCalculated) && (FlowCharacteristics == 3))
            {
                a_data[7].parameterFlags |= FlagReadOnly;
                a_data[8].parameterFlags |= FlagReadOnly;
                a_data[7].parameterFlags &= ~FlagInvisible;
                a_data[8].parameterFlags &= ~FlagInvisible;
            }
            else
            {
                a_data[7].parameterFlags &= ~FlagReadOnly;
                a_data[8].parameterFlags &= ~FlagReadOnly;
                a_data[7].parameterFlags |= FlagInvisible;
                a_data[8].parameterFlags |= FlagInvisible;
            }

            #endregion

            #region // Sichtbarkeit Description Float Condition and Status Flowrate To Travel

            // Only the pair item 10 == 1 and item 11 == 8 disables item 12.
            if ((a_data[10].intValue == 1) && (a_data[11].intValue == 8))
            {
                a_data[12].parameterFlags |= FlagDisabled;
            }
            else
            {
                a_data[12].parameterFlags &= ~FlagDisabled;
            }

            #endregion

            return true;
        }
    }
}
