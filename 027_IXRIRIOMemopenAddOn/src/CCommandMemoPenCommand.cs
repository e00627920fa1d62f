/*
 * Writes a command header to a memo pen through an asynchronous connect, write and disconnect
 * sequence. writeCommandPen switches to memo pen communication, lets the user pick a command in a
 * dialog and starts connecting. processStateMachine then handles each completed asynchronous step
 * according to m_commandPenOperationStep. On connect it checks the pen, asks before overwriting a
 * non-empty pen, writes the header and starts disconnecting. finalDisconnect and cleanup restore
 * the original communication after a cancelled dialog, a failed step or a finished write.
 */
using System;
using System.Windows;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.MemopenAddOn
{
  internal class CCommandMemoPenCommand : CMemoPenBaseCommand
  {
    // definition of internal states of the state machine
    private enum TCommandPenOperationStep
    {
      connect,
      disconnect
    }

    /// <summary>
    /// Set to connect before connecting and to disconnect before a disconnect starts, so the next
    /// completion is handled as the right step.
    /// </summary>
    private TCommandPenOperationStep m_commandPenOperationStep;

    public CCommandMemoPenCommand(IBaseDatabase a_database, CWPFLanguageResourceManager a_rm) : base(a_database, a_rm)
    {

    }

    /// <summary>Starts writing the command pen header information.</summary>
    internal void writeCommandPen()
    {
      // Reset to connect so the upcoming connect completion is handled as the connect step, even
      // if an earlier run ended at disconnect.
      m_commandPenOperationStep = TCommandPenOperationStep.connect;
      switchToMemopenCommunication();

      if (!showCommandHeaderDlg()) 
      {
        // Nothing is connected yet, so only the communication switch has to be undone.
        restoreOriginalCommunication();
        return;
      }

      // Completion is reported through actionCompletedCallback while the step is still connect.
      m_applicationRemoteControl.beginConnectToDevice(m_connectionGUID, new asyncCommunicationDelegate(actionCompletedCallback), false, true);
    }

    /// <summary>Show a dialog to choose a command from the software.csv file.</summary>
    /// <returns>True if command was chosen, false otherwise</returns>
    private bool showCommandHeaderDlg()
    {
      CWriteHeaderDlg commandDlg = new CWriteHeaderDlg(m_rm);
      commandDlg.Title = m_rm.getString("strCommandPenPenDlgTitle");
      // Each name of the form "command:<n>", in any letter case, becomes one choice, and that
      // parameter's value is its display text.
      string[] allParams = m_applicationRemoteControl.getCommunicationParameterNames();
      foreach (string param in allParams)
      {
        if (param.ToLowerInvariant().StartsWith("command:", StringComparison.Ordinal))
        {
          CHeaderChoiceEntry newEntry = new CHeaderChoiceEntry();
          // The 8 characters of "command:" are cut off and the rest is parsed as a byte; for
          // example "Command:12" gives rawValue 12, while text outside 0..255 throws.
          newEntry.rawValue = byte.Parse(param.Substring(8));
          newEntry.text = m_applicationRemoteControl.getCommunicationParamameter(param);
          newEntry.isVisible = true;
          newEntry.isSelected = false;
          commandDlg.choiceList.Add(newEntry);
        }
      }

      commandDlg.Owner = Application.Current.MainWindow;
      bool? result = commandDlg.ShowDialog();
      if (result == true)
      {
        m_nAdditionalDeviceData = 255; //neutral element for bitwise operation
        // Only the first checked entry is used. If none is checked, m_nAdditionalDeviceData stays
        // 255 and the method still returns true.
        for (byte loopIndex = 0; loopIndex < commandDlg.choiceList.Count; loopIndex++)
        {
          if (commandDlg.choiceList[loopIndex].isSelected == true)
          {
            m_nAdditionalDeviceData = commandDlg.choiceList[loopIndex].rawValue;
            break;
          }
        }

        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>Implements the state machine for command pen writing.</summary>
    /// <param name="a_bActionSuccessfull">True when the last asynchronous communication was successful.</param>
    protected override void processStateMachine(bool a_bActionSuccessfull)
    {
      // After a failed disconnect the link is treated as gone, so finalDisconnect goes straight to
      // cleanup instead of disconnecting again.
      if (!a_bActionSuccessfull)
      {
        if (m_commandPenOperationStep == TCommandPenOperationStep.disconnect)
        {
          m_bConnected = false;
        }
        finalDisconnect();
      }
      else
      {
        switch (m_commandPenOperationStep)
        {
          case TCommandPenOperationStep.connect:
            {
              m_bConnected = true;
              //ask for overwrite warning
              if (!m_easyCommAdapter.isDeviceConnectedWithMessageQueue())
              {
                // The adapter's message queue has no connected device, so the user sees the
                // not-connected error and the device is disconnected without writing anything.
                string strResult= m_easyCommAdapter.getParameterErrorEnumText(RWParameterErrorEnum.ERROR_NOT_CONNECTED);
                m_messageBoxProvider.Show(strResult, m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);
                finalDisconnect();
                return;
              }

              string penState = m_easyCommAdapter.readSyncWithMessageQueue("s0;2");
              // Any reply other than empty or "0" counts as a pen that already holds data, so the
              // user must confirm overwriting; the default is Button2, the cancel button.
              if (penState != "0" && !string.IsNullOrEmpty(penState))
              {
                ProviderMessageBoxResultEx result = m_messageBoxProvider.Show(m_rm.getString("strNonEmptyPenWarning"), m_rm.getString("strNonEmptyPenWarningDesc"), m_rm.getString("strWarning"), new string[] { m_rm.getString("strOverwriteButton"), m_rm.getString("strCancelButton")}, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button2);
                // Button1 is the overwrite button. Either choice moves to the disconnect step, so
                // the next completion runs cleanup.
                if (result==ProviderMessageBoxResultEx.Button1)
                {
                  writeHeader(THeaderType.CommandPen);
                  m_commandPenOperationStep = TCommandPenOperationStep.disconnect;

                }
                else 
                {
                  m_commandPenOperationStep = TCommandPenOperationStep.disconnect;
                }

              }
              else
              {
                writeHeader(THeaderType.CommandPen);
                m_commandPenOperationStep = TCommandPenOperationStep.disconnect;
              }
          
              // m_bConnected was set true above, so this starts the asynchronous disconnect.
              finalDisconnect();
              break;
            }
          case TCommandPenOperationStep.disconnect:
            {
              // The disconnect completed, so the replaced communication settings can be restored.
              m_bConnected = false;
              cleanup();
              break;
            }
          default:
            {
              throw new Exception("Unknown TCommandPenOperationStep!");
            }
        }
      }
    }

    /// <summary>Start a disconnection from the device.</summary>
    private void finalDisconnect()
    {
      // Only a connected device needs an asynchronous disconnect; otherwise the communication is
      // restored at once.
      if (m_bConnected)
      {
        m_commandPenOperationStep = TCommandPenOperationStep.disconnect;
        m_applicationRemoteControl.beginDisconnectFromDevice(m_connectionGUID, new asyncCommunicationDelegate(actionCompletedCallback), true);
      }
      else
      {
        cleanup();
      }
    }

    /// <summary>
    /// Single place that undoes switchToMemopenCommunication, reached after a successful disconnect
    /// or when no connection exists.
    /// </summary>
    private void cleanup()
    {
      restoreOriginalCommunication();
    }
  }
}
