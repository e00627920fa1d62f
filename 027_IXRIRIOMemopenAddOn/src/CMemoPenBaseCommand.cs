/*
 * Base class for memory-pen commands. It switches the database's active protocol to the table
 * whose library matches `library`, and saves the previous index and autoTreeDep so
 * restoreOriginalCommunication can put them back. While switched, it writes a header group to the
 * pen and checks the pen's device type and large-pen flag. It can also mark read-only parameter
 * nodes unreadable while the tool ID is "1", and offers a dialog that sets the status/action byte
 * and logging data used by the next header write. switchToMemopenCommunication must run before any
 * method that touches m_easyCommAdapter. Async completions reach the overridable
 * processStateMachine on the UI thread through actionCompletedCallback.
 */
using System.Diagnostics.CodeAnalysis;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.MemopenAddOn.Properties;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace IXRIRIO.MemopenAddOn;

public class CMemoPenBaseCommand {
   //---------------------------------------------------------------------
   // Protected constants.
   //---------------------------------------------------------------------
   protected readonly Guid m_connectionGUID = Guid.NewGuid();

   //---------------------------------------------------------------------
   // Protected variables.
   //---------------------------------------------------------------------
   protected IApplicationRemoteControl m_applicationRemoteControl;
   /// <summary>
   /// Set only by switchToMemopenCommunication and set back to null by
   /// restoreOriginalCommunication, so every pen read or write needs to happen between those two
   /// calls.
   /// </summary>
   protected IEasyCommunicationAdapter m_easyCommAdapter;
   protected bool m_bConnected = false;
   /// <summary>
   /// Nodes that adjustReadability attached the override handler to, kept so restoreReadability
   /// detaches exactly those nodes.
   /// </summary>
   protected List<IBaseTreeNode> m_unreadableMarkedTreeNodes = new();
   protected CWPFLanguageResourceManager m_rm;
   protected IMessageBoxProvider m_messageBoxProvider;
   protected string m_strModuleDirectory;
   /// <summary>
   /// Written to the header at "s5;1". It holds the rawValue of the dialog choice (0–4 standard, 16
   /// time logging, 17 event logging), or 0xff when the dialog was confirmed with nothing selected.
   /// </summary>
   protected byte m_nStatusActionByte = 0xff;
   /// <summary>
   /// Written to the header at "s4;1"; nothing in this class changes it from 0.
   /// </summary>
   protected byte m_nAdditionalDeviceData = 0;
   /// <summary>
   /// rawValue of the chosen logging entry, written as a decimal string to "s8;11"; 0 when the
   /// logging choice had no entry selected.
   /// </summary>
   protected uint m_nLoggingData = 0;
   /// <summary>
   /// Gates the message box raised by the adapter's errorResultEvent.
   /// </summary>
   protected bool m_bShowErrors = true;
   protected IBaseDatabase m_database;
   CWPFInvokeWrapper m_invoker;
   /// <summary>
   /// Separate resource file mapping device codes, or "code_additional" keys, to display names; its
   /// language is synced to m_rm on every lookup.
   /// </summary>
   CWPFLanguageResourceManager m_deviceTranslationRm = new("MemopenAddOn_DeviceTranslation.xml");
   /// <summary>
   /// Protocol index and autoTreeDep saved by switchToMemopenCommunication and written back by
   /// restoreOriginalCommunication.
   /// </summary>
   int m_nLastCommunicationIndex;
   /// <summary>
   /// Set by readToolID and read by adjustReadability.
   /// </summary>
   bool m_bToolIDIsTV = false;
   bool m_bAutoTreeDep = false;

   /// <summary>
   /// Selects the device type code written by writeHeader: Device uses the configured DeviceType,
   /// Empty writes "0" and CommandPen writes "1".
   /// </summary>
   protected enum THeaderType {
      Device,
      Empty,
      CommandPen
   };

   //---------------------------------------------------------------------
   // Public methods.
   //---------------------------------------------------------------------
   public CMemoPenBaseCommand(IBaseDatabase a_database, CWPFLanguageResourceManager a_rm) {
      // Used to marshal actionCompletedCallback onto the WPF application's thread.
      m_invoker = new CWPFInvokeWrapper(Application.Current);
      m_database = a_database;
      // Services are looked up by key in the database's additional values; a direct cast throws if
      // the stored object has another type, while `as string` leaves the directory null instead.
      m_applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
      m_messageBoxProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
      m_strModuleDirectory = m_database.getAdditionalValue("ModuleDirectory") as string;
      m_rm = a_rm;
   }//CMemoPenBaseCommand

   //------------------------------------------------------------------------
   protected bool writeHeader(THeaderType a_headerType) {
      // Needs m_easyCommAdapter, so switchToMemopenCommunication must have run first.
      IClientDeviceCommunication cm = m_easyCommAdapter.getClientDeviceCommunication();

      CReadWriteParameter deviceTypeCode = new() { id = "s0;2", data = m_applicationRemoteControl.getCommunicationParamameter("DeviceType") };
      // Empty and CommandPen replace the configured device type, so checkTypeOfMempen later
      // recognises these pens by the codes "0" and "1".
      if(a_headerType == THeaderType.Empty) {
         deviceTypeCode.data = "0";
      }

      if(a_headerType == THeaderType.CommandPen) {
         deviceTypeCode.data = "1";
      }

      CReadWriteParameter deviceVersionCode = new() { id = "s2;2", data = m_applicationRemoteControl.getCommunicationParamameter("DeviceVersion") };
      CReadWriteParameter additionalDeviceData = new() { id = "s4;1", data = m_nAdditionalDeviceData.ToString() };
      CReadWriteParameter statusActionByte = new() { id = "s5;1", data = m_nStatusActionByte.ToString() };
      List<CReadWriteParameter> parameterList = new() { deviceTypeCode, deviceVersionCode, additionalDeviceData, statusActionByte };

      CReadWriteParameter loggingData = new() { id = "s8;11", data = m_nLoggingData.ToString() };
      // The logging count is always reset to 0, and the hardware version is always written as 1.
      CReadWriteParameter loggingCount = new() { id = "s12;1", data = "0" };

      CReadWriteParameter hardwareVersion = new() { id = "s13;1", data = "1" };

      parameterList.Add(loggingData);
      parameterList.Add(loggingCount);
      parameterList.Add(hardwareVersion);

      // The write runs asynchronously; the loop polls every 100 ms and blocks the calling thread
      // until the reported percentage reaches 100, keeping the last reported group state.
      cm.writeGroupAsync("HeaderWriteGroup", parameterList);
      RWParameterErrorEnum groupState = RWParameterErrorEnum.OK;
      byte nPercent = 0;
      while(nPercent < 100) {
         cm.getAsyncGroupState("HeaderWriteGroup", out groupState, out nPercent);
         Thread.Sleep(100);
      }
      // The group is cleared before errors are examined; the per-parameter error flags are still
      // read from the local list objects.
      cm.clearGroup("HeaderWriteGroup");

      // Only the first parameter with an error is reported before returning false. A non-OK group
      // state with no flagged parameter falls through to true.
      if(groupState != RWParameterErrorEnum.OK) {
         foreach(CReadWriteParameter p in parameterList) {
            if(p.error.hasError) {
               string strMessage = m_easyCommAdapter.getParameterErrorText(p);
               m_messageBoxProvider.Show(strMessage, m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);
               return false;
            }
         }
      }

      return true;
   }//writeHeader

   //------------------------------------------------------------------------
   protected bool readToolID() {
      // Reset so a result from a previous pen does not carry over.
      m_bToolIDIsTV = false;
      string useToolID = m_applicationRemoteControl.getCommunicationParamameter("UseToolID");
      // bool.Parse throws on anything other than "true"/"false" in any casing. When the flag is
      // false, the tool ID is not read and the call succeeds.
      if(bool.Parse(useToolID) == true) {
         string toolID = m_easyCommAdapter.readSyncWithMessageQueue("s13;1");
         // A null read counts as a communication failure. Any value other than "1" leaves
         // m_bToolIDIsTV false.
         if(toolID == null)
            return false;
         if(toolID == "1")
            m_bToolIDIsTV = true;
      }
      return true;
   }//readToolID
   //------------------------------------------------------------------------
   protected void adjustReadability() {
      // Acts only when readToolID saw "1"; the list is cleared and rebuilt from the current tree
      // table.
      if(m_bToolIDIsTV) {
         m_unreadableMarkedTreeNodes.Clear();
         foreach(ITV4TreeNode node in m_database.currentTreeTable.nodeList) {
            // Picks parameter nodes that are readable but not writeable; the handler makes them
            // report unreadable until restoreReadability detaches it.
            if(node.treeItemType == TTreeItemTypes.cParameter && node.isItemWriteable == false && node.isItemReadable == true) {
               node.isItemReadableOverrideEvent += treeNode_isItemReadableOverrideEvent;
               m_unreadableMarkedTreeNodes.Add(node);
            }
         }
      }
   }//adjustReadability

   //------------------------------------------------------------------------
   private void treeNode_isItemReadableOverrideEvent(object sender, CIsItemOverrideEventArgs e) {
      // Every subscribed node gets a false readable result, whatever its own flag says.
      e.result = false;
   }//treeNode_isItemReadableOverrideEvent

   //------------------------------------------------------------------------
   protected void restoreReadability() {
      // The cast holds because adjustReadability only adds ITV4TreeNode instances.
      foreach(IBaseTreeNode treeNode in m_unreadableMarkedTreeNodes)
         ((ITV4TreeNode)treeNode).isItemReadableOverrideEvent -= treeNode_isItemReadableOverrideEvent;

      m_unreadableMarkedTreeNodes.Clear();
   }//restoreReadability

   //------------------------------------------------------------------------
   protected bool checkTypeOfMempen() {
      // The expected code is DeviceType, extended with "_" plus AdditionalDeviceData only when
      // CheckAdditionalDeviceData is exactly "true"; e.g. "5" and "2" give "5_2".
      string strExpectedDeviceNamePart1 = m_applicationRemoteControl.getCommunicationParamameter("DeviceType");
      bool bCheckAdditionalDeviceData = m_applicationRemoteControl.getCommunicationParamameter("CheckAdditionalDeviceData") == "true";
      if(bCheckAdditionalDeviceData)
         strExpectedDeviceNamePart1 = strExpectedDeviceNamePart1 + '_' + m_applicationRemoteControl.getCommunicationParamameter("AdditionalDeviceData");
      string strExpectedDeviceName = translateDeviceType(strExpectedDeviceNamePart1);

      // Either read returning null ends the check with false and shows no message from this
      // method.
      string deviceTypeCode = m_easyCommAdapter.readSyncWithMessageQueue("s0;10");
      if(deviceTypeCode == null) {
         return false;
      }

      string deviceAdditionalDataCode = m_easyCommAdapter.readSyncWithMessageQueue("s4;1");
      if(deviceAdditionalDataCode == null) {
         return false;
      }

      string deviceTypeCodeWithPossibleAdditionalData = deviceTypeCode;
      if(bCheckAdditionalDeviceData)
         deviceTypeCodeWithPossibleAdditionalData = deviceTypeCodeWithPossibleAdditionalData + '_' + deviceAdditionalDataCode;

      // Raw codes are compared, not translated names; strExpectedDeviceName is used only in
      // messages and may be null.
      bool result = deviceTypeCodeWithPossibleAdditionalData == strExpectedDeviceNamePart1;
      if(!result) {
         // "1" and "0" are the codes writeHeader writes for CommandPen and Empty headers, so these
         // pens get their own messages.
         if(deviceTypeCode == "1") {
            m_messageBoxProvider.Show(m_rm.getString("strCommandPenError"), m_rm.getString("strCommandPenErrorDesc").Replace("$EXPECTED_DEVICE$", strExpectedDeviceName), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
         }
         else if(deviceTypeCode == "0") {
            m_messageBoxProvider.Show(m_rm.getString("strEmptyPenError"), m_rm.getString("strEmptyPenErrorDesc"), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
         }
         else {
            // Tries the translation of the plain code first, then the code joined with the
            // additional data, e.g. "7" and then "7_3".
            string readedDeviceName = translateDeviceType(deviceTypeCode);

            if(string.IsNullOrEmpty(readedDeviceName))
               readedDeviceName = translateDeviceType(deviceTypeCode + '_' + deviceAdditionalDataCode);

            // With no translation either way, the unknown-device text is shown, naming only the
            // expected device.
            if(string.IsNullOrEmpty(readedDeviceName)) {
               m_messageBoxProvider.Show(m_rm.getString("strWrongDevice"), m_rm.getString("strUnknownDeviceDesc").Replace("$EXPECTED_DEVICE$", strExpectedDeviceName), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }
            else {
               m_messageBoxProvider.Show(m_rm.getString("strWrongDevice"), m_rm.getString("strWrongDeviceDesc").Replace("$EXPECTED_DEVICE$", strExpectedDeviceName).Replace("$READED_DEVICE$", readedDeviceName), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }
         }
      }

      return result;
   }//checkTypeOfMempen

   //------------------------------------------------------------------------
   protected bool checkLargeMempenForParameters() {
      string strParametersInLargeMempen = m_applicationRemoteControl.getCommunicationParamameter("ParametersInLargeMempen");
      // With ParametersInLargeMempen false, the check passes without reading the pen. bool.Parse
      // throws on a non-boolean configuration value.
      if(bool.Parse(strParametersInLargeMempen)) {
         string strIsLargePen = m_easyCommAdapter.readSyncWithMessageQueue("isLargeMempen");
         // A null read fails silently; a false reply shows the not-large-pen message before
         // returning false.
         if(strIsLargePen == null)
            return false;

         bool result = bool.Parse(strIsLargePen);
         if(!result)
            m_messageBoxProvider.Show(m_rm.getString("strNotLargePenError"), m_rm.getString("strNotLargePenErrorDesc"), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
         return result;
      }
      else {
         return true;
      }
   }//checkLargeMempenForParameters

   //------------------------------------------------------------------------
   protected bool showWriteHeaderDlg(string a_strDlgTitle, bool a_bLogging) {

      // The five standard entries use rawValue 0–4; each is visible only when its configuration
      // parameter equals exactly "true".
      CWriteHeaderDlg dlg = new(m_rm) { Title = a_strDlgTitle };
      //
      // Add the standard items.
      dlg.choiceList.Add(new CHeaderChoiceEntry() { rawValue = 0, text = m_rm.getString("strHeaderChoiceEntry_rwPossible"), isVisible = m_applicationRemoteControl.getCommunicationParamameter("HEADER_CHOICE_ENTRY_RW_POSSIBLE") == "true" });
      dlg.choiceList.Add(new CHeaderChoiceEntry() { rawValue = 1, text = m_rm.getString("strHeaderChoiceEntry_readOnly"), isVisible = m_applicationRemoteControl.getCommunicationParamameter("HEADER_CHOICE_ENTRY_READ_ONLY") == "true" });
      dlg.choiceList.Add(new CHeaderChoiceEntry() { rawValue = 2, text = m_rm.getString("strHeaderChoiceEntry_writeOnly"), isVisible = m_applicationRemoteControl.getCommunicationParamameter("HEADER_CHOICE_ENTRY_WRITE_ONLY") == "true" });
      dlg.choiceList.Add(new CHeaderChoiceEntry() { rawValue = 3, text = m_rm.getString("strHeaderChoiceEntry_readAutomatic"), isVisible = m_applicationRemoteControl.getCommunicationParamameter("HEADER_CHOICE_ENTRY_READ_AUTOMATIC") == "true" });
      dlg.choiceList.Add(new CHeaderChoiceEntry() { rawValue = 4, text = m_rm.getString("strHeaderChoiceEntry_writeAutomatic"), isVisible = m_applicationRemoteControl.getCommunicationParamameter("HEADER_CHOICE_ENTRY_WRITE_AUTOMATIC") == "true" });
      //
      // Add the logging stuff.
      if(a_bLogging) {
         //
         // First initialize the unique entries to null.
         CLoggingHeaderChoiceEntry timeLoggingChoice = null;
         CLoggingHeaderChoiceEntry eventLoggingChoice = null;
         //
         // Now go through the parameter names and all of the Logging items.
         foreach(string strParameter in m_applicationRemoteControl.getCommunicationParameterNames()) {
            // Parameter names such as "TimeLogging:30" yield an entry with rawValue 30, and the
            // parameter's value becomes its name. uint.Parse throws if the text after the colon is
            // not a number.
            if(strParameter.StartsWith("TimeLogging:", StringComparison.Ordinal) || strParameter.StartsWith("EventLogging:", StringComparison.Ordinal)) {
               //
               // Check if this is the first selection of it's type.
               if(strParameter.StartsWith("TimeLogging:", StringComparison.Ordinal)) {
                  // One choice per kind is created on first use, so a kind is added to the dialog
                  // only if at least one matching parameter exists.
                  if(timeLoggingChoice == null) {
                     //
                     // It's the first one, so create the item.
                     timeLoggingChoice = new CLoggingHeaderChoiceEntry() { rawValue = 16, text = m_rm.getString("strHeaderChoiceEntry_timeLogging"), isVisible = true };
                  }

                  timeLoggingChoice.loggingEntries.Add(new CLoggingEntry() { name = m_applicationRemoteControl.getCommunicationParamameter(strParameter), rawValue = uint.Parse(strParameter[(strParameter.IndexOf(':') + 1)..]) });
               }
               else {
                  if(eventLoggingChoice == null)
                     eventLoggingChoice = new CLoggingHeaderChoiceEntry() { rawValue = 17, text = m_rm.getString("strHeaderChoiceEntry_eventLogging"), isVisible = true };

                  eventLoggingChoice.loggingEntries.Add(new CLoggingEntry() { name = m_applicationRemoteControl.getCommunicationParamameter(strParameter), rawValue = uint.Parse(strParameter[(strParameter.IndexOf(':') + 1)..]) });
               }
            }
         }//foreach(string strParameter in m_applicationRemoteControl.getCommunicationParameterNames())
         //
         // Add the available items.
         if(timeLoggingChoice != null)
            dlg.choiceList.Add(timeLoggingChoice);

         if(eventLoggingChoice != null)
            dlg.choiceList.Add(eventLoggingChoice);
      }
      //
      // Now that we have added all the items, check for the one that was originally selected.
      for(byte itemIndex = 0; itemIndex < dlg.choiceList.Count; ++itemIndex) {
         // Preselects the entry whose rawValue equals the current status byte. For a logging
         // choice, its selectedIndex points at the entry matching m_nLoggingData, or stays -1.
         dlg.choiceList[itemIndex].isSelected = m_nStatusActionByte == dlg.choiceList[itemIndex].rawValue;
         if(dlg.choiceList[itemIndex].isSelected && dlg.choiceList[itemIndex] is CLoggingHeaderChoiceEntry loggingHeader) {
            loggingHeader.selectedIndex = -1;
            for(int loggingEntryIndex = 0; loggingEntryIndex < loggingHeader.loggingEntries.Count; ++loggingEntryIndex) {
               if(loggingHeader.loggingEntries[loggingEntryIndex].rawValue == m_nLoggingData) {
                  loggingHeader.selectedIndex = loggingEntryIndex;
                  break;
               }
            }
         }
      }
      //
      // Show the dialog.
      dlg.Owner = Application.Current.MainWindow;
      // ShowDialog returns a nullable bool, and only true counts as confirmation.
      if(dlg.ShowDialog() == true) {
         //
         // The user clicked the ok button, so update the status and logging data.
         m_nStatusActionByte = 0xff;
         for(byte itemIndex = 0; itemIndex < dlg.choiceList.Count; ++itemIndex) {
            if(dlg.choiceList[itemIndex].isSelected) {
               m_nStatusActionByte = dlg.choiceList[itemIndex].rawValue;
               // m_nLoggingData changes only when a logging choice is selected; any other choice
               // leaves the previous value.
               if(dlg.choiceList[itemIndex] is CLoggingHeaderChoiceEntry timeLoggingHeader) {
                  m_nLoggingData = 0;
                  if(timeLoggingHeader.selectedIndex >= 0)
                     m_nLoggingData = timeLoggingHeader.loggingEntries[timeLoggingHeader.selectedIndex].rawValue;
               }
               break;
            }
         }
         return true;
      }
      else {
         // Cancelling leaves both the status byte and the logging data unchanged.
         return false;
      }
   }//showWriteHeaderDlg

   //------------------------------------------------------------------------
   protected bool isLoggingSupported {
      get {
         // Matches on the prefix without the colon, so any name starting with "TimeLogging" or
         // "EventLogging" counts.
         foreach(string strParameter in m_applicationRemoteControl.getCommunicationParameterNames()) {
            if(strParameter.StartsWith("TimeLogging", StringComparison.Ordinal))
               return true;
            else if(strParameter.StartsWith("EventLogging", StringComparison.Ordinal))
               return true;
         }
         return false;
      }
   }//isLoggingSupported

   //---------------------------------------------------------------------
   // Protected virtual methods.
   //---------------------------------------------------------------------
   protected virtual void processStateMachine(bool a_bActionSuccessfull) {
      // The base always throws; a derived command must override this before
      // actionCompletedCallback can complete.
      throw new InvalidOperationException();
   }//processStateMachine

   //------------------------------------------------------------------------
   private void easyCommAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs) {
      // Adapter errors are shown only while m_bShowErrors is true.
      if(m_bShowErrors) {
         m_messageBoxProvider.Show(a_EventArgs.error, m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
      }
   }//easyCommAdapter_errorResultEvent

   //------------------------------------------------------------------------
   protected string translateDeviceType(string a_strDeviceType) {
      // Resetting the language on every call makes translations follow the current UI language.
      m_deviceTranslationRm.setLanguage(m_rm.currentLanguage);
      if(m_deviceTranslationRm.containsString(a_strDeviceType))
         return m_deviceTranslationRm.getString(a_strDeviceType);

      // Callers test the result with IsNullOrEmpty to detect an unknown code.
      return null;
   }//translateDeviceType

   private delegate void processStatMachineDelegate(bool a_bSuccessful);

   //------------------------------------------------------------------------
   protected void actionCompletedCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag) {
      IOperatingMode operatingMode = (IOperatingMode)m_database.getAdditionalValue("OperatingMode");

      // Completions reported as version-converted do not advance the state machine.
      if(a_bVersionConverted)
         return;

      // Marshals to the UI thread through m_invoker and passes true only for AsyncCommResult.OK.
      m_invoker.invoke(new processStatMachineDelegate(processStateMachine), a_result == AsyncCommResult.OK);
   }//actionCompletedCallback

   //------------------------------------------------------------------------
   protected void restoreOriginalCommunication() {
      // Unsubscribes before disposing; after this, m_easyCommAdapter is null until the next
      // switchToMemopenCommunication.
      m_easyCommAdapter.errorResultEvent -= easyCommAdapter_errorResultEvent;
      m_easyCommAdapter.Dispose();
      m_easyCommAdapter = null;
      // Writes back the values saved by switchToMemopenCommunication, so calling this without a
      // prior switch restores the field defaults.
      m_database.currentMainTable.sdcCurrentProtocolIndex = m_nLastCommunicationIndex;
      m_database.currentMainTable.autoTreeDep = m_bAutoTreeDep;
   }//restoreOriginalCommunication

   /// <summary>
   /// The protocol library the commands switch to; the KT memory module add-on names its own.
   /// </summary>
   internal string library { get; init; } = "SdcMemoryPenGUI";

   //------------------------------------------------------------------------
   protected void switchToMemopenCommunication() {
      // nLib counts tables up to the first whose library equals `library`; that position becomes
      // the current protocol index.
      int nLib = 0;
      bool bFound = false;
      foreach(IBaseSdcTable table in m_database.currentMainTable.sdcProtcolTables) {
         if(table.library == library) {
            bFound = true;
            break;
         }
         ++nLib;
      }

      if(!bFound)
         throw new Exception("Unable to find the _SDC Communication with the " + library + " Communication");

      // Saves the current index and autoTreeDep for restoreOriginalCommunication, then turns
      // autoTreeDep off while the pen is in use.
      m_nLastCommunicationIndex = m_database.currentMainTable.sdcCurrentProtocolIndex;
      m_database.currentMainTable.sdcCurrentProtocolIndex = nLib;
      m_bAutoTreeDep = m_database.currentMainTable.autoTreeDep;
      m_database.currentMainTable.autoTreeDep = false;

      // The adapter is fetched after the protocol switch and subscribed to errorResultEvent, which
      // restoreOriginalCommunication unsubscribes again.
      m_easyCommAdapter = (IEasyCommunicationAdapter)m_database.getAdditionalValue("EasyCommunicationAdapter");
      m_easyCommAdapter.errorResultEvent += easyCommAdapter_errorResultEvent;
      m_easyCommAdapter.invokeObject = (CWPFInvokeWrapper)Application.Current;
   }//switchToMemopenCommunication

   //------------------------------------------------------------------------
   internal void showConnectionDlg() {
      // The callback restores the original communication when the dialog's async operation
      // completes, whatever its result.
      switchToMemopenCommunication();
      m_applicationRemoteControl.beginShowConnectionDialog(restoreCommunicationCallback, null);
   }//showConnectionDlg

   //------------------------------------------------------------------------
   private void restoreCommunicationCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag) {
      restoreOriginalCommunication();
   }//restoreCommunicationCallback
}//CMemoPenBaseCommand
