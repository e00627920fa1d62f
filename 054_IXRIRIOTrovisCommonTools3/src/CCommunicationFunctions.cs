/*
 * Sends read and write commands, described by a flat list of tree items, through the application's
 * easy communication adapter and writes the resulting values back into that list.
 * SendCommandListOnline forwards only when the database is in online edit mode. SendCommandList
 * can ask the user to confirm, then parses the commands and any flag changes. It runs the commands
 * either in the progress window or, for the title ALL_INVISIBLE, one after another without a
 * window, and it disposes the adapter afterwards. Both ways of running report false after a
 * communication error.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;
using System.Threading;
using System.Collections;

namespace IXRIRIO.TrovisCommonTools3
{
    public class CCommunicationFunctions
    {
        public static CSimpleEditActionResult SendCommandListOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            IOperatingMode database = (IOperatingMode)a_applicationInfo.getDatabase();
            if ((database.getAction() & TTV4Action.eEditOnline) == TTV4Action.eEditOnline)
            {
                return SendCommandList(a_data, a_applicationInfo, a_delayedOperations);
            }
            // Outside online editing nothing is sent, and the result counts as success; the bool
            // is converted to the result type.
            return true;
        }

        public static CSimpleEditActionResult SendCommandList(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // In inline edit mode the action fails without asking the user or sending anything.
            if (a_applicationInfo.isInlineEditRequired)
            {
                return false;
            }
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            // Layout of a_data: item 0 holds the NOT_ON_ABORT marker, item 1 the title or
            // ALL_INVISIBLE, item 2 an optional question and item 3 the command count. These are
            // followed by four items per command (type, command, text, data) and then an optional
            // flag-change section.
            bool notOnAbort = a_data[0].Value == "NOT_ON_ABORT";
            string title = a_data[1].Value;
            bool allInvisible = false;
            if (title == "ALL_INVISIBLE")
            {
                allInvisible = true;
            }
            string question = a_data[2].Value;
            // The question is asked only when it is non-blank and the run is visible; any answer
            // other than OK returns false.
            if (question.Trim() != "" && !allInvisible)
            {
                string left;
                string right;
                StandardTrovisCommonTools3.CEdit.splitMessageBoxText(question, out left, out right);
                if (CMessageBox.get(a_applicationInfo).Show(left, right, title, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2) != ProviderMessageBoxResultEx.OK)
                {
                    return false;
                }
            }
            IEasyCommunicationAdapter o_easyCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            // Every exit from here on, including the early returns, disposes the adapter in the
            // finally block.
            try
            {
                if (notOnAbort)
                {
                    IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                    // With NOT_ON_ABORT, a paused operating mode skips sending and reports
                    // success.
                    if ((operatingMode.getAction() & TTV4Action.ePause) == TTV4Action.ePause)
                    {
                        return true;
                    }
                }
                int commandCount = a_data[3].intValue;
                List<CCommunicationCommand> commands = new List<CCommunicationCommand>(commandCount);
                List<int> dataIndices = new List<int>(commandCount);
                int index = 4;
                // Example: a count of 2 reads items 4 to 11, leaves index at 12 and records the
                // data indices 7 and 11.
                for (int i = 0; i < commandCount; i++)
                {
                    CCommunicationCommand command = new CCommunicationCommand();
                    // The type item must hold at least one non-blank character; only its first
                    // character is kept.
                    command.type = (a_data[index].Value.Trim())[0];
                    index++;
                    command.command = a_data[index].Value;
                    index++;
                    command.text = a_data[index].Value;
                    index++;
                    command.data = a_data[index].Value;
                    index++;
                    // Commands with an empty command name are parsed but dropped, so their data
                    // items are not written back.
                    if (!string.IsNullOrEmpty(command.command))
                    {
                        commands.Add(command);
                        dataIndices.Add(index - 1);
                    }
                }
                // When no command remains, nothing is sent and the result is success.
                if (commands.Count == 0)
                {
                    return true;
                }
                // Flag section: a count, then for each change a target item at index followed by
                // its spec at index+1.
                if (a_data.Count > index)
                {
                    int flagChangeCount = a_data[index].intValue;
                    index++;
                    for (int j = 0; j < flagChangeCount; j++)
                    {
                        // A spec lists entries separated by comma, semicolon or bar. Each entry is
                        // a flag name with a two-character prefix and a trailing sign, for example
                        // T_Name+ sets Name in the target's tree item flags.
                        string[] flagSpecs = a_data[index + 1].Value.Split(new char[3] { ',', ';', '|' });
                        foreach (string flagSpec in flagSpecs)
                        {
                            string flagName = flagSpec.Trim();
                            // '+' sets the flag, and any other last character clears it.
                            char sign = flagName[^1];
                            flagName = flagName.Substring(0, flagName.Length - 1);
                            if (flagName.StartsWith("T_"))
                            {
                                flagName = flagName.Substring(2);
                                TTreeItemFlags treeItemFlag = (TTreeItemFlags)Enum.Parse(typeof(TTreeItemFlags), flagName, ignoreCase: true);
                                if (sign == '+')
                                {
                                    a_data[index].treeItemFlags |= treeItemFlag;
                                }
                                else
                                {
                                    a_data[index].treeItemFlags &= ~treeItemFlag;
                                }
                            }
                            else
                            {
                                // Any other prefix is also stripped as two characters and selects
                                // a parameter flag; Enum.Parse throws for an unknown name.
                                flagName = flagName.Substring(2);
                                TParameterFlags parameterFlag = (TParameterFlags)Enum.Parse(typeof(TParameterFlags), flagName, ignoreCase: true);
                                if (sign == '+')
                                {
                                    a_data[index].parameterFlags |= parameterFlag;
                                }
                                else
                                {
                                    a_data[index].parameterFlags &= ~parameterFlag;
                                }
                            }
                        }
                        // Skips both the target item and the spec item to reach the next pair.
                        index += 2;
                    }
                }
                // Flag changes are applied before any command runs.
                bool bResult = true;
                if (allInvisible)
                {
                    bResult = doCommunicationCommands(o_easyCommunicationAdapter, commands, a_applicationInfo);
                }
                else
                {
                    bResult = runCommunicateDialog(o_easyCommunicationAdapter, commands, a_applicationInfo);
                }
                // Values are copied back even after an error, so reads that succeeded before it
                // are kept.
                for (int k = 0; k < commands.Count; k++)
                {
                    a_data[dataIndices[k]].Value = commands[k].data;
                }
                return bResult;
            }
            finally
            {
                o_easyCommunicationAdapter!.Dispose();
            }
        }

        /// <summary>
        /// Runs the commands in the progress window; false after an error. (A method of its own,
        /// so that a list run without a window needs no WPF.)
        /// </summary>
        private static bool runCommunicateDialog(IEasyCommunicationAdapter a_communication, List<CCommunicationCommand> a_commands, IApplicationInfo a_appInfo)
        {
            CCommunicateDialog communicateDialog = new CCommunicateDialog(a_communication, a_commands, a_appInfo);
            // ShowDialog blocks until the dialog closes itself after the last result or an error.
            communicateDialog.ShowDialog();
            // Dispose detaches the dialog's handlers from the adapter; error stays readable
            // afterwards.
            communicateDialog.Dispose();
            return !communicateDialog.error;
        }

        /// <summary>
        /// Runs the commands one at a time on the calling thread, without a window. Each command is
        /// sent, and then the thread waits until a result or error handler signals. Returns false
        /// at the first error, and later commands are not sent.
        /// </summary>
        private static bool doCommunicationCommands(IEasyCommunicationAdapter a_communication, List<CCommunicationCommand> a_commands, IApplicationInfo a_appInfo)
        {
            bool bResult = true;
            // An AutoResetEvent stays signalled when a handler sets it before WaitOne, so a result
            // raised during the send call still releases the wait.
            AutoResetEvent commandReadyEvent = new AutoResetEvent(false);
            // Shared with the read handler, which stores the read value in the command currently
            // awaited.
            CCommunicationCommand currentCommand = null;

            a_communication.errorResultEvent += (object s, IErrorEventArg e) =>
            {
                StandardTrovisCommonTools3.CEdit.splitMessageBoxText(e.error, out string left, out string right);
                CMessageBox.get(a_appInfo).Show(left, right, a_appInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                // bResult is a captured local, so the loop sees the error once WaitOne returns.
                bResult = false;
                commandReadyEvent.Set();
            };
            a_communication.writeAsyncResultEvent += (object s, IWriteItemEventArg e) =>
            {
                commandReadyEvent.Set();
            };
            a_communication.readAsyncResultEvent += (object s, IReadItemEventArg e) =>
            {
                currentCommand.data = e.Value;
                commandReadyEvent.Set();
            };
            foreach (CCommunicationCommand command in a_commands)
            {
                currentCommand = command;
                switch (command.type)
                {
                    case 'w':
                    case 'W':
                    case 'x':
                    case 'X':
                        a_communication.writeAsync(command.command, command.data);
                        break;
                    case 'r':
                    case 'R':
                        a_communication.readAsync(command.command);
                        break;
                    default:
                        throw new ArgumentException(command.type + " ist ungültig. Verwenden sie R oder W.");
                }

                // Blocks until a handler signals; the wait has no timeout.
                commandReadyEvent.WaitOne();
                if (!bResult)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
