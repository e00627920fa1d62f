/*
 * Static handlers that a parameter editor calls with a list of tree items, each handler reading
 * its inputs from fixed positions in that list and sometimes writing results back into the same
 * items. The dialog handlers take a communication adapter, a message box provider and the module
 * directory from the application info. They fill a device-specific dialog with command strings and
 * icon images, show it modally, and turn the bool outcome into an edit result. Other handlers
 * unpack values for editing and pack them back: hours and minutes, day and month, dot-separated
 * special use times, and hex-encoded weekday programs. The copy actions convert in both directions
 * between a weekday hex string and up to three on/off switch-point pairs, and between a dotted
 * special use time and its seven single fields. Item positions are the only contract with the
 * caller, so inserting or removing an item shifts every later read in that handler.
 */
namespace IXRIRIO.TrovisE71Functions
{
    using IXRIRIO.BaseResourceManager;
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.PureBaseTools;
    using IXRIRIO.TrovisE71Functions;
    using IXRIRIO.TrovisE71Functions.Allgemein;
    using IXRIRIO.TV4Interfaces;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Has only static members; getImageSource is protected so a derived class can reuse the
    /// module-relative icon loading.
    /// </summary>
    public class CEdit
    {
        /// <summary>
        /// Expects seven items in order: five command strings at positions 0 to 4, then two icon
        /// file names at 5 and 6, resolved against the module directory. No count check comes
        /// before the reads.
        /// </summary>
        public static CSimpleEditActionResult EditPotentiometerkalibrierung(IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // The adapter is disposed when this block ends, which is after the modal dialog has
            // closed and the result has been taken, so the dialog must not keep using it later.
            using (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter communicationAdapter = (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter)a_ApplicationInfo.getAdditionalValue("EasyCommunicationAdapter"))
            {
                IMessageBoxProvider messageProvider = (IMessageBoxProvider)a_ApplicationInfo.getAdditionalValue("MessageBoxProvider");
                string a_strApplicationPath = (string)a_ApplicationInfo.getAdditionalValue("ModuleDirectory");
                CDialogPotentiometerkalibrierung3374 dialog = new CDialogPotentiometerkalibrierung3374(communicationAdapter, messageProvider, a_ApplicationInfo);
                // pos walks the item list, and each increment moves to the next expected entry;
                // the order of assignments below is the layout the caller must supply.
                int pos = 0;
                dialog.kommandoTestmodusTriggern = a_Data[pos].Value;
                ++pos;
                dialog.kommandoPotentiometerKalibrierungStatusSchreiben = a_Data[pos].Value;
                ++pos;
                dialog.kommandoPotentiometerKalibrierungStatusLesen = a_Data[pos].Value;
                ++pos;
                dialog.KommandoEndschalterStangeEingefahren = a_Data[pos].Value;
                ++pos;
                dialog.kommandoEndschalterStangeAusgefahren = a_Data[pos].Value;
                ++pos;
                // Icon names are relative to the module directory; getImageSource joins them with
                // it and loads the image.
                dialog.iconError = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                ++pos;
                dialog.iconOK = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                // Owning the dialog by the main window keeps it above that window while ShowDialog
                // blocks.
                dialog.Owner = Application.Current.MainWindow;
                bool? bResult = dialog.ShowDialog();
                // A WPF window closed without a DialogResult makes ShowDialog return false, so
                // Value is true only when the dialog accepted.
                return (CSimpleEditActionResult)bResult.Value;
            }
        }

        /// <summary>
        /// Item 0 names the device. "3374" and "3375" need one more item, the LCD segment test
        /// command at position 1. Any other value needs two more items: that command at 1 and the
        /// test-mode trigger at 2.
        /// </summary>
        public static CSimpleEditActionResult EditLCDTest(IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            using (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter communicationAdapter = (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter)a_ApplicationInfo.getAdditionalValue("EasyCommunicationAdapter"))
            {
                IMessageBoxProvider messageProvider = (IMessageBoxProvider)a_ApplicationInfo.getAdditionalValue("MessageBoxProvider");
                string a_strApplicationPath = (string)a_ApplicationInfo.getAdditionalValue("ModuleDirectory");
                bool bResult = false;
                int pos = 0;
                string strDevice;
                strDevice = a_Data[pos].Value;
                ++pos;
                // An exact, case-sensitive string comparison; any other spelling falls through to
                // the second dialog.
                if (strDevice == "3374" || strDevice == "3375")
                {
                    CDialogLCDTest3374 dialog = new CDialogLCDTest3374(communicationAdapter, messageProvider, a_ApplicationInfo);
                    dialog.kommandoLCDSegmenttest = a_Data[pos].Value;
                    dialog.Owner = Application.Current.MainWindow;
                    bResult = (bool)dialog.ShowDialog();
                }
                else
                {
                    // Position 1 holds the segment test command on both branches, and only this
                    // branch also reads position 2.
                    CDialogLCDTest5824_8 dialog = new CDialogLCDTest5824_8(communicationAdapter, messageProvider, a_ApplicationInfo);
                    dialog.kommandoLCDSegmenttest = a_Data[pos].Value;
                    ++pos;
                    dialog.kommandoTestmodusTriggern = a_Data[pos].Value;
                    dialog.Owner = Application.Current.MainWindow;
                    bResult = (bool)dialog.ShowDialog();
                }

                // Both branches assign bResult before it is converted, so the false initialiser is
                // never the returned value.
                return (CSimpleEditActionResult)bResult;
            }
        }

        /// <summary>
        /// Reads four command strings at positions 0 to 3. The last one is used twice: as the adopt
        /// command, and to decide whether the take button is shown.
        /// </summary>
        public static CSimpleEditActionResult EditTravelTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            using (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter communicationAdapter = (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter"))
            {
                IMessageBoxProvider messageProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");

                CTravelTimeDlg dialog = new CTravelTimeDlg(communicationAdapter, messageProvider, a_applicationInfo);

                int pos = 0;

                dialog.commandTrigger = a_data[pos].Value;
                ++pos;
                dialog.commandStart = a_data[pos].Value;
                ++pos;
                dialog.commandStatus = a_data[pos].Value;
                ++pos;
                dialog.commandAdopt = a_data[pos].Value;
                // A null or empty adopt command hides the take button. Hidden rather than
                // Collapsed keeps its layout space, so the dialog layout does not change.
                dialog.takeButtonVisibility = string.IsNullOrEmpty(a_data[pos].Value) ? Visibility.Hidden : Visibility.Visible;
                dialog.Owner = Application.Current.MainWindow;

                bool bResult = (bool)dialog.ShowDialog();
                return (CSimpleEditActionResult)bResult;
            }
        }


        /// <summary>
        /// Item 0 selects the dialog class. pos is not advanced before the gerät assignment, so
        /// each dialog's gerät receives the same device key that chose the case, and its commands
        /// start at position 1. Required lengths differ per case: 19 items for "5724-8", 10 for the
        /// V100 pair, 14 for the 5724/5757-3 V200 pair, 15 for the 5725/5757-7 V200 pair, 21 for
        /// "5824" and 25 for "3374"/"3375".
        /// </summary>
        public static CSimpleEditActionResult EditManualLevel(IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            using (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter communicationAdapter = (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter)a_ApplicationInfo.getAdditionalValue("EasyCommunicationAdapter"))
            {
                IMessageBoxProvider messageProvider = (IMessageBoxProvider)a_ApplicationInfo.getAdditionalValue("MessageBoxProvider");
                string a_strApplicationPath = (string)a_ApplicationInfo.getAdditionalValue("ModuleDirectory");

                bool bResult = false;

                int pos = 0;
                string strDevice;
                strDevice = a_Data[pos].Value;
                // Case labels are exact strings, so a device key with another suffix or spelling
                // ends in the default branch.
                switch (strDevice)
                {
                    // Layout for this case: device key 0, commands 1 to 10, position 11 left
                    // unread, then the lock, active, inactive, arrow and sensor-break icons at 12
                    // to 18.
                    case "5724-8":
                        CDialogHandebene5724 dialog5724_8 = new CDialogHandebene5724(communicationAdapter, messageProvider, a_ApplicationInfo);
                        dialog5724_8.gerät = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandTriggerTestmodus = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandStatusHubverstellung = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandStellwertInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandHubAntriebInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandRegelabweichungInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandNormierterHandStellwertInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandZustandStangenbewegung = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandFreigabeBinaerausgang = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandZustandBinaerausgang = a_Data[pos].Value;
                        ++pos;
                        dialog5724_8.commandFreigabeHubverstellung = a_Data[pos].Value;
                        // The second increment passes over item 11 without reading it, so the icon
                        // names must start at position 12.
                        ++pos;
                        ++pos;
                        dialog5724_8.iconLock = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_8.iconActiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_8.iconInactiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_8.iconArrowDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_8.iconArrowUPAndDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_8.iconArrowUP = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_8.iconSensorBreak = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_8.Owner = Application.Current.MainWindow;
                        bResult = (bool)dialog5724_8.ShowDialog();
                        break;
                    // Both V100 device keys share one dialog class: device key 0, three commands
                    // at 1 to 3, then six icons at 4 to 9. There is no lock icon here.
                    case "5724-3V100":
                    case "5757-3V100":
                        CDialogHandebene5724_3_5757_3_v1 dialog5724_3_5757_3_v1 = new CDialogHandebene5724_3_5757_3_v1(communicationAdapter, messageProvider, a_ApplicationInfo);
                        dialog5724_3_5757_3_v1.gerät = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v1.commandTestmodusTriggern = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v1.commandBerechneterHubAntrieb = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v1.commandBinaerausgaengeSchreiben = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v1.iconActiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v1.iconInactiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v1.iconArrowDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v1.iconArrowUPAndDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v1.iconArrowUP = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v1.iconSensorBreak = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v1.Owner = Application.Current.MainWindow;
                        bResult = (bool)dialog5724_3_5757_3_v1.ShowDialog();
                        break;
                    // The V200 pair reads seven commands at 1 to 7 before the six icons at 8 to
                    // 13.
                    case "5724-3V200":
                    case "5757-3V200":
                        CDialogHandebene5724_3_5757_3_v2 dialog5724_3_5757_3_v2 = new CDialogHandebene5724_3_5757_3_v2(communicationAdapter, messageProvider, a_ApplicationInfo);
                        dialog5724_3_5757_3_v2.gerät = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v2.commandTestmodusTriggern = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v2.commandStatusHubverstellung = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v2.commandBerechneterHubAntrieb = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v2.commandParameterNormierterHandStellwertInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v2.commandStangenbewegungAusgeben = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v2.commandSchaltausgang = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v2.commandFreigabeDerHandebene = a_Data[pos].Value;
                        ++pos;
                        dialog5724_3_5757_3_v2.iconActiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v2.iconInactiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v2.iconArrowDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v2.iconArrowUPAndDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v2.iconArrowUP = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v2.iconSensorBreak = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5724_3_5757_3_v2.Owner = Application.Current.MainWindow;
                        bResult = (bool)dialog5724_3_5757_3_v2.ShowDialog();
                        break;
                    // Same structure as the V200 case above, with separate retract, extend and
                    // hand rod-movement commands; eight commands at 1 to 8 and icons at 9 to 14.
                    case "5757-7V200":
                    case "5725-7V200":
                        CDialogHandebene5725_7_5757_7_v2 dialog5725_7_5757_7_v2 = new CDialogHandebene5725_7_5757_7_v2(communicationAdapter, messageProvider, a_ApplicationInfo);
                        dialog5725_7_5757_7_v2.gerät = a_Data[pos].Value;
                        ++pos;
                        dialog5725_7_5757_7_v2.commandTestmodusTriggern = a_Data[pos].Value;
                        ++pos;
                        dialog5725_7_5757_7_v2.commandBerechneterHubAntrieb = a_Data[pos].Value;
                        ++pos;
                        dialog5725_7_5757_7_v2.commandParameterNormierterHandStellwertInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog5725_7_5757_7_v2.commandStangenbewegungEinfahren = a_Data[pos].Value;
                        ++pos;
                        dialog5725_7_5757_7_v2.commandStangenbewegungAusfahren = a_Data[pos].Value;
                        ++pos;
                        dialog5725_7_5757_7_v2.commandStangenbewegungHand = a_Data[pos].Value;
                        ++pos;
                        dialog5725_7_5757_7_v2.commandSchaltausgang = a_Data[pos].Value;
                        ++pos;
                        dialog5725_7_5757_7_v2.commandFreigabeDerHandebene = a_Data[pos].Value;
                        ++pos;
                        dialog5725_7_5757_7_v2.iconActiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5725_7_5757_7_v2.iconInactiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5725_7_5757_7_v2.iconArrowDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5725_7_5757_7_v2.iconArrowUPAndDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5725_7_5757_7_v2.iconArrowUP = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5725_7_5757_7_v2.iconSensorBreak = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5725_7_5757_7_v2.Owner = Application.Current.MainWindow;
                        bResult = (bool)dialog5725_7_5757_7_v2.ShowDialog();
                        break;
                    // Fourteen commands at positions 1 to 14 come before the six icons at 15 to
                    // 20.
                    case "5824":
                        CDialogHandebene5824 dialog5824 = new CDialogHandebene5824(communicationAdapter, messageProvider, a_ApplicationInfo);
                        dialog5824.gerät = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandTriggerTestMode = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandStatusWorkingLevel = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandStellwertInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandMeasuredValueActuator = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandMeasuredValuePositionNoticeInPercent = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandMeasuredValuePositionNoticeInVolt = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandParameterNorminalHandMeasuredValueInPercent = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandParameterNorminalHandNotificationInPercent = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandAbsoluteHandMeasuredValueInVolt = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandSwitchHandMode = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandSwitchGivePositionNotice = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandSwitchStackMovement = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandSwitchGiveLEDOperating = a_Data[pos].Value;
                        ++pos;
                        dialog5824.commandSwitchGivLEDError = a_Data[pos].Value;
                        ++pos;
                        dialog5824.iconActiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5824.iconInactiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5824.iconArrowDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5824.iconArrowUPAndDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5824.iconArrowUP = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5824.iconSensorBreak = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog5824.Owner = Application.Current.MainWindow;
                        bResult = (bool)dialog5824.ShowDialog();
                        break;

                    // The longest layout: seventeen commands at 1 to 17, then seven icons starting
                    // with the lock icon at 18 and ending with sensor break at 24.
                    case "3374":
                    case "3375":
                        CManualLevelDialog dialog3374 = new CManualLevelDialog(communicationAdapter, messageProvider, a_ApplicationInfo);
                        dialog3374.gerät = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandTriggerTestmodus = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandStatusBetriebsebene = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandStellwertInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandMeasuredValueActuator = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandRegelabweichungInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandMeasuredValuePositionNoticeInPercent = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandMeasuredValuePositionNoticeInVolt = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandNormierterHandStellwertInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandNormierteHandStellungsmeldungInProzent = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandAbsoluteHandStellungsmeldungInVolt = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandEinheitStellungsmeldung = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandStangenbewegungAusgeben = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandStellungsmeldungAusgeben = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandBinaerausgang = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandFreigabeBinaerausgang = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandFreigabeStellungsmeldung = a_Data[pos].Value;
                        ++pos;
                        dialog3374.commandFreigabeStangenbewegung = a_Data[pos].Value;
                        ++pos;
                        dialog3374.iconLock = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog3374.iconActiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog3374.iconInactiv = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog3374.iconArrowDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog3374.iconArrowUPAndDown = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog3374.iconArrowUP = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog3374.iconSensorBreak = getImageSource(a_strApplicationPath, a_Data[pos].Value);
                        ++pos;
                        dialog3374.Owner = Application.Current.MainWindow;
                        bResult = (bool)dialog3374.ShowDialog();
                        break;
                    default:
                        // pos is still 0 here, so the message names the unrecognised device key
                        // itself. The caption comes from the language resource entry "strFehler".
                        messageProvider.Show("Dialog Handebene", "Für den Handebenendialog des Geräts " + a_Data[pos].Value + " existiert keine Edit-Methode in IXRIRIO.TrovisE71Functtions.CEdit.EditManualLevel", ((CBaseLanguageResourceManager)CTrovisE71LanguageManager.ressourceManager).getString("strFehler"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                        // No dialog is shown for an unknown device, and the edit is reported as
                        // not done.
                        bResult = false;
                        break;
                }
                return (CSimpleEditActionResult)bResult;
            }
        }

        /// <summary>
        /// Item 0's intValue packs hours above bit 8 and minutes in the low byte. For example
        /// 0x0A1E (2590) opens as 10:30, and choosing 7:05 writes (7 &lt;&lt; 8) + 5 = 0x0705. Only
        /// a null list is rejected; item 0 is read without a count check.
        /// </summary>
        public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if (a_data == null)
            {
                return (CSimpleEditActionResult)false;
            }

            CEditTimeDialog dlg = new CEditTimeDialog
            {

                Icon = Application.Current.MainWindow.Icon,
                Owner = Application.Current.MainWindow,
                parameterName = a_data[0].name
            };

            int nHexTimeValue = a_data[0].intValue;
            // The shift keeps every bit above the low byte as hours, so a stored value of 24 or
            // more hours becomes a TimeSpan with a day part.
            int nHours = nHexTimeValue >> 8;
            int nMinutes = nHexTimeValue & 0xff;
            // The time box is set before ShowDialog so the dialog opens on the stored time.
            dlg.timeBox.timeSpan = new TimeSpan(nHours, nMinutes, 0);

            if (dlg.ShowDialog() == true)
            {
                // TimeSpan.Hours is only the 0 to 23 hour component, so any day part of the edited
                // span is not written back. Seconds are dropped as well.
                TimeSpan timeSpan = dlg.timeBox.timeSpan;
                // The item is written only on OK, and true is returned even if the chosen time
                // equals the stored one.
                a_data[0].intValue = (timeSpan.Hours << 8) + timeSpan.Minutes;
                return (CSimpleEditActionResult)true;
            }
            else
            {
                return (CSimpleEditActionResult)false;
            }
        }

        /// <summary>
        /// Builds the dialog body at run time from a variable-length item list. Layout: 0 and 1 are
        /// the inactive and active icon names. 2 and 3 are an integer and a string read into
        /// locals. 4 is the window title and 5 a tooltip shared by all three control kinds. 6 and 7
        /// are the down/up button texts, and 8 and 9 the active/inactive texts. Then come three
        /// sections (control loops, binary outputs, analog outputs), each a header, a count, and
        /// that many seven-item blocks. The method returns false in all cases.
        /// </summary>
        public static CSimpleEditActionResult EditDistrictHeatingManualLevel(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // The dialog is created first because the adapter below gets it, wrapped, as its
            // invoke object before any registration or reading starts.
            CDistrictHeatingManualLevelDialog dlg = new CDistrictHeatingManualLevelDialog
            {
                Icon = Application.Current.MainWindow.Icon
            };

            using (IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter"))
            {

                adapter.invokeObject = new CWPFInvokeWrapper(dlg);

                // Registration, visibility reads and cyclic reading all go through this wrapper
                // around the disposable adapter from the application info.
                CAlmostEasyCommunicationAdapter communicationAdapter = new CAlmostEasyCommunicationAdapter(adapter);

                IMessageBoxProvider messageProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                string a_strApplicationPath = (string)a_applicationInfo.getAdditionalValue("ModuleDirectory");
                int pos = 0;
                ImageSource imageSourceInactiveSymbol = getImageSource(a_strApplicationPath, a_data[pos].Value);
                ++pos;
                ImageSource imageSourceActiveSymbol = getImageSource(a_strApplicationPath, a_data[pos].Value);
                ++pos;

                // These are static members on the control classes. They are set before any control
                // instance is created, are shared by every instance, and keep their values after
                // this method returns.
                CControlLoopManualLevelControl.inactiveSymbolSource = imageSourceInactiveSymbol;

                CBinaryOutputManualLevelControl.inactiveSymbolSource = imageSourceInactiveSymbol;
                CBinaryOutputManualLevelControl.activeSymbolSource = imageSourceActiveSymbol;

                CAnalogOutputManualLevelControl.inactiveSymbolSource = imageSourceInactiveSymbol;
                CAnalogOutputManualLevelControl.activeSymbolSource = imageSourceActiveSymbol;


                int nExpertModeBlindCode = a_data[pos].intValue;
                ++pos;
                string strExpertPassword = a_data[pos].Value;
                ++pos;
                dlg.Title = a_data[pos].Value;
                ++pos;
                // One tooltip text item is applied to all three control kinds; the next item is
                // used only by control-loop controls.
                CControlLoopManualLevelControl.checkBoxToolTip = a_data[pos].Value;
                CBinaryOutputManualLevelControl.checkBoxToolTip = a_data[pos].Value;
                CAnalogOutputManualLevelControl.checkBoxToolTip = a_data[pos].Value;
                ++pos;
                CControlLoopManualLevelControl.moveDownToggleButtonText = a_data[pos].Value;
                ++pos;
                CControlLoopManualLevelControl.moveUpToggleButtonText = a_data[pos].Value;
                ++pos;
                // The binary and analog outputs share the active text at one position and the
                // inactive text at the next.
                CBinaryOutputManualLevelControl.binaryOutputActiveText = a_data[pos].Value;
                CAnalogOutputManualLevelControl.analogOutputActiveText = a_data[pos].Value;
                ++pos;
                CBinaryOutputManualLevelControl.binaryOutputInactiveText = a_data[pos].Value;
                CAnalogOutputManualLevelControl.analogOutputInactiveText = a_data[pos].Value;
                ++pos;

                // The outer panel stacks the three group boxes in a fixed order, and that order
                // matches the order of the sections in the item list.
                StackPanel panel = new StackPanel();
                GroupBox groupBoxControlLoops = new GroupBox();
                groupBoxControlLoops.Header = a_data[pos].Value;
                ++pos;
                groupBoxControlLoops.Margin = new Thickness(5);
                StackPanel stackPanelControlLoops = new StackPanel();

                // The count says how many seven-item blocks follow. A count of 0 gives an empty
                // group box, and the next header is read at the following position.
                int nControlLoopCount = a_data[pos].intValue;
                ++pos;
                for (int i = 0; i < nControlLoopCount; i++)
                {
                    // Block layout: name at +0, a device item address at +1 whose value decides
                    // visibility, and data items at +2 to +6. The device is read once per block
                    // while the dialog is being built, including for blocks that end up hidden.
                    int bVisible = communicationAdapter.readItemAsInt(a_data[pos + 1].Value);
                    if (bVisible != 0)
                    {
                        CControlLoopManualLevelControl control = new CControlLoopManualLevelControl();
                        control.m_ctrlControlLoopNameLabel.Content = a_data[pos].Value;
                        pos += 2;
                        // After pos += 2, pos is block +2, so the registered items are block +2,
                        // +4, +5 and +6; block +3 is passed over.
                        communicationAdapter.registerManualLevelControl(control, a_data[pos].Value, a_data[pos + 2].Value, a_data[pos + 3].Value, a_data[pos + 4].Value);
                        // 2 + 5 advances exactly seven items, which matches the hidden branch, so
                        // the next block stays aligned either way.
                        pos += 5;
                        stackPanelControlLoops.Children.Add(control);
                    }
                    else
                    {
                        // A hidden block is skipped as a whole, with all seven items, so the
                        // following entries are still read at the right offsets.
                        pos += 7;
                    }
                }
                groupBoxControlLoops.Content = stackPanelControlLoops;
                panel.Children.Add(groupBoxControlLoops);

                GroupBox groupBoxBinaryOutputs = new GroupBox();
                groupBoxBinaryOutputs.Header = a_data[pos].Value;
                ++pos;
                groupBoxBinaryOutputs.Margin = new Thickness(5);
                StackPanel stackPanelBinaryOutputs = new StackPanel();

                // Same seven-item block layout and visibility read as the control-loop section,
                // applied to binary outputs.
                int nBinaryOutputCount = a_data[pos].intValue;
                ++pos;
                for (int i = 0; i < nBinaryOutputCount; i++)
                {
                    int bVisible = communicationAdapter.readItemAsInt(a_data[pos + 1].Value);
                    if (bVisible != 0)
                    {
                        CBinaryOutputManualLevelControl binaryOutputManualLevelControl = new CBinaryOutputManualLevelControl();
                        binaryOutputManualLevelControl.m_ctrlBinaryOutputNameLabel.Content = a_data[pos].Value;
                        pos += 2;
                        communicationAdapter.registerManualLevelControl(binaryOutputManualLevelControl, a_data[pos].Value, a_data[pos + 2].Value, a_data[pos + 3].Value, a_data[pos + 4].Value);
                        pos += 5;
                        stackPanelBinaryOutputs.Children.Add(binaryOutputManualLevelControl);
                    }
                    else
                    {
                        pos += 7;
                    }
                }
                groupBoxBinaryOutputs.Content = stackPanelBinaryOutputs;
                panel.Children.Add(groupBoxBinaryOutputs);

                GroupBox groupBoxAnalogOutputs = new GroupBox();
                groupBoxAnalogOutputs.Header = a_data[pos].Value;
                ++pos;
                groupBoxAnalogOutputs.Margin = new Thickness(5);
                StackPanel stackPanelAnalogOutputs = new StackPanel();

                // Same block layout again for analog outputs; after this loop pos points past the
                // last block of the list.
                int nAnalogOutputCount = a_data[pos].intValue;
                ++pos;
                for (int i = 0; i < nAnalogOutputCount; i++)
                {
                    int bVisible = communicationAdapter.readItemAsInt(a_data[pos + 1].Value);
                    if (bVisible != 0)
                    {
                        CAnalogOutputManualLevelControl analogOutputManualLevelControl = new CAnalogOutputManualLevelControl();
                        analogOutputManualLevelControl.m_ctrlAnalogOutputNameLabel.Content = a_data[pos].Value;
                        pos += 2;
                        communicationAdapter.registerManualLevelControl(analogOutputManualLevelControl, a_data[pos].Value, a_data[pos + 2].Value, a_data[pos + 3].Value, a_data[pos + 4].Value);
                        pos += 5;
                        stackPanelAnalogOutputs.Children.Add(analogOutputManualLevelControl);
                    }
                    else
                    {
                        pos += 7;
                    }
                }
                groupBoxAnalogOutputs.Content = stackPanelAnalogOutputs;
                panel.Children.Add(groupBoxAnalogOutputs);

                // Cyclic reading starts only after every visible control is registered and before
                // the modal dialog opens. Disposal of the adapter when the using block ends
                // follows the dialog closing.
                communicationAdapter.startCyclicReading();

                dlg.m_ctrlManualLevelMainBorder.Child = panel;
                // The dialog result is ignored, and the handler always reports no edit.
                dlg.ShowDialog();
            }

            return (CSimpleEditActionResult)false;
        }

        /// <summary>
        /// Requires exactly 24 items. 0 is the packed value, 1 to 12 are month names, and 13 to 21
        /// are the captions of the group boxes, radio buttons and labels. 22 and 23 are the error
        /// caption and text. The packed value has seven dot-separated integers: start month, start
        /// day, start quarter count, end month, end day, end quarter count and operation mode.
        /// </summary>
        public static CSimpleEditActionResult EditSpecialUseTimes(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if (a_data == null || a_data.Count != 24)
            {
                return (CSimpleEditActionResult)false;
            }

            // The error texts and month list are static on the dialog class, so they must be set
            // before the dialog is constructed below.
            CEditSpecialUseTimesDialog.errorCaption = a_data[22].Value;
            CEditSpecialUseTimesDialog.errorString = a_data[23].Value;

            // Month lengths are fixed, and February is given 28 days. The keys 1 to 12 match the
            // month field of the packed value.
            CEditSpecialUseTimesDialog.monthDetailsList = new SortedList<int, TMonthDetails>(12)
            {
                {1, new TMonthDetails(a_data[1].Value, 31) },
                {2, new TMonthDetails(a_data[2].Value, 28) },
                {3, new TMonthDetails(a_data[3].Value, 31) },
                {4, new TMonthDetails(a_data[4].Value, 30) },
                {5, new TMonthDetails(a_data[5].Value, 31) },
                {6, new TMonthDetails(a_data[6].Value, 30) },
                {7, new TMonthDetails(a_data[7].Value, 31) },
                {8, new TMonthDetails(a_data[8].Value, 31) },
                {9, new TMonthDetails(a_data[9].Value, 30) },
                {10, new TMonthDetails(a_data[10].Value, 31) },
                {11, new TMonthDetails(a_data[11].Value, 30) },
                {12, new TMonthDetails(a_data[12].Value, 31) }
            };

            // Fewer than seven fields make the index accesses below throw, and a non-numeric field
            // makes int.Parse throw a FormatException; neither is caught.
            string[] strSplittedString = a_data[0].Value.Split('.');

            // For example "3.15.32.4.2.48.1" passes start 3/15 with quarter count 32, end 4/2 with
            // quarter count 48, and mode 1 cast to OperationMode.
            CEditSpecialUseTimesDialog dlg = new CEditSpecialUseTimesDialog(
                int.Parse(strSplittedString[0]),
                int.Parse(strSplittedString[1]),
                int.Parse(strSplittedString[2]),
                int.Parse(strSplittedString[3]),
                int.Parse(strSplittedString[4]),
                int.Parse(strSplittedString[5]),
                (CEditSpecialUseTimesDialog.OperationMode)int.Parse(strSplittedString[6]))
            {
                Icon = Application.Current.MainWindow.Icon,
                Owner = Application.Current.MainWindow,
                Title = a_data[0].name
            };

            dlg.m_ctrlGroupBoxOperationMode.Header = a_data[13].Value;
            dlg.m_ctrlOffRadioButton.Content = a_data[14].Value;
            dlg.m_ctrlNominalRadioButton.Content = a_data[15].Value;
            dlg.m_ctrlReducedRadioButton.Content = a_data[16].Value;
            dlg.m_ctrlInactivRadioButton.Content = a_data[17].Value;
            dlg.m_ctrlStartGroupBox.Header = a_data[18].Value;
            dlg.m_ctrlEndGroupBox.Header = a_data[19].Value;
            dlg.m_ctrlStartDateLabel.Content = a_data[20].Value;
            dlg.m_ctrlStartTimeLabel.Content = a_data[21].Value;
            // The end date and time labels reuse items 20 and 21, so both halves of the dialog
            // carry the same label texts.
            dlg.m_ctrlEndDateLabel.Content = a_data[20].Value;
            dlg.m_ctrlEndTimeLabel.Content = a_data[21].Value;

            bool bResultBool = false;
            if (dlg.ShowDialog() == true)
            {
                // The combo box indices are zero-based, so adding 1 restores the month and day
                // numbers, and the mode is written as its integer value, giving the same
                // seven-field format that was parsed.
                string strResult = (dlg.m_ctrlStartMonthComboBox.SelectedIndex + 1).ToString()
                                + "." + (dlg.m_ctrlStartDayComboBox.SelectedIndex + 1).ToString()
                                + "." + dlg.startQuarterCount.ToString()
                                + "." + (dlg.m_ctrlEndMonthComboBox.SelectedIndex + 1).ToString()
                                + "." + (dlg.m_ctrlEndDayComboBox.SelectedIndex + 1).ToString()
                                + "." + dlg.endQuarterCount.ToString()
                                + "." + ((int)dlg.currentOperationMode).ToString();

                // The change flag is raised only when the rebuilt string differs; the value is
                // written back either way.
                if (a_data[0].Value != strResult)
                {
                    bResultBool = true;
                }
                a_data[0].Value = strResult;

                // When the stored mode field was 100 and the user picks InactiveMode, the handler
                // reports no change even though the new string has already been written to item 0.
                if ((int.Parse(strSplittedString[6]) == 100) && (dlg.currentOperationMode == CEditSpecialUseTimesDialog.OperationMode.InactiveMode))
                {
                    bResultBool = false;
                }
            }

            return (CSimpleEditActionResult)bResultBool;
        }

        /// <summary>
        /// Requires exactly one item whose intValue packs the day above bit 8 and the month in the
        /// low byte. For example 0x0F06 (3846) opens as day 15 of month 6, and choosing day 1 of
        /// month 9 writes (1 &lt;&lt; 8) + 9 = 265.
        /// </summary>
        public static CSimpleEditActionResult EditSummerOperation(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if (a_data == null || a_data.Count != 1)
            {
                return (CSimpleEditActionResult)false;
            }

            int nDayMonth = a_data[0].intValue;
            int nDay = nDayMonth >> 8;
            int nMonth = nDayMonth & 255;
            // The item's name is passed in, together with the unpacked day and month, when the
            // dialog is constructed.
            CSummerOperationDialog dlg = new CSummerOperationDialog(a_data[0].name, nDay, nMonth)
            {
                Icon = Application.Current.MainWindow.Icon,
                Owner = Application.Current.MainWindow
            };


            if (dlg.ShowDialog() == true)
            {
                // Only OK writes the value back.
                a_data[0].intValue = (dlg.selectedDay << 8) + dlg.selectedMonth;
            }


            // True is returned whether the dialog was accepted or cancelled, and whether or not
            // the value changed.
            return (CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Layout: 0 is the currently selected weekday item, 1 to 7 the hex-encoded weekday
        /// programs, and 8 to 14 the weekday names. 15 to 19 are button captions, 20 and 21 the
        /// control texts, 22 and 23 the error texts, 24 the quick selection header and 25 the
        /// title. From 26 there are seven nine-item switch-point blocks, one per weekday, at 26,
        /// 35, 44, 53, 62, 71 and 80, so at least 89 items are read. Only a null list is rejected.
        /// </summary>
        public static CSimpleEditActionResult EditTimePrograms(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if (a_data == null)
            {
                return (CSimpleEditActionResult)false;
            }

            // Static texts on the control and dialog classes must be set before the dialog and its
            // controls are created.
            CTimeProgramControl.markedTimePeriodCountExceededText = a_data[20].Value;
            CTimeProgramControl.noMarkedTimePeriodText = a_data[21].Value;

            CEditTimeProgramDialog.errorCaption = a_data[22].Value;
            CEditTimeProgramDialog.errorString = a_data[23].Value;

            // == on the ITreeItem interface compares references, so item 0 must be the very same
            // object as one of items 1 to 7. If item 0 is item 3, the selected index is 2; with no
            // match it stays -1.
            int nSelectedWeekday = -1;
            for (int i = 1; i < 8; ++i)
            {
                if (a_data[0] == a_data[i])
                {
                    nSelectedWeekday = i - 1;
                    break;
                }
            }

            CEditTimeProgramDialog dlg = new CEditTimeProgramDialog(
                            new List<string>(7)
                        {
                            a_data[1].Value,
                            a_data[2].Value,
                            a_data[3].Value,
                            a_data[4].Value,
                            a_data[5].Value,
                            a_data[6].Value,
                            a_data[7].Value
                        },
                            nSelectedWeekday,
                            a_data[1].defaultValue)
            {
                Icon = Application.Current.MainWindow.Icon,
                Owner = Application.Current.MainWindow,
                Title = a_data[25].Value,
            };

            dlg.m_ctrlTimeProgramControl1.weekDayNameString = a_data[8].Value;
            dlg.m_ctrlTimeProgramControl2.weekDayNameString = a_data[9].Value;
            dlg.m_ctrlTimeProgramControl3.weekDayNameString = a_data[10].Value;
            dlg.m_ctrlTimeProgramControl4.weekDayNameString = a_data[11].Value;
            dlg.m_ctrlTimeProgramControl5.weekDayNameString = a_data[12].Value;
            dlg.m_ctrlTimeProgramControl6.weekDayNameString = a_data[13].Value;
            dlg.m_ctrlTimeProgramControl7.weekDayNameString = a_data[14].Value;

            dlg.m_ctrlDefaultValueButton.Content = a_data[15].Value;
            dlg.m_ctrlMoToFrButton.Content = a_data[16].Value;
            dlg.m_ctrlMoToSuButton.Content = a_data[17].Value;
            dlg.m_ctrlSaToSuButton.Content = a_data[18].Value;
            dlg.m_ctrlResetButton.Content = a_data[19].Value;

            dlg.m_ctrlQuickSelectionGroupBox.Header = a_data[24].Value;

            // Each weekday is compared to its control's hex string; only changed days are written
            // and have their switch points recomputed, and unchanged days keep their stored switch
            // points.
            if (dlg.ShowDialog() == true)
            {
                // 1
                if (a_data[1].Value != dlg.m_ctrlTimeProgramControl1.hexEncodedString)
                {
                    // The weekday item is written before its block is converted. If the caller
                    // supplies this same item at the block start, the switch points are then
                    // derived from the edited program.
                    a_data[1].Value = dlg.m_ctrlTimeProgramControl1.hexEncodedString;
                    // Block layout: block +0 provides the hex program through its Value, block +1
                    // the offset as intValue, block +2 is not passed, and block +3 to +8 receive
                    // the three on/off pairs.
                    CopyWeekdayToOnOffSwitchPoints(
                        a_data[26],
                        a_data[27].intValue,
                        a_data[29],
                        a_data[30],
                        a_data[31],
                        a_data[32],
                        a_data[33],
                        a_data[34]);
                }
                // 2
                if (a_data[2].Value != dlg.m_ctrlTimeProgramControl2.hexEncodedString)
                {
                    a_data[2].Value = dlg.m_ctrlTimeProgramControl2.hexEncodedString;
                    CopyWeekdayToOnOffSwitchPoints(
                        a_data[35],
                        a_data[36].intValue,
                        a_data[38],
                        a_data[39],
                        a_data[40],
                        a_data[41],
                        a_data[42],
                        a_data[43]);
                }
                // 3
                if (a_data[3].Value != dlg.m_ctrlTimeProgramControl3.hexEncodedString)
                {
                    a_data[3].Value = dlg.m_ctrlTimeProgramControl3.hexEncodedString;
                    CopyWeekdayToOnOffSwitchPoints(
                        a_data[44],
                        a_data[45].intValue,
                        a_data[47],
                        a_data[48],
                        a_data[49],
                        a_data[50],
                        a_data[51],
                        a_data[52]);
                }
                // 4
                if (a_data[4].Value != dlg.m_ctrlTimeProgramControl4.hexEncodedString)
                {
                    a_data[4].Value = dlg.m_ctrlTimeProgramControl4.hexEncodedString;
                    CopyWeekdayToOnOffSwitchPoints(
                        a_data[53],
                        a_data[54].intValue,
                        a_data[56],
                        a_data[57],
                        a_data[58],
                        a_data[59],
                        a_data[60],
                        a_data[61]);
                }
                // 5
                if (a_data[5].Value != dlg.m_ctrlTimeProgramControl5.hexEncodedString)
                {
                    a_data[5].Value = dlg.m_ctrlTimeProgramControl5.hexEncodedString;
                    CopyWeekdayToOnOffSwitchPoints(
                        a_data[62],
                        a_data[63].intValue,
                        a_data[65],
                        a_data[66],
                        a_data[67],
                        a_data[68],
                        a_data[69],
                        a_data[70]);
                }
                // 6
                if (a_data[6].Value != dlg.m_ctrlTimeProgramControl6.hexEncodedString)
                {
                    a_data[6].Value = dlg.m_ctrlTimeProgramControl6.hexEncodedString;
                    CopyWeekdayToOnOffSwitchPoints(
                        a_data[71],
                        a_data[72].intValue,
                        a_data[74],
                        a_data[75],
                        a_data[76],
                        a_data[77],
                        a_data[78],
                        a_data[79]);
                }
                // 7
                if (a_data[7].Value != dlg.m_ctrlTimeProgramControl7.hexEncodedString)
                {
                    a_data[7].Value = dlg.m_ctrlTimeProgramControl7.hexEncodedString;
                    CopyWeekdayToOnOffSwitchPoints(
                        a_data[80],
                        a_data[81].intValue,
                        a_data[83],
                        a_data[84],
                        a_data[85],
                        a_data[86],
                        a_data[87],
                        a_data[88]);
                }

            }

            // True is returned even when the dialog was cancelled or no day changed.
            return (CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Fills a template from item 0 with the current local time. Replace is case-sensitive, so
        /// "MM" (month) and "mm" (minute) do not collide. Numbers are not zero-padded: for the
        /// template "TT.MM hh:mm" on day 5 of month 3 at 9:07 the result is "5.3 9:7". A null or
        /// empty template gives an empty string.
        /// </summary>
        public static String LiefereZeit(IList<ITreeItem> a_Daten, IApplicationInfo a_ApplicationInfo)
        {
            string strValue = a_Daten[0].Value;
            if (string.IsNullOrEmpty(strValue))
            {
                return "";
            }
            DateTime now = DateTime.Now;
            strValue = strValue.Replace("JJJJ", now.Year.ToString());
            strValue = strValue.Replace("MM", now.Month.ToString());
            strValue = strValue.Replace("TT", now.Day.ToString());
            strValue = strValue.Replace("hh", now.Hour.ToString());
            strValue = strValue.Replace("mm", now.Minute.ToString());
            strValue = strValue.Replace("ss", now.Second.ToString());
            return strValue;
        }

        /// <summary>
        /// Requires exactly nine items: 0 receives the weekday hex string, 1 holds the offset, 2
        /// the number of pairs, and 3 to 8 up to three on/off pairs. The count must be at most 3
        /// for the reads to stay within the nine checked items.
        /// </summary>
        public static CSimpleActionResult CopyOnOffSwitchPointsToWeekday(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if (a_data == null || a_data.Count != 9)
            {
                return (CSimpleActionResult)false;
            }

            int nCurentItem = 1;
            int nOffset = a_data[nCurentItem].intValue;
            ++nCurentItem;
            int nCount = a_data[nCurentItem].intValue;
            ++nCurentItem;
            // The loop stops at the first item after the last pair, which is 3 + 2 × count; a
            // count of 3 ends at 9.
            int nCounter = nCurentItem + (nCount * 2);
            SortedList<int, int> onOffSwitchPointList = new SortedList<int, int>(nCount);
            // The loop's own increment steps past the off point that the body already consumed, so
            // each pass uses two items.
            for (; nCurentItem < nCounter; ++nCurentItem)
            {
                // Subtracting the offset turns stored values into the positions the time program
                // conversion uses. With offset 10 and a pair 70/90 the entry is 60 to 80.
                int nOnPoint = a_data[nCurentItem].intValue - nOffset;
                ++nCurentItem;
                int nOffPoint = a_data[nCurentItem].intValue - nOffset;
                // A pair whose on and off points are equal has no length and is dropped. For
                // example 130/130 with offset 10 adds nothing.
                if (nOnPoint == nOffPoint)
                {
                    continue;
                }
                // If two pairs share an on point, the first one read is kept and the later one is
                // dropped, because SortedList.Add would otherwise throw on the duplicate key.
                if (onOffSwitchPointList.ContainsKey(nOnPoint))
                {
                    continue;
                }
                onOffSwitchPointList.Add(nOnPoint, nOffPoint);
            }

            // The sorted pairs are expanded to a per-slot list and re-encoded as hex; an empty
            // pair list still produces a string that is written to item 0.
            IList<bool?> boolList = CTimeProgram.convertOnOffSwitchPointsToBoolList(onOffSwitchPointList);
            string strNewWeekday = CTimeProgram.convertBoolListToHexString(boolList);
            a_data[0].Value = strNewWeekday;

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Inverse of CopyOnOffSwitchPointsToWeekday. It decodes the caller's hex program into
        /// on/off pairs and writes them, with the offset added back, into three fixed slot pairs.
        /// </summary>
        private static void CopyWeekdayToOnOffSwitchPoints(
            ITreeItem a_caller,
            int a_nOffset,
            ITreeItem a_onSwitchPoint1,
            ITreeItem a_offSwitchPoint1,
            ITreeItem a_onSwitchPoint2,
            ITreeItem a_offSwitchPoint2,
            ITreeItem a_onSwitchPoint3,
            ITreeItem a_offSwitchPoint3)
        {

            // Decoding runs from hex to a per-slot list to on/off pairs, mirroring the encoding
            // path in the copy action above.
            IList<bool?> boolList = CTimeProgram.convertHexStringToBoolList(a_caller.Value);
            SortedList<int, int> onOffSwitchPointList = CTimeProgram.convertBoolListToOnOffSwitchPoints(boolList);

            int nIndex = 0;
            // All six slots are cleared first, so a program with fewer than three periods leaves
            // the unused slots at 0, not at the offset.
            a_onSwitchPoint1.intValue = 0;
            a_offSwitchPoint1.intValue = 0;
            a_onSwitchPoint2.intValue = 0;
            a_offSwitchPoint2.intValue = 0;
            a_onSwitchPoint3.intValue = 0;
            a_offSwitchPoint3.intValue = 0;
            // SortedList yields pairs in ascending order of on point. The first two go to slots 1
            // and 2, and any further pairs all go to slot 3, so with four or more periods slot 3
            // ends with the last one.
            foreach (KeyValuePair<int, int> pair in onOffSwitchPointList)
            {
                if (nIndex == 0)
                {
                    // With offset 10 and pairs {60:80, 120:150}, slot 1 becomes 70/90, slot 2
                    // becomes 130/160, and slot 3 stays 0/0.
                    a_onSwitchPoint1.intValue = pair.Key + a_nOffset;
                    a_offSwitchPoint1.intValue = pair.Value + a_nOffset;
                }
                else if (nIndex == 1)
                {
                    a_onSwitchPoint2.intValue = pair.Key + a_nOffset;
                    a_offSwitchPoint2.intValue = pair.Value + a_nOffset;
                }
                else
                {
                    a_onSwitchPoint3.intValue = pair.Key + a_nOffset;
                    a_offSwitchPoint3.intValue = pair.Value + a_nOffset;
                }
                ++nIndex;
            }
        }

        /// <summary>
        /// Requires exactly eight items and joins items 1 to 7 with dots into item 0, giving the
        /// seven-field format EditSpecialUseTimes parses. Values are concatenated unchecked, so an
        /// item that itself contains a dot shifts the fields.
        /// </summary>
        public static CSimpleActionResult CopySingleSpecialUseTimeParametersToSpecialUseTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if (a_data == null || a_data.Count != 8)
            {
                return (CSimpleActionResult)false;
            }

            a_data[0].Value =
                a_data[1].Value +
                "." + a_data[2].Value +
                "." + a_data[3].Value +
                "." + a_data[4].Value +
                "." + a_data[5].Value +
                "." + a_data[6].Value +
                "." + a_data[7].Value;

            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Inverse of the join above: item 0 is split on dots into items 1 to 7. Fewer than seven
        /// fields throw on the array index, and any fields after the seventh are ignored.
        /// </summary>
        public static CSimpleActionResult CopySpecialUseTimeToSingleSpecialUseTimeParameters(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if (a_data == null || a_data.Count != 8)
            {
                return (CSimpleActionResult)false;
            }
            string[] strSplittedString = a_data[0].Value.Split('.');

            a_data[1].Value = strSplittedString[0];
            a_data[2].Value = strSplittedString[1];
            a_data[3].Value = strSplittedString[2];
            a_data[4].Value = strSplittedString[3];
            a_data[5].Value = strSplittedString[4];
            a_data[6].Value = strSplittedString[5];
            a_data[7].Value = strSplittedString[6];

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Computes item 0 as ((item1 × item2 / 100) / item3) × item4. For example 50, 30, 15 and
        /// 20 give 50 × 30 / 100 = 15, then 15 / 15 = 1, then 1 × 20 = 20. There is no count check
        /// before reading items 1 to 4.
        /// </summary>
        public static CSimpleActionResult StellzeitBerechnen(IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            double dHUBVARP = a_Data[1].doubleValue;
            double dHUBVS = a_Data[2].doubleValue;
            double dS1 = a_Data[3].doubleValue;
            double dSTZ1 = a_Data[4].doubleValue;

            // An exact-zero divisor sets the result to 0 instead of letting the double division
            // produce infinity or NaN; the action still reports success.
            if (dS1 == 0)
            {
                a_Data[0].doubleValue = 0;
                return (CSimpleActionResult)true;
            }

            double dRegelabweichun = ((dHUBVARP * dHUBVS) / 100.0) / dS1;

            a_Data[0].doubleValue = dRegelabweichun * dSTZ1;
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Layout: 0 a button item and 1 the text box item holding the current facility id. 2 and 3
        /// are boolean strings for the menu and the none entry, and 4 is the number of icon/colour
        /// triples that follow. After those come a category count, a record stride, and facility
        /// records of that stride up to the end of the list. At least six items are required.
        /// </summary>
        public static CSimpleEditActionResult EditAnlage(IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if (a_Data.Count < 6)
            {
                return (CSimpleEditActionResult)false;
            }

            IMessageBoxProvider messageProvider = (IMessageBoxProvider)a_ApplicationInfo.getAdditionalValue("MessageBoxProvider");
            List<Tuple<int, string, Brush>> cIconColorItems = new List<Tuple<int, string, Brush>>();
            List<CDialogAnlagenauswahl.TFacilityData> technicalCategoryItems = new List<CDialogAnlagenauswahl.TFacilityData>();

            ((CBaseLanguageResourceManager)CTrovisE71LanguageManager.ressourceManager).setLanguage(a_ApplicationInfo.language);

            int nPos = 0;
            ITreeItem itemButton = a_Data[nPos]; ++nPos;
            ITreeItem itemTextBox = a_Data[nPos]; ++nPos;

            // Convert.ToBoolean on a string accepts only "True" or "False", ignoring case;
            // anything else throws a FormatException here, outside the try block.
            bool bHasMenu = Convert.ToBoolean(a_Data[nPos].Value); ++nPos;
            bool bWithNoneEntry = Convert.ToBoolean(a_Data[nPos].Value); ++nPos;

            int cIconColorCount = a_Data[nPos].intValue; ++nPos;
            // Each triple is text at +0, an integer at +1 and a brush string at +2; the tuple
            // stores them as integer, text and brush.
            for (int nIndex = nPos; nIndex < (cIconColorCount * 3) + nPos; nIndex = nIndex + 3)
            {
                try
                {
                    // BrushConverter accepts colour names and hex colour strings. An unparsable
                    // one is caught below, where the offending string is shown and the edit is
                    // cancelled before any dialog opens.
                    cIconColorItems.Add(Tuple.Create(a_Data[nIndex + 1].intValue, a_Data[nIndex].Value, new BrushConverter().ConvertFrom(a_Data[nIndex + 2].Value) as Brush));
                }
                catch (System.FormatException fex)
                {
                    messageProvider.Show(a_Data[nIndex + 2].Value, fex);
                    return (CSimpleEditActionResult)false;
                }
            }

            // The loop variable was local, so pos is advanced here by the same three items per
            // triple to reach the category count.
            nPos += (cIconColorCount * 3);

            int nSymbolTechnicalCategoryCount = a_Data[nPos].intValue; ++nPos;
            int cSymbolTechnicalDataCount = a_Data[nPos].intValue; ++nPos;
            StringBuilder stringBuilder = new StringBuilder();
            // Records start right after the stride item and repeat every stride items until the
            // end of the list. The stride must be positive for the loop to advance, and each
            // record needs at least five items: id, text, category, and two more strings.
            for (int nIndex = nPos; nIndex < a_Data.Count; nIndex += cSymbolTechnicalDataCount)
            {
                stringBuilder.Clear();

                technicalCategoryItems.Add(new CDialogAnlagenauswahl.TFacilityData(
                    a_Data[nIndex].intValue,
                    a_Data[nIndex + 1].Value,
                    (CDialogAnlagenauswahl.EFacilityCategories)a_Data[nIndex + 2].intValue,
                    a_Data[nIndex + 3].Value,
                    a_Data[nIndex + 4].Value));
            }
            // The dialog opens on the facility whose id is the text box item's intValue.
            CDialogAnlagenauswahl dialog = new CDialogAnlagenauswahl(itemTextBox.intValue, technicalCategoryItems, a_ApplicationInfo)
            {
                Icon = Application.Current.MainWindow.Icon,
                Owner = Application.Current.MainWindow

            };

            // init receives the menu flag, the none-entry flag and the icon/colour list after
            // construction and before the dialog is shown.
            dialog.init(bHasMenu, bWithNoneEntry, cIconColorItems);

            bool bResult = false;
            if (dialog.ShowDialog() == true)
            {
                // The chosen id is written back as a string into the same item whose intValue
                // supplied the starting id, and only on OK.
                itemTextBox.Value = dialog.currentFacility.id.ToString();
                bResult = true;
            }

            return (CSimpleEditActionResult)bResult;
        }

        /// <summary>
        /// Joins the module directory and image name, then splits the result back into file name
        /// and directory, so a name with subfolders is looked up in that subfolder. Path.Combine
        /// returns the image name alone when it is a rooted path, which ignores the module
        /// directory.
        /// </summary>
        protected static ImageSource getImageSource(string a_strApplicationPath, string a_strImageName)
        {
            string aFull_imageFileName;
            aFull_imageFileName = Path.Combine(a_strApplicationPath, a_strImageName);

            return CIconManager.getImage(Path.GetFileName(aFull_imageFileName), Path.GetDirectoryName(aFull_imageFileName));
        }

    }
}
