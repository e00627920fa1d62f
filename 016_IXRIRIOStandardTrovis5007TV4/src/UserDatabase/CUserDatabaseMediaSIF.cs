/*
 * Converts a medium description between a list of device tree items and a CUserDatabaseMediumInfo
 * snapshot. onUpdateToSIF walks the list in a fixed order, scales the raw values into engineering
 * values and stores the result as the current info, which GetCurrentMediumInfo returns.
 * SetCurrentMediumInfo stores a caller's info as the next info under a lock and raises the update
 * event. onUpdateFromSIF writes that next info back into the list at the same positions, using the
 * inverse factors, then hands the list to CMediaFactory and fires remote-control events.
 * onUpdateFromSIF reads the next info without a null check, so SetCurrentMediumInfo must have
 * stored a non-null info before it runs.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TrovisLogic.Collections;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TroFileManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
  public class CUserDatabaseMediaSIF : CBaseSIFDataCore, IUserDatabaseTrovisViewService, IUserDatabaseMediaInfoTrovisViewService, INotifyPropertyChanged
  {
    /// <summary>
    /// Serialises replacement of m_nextTV4MediumInfo in SetCurrentMediumInfo.
    /// </summary>
    private object m_lockObject = new object();
    /// <summary>
    /// Snapshot built by onUpdateToSIF; it stays null until that method has run once, so
    /// GetCurrentMediumInfo can return null.
    /// </summary>
    private CUserDatabaseMediumInfo m_currentTV4MediumInfo;
    /// <summary>
    /// Info queued by SetCurrentMediumInfo and written out by onUpdateFromSIF.
    /// </summary>
    private CUserDatabaseMediumInfo m_nextTV4MediumInfo;

    /// <summary>
    /// Unit text taken from the first list item in onUpdateToSIF.
    /// </summary>
    private string m_operatingPressureUnit;

    public event EventHandler OperatingPressureUnitChanged;

    /// <summary>
    /// These overrides hold no state and report zero read and write items, so data moves only
    /// through onUpdateFromSIF and onUpdateToSIF.
    /// </summary>
    public override void exportToDataSet(CTurboDataSet a_dataSet)
    {
    }

    public override int getReadItemCount()
    {
      return 0;
    }

    public override int getWriteItemCount()
    {
      return 0;
    }

    public override void readFromFile(CTroFile a_file)
    {
    }

    public override void reinitialize()
    {
    }

    public override void verifyOnlineMode()
    {
    }

    public override void writeToFile(CTroFile a_file)
    {
    }

    protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
    }

    protected override void onLanguageChanged(string a_language)
    {
    }

    protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
    {
      return TParameterErrorInfo.NO_ERROR;
    }

    protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
      CTrovisTreeItemsQueue trovisTreeItemsQueue = new CTrovisTreeItemsQueue(a_params);

      // Positions are fixed offsets. The 18 leading items are left as they are, and from gas
      // onward the order mirrors onUpdateToSIF, so a layout change has to be made in both methods.
      trovisTreeItemsQueue.skipParams(18);

      // update content of gas info: only the content, not the label
      ITreeItem currentTreeItem = trovisTreeItemsQueue.applyStringValue(m_nextTV4MediumInfo.gas);

      trovisTreeItemsQueue.skipParams(1);

      // Each factor here is the reciprocal of the factor onUpdateToSIF multiplies by: 100000 pairs
      // with 0.00001 and 10000 with 0.0001.
      currentTreeItem = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4MediumInfo.shrinkFactor, 100000);
      currentTreeItem = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4MediumInfo.fluidDensity, 10000);
      currentTreeItem = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4MediumInfo.standardGasDensity, 10000);
      currentTreeItem = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4MediumInfo.containerDensity, 10000);
      currentTreeItem = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4MediumInfo.measuringLineDensity, 10000);
      currentTreeItem = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4MediumInfo.mixedDensity, 10000);

      trovisTreeItemsQueue.skipParams(3);

      currentTreeItem = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4MediumInfo.operatingPressure, 1000);

      trovisTreeItemsQueue.skipParams(5);

      // Enums travel as their integer values and are cast back on read.
      currentTreeItem = trovisTreeItemsQueue.applyIntValue((int)m_nextTV4MediumInfo.gasColumnCorrection);

      trovisTreeItemsQueue.skipParams(5);
      // The trailing block is written only when at least three items remain, the same guard
      // onUpdateToSIF uses, so shorter lists keep working.
      if (trovisTreeItemsQueue.count >= 3)
      {
        currentTreeItem = trovisTreeItemsQueue.applyIntValue((int)m_nextTV4MediumInfo.densityCalculation);
        currentTreeItem = trovisTreeItemsQueue.applyIntValue((int)m_nextTV4MediumInfo.mediumForDensityCorrection);
        currentTreeItem = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4MediumInfo.operatingFillingLimit, 10000);
        currentTreeItem = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4MediumInfo.ambientTemperature, 100);
      }

      // This runs only after every value is in the list, so CMediaFactory sees the updated
      // parameters; no medium flags are passed.
      CMediaFactory.updateMediumData(a_params, a_applicationInfo, EMediumFlags.NONE, 0);
      applicationRemoteControl.fireEvents(true);
    }

    protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
      CTrovisTreeItemsQueue trovisTreeItemsQueue = new CTrovisTreeItemsQueue(a_params);

      // The setter raises OperatingPressureUnitChanged only when the text differs from the stored
      // unit.
      OperatingPressureUnit = trovisTreeItemsQueue.dequeueStringValue();
      string gas = trovisTreeItemsQueue.dequeueStringValue();
      trovisTreeItemsQueue.skipParams(1);

      // Raw integers are scaled to real values. For example, a raw fluidDensity of 12345 times
      // 0.0001 gives 1.2345. Pressure uses 0.001 and ambient temperature uses 0.01.
      double shrinkFactor = trovisTreeItemsQueue.dequeueDoubleValue() * 0.00001;
      double fluidDensity = trovisTreeItemsQueue.dequeueDoubleValue() * 0.0001;
      double standardGasDensity = trovisTreeItemsQueue.dequeueDoubleValue() * 0.0001;
      double containerDensity = trovisTreeItemsQueue.dequeueDoubleValue() * 0.0001;
      double measuringLineDensity = trovisTreeItemsQueue.dequeueDoubleValue() * 0.0001;
      double mixedDensity = trovisTreeItemsQueue.dequeueDoubleValue() * 0.0001;

      trovisTreeItemsQueue.skipParams(3);

      double operatingPressure = trovisTreeItemsQueue.dequeueDoubleValue() * 0.001;

      trovisTreeItemsQueue.skipParams(5);

      EGasColumnCorrection gasColumnCorrection = (EGasColumnCorrection)trovisTreeItemsQueue.dequeueIntValue();

      trovisTreeItemsQueue.skipParams(5);
      // Defaults apply when the list ends before the optional block: MANUAL, Unknown, and no
      // filling limit or ambient temperature.
      EDensityCalculation densityCalculation = EDensityCalculation.MANUAL;
      EDensityMedium mediumForDensityCorrection = EDensityMedium.Unknown;
      double? operatingFillingLimit = null;
      double? ambientTemperature = null;
      if (trovisTreeItemsQueue.count >= 3)
      {
        densityCalculation = (EDensityCalculation)trovisTreeItemsQueue.dequeueIntValue();
        mediumForDensityCorrection = (EDensityMedium)trovisTreeItemsQueue.dequeueIntValue();
        operatingFillingLimit = trovisTreeItemsQueue.dequeueIntValue() * 0.0001;
        ambientTemperature = trovisTreeItemsQueue.dequeueDoubleValue() * 0.01;
      }

      // isValid is false as soon as any dequeue was counted as invalid. mediaId is set to the gas
      // text.
      m_currentTV4MediumInfo = new CUserDatabaseMediumInfo()
      {
        containerDensity = containerDensity,
        densityCalculation = densityCalculation,
        fluidDensity = fluidDensity,
        gas = gas,
        isValid = trovisTreeItemsQueue.invalidDeqeuedItemsCount == 0,
        measuringLineDensity = measuringLineDensity,
        mediaId = gas,
        mediumForDensityCorrection=mediumForDensityCorrection,
        mixedDensity = mixedDensity,
        operatingPressure = operatingPressure,
        shrinkFactor = shrinkFactor,
        standardGasDensity = standardGasDensity,
        operatingFillingLimit = operatingFillingLimit,
        gasColumnCorrection=gasColumnCorrection,
        ambientTemperature = ambientTemperature
      };
    }

    protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
    {
      return TParameterErrorInfo.NO_ERROR;
    }

    public CUserDatabaseMediumInfo GetCurrentMediumInfo()
    {
      return m_currentTV4MediumInfo;
    }

    public void SetCurrentMediumInfo(CUserDatabaseMediumInfo a_mediumInfo)
    {
      // important: A NULL value for a_MediumInfo, indicates that the medium info currently used is defined by the user (i.e. not from TV4) (param NOT used for the moment, may be changed to enum value)
      if (null == a_mediumInfo)
      {
        return; // DTM NO_TV4_GAZ_DATA_THE_CURRENT_GAZ_IS_DEFINED_BY_USER
      }

      // The next info is replaced and the update event raised while the lock is held, so two
      // callers cannot interleave the two steps.
      lock (m_lockObject)
      {
        m_nextTV4MediumInfo = a_mediumInfo;
        WM_UpdateEvent(EventArgs.Empty, this);
      }
    }

    /// <summary>
    /// Raises OperatingPressureUnitChanged on a real change only; assigning the same string again
    /// is silent.
    /// </summary>
    public string OperatingPressureUnit
    {
      get
      {
        return m_operatingPressureUnit;
      }
      set
      {
        if (m_operatingPressureUnit != value)
        {
          m_operatingPressureUnit = value;
          OperatingPressureUnitChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Passes the flag straight through to the base class's isModified.
    /// </summary>
    public void setModifiedFlag(bool a_isModified)
    {
      isModified = a_isModified;
    }
  }
}
