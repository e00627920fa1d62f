/*
 * Post-edit and post-upload handlers that read a flat list of tree items slot by slot and write
 * results back into the same slots, in the same order they were read. Most handlers start from a
 * fresh container object. Several also walk four medium blocks with a shared counter passed by ref
 * to ExtractMediumData, derive new pressure ranges, flows or characteristics, then reset the
 * counter and walk the slots again to write back. The characteristic and truck-weight edits pass
 * straight on to SetData_200, SetData_300 or SetData_310. The upload handlers branch on the
 * operating mode in slot 0, check action flags from the OperatingMode provider, and end with
 * container, medium, tree-item and (in the 300 and 310 variants) flow-counter write-back, so read
 * and write layouts must stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;


namespace IXRIRIO.Trovis5006_TV4
{
    public partial class CMain
    {
        public static CSimpleActionResult PostEditDiffPressure_310(IList<ITreeItem> a_params,
           IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_310 localContainer = new CObject5006_310();
            int counter = 0;
            // Slot layout: 0 is the range value, 1 is the gas range value, 2 is the selected unit,
            // and the medium blocks start at slot 3.
            double RangeValue = a_params[counter].doubleValue; counter++;
            double GasRangeValue = a_params[counter].doubleValue; counter++;
            int selectedPrimaryUnit = a_params[counter].intValue; counter++;

            // Mediums are numbered 1 to 4. Each ExtractMediumData call moves counter past one
            // medium block, so after the loop counter points at the type slot that follows the
            // last block.
            for (int i = 1; i <= 4; i++)
            {
                localContainer.ExtractMediumData(a_params, ref counter);
            }
            int typeValue = a_params[counter].intValue; counter++;

            // The type slot picks which range is scaled into medium 1. Type 0 stores Factor *
            // RangeValue in RRho_GB, and type 1 stores Factor * GasRangeValue in RRho_FL. For
            // example, a factor of 100 and a range of 2.5 give 250. Any other type changes neither
            // value.
            double Factor = CMedium300.getDimensionFactor(selectedPrimaryUnit);
            switch (typeValue)
            { 
                case 0:
                    localContainer.getMedium(1).RRho_GB = Factor * RangeValue;
                    break;
                case 1:
                    localContainer.getMedium(1).RRho_FL = Factor * GasRangeValue;
                    break;
            }

            //use Settings from PrimaryMedium
            localContainer.setMedium(2, localContainer.getMedium300(1));
            // These assignments come after the switch, so mediums 2 to 4 receive medium 1 as it
            // stands with the newly scaled range.
            localContainer.setMedium(3, localContainer.getMedium300(1));
            localContainer.setMedium(4, localContainer.getMedium300(1));

            // Restarting at 3 walks the same medium blocks a second time. On this pass, the first
            // slot of each block is read as a medium number, which chooses the medium that
            // UpdateData works on.
            counter = 3;
            for (int i = 1; i <= 4; i++)
            {
                int selectedmedium = a_params[counter].intValue; counter++;
                CMedium310 tempmedium = localContainer.getMedium310(selectedmedium);
                // UpdateData takes counter by ref, so the next iteration starts where this block
                // ended.
                tempmedium.UpdateData(a_params, ref counter);
            }
            // The bool converts implicitly to CSimpleActionResult. This handler has no failing
            // path.
            return true;
        }
        public static CSimpleActionResult PostEditDimStatPressure(IList<ITreeItem> a_params,
           IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_300 localContainer = new CObject5006_300();

            int counter = 0;
            // Counter stays 0 here, and fixed offsets are used: slot 0 holds the value, slot 1 the
            // current unit, and slot 2 the selected unit.
            double gasRangeValue = a_params[counter].doubleValue;
            int currentunit = a_params[counter + 1].intValue;
            int selectedunit = a_params[counter + 2].intValue;

            // Multiplying by the selected unit's factor and then dividing by the current unit's
            // factor re-expresses the value. For example, a value of 2 with factors 1000 and 100
            // becomes 2 * 1000 / 100 = 20.
            gasRangeValue = gasRangeValue * CMedium300.getDimensionFactor(selectedunit);
            gasRangeValue = gasRangeValue / CMedium300.getDimensionFactor(currentunit);

            // Only the value and unit slots are written back. The current unit goes back into
            // slot 2, the slot read as the selected unit.
            a_params[0].doubleValue = gasRangeValue;
            a_params[2].intValue = currentunit;

            return true;
        }

        public static CSimpleActionResult PostEditDimStatPressure_310(IList<ITreeItem> a_params,
          IApplicationInfo a_applicationInfo,
          IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_310 localContainer = new CObject5006_310();

            int counter = 0;
            // Same slot layout and conversion as PostEditDimStatPressure: value in slot 0, current
            // unit in slot 1, selected unit in slot 2.
            double gasRangeValue = a_params[counter].doubleValue;
            int currentunit = a_params[counter + 1].intValue;
            int selectedunit = a_params[counter + 2].intValue;

            // For example, a value of 3 with a selected-unit factor of 10 and a current-unit
            // factor of 1 gives 3 * 10 / 1 = 30.
            gasRangeValue = gasRangeValue * CMedium300.getDimensionFactor(selectedunit);
            gasRangeValue = gasRangeValue / CMedium300.getDimensionFactor(currentunit);

            a_params[0].doubleValue = gasRangeValue;
            // As in the 300 variant, the current unit goes back into slot 2, the slot read as the
            // selected unit; slot 1 is left unchanged.
            a_params[2].intValue = currentunit;

            return true;
        }

        public static CSimpleActionResult PostEditCharacteristic(IList<ITreeItem> a_params,
           IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperations)
        {
            // The characteristic edit for the 200 variant is handled entirely by SetData_200 with
            // SET_CHARACTERISTIC, and its result is returned unchanged.
            return SetData_200(a_params, TSetDataType.SET_CHARACTERISTIC, a_applicationInfo);
        }

        public static CSimpleActionResult PostEditCharacteristic_300(IList<ITreeItem> a_params,
          IApplicationInfo a_applicationInfo,
          IList<IDelayedOperation> a_delayedOperations)
        {
            // Same as PostEditCharacteristic, but routed to SetData_300.
            return SetData_300(a_params, TSetDataType.SET_CHARACTERISTIC, a_applicationInfo);
        }

        public static CSimpleActionResult PostEditCharacteristic_310(IList<ITreeItem> a_params,
          IApplicationInfo a_applicationInfo,
          IList<IDelayedOperation> a_delayedOperations)
        {
            // Same as PostEditCharacteristic, but routed to SetData_310.
            return SetData_310(a_params, TSetDataType.SET_CHARACTERISTIC, a_applicationInfo);
        }

        public static CSimpleActionResult PostEditUnitDiffPressure(IList<ITreeItem> a_params,
           IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperations)
        {
            CObject5006_300 localContainer = new CObject5006_300();
            // limitVolumeInPercent is fixed at 100 on the fresh container before any medium data
            // is extracted.
            localContainer.container300.limitVolumeInPercent = 100;

            int counter = 0;
            // The incoming minimum and maximum pressures are read only to move counter forward.
            // Both are replaced further down by values derived from medium 1.
            double outputMinPressure = a_params[counter].doubleValue; counter++;
            double outputMaxPressure = a_params[counter].doubleValue; counter++;
            TMediumUnit newUnit = (TMediumUnit)a_params[counter].intValue; counter++;

            for (int i = 1; i <= 4; i++)
            {
                localContainer.ExtractMediumData(a_params, ref counter);
            }

            // The new unit is stored on medium 1. The stored ranges are then divided by that
            // unit's factor, which reverses the multiplication used when ranges are set. For
            // example, RRho_GB = 250 with a factor of 100 gives a minimum of 2.5.
            localContainer.getMedium(1).NUnit = newUnit;
            double Factor = CMedium300.getDimensionFactor((int)newUnit);
            outputMinPressure = localContainer.getMedium(1).RRho_GB / Factor;
            outputMaxPressure = localContainer.getMedium(1).RRho_FL / Factor;

            // Mediums 2 to 4 take medium 1 after its unit change, so all four blocks carry the
            // same unit.
            localContainer.setMedium(2, localContainer.getMedium300(1));
            localContainer.setMedium(3, localContainer.getMedium300(1));
            localContainer.setMedium(4, localContainer.getMedium300(1));

            // Write-back starts again at slot 0 and follows the read layout. The unit slot is
            // skipped, so the unit the user selected stays in place. The medium blocks are then
            // written from slot 3.
            counter = 0;

            a_params[counter].doubleValue = outputMinPressure; counter++; //Minimaler Messbereich Druck
            a_params[counter].doubleValue = outputMaxPressure; counter++; //Maximaler Messbereich Druck
            counter++;  //Einheit 

            for (int i = 1; i <= 4; i++)
            {
                // updateMediumData advances counter by ref, mirroring the ExtractMediumData pass
                // over the same four blocks.
                localContainer.updateMediumData(a_params, ref counter);
            }

            return true;
        }

        public static CSimpleActionResult PostEditUnitDiffPressure_310(IList<ITreeItem> a_params,
          IApplicationInfo a_applicationInfo,
          IList<IDelayedOperation> a_delayedOperations)
        {
            // This is the 310 counterpart of PostEditUnitDiffPressure. Its steps and slot layout
            // are the same, except that mediums 2 to 4 are set from getMedium310(1).
            CObject5006_310 localContainer = new CObject5006_310();
            localContainer.container300.limitVolumeInPercent = 100;

            int counter = 0;
            double outputMinPressure = a_params[counter].doubleValue; counter++;
            double outputMaxPressure = a_params[counter].doubleValue; counter++;
            TMediumUnit newUnit = (TMediumUnit)a_params[counter].intValue; counter++;

            for (int i = 1; i <= 4; i++)
            {
                localContainer.ExtractMediumData(a_params, ref counter);
            }

            localContainer.getMedium(1).NUnit = newUnit;
            double Factor = CMedium300.getDimensionFactor((int)newUnit);
            // For example, RRho_FL = 600 with a factor of 100 gives a maximum pressure of 6.
            outputMinPressure = localContainer.getMedium(1).RRho_GB / Factor;
            outputMaxPressure = localContainer.getMedium(1).RRho_FL / Factor;

            localContainer.setMedium(2, localContainer.getMedium310(1));
            localContainer.setMedium(3, localContainer.getMedium310(1));
            localContainer.setMedium(4, localContainer.getMedium310(1));

            counter = 0;

            a_params[counter].doubleValue = outputMinPressure; counter++; //Minimaler Messbereich Druck
            a_params[counter].doubleValue = outputMaxPressure; counter++; //Maximaler Messbereich Druck
            counter++;  //Einheit 

            for (int i = 1; i <= 4; i++)
            {
                localContainer.updateMediumData(a_params, ref counter);
            }

            return true;
        }

        public static CSimpleActionResult PostEditWeightTruck(IList<ITreeItem> a_params,
           IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperations)
        {
            // The truck weight edit is handled by SetData_310 with SET_WEIGHT. This handler has no
            // 200 or 300 counterpart.
            return SetData_310(a_params, TSetDataType.SET_WEIGHT, a_applicationInfo);
        }

        public static CSimpleActionResult checkBatterieMode(IList<ITreeItem> a_params,
           IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperations)
        {
            int counter = 0;
            // Slot 0 holds the operating mode and slot 1 the battery mode.
            TOperatingMode current = (TOperatingMode)a_params[counter].intValue; counter++;

            // The battery mode is reset to 0 only when isOperatingModeFillingLevel rejects the
            // mode. For filling-level modes, slot 1 keeps its incoming value.
            if (!isOperatingModeFillingLevel(current))
            {
                a_params[counter].intValue = 0; //default batterieMode value
            }

            return true;
        }

        public static CSimpleActionResult UpdateAfterUpload(IList<ITreeItem> a_params,
           IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperations)
        {
            int counter = 0;
            CObject5006_200 localContainer = new CObject5006_200();
            bool success = true;

            // The OperatingMode provider supplies the user level passed to UpdateTreeItems and the
            // action flags that gate recomputing the flow characteristic.
            IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            int userLevel = operatingMode.getUserLevel();
            TTV4Action action = operatingMode.getAction();
            TOperatingMode Mode = (TOperatingMode)a_params[counter].intValue; counter++;

            // Header slots: 1 is the filling level, 2 the flow value, 3 the mass flow, 4 the
            // density and 5 the output pressure. Container data follows, then the four medium
            // blocks.
            double fillingLevel = a_params[counter].doubleValue; counter++;
            double flowValue = a_params[counter].doubleValue; counter++;
            double massFlow = a_params[counter].doubleValue; counter++;
            double Density = a_params[counter].doubleValue; counter++;
            double OutputPressure = a_params[counter].doubleValue; counter++;

            // The container must be extracted before the mediums, because counter reaches the
            // medium blocks only after extractData has consumed the container slots.
            localContainer.container.extractData(a_params, ref counter);
            for (int i = 1; i <= 4; i++)
            {
                localContainer.ExtractMediumData(a_params, ref counter);
            }

            switch (Mode)
            {
                case TOperatingMode.MODE_FILLING_LEVEL:
                    localContainer.container.UpdateAll();
                    // When the container type comes from a characteristic,
                    // computeCharacteristicFill is skipped. Otherwise it runs after UpdateAll.
                    if (!localContainer.container.isTypeFromCharacteristic())
                    {
                        localContainer.container.computeCharacteristicFill();
                    }
                    for (int i = 1; i <= 4; i++)
                    {
                        var medium = localContainer.getMedium(i);
                        int limitVolumeInPercent = localContainer.container.limitVolumeInPercent;

                        //Max Load
                        if (localContainer.container.IsMCN() && (localContainer.container.limitVolumeInPercent < medium.limitOperatingInPercent))
                        {
                            medium.limitOperatingInPercent = limitVolumeInPercent;
                        }

                        medium.Set_rho_FL_mix(limitVolumeInPercent, limitVolumeInPercent, localContainer.container.IsMCN());

                        // The reference volume and height are looked up with each medium's own S
                        // factor. They are then passed to setData with SET_TYPE together with the
                        // container height.
                        double vRef = localContainer.container.get_vRef(medium.getSFactor());
                        double hRef = localContainer.container.get_hRef(medium.getSFactor());
                        medium.setData(TSetDataType.SET_TYPE, vRef, hRef, localContainer.container.GetH());
                    }
                    break;
                case TOperatingMode.MODE_FLOW_RATE:
                    // massFlow is RRho_FL times Line[15, 1], and density is RRho_FL * g / 100. For
                    // example, RRho_FL = 2 and Line[15, 1] = 10 give a massFlow of 20. With
                    // flowValue = 4, fillingLevel becomes 20 / 4 = 5.
                    massFlow = localContainer.getMedium(1).RRho_FL * localContainer.container.Line[15, 1];
                    Density = localContainer.getMedium(1).RRho_FL * CFactor.g / 100.0;
                    // A flow value of 0 leaves the uploaded filling level untouched rather than
                    // dividing by zero.
                    if (flowValue != 0)
                        fillingLevel = massFlow / flowValue;
                    localContainer.getMedium(1).RRho_GN = flowValue;

                    // This is double arithmetic, so a massFlow of 0 produces an infinite or NaN
                    // pressure rather than an exception.
                    OutputPressure = 10000 * localContainer.container.Line[2, 1] * Density / massFlow / CFactor.g;
                    // Each action flag is tested bitwise. In this variant, the flow characteristic
                    // is recomputed when either ConfigModified or ConfigCreated is set.
                    if (((int)action & (int)TTV4Action.TTV4ActionConfigModified) == (int)TTV4Action.TTV4ActionConfigModified ||
                        ((int)action & (int)TTV4Action.TTV4ActionConfigCreated) == (int)TTV4Action.TTV4ActionConfigCreated)
                    {
                        localContainer.container.ComputeCharacteristicFlow(massFlow, Density, OutputPressure);
                    }
                    localContainer.container.V = localContainer.container.Line[15, 1];
                    localContainer.container.rateChanged();
                    // A zero density makes the result false, but unlike the 300 and 310 variants,
                    // the write-back below still runs. Modes other than filling level and flow
                    // rate skip the switch, and their uploaded values are written back unchanged.
                    success = Density != 0.0;
                    break;
            }

            // Write-back reuses the read layout. It skips the mode and flow-value slots, writes
            // the filling level, mass flow and density, and leaves the output pressure slot (5) as
            // it was.
            counter = 0;
            counter++;   //skip modeIndex

            a_params[counter].doubleValue = fillingLevel; counter++;
            counter++;   //skip flow Index
            a_params[counter].doubleValue = massFlow; counter++; //Mass Flow
            a_params[counter].doubleValue = Density; counter++;
            counter++;

            localContainer.container.updateData(a_params, ref counter);

            for (int i = 1; i <= 4; i++)
            {
                localContainer.updateMediumData(a_params, ref counter);
            }
            // UpdateTreeItems continues at counter, after the last medium block, using the user
            // level and mode read earlier.
            localContainer.UpdateTreeItems(userLevel, Mode, a_params, ref counter);

            return success;
        }

        public static CSimpleActionResult UpdateAfterUpload_300(IList<ITreeItem> a_params,
           IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperations)
        {
            // The language is set before anything else so that the STR_MSG_6 text shown in the
            // default branch comes from the application's language.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            CObject5006_300 localContainer = new CObject5006_300();

            int counter = 0;
            TOperatingMode Mode = (TOperatingMode)a_params[counter].intValue; counter++;
            IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            int userLevel = operatingMode.getUserLevel();
            TTV4Action action = operatingMode.getAction();
            double fillingLevel = a_params[counter].doubleValue; counter++;
            double flowValue = a_params[counter].doubleValue; counter++;
            double massFlow = a_params[counter].doubleValue; counter++;
            double Density = a_params[counter].doubleValue; counter++;
            double OutputPressure = a_params[counter].doubleValue; counter++;
            // Compared with UpdateAfterUpload, the header adds the minimum pressure at slot 6, the
            // maximum pressure at slot 7 and the current unit at slot 8, before the container
            // data.
            double minPressure = a_params[counter].doubleValue; counter++;
            double maxPressure = a_params[counter].doubleValue; counter++;
            int currentUnit = a_params[counter].intValue; counter++;

            localContainer.container.extractData(a_params, ref counter);
            for (int i = 1; i <= 4; i++)
            {
                localContainer.ExtractMediumData(a_params, ref counter);
            }

            switch (Mode)
            {
                case TOperatingMode.MODE_FILLING_LEVEL:
                    localContainer.container.UpdateAll();
                    if (!localContainer.container300.isTypeFromCharacteristic())
                    {
                        localContainer.container.computeCharacteristicFill();
                    }
                    break;
                case TOperatingMode.MODE_FLOW_RATE:
                case TOperatingMode.MODE_FLOW_RATE_COUNTER:
                    massFlow = localContainer.getMedium(1).RRho_FL * localContainer.container.Line[15, 1];
                    Density = localContainer.getMedium(1).RRho_FL * CFactor.g / 100.0;
                    if (flowValue != 0)
                        fillingLevel = massFlow / flowValue;
                    localContainer.getMedium(1).RRho_GN = flowValue;
                    OutputPressure = 10000 * localContainer.container.Line[2, 1] * Density / massFlow / CFactor.g;
                    // Unlike the 200 variant, only ConfigCreated triggers
                    // ComputeCharacteristicFlow here; ConfigModified alone does not.
                    if (((int)action & (int)TTV4Action.TTV4ActionConfigCreated) == (int)TTV4Action.TTV4ActionConfigCreated)
                    {
                        localContainer.container.ComputeCharacteristicFlow(massFlow, Density, OutputPressure);
                    }
                    localContainer.container.V = localContainer.container.Line[15, 1];
                    localContainer.container.rateChanged();
                    // A zero density returns false immediately, so no slot is written back.
                    if (Density == 0.0)
                    {
                        return false;
                    }
                    break;
                case TOperatingMode.MODE_PRESSURE_DIFF:

                    // The pressure range is derived from medium 1's RRho_GB and RRho_FL, divided
                    // by the current unit's factor. The characteristic is recomputed only when the
                    // configuration was modified or created.
                    double Factor = CMedium300.getDimensionFactor(currentUnit);
                    minPressure = localContainer.getMedium(1).RRho_GB / Factor;
                    maxPressure = localContainer.getMedium(1).RRho_FL / Factor;
                    if (((int)action & (int)TTV4Action.TTV4ActionConfigModified) == (int)TTV4Action.TTV4ActionConfigModified ||
                        ((int)action & (int)TTV4Action.TTV4ActionConfigCreated) == (int)TTV4Action.TTV4ActionConfigCreated)
                    {
                        localContainer.container.ComputeCharacteristicDiff();
                    }
                    break;
                default:
                    // Any mode not listed above shows STR_MSG_6 and returns false before any
                    // write-back.
                    IMessageBoxProvider messgeBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                    messgeBox.Show(CStaticLanguage.rm.getString("STR_MSG_6"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
                    return false;
            }
            counter = 0;
            counter++;   //skip modeIndex

            a_params[counter].doubleValue = fillingLevel; counter++;
            counter++;   //skip flowValue
            a_params[counter].doubleValue = massFlow; counter++; //Mass Flow
            a_params[counter].doubleValue = Density; counter++;
            // In this variant, the output pressure and the min/max pressures derived above are
            // written back. Slot 8, the current unit, keeps its uploaded value.
            a_params[counter].doubleValue = OutputPressure; counter++;
            a_params[counter].doubleValue = minPressure; counter++;
            a_params[counter].doubleValue = maxPressure; counter++;
            counter++;   //skip currentunit


            localContainer.container.updateData(a_params, ref counter);

            for (int i = 1; i <= 4; i++)
            {
                localContainer.updateMediumData(a_params, ref counter);
            }
            localContainer.UpdateTreeItems(userLevel, Mode, a_params, ref counter);

            // updateFlowCounter runs last and picks up counter where UpdateTreeItems left it, so
            // it must stay after that call.
            localContainer.updateFlowCounter(a_params, ref counter, Mode);
            return true;

        }


        public static CSimpleActionResult UpdateAfterUpload_310(IList<ITreeItem> a_params,
          IApplicationInfo a_applicationInfo,
          IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            CObject5006_310 localContainer = new CObject5006_310();

            IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            int userLevel = operatingMode.getUserLevel();
            TTV4Action action = operatingMode.getAction();

            int counter = 0;
            TOperatingMode Mode = (TOperatingMode)a_params[counter].intValue; counter++;
            // This variant inserts the capacity at slot 1 and the measuring-point weight at slot
            // 2, shifting every later header slot by two.
            double capa = a_params[counter].doubleValue; counter++;
            double measPointWeight = a_params[counter].doubleValue; counter++;
            double fillingLevel = a_params[counter].doubleValue; counter++;
            double flowValue = a_params[counter].doubleValue; counter++;
            double massFlow = a_params[counter].doubleValue; counter++;
            double Density = a_params[counter].doubleValue; counter++;
            double OutputPressure = a_params[counter].doubleValue; counter++;
            double minPressure = a_params[counter].doubleValue; counter++;
            double maxPressure = a_params[counter].doubleValue; counter++;

            int currentUnit = a_params[counter].intValue; counter++;

            localContainer.container.extractData(a_params, ref counter);
            for (int i = 1; i <= 4; i++)
            {
                localContainer.ExtractMediumData(a_params, ref counter);
            }

            switch (Mode)
            {
                case TOperatingMode.MODE_FILLING_LEVEL:
                // The truck filling-level mode shares the plain filling-level path. It differs
                // only in the medium limits set during write-back.
                case TOperatingMode.MODE_FILLING_LEVEL_TRUCK:
                    localContainer.container.UpdateAll();
                    if (!localContainer.container300.isTypeFromCharacteristic())
                    {
                        localContainer.container.computeCharacteristicFill();
                    }
                    break;
                case TOperatingMode.MODE_FLOW_RATE:
                case TOperatingMode.MODE_FLOW_RATE_COUNTER:
                    massFlow = localContainer.getMedium(1).RRho_FL * localContainer.container.Line[15, 1];
                    Density = localContainer.getMedium(1).RRho_FL * CFactor.g / 100.0;
                    if (flowValue != 0)
                        fillingLevel = massFlow / flowValue;
                    localContainer.getMedium(1).RRho_GN = flowValue;
                    OutputPressure = 10000 * localContainer.container.Line[2, 1] * Density / massFlow / CFactor.g;
                    // As in the 300 variant, only ConfigCreated triggers recomputing the flow
                    // characteristic.
                    if (((int)action & (int)TTV4Action.TTV4ActionConfigCreated) == (int)TTV4Action.TTV4ActionConfigCreated)
                    {
                        localContainer.container.ComputeCharacteristicFlow(massFlow, Density, OutputPressure);
                    }
                    localContainer.container.V = localContainer.container.Line[15, 1];
                    localContainer.container.rateChanged();
                    if (Density == 0.0)
                    {
                        return false;
                    }
                    break;
                case TOperatingMode.MODE_PRESSURE_DIFF:
                    // For example, RRho_GB = 50 and RRho_FL = 400 with a unit factor of 100 give a
                    // pressure range of 0.5 to 4.
                    double Factor = CMedium300.getDimensionFactor(currentUnit);
                    minPressure = localContainer.getMedium(1).RRho_GB / Factor;
                    maxPressure = localContainer.getMedium(1).RRho_FL / Factor;
                    if (((int)action & (int)TTV4Action.TTV4ActionConfigModified) == (int)TTV4Action.TTV4ActionConfigModified
                        || ((int)action & (int)TTV4Action.TTV4ActionConfigCreated) == (int)TTV4Action.TTV4ActionConfigCreated)
                    {
                        localContainer.container.ComputeCharacteristicDiff();
                    }
                    break;
                default:
                    IMessageBoxProvider messgeBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                    messgeBox.Show(CStaticLanguage.rm.getString("STR_MSG_6"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
                    return false;
            }
            // The write-back walk skips the mode, capacity and measuring-point weight slots,
            // because those three are inputs only.
            counter = 0;
            counter++;   //skip modeIndex

            counter++;   //skip capa
            counter++;   //skip measPointWeight

            a_params[counter].doubleValue = fillingLevel; counter++;
            counter++;   //skip flowValue
            a_params[counter].doubleValue = massFlow; counter++; //Mass Flow
            a_params[counter].doubleValue = Density; counter++;
            a_params[counter].doubleValue = OutputPressure; counter++;
            a_params[counter].doubleValue = minPressure; counter++;
            a_params[counter].doubleValue = maxPressure; counter++;

            counter++;   //skip currentunit

            localContainer.container.updateData(a_params, ref counter);

            for (int i = 1; i <= 4; i++)
            {
                CMedium310 tmpMedium = localContainer.getMedium310(i);

                //Set Limit
                if (Mode == TOperatingMode.MODE_FILLING_LEVEL_TRUCK)
                {
                    // maxValue scales the container volume by the cube of the medium's S factor.
                    // For example, V = 10 and S = 2 give 10 * 2 * 2 * 2 = 80.
                    double maxValue = localContainer.container300.V * tmpMedium.getSFactor() * tmpMedium.getSFactor() * tmpMedium.getSFactor();
                    // The net capacity passed in is the capacity minus the measuring-point weight.
                    // For example, 1000 - 200 = 800.
                    tmpMedium.limitInPercent = tmpMedium.calculatelimitInPercent(capa - measPointWeight, maxValue, localContainer.container.limitVolumeInPercent);
                }
                else
                {
                    // Outside truck mode, every medium simply takes the container's
                    // limitVolumeInPercent.
                    tmpMedium.limitInPercent = localContainer.container.limitVolumeInPercent;
                }

                localContainer.updateMediumData(a_params, ref counter);
            }

            localContainer.UpdateTreeItems(userLevel, Mode, a_params, ref counter);

            // As in the 300 variant, the flow counter is written last, after the tree items.
            localContainer.updateFlowCounter(a_params, ref counter, Mode);

            return true;
        }
    }
}
