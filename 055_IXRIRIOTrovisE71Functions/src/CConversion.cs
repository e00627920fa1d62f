/*
 * Post-conversion steps for parameter trees moving between version codes. Each public method
 * receives a positional list of tree items whose first two entries are the source and target
 * version codes. It then adjusts later entries for the version pairs it recognizes, and queues
 * localized warning message boxes where a setting cannot be carried over. Each method first bails
 * out when delayed operations are already queued, then sets the resource manager's language from
 * the application info before any string is read. One CDelayedActionResult is created per call,
 * handed to each queued message box and returned. What the entries past index 1 mean differs per
 * method.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisE71Functions;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.StandardTrovisCommonTools3;

namespace IXRIRIO.TrovisE71Functions {
    public class CConversion {

        /// <summary>
        /// Handles five version pairs. 110→200 matches two separate blocks (the warning and the
        /// Value copy), and every other pair matches at most one. The list must hold at least as
        /// many items as the highest index the matching branch touches.
        /// </summary>
        public static CDelayedActionResult Conversion5724_8(IList<ITreeItem> a_List, IApplicationInfo a_Info, IList<IDelayedOperation> a_delayedOperations) {
            // With operations already pending, the list is left untouched and the pending count is
            // returned. Conversion only runs when the queue is empty.
            if (a_delayedOperations.Count > 0) {
                return CDelayedActionResult.ok(a_delayedOperations.Count);
            }

            CTrovisE71LanguageManager.ressourceManager.setLanguage(a_Info.language);

            int fromVersion = a_List[0].intValue;
            int toVersion = a_List[1].intValue;

            // The "OperatingMode" additional value is cast to IOperatingMode. Its action flags are
            // consulted only by the 210→200 branch.
            IOperatingMode operatingMode = (IOperatingMode)a_Info.getAdditionalValue("OperatingMode");
            TTV4Action requestedAction = operatingMode.getAction();

            CDelayedActionResult actionResult = CDelayedActionResult.ok(0);

            if (fromVersion == 110 && toVersion == 200) {
                CMessageBox.addDelayedMessageBox(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                    CTrovisE71LanguageManager.ressourceManager.getString("strConversionKommunikation"), CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                    ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, actionResult);
            }

            if (fromVersion == 200 && toVersion == 210) {
                // Entry 6 becomes 2 only when entries 2 and 3 are both 1 and the pair in entries
                // 4/5 differs from 9600/0; that pair is then saved into entries 7/8. Example: 1,
                // 1, 19200, 0 gives entry 6 = 2, entry 7 = 19200 and entry 8 = 0. With 1, 1, 9600,
                // 0, entry 6 becomes 1 and entries 7/8 keep their old values.
                if ((a_List[2].intValue == 1) && (a_List[3].intValue == 1) && ((a_List[4].intValue != 9600) || (a_List[5].intValue != 0))) {
                    a_List[6].intValue = 2;
                    a_List[7].intValue = a_List[4].intValue;
                    a_List[8].intValue = a_List[5].intValue;
                }
                else {
                    a_List[6].intValue = 1;
                }
            }

            // Runs only when the requested action carries neither the Read nor the Convert flag; a
            // Read or Convert request leaves every entry as it is.
            if ((fromVersion == 210) && (toVersion == 200) && ((int)requestedAction & (int)TTV4Action.Read) != (int)TTV4Action.Read && ((int)requestedAction & (int)TTV4Action.Convert) != (int)TTV4Action.Convert) {
                // The warning appears when entry 6 is 0 or 1, meaning no pair was saved by the
                // 200→210 step. Entries 2–5 are overwritten either way, so entries 4/5 take
                // whatever entries 7/8 currently hold.
                if (a_List[6].intValue == 1 || a_List[6].intValue == 0) {
                    CMessageBox.addDelayedMessageBox(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                    CTrovisE71LanguageManager.ressourceManager.getString("strConversionKommunikation"), CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                    ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, actionResult);
                }

                a_List[2].intValue = 1;
                a_List[3].intValue = 1;
                a_List[4].intValue = a_List[7].intValue;
                a_List[5].intValue = a_List[8].intValue;
            }

            // An entry 9 value of 9 or more is reset to 0 with a warning; values below 9 pass
            // through unchanged.
            if ((fromVersion == 211) && (toVersion == 210) && (a_List[9].intValue >= 9)) {
                a_List[9].intValue = 0;
                CMessageBox.addDelayedMessageBox(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                                   CTrovisE71LanguageManager.ressourceManager.getString("strConversionA1.5"), CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                                   ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, actionResult);
            }

            if (fromVersion == 110 && toVersion == 200) {
                // Copies through Value rather than intValue. The 200→110 block below performs the
                // reverse copy.
                a_List[11].Value = a_List[10].Value;
            }

            if (fromVersion == 200 && toVersion == 110) {
                a_List[10].Value = a_List[11].Value;
            }

            return actionResult;
        }

        /// <summary>
        /// Handles six version pairs, each in its own block. 100↔200 moves entries 2/3 and 4/5,
        /// 200↔210 encodes and decodes entries 4–6 as one code in entry 7, and 210↔220 converts
        /// between entries 8 and 9 by a factor of ten.
        /// </summary>
        public static CDelayedActionResult Conversion5724_3_5757_3(IList<ITreeItem> a_List, IApplicationInfo a_Info, IList<IDelayedOperation> a_delayedOperations) {
            if (a_delayedOperations.Count > 0) {
                return CDelayedActionResult.ok(a_delayedOperations.Count);
            } // if

            CTrovisE71LanguageManager.ressourceManager.setLanguage(a_Info.language);

            int fromVersion = a_List[0].intValue;
            int toVersion = a_List[1].intValue;

            CDelayedActionResult actionResult = CDelayedActionResult.ok(0);

            if ((fromVersion == 100) && (toVersion == 200)) {   // from 2.5.xx -> 3.0.xx (MESSG -> STA3)
                a_List[6].intValue = 1;
                a_List[4].intValue = a_List[2].intValue;
                a_List[5].intValue = a_List[3].intValue;
            }

            if ((fromVersion == 200) && (toVersion == 210)) {
                int Val = 0;
                // Entry 6 not equal to 1 gives code 0. Otherwise a nonzero entry 4 gives 96, and
                // with entry 4 at zero the code is 64 when entry 5 is 0 and 80 when it is not.
                // Example: entry 6 = 1, entry 4 = 0, entry 5 = 3 gives 80.
                if (a_List[6].intValue == 1) {
                    if (a_List[4].intValue == 0) {
                        if (a_List[5].intValue == 0) {
                            Val = 64;
                        }
                        else {
                            Val = 80;
                        }
                    }
                    else {
                        Val = 96;
                    }
                }
                a_List[7].intValue = Val;
            } // if

            if ((fromVersion == 210) && (toVersion == 200)) {
                // Decodes the code in entry 7. Code 96 leaves entry 5 untouched, and 16 clears
                // entry 6 with a warning. Any code outside 0, 16, 64, 80 and 96 (such as 48)
                // matches no case and leaves entries 4–6 as they were.
                switch (a_List[7].intValue) {
                    case 0: { a_List[6].intValue = 0; break; } // nothing
                    case 64: { a_List[4].intValue = 0; a_List[5].intValue = 0; a_List[6].intValue = 1; break; } // STA3-Block
                    case 80: { a_List[4].intValue = 0; a_List[5].intValue = 1; a_List[6].intValue = 1; break; } // STA3-Führung
                    case 96: { a_List[4].intValue = 1; a_List[6].intValue = 1; break; } // STA3-Führung
                    case 16: {                         // Messwert normal ==> nix 
                            a_List[6].intValue = 0;
                            CMessageBox.addDelayedMessageBox(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                                CTrovisE71LanguageManager.ressourceManager.getString("strConversionSchaltausgang"), CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                                ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, actionResult);
                            break; 
                        } 
                }
            } // if

            if ((fromVersion == 200) && (toVersion == 100)) {                  // from 3.0.xx -> 2.5.xx ( STA3 -> MESSG)
                a_List[2].intValue = a_List[4].intValue;
                a_List[3].intValue = a_List[5].intValue;
                // If either entry 10 or 11 is negative, both are replaced by entries 12 and 13 and
                // a warning is queued; otherwise both are kept.
                if (a_List[10].intValue < 0 || a_List[11].intValue < 0) {
                    a_List[10].intValue = a_List[12].intValue;
                    a_List[11].intValue = a_List[13].intValue;
                    CMessageBox.addDelayedMessageBox(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                                   CTrovisE71LanguageManager.ressourceManager.getString("strConversionMessbereich"), CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                                   ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, actionResult);

                } // if
            } // if

            if ((fromVersion == 210) && (toVersion == 220)) {                       // from (2.5.xx, 2.6) -> 3.0.xx (Verweildauer)
                // Entry 8 is scaled by ten into entry 9 and capped at 255 with a warning. Example:
                // 12 becomes 120, while 30 becomes 300 and is capped to 255.
                int Time = a_List[8].intValue;
                Time = Time * 10;
                if (Time > 255) {
                    CMessageBox.addDelayedMessageBox(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                                   CTrovisE71LanguageManager.ressourceManager.getString("strConversionDauerWarmhaltung"), CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                                   ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, actionResult);
                    Time = 255;
                }
                a_List[9].intValue = Time;
            } // if

            if ((fromVersion == 220) && (toVersion == 210)) {                       // from 3.0.xx -> (2.5.xx, 2.6) (Verweildauer)
                int Time = a_List[9].intValue;
                // For non-negative Time, TimeK is Time divided by ten rounded up. The warning
                // fires when Time is not a multiple of ten. Example: 125 gives TimeK 13 against
                // 125 / 10 = 12, so the warning is queued; 120 gives 12 on both sides and no
                // warning.
                int TimeK = (Time + 9) / 10;
                if (Time / 10 != TimeK) {
                    CMessageBox.addDelayedMessageBox(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                                   CTrovisE71LanguageManager.ressourceManager.getString("strConversionDauerWarmhaltung"), CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                                   ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, actionResult);
                }
                a_List[8].intValue = TimeK;

                int Val = a_List[7].intValue;

                // Code 48 is cleared to 0 with a warning; it is also a code that the 210→200
                // decode above has no case for.
                if (Val == 48) {
                    a_List[7].intValue = 0;
                    CMessageBox.addDelayedMessageBox(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                                   CTrovisE71LanguageManager.ressourceManager.getString("strConversionSchaltausgang"), CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                                   ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, actionResult);
                } // if

            } // if

            return actionResult;
        }

        /////
        /// PostProcessing für 3375.3 / 3374.193
        ///

        public static CDelayedActionResult Conversion3374_3375(IList<ITreeItem> a_List, IApplicationInfo a_Info, IList<IDelayedOperation> a_delayedOperations) {
            // The same early exit as the other methods: pending operations short-circuit with
            // their count.
            if (a_delayedOperations.Count > 0) {
                return CDelayedActionResult.ok(a_delayedOperations.Count);
            }

            CTrovisE71LanguageManager.ressourceManager.setLanguage(a_Info.language);

            CDelayedActionResult actionResult = CDelayedActionResult.ok(0);

            int fromVersion = a_List[0].intValue;
            int toVersion = a_List[1].intValue;

            // Only a 313→310 conversion with entry 3 at 4 and entry 2 at 3 sets entry 2 to 1 and
            // queues a warning. Every other combination returns the result unchanged.
            if ((fromVersion == 313) && (toVersion == 310) && (a_List[3].intValue == 4) && (a_List[2].intValue == 3)) {
                a_List[2].intValue = 1;
                CMessageBox.addDelayedMessageBox(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                    CTrovisE71LanguageManager.ressourceManager.getString("strConversionC01Quelle"), CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                    ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, actionResult);
            }

            return actionResult;
        }
    }
} // namespace IXRIRIO.TrovisE71Functions
