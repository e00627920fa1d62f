/*
 * Connects the SVD selection panel to the CBaseSIF lifecycle: onCreate builds a CSvdSIFGUI and
 * returns it as the view, and onUpdateToSIF hands incoming parameter items to it. The other
 * overrides are empty or return zero, an empty size or NO_ERROR, so reading, writing, printing and
 * export do nothing here. Work that touches the panel is queued through invokeObject.beginInvoke,
 * so onCreate must have run first to set m_svdSifGUI.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonSIF.SvdSIF
{
   internal class CSvdSIF : CBaseSIF
   {
      private CSvdSIFGUI m_svdSifGUI;

      /// <summary>
      /// The list last handed to the panel, used only to decide whether the tabs must be rebuilt.
      /// </summary>
      private IList<ITreeItem> m_params;

      #region inherited methods
      public override void exportToDataSet(CTurboDataSet a_dataSet)
      {
      }

      public override System.Object getMinPrintSize()
      {
         System.Windows.Size a_szfMinPrintSize = new System.Windows.Size( 0, 0 );

         return a_szfMinPrintSize;
      }

      public override int getReadItemCount()
      {
         return 0;
      }

      public override int getWriteItemCount()
      {
         return 0;
      }

      public override void print(System.Object a_graphics, System.Object a_Rect)
      {
      }

      public override void readFromFile(CTroFile a_file)
      {
      }

      public override void reinitialize()
      {
      }

      public override void verifyOnlineMode()
      {
         invokeObject.beginInvoke(new Action(delegate
         {
            // The panel is disabled while online mode is active and enabled otherwise.
            m_svdSifGUI.IsEnabled = !isOnlineModeActive;
         }));
      }

      public override void writeToFile(CTroFile a_file)
      {
      }

      protected override System.Object onCreate(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
      {
         m_svdSifGUI = new CSvdSIFGUI(a_applicationInfo, (IApplicationRemoteControl)applicationRemoteControl);

         return m_svdSifGUI;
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
      }

      protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
      {
         invokeObject.beginInvoke(new Action(delegate
         {
            // Tabs are rebuilt only on the first call or when the item count changes; a list of
            // the same length keeps the existing tabs and the items stored at the last rebuild.
            if (m_params == null || m_params.Count != a_params.Count)
            {
               m_svdSifGUI.setParameters(a_params);

               m_params = a_params;
            }

            // Runs in both cases, so the controls always reflect the current item values.
            m_svdSifGUI.updateParameters();
         }));
      }

      protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
      {
         return TParameterErrorInfo.NO_ERROR;
      }
      #endregion
   }
}
