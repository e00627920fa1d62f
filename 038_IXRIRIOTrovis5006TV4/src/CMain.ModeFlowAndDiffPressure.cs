/*
 * Post-edit handlers for three object variants (200, 300, 310) work on a flat list of tree items.
 * Each handler creates a fresh data object and reads a fixed sequence of values from a_params
 * through a running index. It then recomputes container and medium data for the selected operating
 * mode and writes results back into the same list. The read and write passes must walk the slots
 * in the same order, because the write-back uses hard-coded offsets and calls the update
 * counterparts of the extract calls. The only shared state is the static language resource.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5006_TV4
{
	public partial class CMain
	{
    /// <summary>
    /// Recomputes a 200-type object after the operating mode was edited. The expected layout is:
    /// slot 0 mode, 1 flow result, 2 RRhoGN, 3 flow rate, 4 RRhoFL, 5 rFy, 6 n, then container data
    /// and four medium blocks. Returns false only when MODE_FLOW_RATE meets an RRhoFL of zero. An
    /// unrecognised mode shows an error box but still writes back and returns true.
    /// </summary>
    public static CSimpleActionResult PostEditMode(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
      // The language is set first so that STR_MSG_6 below is looked up in the application's
      // language.
      CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

      // A new object is built on every call, and its data is filled from a_params below; nothing
      // is carried over between calls.
      CObject5006_200 CData = new CObject5006_200();
      // The operating-mode service is fetched by key and cast directly. Its user level is passed
      // to UpdateTreeItems, and its action flags decide whether defaults are applied.
      IOperatingMode OperatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
      int NUserLevel = OperatingMode.getUserLevel();
      TTV4Action Action = OperatingMode.getAction();
      int nParam = 0;
      TOperatingMode NOperatingMode = (TOperatingMode)a_params[nParam].intValue;
      nParam++;

      double rFlowResult = a_params[nParam].doubleValue;
      nParam++;
      double RRhoGN = a_params[nParam].doubleValue;
      nParam++;
      double rFlowRate = a_params[nParam].doubleValue;
      nParam++;
      double RRhoFL = a_params[nParam].doubleValue;
      nParam++;
      double rFy = a_params[nParam].doubleValue;
      nParam++;
      int n = a_params[nParam].intValue;
      nParam++;
      // Container data starts at slot 7. extractData advances nParam by ref, so the four
      // ExtractMediumData calls read the medium blocks that follow it in order.
      CData.container.extractData(a_params, ref nParam);
      for (int i = 1; i <= 4; i++)
      {
        CData.ExtractMediumData(a_params, ref nParam);
      }

      if (NOperatingMode == TOperatingMode.MODE_FILLING_LEVEL)
      {
        // Action is a flag set, and either the NEW bit or the AUTO_DEFAULT bit alone is enough.
        // When one is present, the container is reset to ANGLE_STEHEND with the VOLUME_RATE_MCN
        // reference before the limit checks run.
        if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
        {
          CData.container.setDefault(TContainerAngle.ANGLE_STEHEND, TContainerReferenceVolumeRate.VOLUME_RATE_MCN);
        }
        // Clamps the fill limit: a value above 97 or below 70 is replaced by 95. For example, 98
        // becomes 95 and 60 becomes 95, while 85 stays 85. Both checks run before rateChanged, so
        // the recalculation sees the clamped value.
        if (CData.container.limitVolumeInPercent > 97)
        {
          CData.container.limitVolumeInPercent = 95;
        }
        if (CData.container.limitVolumeInPercent < 70)
        {
          CData.container.limitVolumeInPercent = 95;
        }
        CData.container.rateChanged();
        // The fill characteristic is computed only when the container type is not taken from a
        // characteristic.
        if (!CData.container.isTypeFromCharacteristic())
        {
          CData.container.computeCharacteristicFill();
        }
        if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
        {
          // Default gas media are set for filling level, one per slot 1 to 4, with the arguments
          // passed to setDefault as they stand.
          CData.getMedium(1).setDefault("AR", 90, 1.669, 1393.957);
          CData.getMedium(2).setDefault("O2", 90, 1.337, 1141.689);
          CData.getMedium(3).setDefault("N2", 90, 1.170, 809.135);
          CData.getMedium(4).setDefault("CO2", 90, 1.8474, 1178.155);
        }
        // Each medium's mixed liquid density is derived from the clamped container limit, passed
        // as both percentage arguments, and from whether the container uses the MCN reference
        // rate.
        int volume_in_percent = CData.container.limitVolumeInPercent;
        CData.getMedium(1).Set_rho_FL_mix(volume_in_percent, volume_in_percent, CData.container.IsMCN());
        CData.getMedium(2).Set_rho_FL_mix(volume_in_percent, volume_in_percent, CData.container.IsMCN());
        CData.getMedium(3).Set_rho_FL_mix(volume_in_percent, volume_in_percent, CData.container.IsMCN());
        CData.getMedium(4).Set_rho_FL_mix(volume_in_percent, volume_in_percent, CData.container.IsMCN());
      }
      else if (NOperatingMode == TOperatingMode.MODE_FLOW_RATE)
      {
        // rFlowResult is the flow rate divided by RRhoGN, for example 120 / 1.5 = 80. With RRhoGN
        // zero, the value read from slot 1 is kept instead of dividing by zero.
        if (RRhoGN != 0)
        {
          rFlowResult = rFlowRate / RRhoGN;
        }

        // RRhoFL is a divisor in the volume formula below. A zero returns false before anything is
        // written back, so a_params stays as it was.
        if (RRhoFL == 0)
        {
          return new CSimpleActionResult(false);
        }

        // In flow-rate mode n is always reset to 0, and this value is written back to slot 6.
        n = 0;

        if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
        {
          CData.container.NChooseVolumeRate = TContainerReferenceVolumeRate.VOLUME_RATE_MCN;
          // The container volume is derived from the flow rate as V = rFlowRate * CFactor.g / (100
          // * RRhoFL). For example, with RRhoFL of 1 the value is rFlowRate * CFactor.g / 100.
          CData.container.V = rFlowRate * CFactor.g / (100.0 * RRhoFL);
          // Constant is saved, held at D_LOCKED only while V_Changed recalculates, then restored.
          // This way the stored Constant setting is the same after the call as before it.
          TContainerConstant constant = CData.container.Constant;
          CData.container.Constant = TContainerConstant.D_LOCKED;
          CData.container.V_Changed();
          CData.container.Constant = constant;
          // The limit is set to 100 before rateChanged so that the flow characteristic is built on
          // the full volume.
          CData.container.limitVolumeInPercent = 100;
          CData.container.rateChanged();
          CData.container.ComputeCharacteristicFlow(rFlowRate, RRhoFL, rFy);
          // After the characteristic is built, V is replaced by the table entry Line[15, 1].
          CData.container.V = CData.container.Line[15, 1];
        }

        if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
        {
          // RRhoFLMix = RRhoFL * 100 / CFactor.g, the inverse of the factor used for V above.
          // Medium 1 becomes an H2O default with RSFactor 1.0 and this mix density, and slots 2 to
          // 4 are set from medium 1 so that all four carry the same medium.
          double RRhoFLMix = RRhoFL * 100 / CFactor.g;
          CData.getMedium(1).setDefault("H2O", 100, RRhoGN, RRhoFLMix);
          CData.getMedium(1).RSFactor = 1.0;
          CData.getMedium(1).RRho_FL_mix = RRhoFLMix;
          CData.setMedium(2, CData.getMedium(1));
          CData.setMedium(3, CData.getMedium(1));
          CData.setMedium(4, CData.getMedium(1));
        }
      }
      else
      {
        // An unrecognised mode shows an error box, then falls through to the write-back and
        // returns true.
        IMessageBoxProvider MessageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
        MessageBoxProvider.Show(CStaticLanguage.rm.getString("STR_MSG_6"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
      }

      // The write-back offsets mirror the read layout. Slot 1 receives rFlowResult, then skipping
      // four slots lands on slot 6 for n. Slots 0 and 2 to 5 are not rewritten.
      nParam = 1;
      a_params[nParam].doubleValue = rFlowResult;
      nParam++;
      nParam += 4;
      a_params[nParam].intValue = n;
      nParam++;
      // The container and media are written from slot 7 onward. They line up with the read pass
      // only if each update call consumes as many items as its extract call did.
      CData.container.updateData(a_params, ref nParam);
      for (int i = 1; i <= 4; i++)
      {
        CData.updateMediumData(a_params, ref nParam);
      }

      // The tree items continue at the index after the last medium block and depend on the user
      // level and the mode.
      CData.UpdateTreeItems(NUserLevel, NOperatingMode, a_params, ref nParam);

      return new CSimpleActionResult(true);
    }

    /// <summary>
    /// Recomputes a 300-type object after the operating mode was edited. The layout is: slot 0
    /// mode, 1 flow result, 2 RRhoGN, 3 flow rate, 4 RRhoFL, 5 rFy, 6 RRhoGB, 7 RRhoFLDiff, 8
    /// NUnit, 9 n, then container data and four medium blocks. Compared with PostEditMode it adds
    /// the counter and pressure-difference modes. An unrecognised mode returns false after the
    /// error box, without any write-back.
    /// </summary>
    public static CSimpleActionResult PostEditMode_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
      CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

      CObject5006_300 CData = new CObject5006_300();
      IOperatingMode OperatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
      int NUserLevel = OperatingMode.getUserLevel();
      TTV4Action Action = OperatingMode.getAction();
      int nParam = 0;
      TOperatingMode NOperatingMode = (TOperatingMode)a_params[nParam].intValue;
      nParam++;
      double rFlowResult = a_params[nParam].doubleValue;
      nParam++;
      double RRhoGN = a_params[nParam].doubleValue;
      nParam++;
      double rFlowRate = a_params[nParam].doubleValue;
      nParam++;
      double RRhoFL = a_params[nParam].doubleValue;
      nParam++;
      double rFy = a_params[nParam].doubleValue;
      nParam++;
      double RRhoGB = a_params[nParam].doubleValue;
      nParam++;
      double RRhoFLDiff = a_params[nParam].doubleValue;
      nParam++;
      int NUnit = a_params[nParam].intValue;
      nParam++;
      int n = a_params[nParam].intValue;
      nParam++;
      // Container data starts at slot 10, after the three extra inputs.
      CData.container.extractData(a_params, ref nParam);
      for (int i = 1; i <= 4; i++)
      {
        CData.ExtractMediumData(a_params, ref nParam);
      }

      switch (NOperatingMode)
      {
        case TOperatingMode.MODE_FILLING_LEVEL:
          // Only the upper clamp applies here: 98 becomes 95, but 60 stays 60. In this mode the
          // container is not reset to its defaults.
          if (CData.container.limitVolumeInPercent > 97)
          {
            CData.container.limitVolumeInPercent = 95;
          }
          CData.container.rateChanged();
          // The characteristic-type check goes through container300, while the fill computation is
          // called on container.
          if (!CData.container300.isTypeFromCharacteristic())
          {
            CData.container.computeCharacteristicFill();
          }
          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            CData.getMedium(1).setDefault("AR", 90, 1.669, 1393.957);
            CData.getMedium(2).setDefault("O2", 90, 1.337, 1141.689);
            CData.getMedium(3).setDefault("N2", 90, 1.170, 809.135);
            CData.getMedium(4).setDefault("CO2", 90, 1.8474, 1178.155);

            // After the gas defaults, every slot 1 to 4 gets RRho_GL and RRho_GB of zero, the
            // cubic-metre unit, pressure unit 1 and rPressure 1.0.
            for (int i9 = 1; i9 <= 4; i9++)
            {
              CMedium300 medium = CData.getMedium300(i9);
              medium.RRho_GL = 0.0;
              medium.RRho_GB = 0.0;
              medium.NUnit = TMediumUnit.UNIT_Cubic_m;
              medium.NUnitPressure = 1;
              medium.rPressure = 1.0;
            }
          }
          int volume_in_percent = CData.container.limitVolumeInPercent;
          CData.getMedium(1).Set_rho_FL_mix(volume_in_percent, volume_in_percent, CData.container.IsMCN());
          CData.getMedium(2).Set_rho_FL_mix(volume_in_percent, volume_in_percent, CData.container.IsMCN());
          CData.getMedium(3).Set_rho_FL_mix(volume_in_percent, volume_in_percent, CData.container.IsMCN());
          CData.getMedium(4).Set_rho_FL_mix(volume_in_percent, volume_in_percent, CData.container.IsMCN());
          break;
        case TOperatingMode.MODE_FLOW_RATE:
        // Counter mode shares the whole flow-rate computation; the modes only diverge later, where
        // the mode is passed to UpdateTreeItems and updateFlowCounter.
        case TOperatingMode.MODE_FLOW_RATE_COUNTER:
          if (RRhoGN != 0)
          {
            rFlowResult = rFlowRate / RRhoGN;
          }
          if (RRhoFL == 0)
          {
            return new CSimpleActionResult(false);
          }
          n = 0;
          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            CData.container.NChooseVolumeRate = TContainerReferenceVolumeRate.VOLUME_RATE_MCN;
            CData.container.V = rFlowRate * CFactor.g / (100.0 * RRhoFL);
            TContainerConstant constant = CData.container.Constant;
            CData.container.Constant = TContainerConstant.D_LOCKED;
            CData.container.V_Changed();
            CData.container.Constant = constant;
            CData.container.limitVolumeInPercent = 100;
            CData.container.rateChanged();
            CData.container.ComputeCharacteristicFlow(rFlowRate, RRhoFL, rFy);
            CData.container.V = CData.container.Line[15, 1];
          }
          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            double RRhoFLMix = RRhoFL * 100 / CFactor.g;
            CData.getMedium(1).setDefault("H2O", 100, RRhoGN, RRhoFLMix);
            CData.getMedium(1).RSFactor = 1.0;
            CData.getMedium(1).RRho_FL_mix = RRhoFLMix;
            // Besides the H2O default, medium 1 gets zero GL and GB densities, the cubic-metre
            // unit and pressure 1 before slots 2 to 4 are set from it.
            CData.getMedium(1).RRho_GL = 0.0;
            CData.getMedium(1).RRho_GB = 0.0;
            CData.getMedium(1).NUnit = TMediumUnit.UNIT_Cubic_m;
            CData.getMedium300(1).NUnitPressure = 1;
            CData.getMedium(1).rPressure = 1.0;
            CData.setMedium(2, CData.getMedium300(1));
            CData.setMedium(3, CData.getMedium300(1));
            CData.setMedium(4, CData.getMedium300(1));
          }
          break;

        case TOperatingMode.MODE_PRESSURE_DIFF:

          // In pressure-difference mode n is reset to 0. The defaults only switch to MCN and set
          // the limit to 100, but ComputeCharacteristicDiff runs on every call, not just for new
          // or default actions.
          n = 0;
          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            CData.container.NChooseVolumeRate = TContainerReferenceVolumeRate.VOLUME_RATE_MCN;
            CData.container.limitVolumeInPercent = 100;
          }
          CData.container.ComputeCharacteristicDiff();

          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            // Densities entered in unit NUnit are scaled by getDimensionFactor. For example,
            // RRhoFLDiff 2 with a factor of 1000 gives 2000 for both the default FL density and
            // RRho_FL_mix. RRho_GB is scaled the same way, RRhoGN is passed as 0, and the unit
            // becomes percent.
            double dimFactor = CMedium300.getDimensionFactor(NUnit);
            CData.getMedium(1).setDefault("H2O", 100, 0, RRhoFLDiff * dimFactor);
            CData.getMedium(1).RSFactor = 1.0;
            CData.getMedium(1).RRho_FL_mix = RRhoFLDiff * dimFactor;
            CData.getMedium(1).RRho_GL = 0.0;
            CData.getMedium(1).RRho_GB = RRhoGB * dimFactor;
            CData.getMedium(1).NUnit = TMediumUnit.UNIT_percent;
            CData.getMedium300(1).NUnitPressure = 1;
            CData.getMedium(1).rPressure = 1.0;
            CData.setMedium(2, CData.getMedium300(1));
            CData.setMedium(3, CData.getMedium300(1));
            CData.setMedium(4, CData.getMedium300(1));
          }
          break;

        default:
          IMessageBoxProvider MessageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
          MessageBoxProvider.Show(CStaticLanguage.rm.getString("STR_MSG_6"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
          // Returning here skips the write-back, so the list keeps its incoming values.
          return new CSimpleActionResult(false);
      }

      // Slot 1 receives rFlowResult. Adding 7 skips slots 2 to 8 and reaches n at slot 9, matching
      // the read layout.
      nParam = 1;
      a_params[nParam].doubleValue = rFlowResult;
      nParam++;
      nParam += 7;
      a_params[nParam].intValue = n;
      nParam++;
      CData.container.updateData(a_params, ref nParam);
      for (int i = 1; i <= 4; i++)
      {
        CData.updateMediumData(a_params, ref nParam);
      }
      CData.UpdateTreeItems(NUserLevel, NOperatingMode, a_params, ref nParam);
      // The flow counter is written after the tree items, and its boolean result is not checked in
      // this handler.
      CData.updateFlowCounter(a_params, ref nParam, NOperatingMode);
      return new CSimpleActionResult(true);
    }

    /// <summary>
    /// Recomputes a 310-type object after the operating mode was edited. The layout is: slot 0
    /// mode, 1 rRho, 2 bulk density, 3 flow result, 4 RRhoGN, 5 flow rate, 6 RRhoFL, 7 rFy, 8
    /// RRhoGB, 9 RRhoFLDiff, 10 NUnit, 11 n, then container data and four medium blocks. It adds
    /// the truck filling mode and sets each medium's limitInPercent during the write-back.
    /// </summary>
    public static CSimpleActionResult PostEditMode_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
      CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

      CObject5006_310 CData = new CObject5006_310();
      IOperatingMode OperatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
      int NUserLevel = OperatingMode.getUserLevel();
      TTV4Action Action = OperatingMode.getAction();
      int nParam = 0;
      TOperatingMode NOperatingMode = (TOperatingMode)a_params[nParam].intValue;
      nParam++;

      // rRho and the bulk density are used only for the truck-mode medium limits in the write-back
      // loop.
      double rRho = a_params[nParam].doubleValue;
      nParam++;
      double bulkDensityInContainer = a_params[nParam].doubleValue;
      nParam++;
      double rFlowResult = a_params[nParam].doubleValue;
      nParam++;
      double RRhoGN = a_params[nParam].doubleValue;
      nParam++;
      double rFlowRate = a_params[nParam].doubleValue;
      nParam++;
      double RRhoFL = a_params[nParam].doubleValue;
      nParam++;
      double rFy = a_params[nParam].doubleValue;
      nParam++;
      double RRhoGB = a_params[nParam].doubleValue;
      nParam++;
      double RRhoFLDiff = a_params[nParam].doubleValue;
      nParam++;
      int NUnit = a_params[nParam].intValue;
      nParam++;
      int n = a_params[nParam].intValue;
      nParam++;
      CData.container.extractData(a_params, ref nParam);

      for (int i = 1; i <= 4; i++)
      {
        CData.ExtractMediumData(a_params, ref nParam);
      }

      switch (NOperatingMode)
      {
        case TOperatingMode.MODE_FILLING_LEVEL:
        case TOperatingMode.MODE_FILLING_LEVEL_TRUCK:

          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            // Truck mode defaults to ANGLE_LIEGEND with the SCN reference; plain filling level
            // uses ANGLE_STEHEND with MCN. Both are applied only on NEW or AUTO_DEFAULT.
            if (NOperatingMode == TOperatingMode.MODE_FILLING_LEVEL_TRUCK)
            {
              CData.container.setDefault(TContainerAngle.ANGLE_LIEGEND, TContainerReferenceVolumeRate.VOLUME_RATE_SCN);
            }
            else
            {
              CData.container.setDefault(TContainerAngle.ANGLE_STEHEND, TContainerReferenceVolumeRate.VOLUME_RATE_MCN);
            }
          }
          if (CData.container.limitVolumeInPercent > 97)
          {
            CData.container.limitVolumeInPercent = 95;
          }
          CData.container.rateChanged();
          if (!CData.container300.isTypeFromCharacteristic())
          {
            CData.container.computeCharacteristicFill();
          }
          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            CData.getMedium(1).setDefault("AR", 90, 1.669, 1393.957);
            CData.getMedium(2).setDefault("O2", 90, 1.337, 1141.689);
            CData.getMedium(3).setDefault("N2", 90, 1.170, 809.135);
            CData.getMedium(4).setDefault("CO2", 90, 1.8474, 1178.155);

            for (int i9 = 1; i9 <= 4; i9++)
            {
              CMedium310 medium = CData.getMedium310(i9);
              medium.RRho_GL = 0.0;
              medium.RRho_GB = 0.0;
              // Slot 4 gets the kg unit, and slots 1 to 3 get cubic metres.
              if (i9 == 4)
              {
                medium.NUnit = TMediumUnit.UNIT_kg;
              }
              else
              {
                medium.NUnit = TMediumUnit.UNIT_Cubic_m;
              }
              medium.NUnitPressure = 1;
              medium.rPressure = 1.0;
            }
          }

          int volume_in_percent = CData.container.limitVolumeInPercent;
          // Unlike the 200 and 300 handlers, the second argument is each medium's own
          // limitOperatingInPercent rather than the container limit repeated.
          CData.getMedium(1).Set_rho_FL_mix(volume_in_percent, CData.getMedium(1).limitOperatingInPercent, CData.container.IsMCN());
          CData.getMedium(2).Set_rho_FL_mix(volume_in_percent, CData.getMedium(2).limitOperatingInPercent, CData.container.IsMCN());
          CData.getMedium(3).Set_rho_FL_mix(volume_in_percent, CData.getMedium(3).limitOperatingInPercent, CData.container.IsMCN());
          CData.getMedium(4).Set_rho_FL_mix(volume_in_percent, CData.getMedium(4).limitOperatingInPercent, CData.container.IsMCN());
          break;

        case TOperatingMode.MODE_FLOW_RATE:
        case TOperatingMode.MODE_FLOW_RATE_COUNTER:
          if (RRhoGN != 0)
          {
            rFlowResult = rFlowRate / RRhoGN;
          }
          if (RRhoFL == 0)
          {
            return new CSimpleActionResult(false);
          }
          n = 0;
          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            CData.container.NChooseVolumeRate = TContainerReferenceVolumeRate.VOLUME_RATE_MCN;
            CData.container.V = rFlowRate * CFactor.g / (100.0 * RRhoFL);
            TContainerConstant constant = CData.container.Constant;
            CData.container.Constant = TContainerConstant.D_LOCKED;
            CData.container.V_Changed();
            CData.container.Constant = constant;
            CData.container.limitVolumeInPercent = 100;
            CData.container.rateChanged();
            CData.container.ComputeCharacteristicFlow(rFlowRate, RRhoFL, rFy);
            CData.container.V = CData.container.Line[15, 1];
          }
          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            double RRhoFLMix = RRhoFL * 100 / CFactor.g;
            CData.getMedium(1).setDefault("H2O", 100, RRhoGN, RRhoFLMix);
            CData.getMedium(1).RSFactor = 1.0;
            CData.getMedium(1).RRho_FL_mix = RRhoFLMix;
            CData.getMedium(1).RRho_GL = 0.0;
            CData.getMedium(1).RRho_GB = 0.0;
            CData.getMedium(1).NUnit = TMediumUnit.UNIT_Cubic_m;
            CData.getMedium300(1).NUnitPressure = 1;
            CData.getMedium(1).rPressure = 1.0;
            CData.setMedium(2, CData.getMedium310(1));
            CData.setMedium(3, CData.getMedium310(1));
            CData.setMedium(4, CData.getMedium310(1));
          }
          break;

        case TOperatingMode.MODE_PRESSURE_DIFF:

          n = 0;
          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            CData.container.NChooseVolumeRate = TContainerReferenceVolumeRate.VOLUME_RATE_MCN;
            CData.container.limitVolumeInPercent = 100;
          }
          CData.container.ComputeCharacteristicDiff();

          if ((Action & TTV4Action.TV4_ACTION_NEW) == TTV4Action.TV4_ACTION_NEW || (Action & TTV4Action.TV4_ACTION_AUTO_DEFAULT) == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
          {
            double dimFactor = CMedium300.getDimensionFactor(NUnit);
            CData.getMedium(1).setDefault("H2O", 100, 0, RRhoFLDiff * dimFactor);
            CData.getMedium(1).RSFactor = 1.0;
            CData.getMedium(1).RRho_FL_mix = RRhoFLDiff * dimFactor;
            CData.getMedium(1).RRho_GL = 0.0;
            CData.getMedium(1).RRho_GB = RRhoGB * dimFactor;
            CData.getMedium(1).NUnit = TMediumUnit.UNIT_percent;
            CData.getMedium300(1).NUnitPressure = 1;
            CData.getMedium(1).rPressure = 1.0;
            CData.setMedium(2, CData.getMedium310(1));
            CData.setMedium(3, CData.getMedium310(1));
            CData.setMedium(4, CData.getMedium310(1));
          }
          break;

        default:
          IMessageBoxProvider MessageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
          MessageBoxProvider.Show(CStaticLanguage.rm.getString("STR_MSG_6"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
          return new CSimpleActionResult(false);
      }

      // Three increments reach slot 3 for rFlowResult. One more increment plus 7 reaches slot 11
      // for n, matching the read layout.
      nParam = 0;
      nParam++;
      nParam++;
      nParam++;
      a_params[nParam].doubleValue = rFlowResult;
      nParam++;
      nParam += 7;
      a_params[nParam].intValue = n;
      nParam++;
      CData.container.updateData(a_params, ref nParam);
      for (int i = 1; i <= 4; i++)
      {
        CMedium310 medium = CData.getMedium310(i);

        // limitInPercent is set before updateMediumData so that the written block carries it. In
        // truck mode, weight = container300.V * SFactor cubed; for example, V 10 and SFactor 2
        // give 80. The limit comes from calculatelimitInPercent, given rRho minus the bulk
        // density, that weight and the container limit. Every other mode uses 100.
        if (NOperatingMode == TOperatingMode.MODE_FILLING_LEVEL_TRUCK)
        {
          double weight = CData.container300.V * medium.getSFactor() * medium.getSFactor() * medium.getSFactor();

          medium.limitInPercent = medium.calculatelimitInPercent(rRho - bulkDensityInContainer, weight, CData.container.limitVolumeInPercent);
        }
        else
        {
          medium.limitInPercent = 100;
        }

        CData.updateMediumData(a_params, ref nParam);
      }
      // The tree items and the flow counter follow the last medium block, in that order.
      CData.UpdateTreeItems(NUserLevel, NOperatingMode, a_params, ref nParam);
      CData.updateFlowCounter(a_params, ref nParam, NOperatingMode);
      return new CSimpleActionResult(true);
    }

    /// <summary>
    /// Recomputes the flow characteristic and media of a 200-type object after a flow value was
    /// edited. Only MODE_FLOW_RATE changes anything; any other mode returns true with a_params
    /// untouched. The layout is: slot 0 mode, container data from slot 1, four medium blocks, then
    /// n, rFy, RRhoGN, RRhoFLMix, RRhoFL and flow rate.
    /// </summary>
    public static CSimpleActionResult PostEditFlow(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
      CObject5006_200 CData = new CObject5006_200();
      int nParam = 0;
      TOperatingMode NOperatingMode = (TOperatingMode)a_params[nParam].intValue;
      nParam++;
      if (NOperatingMode == TOperatingMode.MODE_FLOW_RATE)
      {
        CData.container.extractData(a_params, ref nParam);
        for (int i3 = 1; i3 <= 4; i3++)
        {
          CData.ExtractMediumData(a_params, ref nParam);
        }
        int n = a_params[nParam].intValue;
        nParam++;
        double rFy = a_params[nParam].doubleValue;
        nParam++;
        double RRhoGN = a_params[nParam].doubleValue;
        nParam++;
        double RRhoFLMix = a_params[nParam].doubleValue;
        nParam++;
        double RRhoFL = a_params[nParam].doubleValue;
        nParam++;
        double rFlowRate = a_params[nParam].doubleValue;
        nParam++;
        // n selects which linked value is derived. For n of 1 or 3, RRhoFLMix = rFy * RRhoGN, for
        // example 2 * 1.5 = 3. For n of 2, rFy = RRhoFLMix / RRhoGN, so 3 / 1.5 = 2, and the old
        // rFy is kept when RRhoGN is 0. Any other n leaves both values as read.
        switch (n)
        {
          case 1:
          case 3:
            RRhoFLMix = rFy * RRhoGN;
            break;
          case 2:
            if (RRhoGN != 0)
            {
              rFy = RRhoFLMix / RRhoGN;
            }
            break;
        }
        // This uses the same volume formula as PostEditMode, driven by RRhoFLMix. Constant is held
        // at D_LOCKED only for V_Changed and then restored.
        CData.container.V = RRhoFLMix * CFactor.g / (100.0 * RRhoFL);
        TContainerConstant constant = CData.container.Constant;
        CData.container.Constant = TContainerConstant.D_LOCKED;
        CData.container.V_Changed();
        CData.container.Constant = constant;
        CData.container.rateChanged();
        CData.container.ComputeCharacteristicFlow(RRhoFLMix, RRhoFL, rFlowRate);
        // Medium 1 gets RRho_FL = 100 * RRhoFL / CFactor.g, for example 100 * RRhoFL / CFactor.g
        // with RRhoFL of 2 is 200 / CFactor.g. RRho_FL_mix copies that value, and slots 2 to 4 are
        // then set from medium 1.
        CData.getMedium(1).RRho_FL = 100.0 * RRhoFL / CFactor.g;
        CData.getMedium(1).RRho_GN = RRhoGN;
        CData.getMedium(1).RRho_FL_mix = CData.getMedium(1).RRho_FL;
        CData.setMedium(2, CData.getMedium(1));
        CData.setMedium(3, CData.getMedium(1));
        CData.setMedium(4, CData.getMedium(1));
        // The write-back restarts at slot 1 with the container and media. It then skips n, writes
        // rFy, skips RRhoGN and writes RRhoFLMix; the RRhoFL and flow-rate slots are stepped over
        // unchanged.
        nParam = 1;
        CData.container.updateData(a_params, ref nParam);
        for (int i3 = 1; i3 <= 4; i3++)
        {
          CData.updateMediumData(a_params, ref nParam);
        }
        nParam++;
        a_params[nParam].doubleValue = rFy;
        nParam++;
        nParam++;
        a_params[nParam].doubleValue = RRhoFLMix;
        nParam++;
        nParam++;
        nParam++;
      }
      return new CSimpleActionResult(true);
    }

    /// <summary>
    /// This is the PostEditFlow computation for a 300-type object, run for both the flow-rate and
    /// counter modes. After the write-back, updateFlowCounter continues after the flow-rate slot.
    /// If it returns false, a counter warning is shown, but the handler still returns true. Filling
    /// level and pressure difference do nothing.
    /// </summary>
    public static CSimpleActionResult PostEditFlow_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
      CObject5006_300 CData = new CObject5006_300();
      int nParam = 0;
      TOperatingMode NOperatingMode = (TOperatingMode)a_params[nParam].intValue;
      nParam++;
      switch (NOperatingMode)
      {
        case TOperatingMode.MODE_FLOW_RATE:
        case TOperatingMode.MODE_FLOW_RATE_COUNTER:
          CData.container.extractData(a_params, ref nParam);
          for (int i6 = 1; i6 <= 4; i6++)
          {
            CData.ExtractMediumData(a_params, ref nParam);
          }
          int n = a_params[nParam].intValue;
          nParam++;
          double rFy = a_params[nParam].doubleValue;
          nParam++;
          double RRhoGN = a_params[nParam].doubleValue;
          nParam++;
          double RRhoFLMix = a_params[nParam].doubleValue;
          nParam++;
          double RRhoFL = a_params[nParam].doubleValue;
          nParam++;
          double rFlowRate = a_params[nParam].doubleValue;
          nParam++;
          switch (n)
          {
            case 1:
            case 3:
              RRhoFLMix = rFy * RRhoGN;
              break;
            case 2:
              if (RRhoGN != 0)
              {
                rFy = RRhoFLMix / RRhoGN;
              }
              break;
          }
          CData.container.V = RRhoFLMix * CFactor.g / (100.0 * RRhoFL);
          TContainerConstant constant = CData.container.Constant;
          CData.container.Constant = TContainerConstant.D_LOCKED;
          CData.container.V_Changed();
          CData.container.Constant = constant;
          CData.container.rateChanged();
          CData.container.ComputeCharacteristicFlow(RRhoFLMix, RRhoFL, rFlowRate);
          CData.getMedium(1).RRho_FL = 100.0 * RRhoFL / CFactor.g;
          CData.getMedium(1).RRho_GN = RRhoGN;
          CData.getMedium(1).RRho_FL_mix = CData.getMedium(1).RRho_FL;
          CData.setMedium(2, CData.getMedium300(1));
          CData.setMedium(3, CData.getMedium300(1));
          CData.setMedium(4, CData.getMedium300(1));
          nParam = 1;
          CData.container.updateData(a_params, ref nParam);
          for (int i6 = 1; i6 <= 4; i6++)
          {
            CData.updateMediumData(a_params, ref nParam);
          }
          nParam++;
          a_params[nParam].doubleValue = rFy;
          nParam++;
          nParam++;
          a_params[nParam].doubleValue = RRhoFLMix;
          nParam++;
          // The trailing increments matter here, because updateFlowCounter starts at the slot
          // after the flow rate.
          nParam++;
          nParam++;
          // The warning box is shown only when the counter update reports false, and it does not
          // change the result.
          if (!CData.updateFlowCounter(a_params, ref nParam, NOperatingMode))
          {
            IMessageBoxProvider MessageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            MessageBoxProvider.Show(CStaticLanguage.rm.getString("STR_WARNING_COUNTER"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
          }
          break;

        case TOperatingMode.MODE_FILLING_LEVEL:
          break;
        case TOperatingMode.MODE_PRESSURE_DIFF:
          break;
      }
      return new CSimpleActionResult(true);
    }

    /// <summary>
    /// This is the PostEditFlow_300 computation for a 310-type object. Truck filling is another
    /// mode that does nothing here, and a counter failure again only shows a warning.
    /// </summary>
    public static CSimpleActionResult PostEditFlow_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
      CObject5006_310 CData = new CObject5006_310();
      int nParam = 0;
      TOperatingMode NOperatingMode = (TOperatingMode)a_params[nParam].intValue;
      nParam++;
      switch (NOperatingMode)
      {
        case TOperatingMode.MODE_FLOW_RATE:
        case TOperatingMode.MODE_FLOW_RATE_COUNTER:
          CData.container.extractData(a_params, ref nParam);
          for (int i6 = 1; i6 <= 4; i6++)
          {
            CData.ExtractMediumData(a_params, ref nParam);
          }
          int n = a_params[nParam].intValue;
          nParam++;
          double rFy = a_params[nParam].doubleValue;
          nParam++;
          double RRhoGN = a_params[nParam].doubleValue;
          nParam++;
          double RRhoFLMix = a_params[nParam].doubleValue;
          nParam++;
          double RRhoFL = a_params[nParam].doubleValue;
          nParam++;
          double rFlowRate = a_params[nParam].doubleValue;
          nParam++;
          switch (n)
          {
            case 1:
            case 3:
              RRhoFLMix = rFy * RRhoGN;
              break;
            case 2:
              if (RRhoGN != 0)
              {
                rFy = RRhoFLMix / RRhoGN;
              }
              break;
          }
          CData.container.V = RRhoFLMix * CFactor.g / (100.0 * RRhoFL);
          TContainerConstant constant = CData.container.Constant;
          CData.container.Constant = TContainerConstant.D_LOCKED;
          CData.container.V_Changed();
          CData.container.Constant = constant;
          CData.container.rateChanged();
          CData.container.ComputeCharacteristicFlow(RRhoFLMix, RRhoFL, rFlowRate);
          CData.getMedium(1).RRho_FL = 100.0 * RRhoFL / CFactor.g;
          CData.getMedium(1).RRho_GN = RRhoGN;
          // The next three calls go through a cast to CObject5006_300, so setMedium is resolved as
          // a member of that type and receives the 300 view of medium 1.
          CData.getMedium(1).RRho_FL_mix = CData.getMedium(1).RRho_FL;
          ((CObject5006_300)CData).setMedium(2, CData.getMedium300(1));
          ((CObject5006_300)CData).setMedium(3, CData.getMedium300(1));
          ((CObject5006_300)CData).setMedium(4, CData.getMedium300(1));
          nParam = 1;
          CData.container.updateData(a_params, ref nParam);
          for (int i6 = 1; i6 <= 4; i6++)
          {
            CData.updateMediumData(a_params, ref nParam);
          }
          nParam++;
          a_params[nParam].doubleValue = rFy;
          nParam++;
          nParam++;
          a_params[nParam].doubleValue = RRhoFLMix;
          nParam++;
          nParam++;
          nParam++;
          // A false result from the counter update shows the warning; the handler still returns
          // true.
          if (!CData.updateFlowCounter(a_params, ref nParam, NOperatingMode))
          {
            IMessageBoxProvider MessageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            MessageBoxProvider.Show(CStaticLanguage.rm.getString("STR_WARNING_COUNTER"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
          }
          break;

        case TOperatingMode.MODE_FILLING_LEVEL:
          break;
        case TOperatingMode.MODE_PRESSURE_DIFF:
          break;
        case TOperatingMode.MODE_FILLING_LEVEL_TRUCK:
          break;
      }
      return new CSimpleActionResult(true);
    }

    /// <summary>
    /// Rescales one density of medium 1 on a 300-type object after a differential-pressure edit.
    /// The layout is: slot 0 RRhoGB, 1 RRhoFL, 2 NUnit, four medium blocks from slot 3, then
    /// NUnitPressure. Slots 2 to 4 are set from medium 1 and written back whatever NUnitPressure
    /// holds.
    /// </summary>
    public static CSimpleActionResult PostEditDiffPressure(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
      CObject5006_300 CData = new CObject5006_300();
      int nParam = 0;
      double RRhoGB = a_params[nParam].doubleValue;
      nParam++;
      double RRhoFL = a_params[nParam].doubleValue;
      nParam++;
      int NUnit = a_params[nParam].intValue;
      nParam++;
      for (int i7 = 1; i7 <= 4; i7++)
      {
        CData.ExtractMediumData(a_params, ref nParam);
      }
      int NUnitPressure = a_params[nParam].intValue;
      nParam++;
      // The entered value is multiplied by the dimension factor of NUnit; for example, a factor of
      // 1000 and RRhoFL 1.2 give 1200.
      double DimFactor = CMedium300.getDimensionFactor(NUnit);
      // NUnitPressure 0 updates RRho_GB and 1 updates RRho_FL. Any other value changes neither, so
      // the media are only propagated.
      switch (NUnitPressure)
      {
        case 0:
          CData.getMedium(1).RRho_GB = DimFactor * RRhoGB;
          break;
        case 1:
          CData.getMedium(1).RRho_FL = DimFactor * RRhoFL;
          break;
      }
      CData.setMedium(2, CData.getMedium300(1));
      CData.setMedium(3, CData.getMedium300(1));
      CData.setMedium(4, CData.getMedium300(1));
      // The write-back starts at slot 3, so slots 0 to 2 and the NUnitPressure slot after the
      // media keep their incoming values.
      nParam = 3;
      for (int i7 = 1; i7 <= 4; i7++)
      {
        CData.updateMediumData(a_params, ref nParam);
      }
      return new CSimpleActionResult(true);
    }
  }
}
