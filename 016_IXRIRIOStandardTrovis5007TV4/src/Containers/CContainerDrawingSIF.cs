/*
 * Minimal data core that only keeps the parameter list it receives: onCreateDataCore and
 * onUpdateToSIF store it in currentParameters. Every other override does nothing, reports zero
 * items to read or write, or returns NO_ERROR for reading and writing.
 */
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  public class CContainerDrawingSIF : CBaseSIFDataCore
  {
    /// <summary>
    /// Refers to the list last passed to onCreateDataCore or onUpdateToSIF. It stays null until one
    /// of them runs.
    /// </summary>
    public IList<ITreeItem> currentParameters { get; private set; }

    #region Methods

    public override void exportToDataSet(IXRIRIO.TurboDataSet.CTurboDataSet a_dataSet)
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

    public override void readFromFile(IXRIRIO.TroFileManager.CTroFile a_file)
    {
    }

    public override void reinitialize()
    {
    }

    public override void verifyOnlineMode()
    {
    }

    public override void writeToFile(IXRIRIO.TroFileManager.CTroFile a_file)
    {
    }

    protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
      currentParameters = a_params;
    }

    protected override void onLanguageChanged(string a_language)
    {
    }

    /// <summary>
    /// Reading and writing transfer nothing here and always report success.
    /// </summary>
    protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
    {
      return TParameterErrorInfo.NO_ERROR;
    }

    protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
    }

    protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
      currentParameters = a_params;
    }

    protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
    {
      return TParameterErrorInfo.NO_ERROR;
    }

    #endregion
  }


}
