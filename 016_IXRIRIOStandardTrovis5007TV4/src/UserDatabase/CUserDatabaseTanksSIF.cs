/*
 * Converts a tank description between a list of device tree items and a CUserDatabaseTankInfo
 * snapshot, in the same way the media class does for media. onUpdateToSIF reads the list in a
 * fixed order, scales raw values, turns the container type into an angle and stores the result as
 * the current tank info. SetCurrentTankInfo queues a caller's tank info under a lock and raises
 * the update event. onUpdateFromSIF, holding the same lock, writes that queued info back at the
 * same positions with inverse scaling, then passes the list to CMediaFactory and fires events. It
 * dereferences the queued info directly, so a non-null info must have been queued first.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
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
  public class CUserDatabaseTanksSIF : CBaseSIFDataCore, IUserDatabaseTrovisViewService, IUserDatabaseTanksInfoTrovisViewService, INotifyPropertyChanged
  {
    /// <summary>
    /// Held both when a tank info is queued and while it is written out, so the info cannot be
    /// replaced halfway through a write.
    /// </summary>
    private object m_lockObject = new object();
    /// <summary>
    /// Built by onUpdateToSIF; stays null until that method has run once.
    /// </summary>
    private CUserDatabaseTankInfo m_currentTV4TankInfo;
    /// <summary>
    /// Queued by SetCurrentTankInfo and read by onUpdateFromSIF.
    /// </summary>
    private CUserDatabaseTankInfo m_nextTV4TankInfo;

    /// <summary>
    /// These overrides hold no state and report zero items; tank data moves only through the two
    /// update methods.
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
      lock (m_lockObject)
      {
        ITreeItem ret;
        CTrovisTreeItemsQueue trovisTreeItemsQueue = new CTrovisTreeItemsQueue(a_params);
        // The first item is skipped here and in onUpdateToSIF, and every later position matches
        // that method.
        trovisTreeItemsQueue.skipParams(1);
        // containerType is derived from angle and throws for an unmapped angle. That aborts the
        // whole write, and the lock statement still releases the lock.
        ret = trovisTreeItemsQueue.applyIntValue((int)m_nextTV4TankInfo.containerType);
        ret = trovisTreeItemsQueue.applyIntValue((int)m_nextTV4TankInfo.bottomShape);
        // Metres are written as thousandths. For example, a diameter of 2.5 becomes 2.5 / 0.001 =
        // 2500, which onUpdateToSIF turns back into 2.5 by multiplying by 0.001.
        ret = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4TankInfo.bottomRadius / (0.001));
        ret = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4TankInfo.bottomCornerRadius / (0.001));
        ret = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4TankInfo.diameter / (0.001));
        ret = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4TankInfo.length / (0.001));
        // default is cubic meters
        ret = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4TankInfo.totalVolume, 1);
        trovisTreeItemsQueue.skipParams(3);
        // A fraction of 0.95 is written as 95.
        ret = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4TankInfo.fillingLimit / (0.01));
        ret = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4TankInfo.lengthOfMeasuringLine, 1000);
        trovisTreeItemsQueue.skipParams(33);
        // A null transport flag is written as "0", the same as false.
        ret = trovisTreeItemsQueue.applyStringValue((m_nextTV4TankInfo.isTransportVehicle??false) ? "1" : "0");
        if ((m_nextTV4TankInfo.isTransportVehicle ?? false))
        {
          // Both branches advance three items (two weights plus one skip, or a skip of three), so
          // the positions that follow stay aligned.
          ret = trovisTreeItemsQueue.applyIntValue((int?)m_nextTV4TankInfo.permissibleTotalWeight, 1);
          ret = trovisTreeItemsQueue.applyIntValue((int?)m_nextTV4TankInfo.ownWeight, 1);
          trovisTreeItemsQueue.skipParams(1);
        }
        else
        {
          trovisTreeItemsQueue.skipParams(3);
        }
        // If VolumeAt20MA is SPECIAL, don't write to SYS, otherwise TV4 goes in error (rsqmi.IXRIRIOControlLogic.ResourceException: lo_Exception=System.ArgumentException: 'Der Wert "0" ist im Aufz‰hlungsbereich des Wertes f¸r "SYS_VOLUME_AT_20MA" nicht vorhanden.')
        if (m_nextTV4TankInfo.volumeAt20MA != EVolumeAt20MA.SPECIAL) 
        { 
          // The enum is written one below its value because onUpdateToSIF adds one on read. A
          // SPECIAL value is skipped rather than written, which keeps the position count
          // unchanged.
          ret = trovisTreeItemsQueue.applyIntValue((int)m_nextTV4TankInfo.volumeAt20MA - 1);
        }
        else
        {
          trovisTreeItemsQueue.skipParams(1);
        }
        ret = trovisTreeItemsQueue.applyStringValue(m_nextTV4TankInfo.label);
        ret = trovisTreeItemsQueue.applyIntValue((int)m_nextTV4TankInfo.lowerPressurePipePosition);
        ret = trovisTreeItemsQueue.applyDoubleValue(m_nextTV4TankInfo.lowerPressurePipePositionFactorX, 1);
        // Runs after every item has been set, so CMediaFactory gets the complete container data.
        CMediaFactory.updateContainerData(a_params, a_applicationInfo, EKnownParameters.DIAMETER_HEIGHT, 0);
        applicationRemoteControl.fireEvents(true);
      }
    }

    protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
      CTrovisTreeItemsQueue trovisTreeItemsQueue = new CTrovisTreeItemsQueue(a_params);
      trovisTreeItemsQueue.skipParams(1);
      // Reads positions in the same order onUpdateFromSIF writes them, multiplying by the
      // reciprocal factors.
      EContainerType containerType = (EContainerType)trovisTreeItemsQueue.dequeueIntValue();
      EContainerBottomShape bottomShape = (EContainerBottomShape)trovisTreeItemsQueue.dequeueIntValue();
      double bottomRadius = trovisTreeItemsQueue.dequeueDoubleValue() * 0.001;
      double bottomCornerRadius = trovisTreeItemsQueue.dequeueDoubleValue() * 0.001;
      double diameter = trovisTreeItemsQueue.dequeueDoubleValue() * 0.001;
      double height = trovisTreeItemsQueue.dequeueDoubleValue() * 0.001;
      double totalVolume = trovisTreeItemsQueue.dequeueDoubleValue();
      trovisTreeItemsQueue.skipParams(3);
      double fillingLimit = trovisTreeItemsQueue.dequeueDoubleValue() * 0.01;
      double lengthOfMeasuringLine = trovisTreeItemsQueue.dequeueDoubleValue() * 0.001;
      trovisTreeItemsQueue.skipParams(33);
      bool isTransportVehicle = trovisTreeItemsQueue.dequeueStringValue() == "1" ? true : false;
      // Both weights are read whatever the transport flag says, matching the three items
      // onUpdateFromSIF advances in either branch.
      int permissibleTotalWeight = trovisTreeItemsQueue.dequeueIntValue();
      int ownWeigth = trovisTreeItemsQueue.dequeueIntValue();
      trovisTreeItemsQueue.skipParams(1);
      // One is added to the raw value, undoing the one subtracted on write.
      EVolumeAt20MA volumeAt20MA = (EVolumeAt20MA)(trovisTreeItemsQueue.dequeueIntValue() + 1);
      string label = trovisTreeItemsQueue.dequeueStringValue();
      ELowerPressurePipePosition lowerPressurePipePosition = (ELowerPressurePipePosition)trovisTreeItemsQueue.dequeueIntValue();
      double lowerPressurePipePositionFactorX = trovisTreeItemsQueue.dequeueDoubleValue();
      double containerAngle = 0;
      // Maps the type to the angle encoding that CUserDatabaseTankInfo.containerType expects. A
      // horizontal cylinder, and any type not listed here, keeps the angle 0.
      switch (containerType)
      {
        case EContainerType.BALL:
          containerAngle = -1;
          break;
        case EContainerType.CHARACTERISTIC:
          containerAngle = 100;
          break;
        case EContainerType.VERTICAL_CYLINDER:
          containerAngle = 90;
          break;
      }

      // The raw height goes into length, and isValid becomes false as soon as any dequeued item
      // was counted as invalid.
      m_currentTV4TankInfo = new CUserDatabaseTankInfo()
      {
        angle = containerAngle,
        bottomCornerRadius = bottomCornerRadius,
        bottomRadius = bottomRadius,
        bottomShape = bottomShape,
        diameter = diameter,
        fillingLimit = fillingLimit,
        isTransportVehicle = isTransportVehicle,
        isValid = trovisTreeItemsQueue.invalidDeqeuedItemsCount == 0,
        label = label,
        length = height,
        lengthOfMeasuringLine = lengthOfMeasuringLine,
        mediaId = "",
        ownWeight = ownWeigth,
        permissibleTotalWeight = permissibleTotalWeight,
        volumeAt20MA = volumeAt20MA,
        totalVolume = totalVolume,
        lowerPressurePipePosition = lowerPressurePipePosition,
        lowerPressurePipePositionFactorX = lowerPressurePipePositionFactorX
      };
    }

    protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
    {
      return TParameterErrorInfo.NO_ERROR;
    }

    public CUserDatabaseTankInfo GetCurrentTankInfo()
    {
      // Returns null until onUpdateToSIF has run at least once.
      return m_currentTV4TankInfo;
    }

    ///<summary>
    /// Check the docu in TrovisPointsSIF.cs for psecitfics on SIF's SetCurrentXXX methods
    /// To modify where changes an SIF should trigger recalculation and GUI update
    /// To call on GUI data edits only, so that the driectly asigned data is considered valid.
    /// In this call the data (parameters) in the SIF are called to be valid and changedt through the OPC call, so no later call to any GetCurrentXXX() call is need.
    ///</summary>
    public void SetCurrentTankInfo(CUserDatabaseTankInfo a_tankInfo)
    {
      // important: A NULL value for a_TankInfo, indicates that the tank info currently used is defined by the user (i.e. not from TV4) (param NOT used for the moment, may be changed to enum value)
      if (null == a_tankInfo)
      {
        return; // DTM NO_TV4_TANK_DATA_THE_CURRENT_TANK_IS_DEFINED_BY_USER
      }

      // Queuing the info and raising the event happen under the same lock that onUpdateFromSIF
      // holds while it writes.
      lock (m_lockObject)
      {
        m_nextTV4TankInfo = a_tankInfo;
        WM_UpdateEvent(EventArgs.Empty, this);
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
