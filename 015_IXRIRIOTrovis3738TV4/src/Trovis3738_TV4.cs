using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using System.Globalization;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.StandardTrovisCommonTools3;

namespace IXRIRIO.Trovis3738_TV4 {
    /// <summary>
    /// Provides various conversion methods that are used by the Trovis 3738's DTM entries.
    /// </summary>
    public class CConvert {
        /// <summary>
        /// Converts the "icon-based Value" Ex-parameter of the Diag-DTM to a processed value. If the provided value is unknown, it is returned as the result.
        /// </summary>
        /// <param name="a_data">The required parameters:
        /// [0] "Unit decimal places" (double): The number of decimal places of the target processed value.
        /// [1] "Icon-based Value" (string): The Ex-parameter of the DTM at Modbus-address 18.
        /// [2] "Overall multiplier" (double): The overall multiplier of the DTM.
        /// [3] "Overall decimal places" (integer): The overall decimal places of the DTM.
        /// [4] "Number of possible icons" (integer): The number of Ex-parameters of the DTM at Modbus-address 18.
        /// [5] "Trovis icon value" (double): The icon-based value of the DTM at Modbus-address 18.
        /// [6] "Icon text" (string): The icon text of the DTM at Modbus-address 18.
        /// [7] "Icon index" (integer): The icon index of the DTM at Modbus-address 18.
        /// </param>
        /// <param name="a_info">The currently used application infoClass.</param>
        public static TConvertInResult ConvertValueExIconDiagToProcessed(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_info) {
            int paramIndex = 0;
            double decimalPlacesTarget = a_data[paramIndex++].doubleValue;
            int iconIndex = -1;
            string providedText = a_data[paramIndex++].Value;
            double decimalPlacesMultiplication = a_data[paramIndex++].doubleValue;
            int overallDecimalPlaces = a_data[paramIndex++].intValue;
            int numberOfIcons = a_data[paramIndex++].intValue;

            // This formatted text is the result when no icon value matches the target.
            string providedTextFormatted = CAnsiCFormatter.formatString(providedText, decimalPlacesMultiplication * decimalPlacesTarget);

            // Icon entries come as triples (value, text, decimal places) starting at index 5.
            // a_data must therefore hold at least 5 + 3 * numberOfIcons items.
            for (int i = 1; i <= numberOfIcons; i++) {
                double icon = a_data[paramIndex++].doubleValue;
                string iconText = a_data[paramIndex++].Value;
                int decimalPlacesIcon = a_data[paramIndex++].intValue;

                // The target value is compared against each icon value with exact double equality.
                // The first match decides the result because of the break below. With no match,
                // the formatted text is returned with icon index -1.
                if (decimalPlacesTarget == icon) {
                    switch (decimalPlacesIcon) {
                        // For decimal places 0, icon index 0 or 1 depends on both the overall
                        // decimal places and whether the icon value is 0 or 1.
                        case 0:
                            if (overallDecimalPlaces == 0) {
                                if (icon == 0) {
                                    iconIndex = 0;
                                    providedTextFormatted = iconText;
                                } else {
                                    iconIndex = 1;
                                    providedTextFormatted = iconText;
                                }
                            } else {
                                if (icon == 1) {
                                    iconIndex = 0;
                                    providedTextFormatted = iconText;
                                } else {
                                    iconIndex = 1;
                                    providedTextFormatted = iconText;
                                }
                            }
                            break;
                        // Decimal places 1 and 2 both map to icon index 2.
                        case 1:
                            iconIndex = 2;
                            providedTextFormatted = iconText;
                            break;
                        case 2:
                            iconIndex = 2;
                            providedTextFormatted = iconText;
                            break;
                        case 3:
                            iconIndex = 3;
                            providedTextFormatted = iconText;
                            break;
                        case 4:
                            iconIndex = 6;
                            providedTextFormatted = iconText;
                            break;
                        case 7:
                            iconIndex = 4;
                            providedTextFormatted = iconText;
                            break;
                        case 255:
                            iconIndex = 7;
                            providedTextFormatted = iconText;
                            break;
                        default:
                            iconIndex = 5;
                            providedTextFormatted = iconText;
                            break;
                    }

                    // This runs after the switch and overrides its icon index. When the overall
                    // decimal places and the matching icon are both 2, the icon index is the
                    // icon's own decimal places. Example: decimal places 7 gives index 7 here
                    // instead of the 4 set by the switch.
                    if (overallDecimalPlaces == 2 && icon == 2) {
                        if (decimalPlacesIcon >= 0) {
                            providedTextFormatted = iconText;
                            iconIndex = decimalPlacesIcon;
                        } else {
                            providedTextFormatted = iconText;
                        }
                    }

                    break;
                }
            }

            return new TConvertInResult(providedTextFormatted) {iconIndex = iconIndex};
        }

        /// <summary>
        /// Converts the "icon-based Value" Ex-parameter of the Diag-DTM to its raw value.
        /// </summary>
        /// <param name="a_data">The required parameters:
        /// [0] "Processed value" (string): The processed value of the DTM at Modbus-address 1.
        /// [1] "Icon-based Value" (string): The Ex-parameter of the DTM to convert.
        /// [2] "Overall multiplier" (double): The overall multiplier of the DTM at Modbus-address 7.
        /// [3] "Overall decimal places" (integer): The overall decimal places of the DTM at Modbus-address 7.
        /// [4] "Number of possible icons" (integer): The number of Ex-parameters of the DTM at Modbus-address 18.
        /// [5] "Trovis icon value" (double): The icon-based value of the DTM to convert at Modbus-address 18.
        /// [6] "Icon text" (string): The icon text of the DTM to convert at Modbus-address 18.
        /// </param>
        /// <param name="a_info">The currently used application infoClass.</param>
        public static string ConvertValueExIconDiagToRaw(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_info) {
            int paramIndex = 0;
            string providedValueProcessed = a_data[paramIndex++].Value;
            string providedIconText = a_data[paramIndex++].Value;
            double overallMultiplier = a_data[paramIndex++].doubleValue;
            int overallDecimalPlaces = a_data[paramIndex++].intValue;
            int numberOfIcons = a_data[paramIndex++].intValue;

            // A zero multiplier would make the division below meaningless, so null is returned
            // instead of a raw value.
            if (overallMultiplier == 0){
                return null;
            }

            double providedValue = 0;
            CMathHelper.tryParseDouble(providedValueProcessed, out providedValue);
            providedValue /= overallMultiplier;

            // Unlike the processed conversion, icons come here in pairs (value, text), so a_data
            // must hold 5 + 2 * numberOfIcons items. The loop does not stop at a match, so the
            // last icon whose text equals the processed value wins. That icon value replaces the
            // divided value as it stands, without the multiplier.
            for (int i = 1; i <= numberOfIcons; i++) {
                double icon = a_data[paramIndex++].doubleValue;
                string iconText = a_data[paramIndex++].Value;

                // The comparison is an exact, case-sensitive string match.
                if (providedValueProcessed == iconText) {
                    providedValue = icon;
                }
            }

            // Invariant culture keeps '.' as the decimal separator whatever the user's locale.
            return providedValue.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Provides validation methods used by the Trovis 3738's DTM entries.
    /// </summary>
    public class CEdit {
        /// <summary>
        /// Evaluates the contact code (bit 8) in the status and error fault register for the "Fault bit count" Ex-parameter of the Diag-DTM.
        /// For more information see "01_Communication Parameters_ENG.pdf" of the respective version.
        /// </summary>
        /// <param name="a_params">The number of provided parameters: 4,
        /// [0] "Result parameter" (integer): Always provided, filled with a fault bit count value.
        /// [1], [2], [3] (integer): The contact bits, weighted 1, 2 and 4.</param>
        /// <param name="a_info">The currently used application infoClass.</param>
        /// <param name="a_delayedOperations">The delayed operations list.</param>
        public static CSimpleActionResult evaluateLimitContactCode(System.Collections.Generic.IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations) {
            // The contact bits are summed with weights 1, 2 and 4, so bits of 0 or 1 give a code
            // from 0 to 7. Any other sum leaves the result parameter untouched and returns false.
            // Example: bits 1, 0, 1 give 1 + 0 + 4 = 5.
            switch (a_params[1].intValue + a_params[2].intValue * 2 + a_params[3].intValue * 4) {
                case 0:
                    a_params[0].intValue = 32385;
                    break;
                case 1:
                    a_params[0].intValue = 25500;
                    break;
                case 2:
                    a_params[0].intValue = 21930;
                    break;
                case 3:
                    a_params[0].intValue = 18615;
                    break;
                case 4:
                    a_params[0].intValue = 14790;
                    break;
                case 5:
                    a_params[0].intValue = 9435;
                    break;
                case 6:
                    a_params[0].intValue = 4845;
                    break;
                case 7:
                    a_params[0].intValue = 4080;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public static CSimpleActionResult LogicAND(System.Collections.Generic.IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations) {
            // With two entries, the result overwrites the first operand. With three entries, [0]
            // is the result and [1], [2] are the operands. Any other count throws.
            if(a_list.Count == 2) {
                // The test is on the bitwise AND, not on the operands being nonzero. Example: 6 &
                // 3 = 2 gives 1, but 4 & 3 = 0 gives 0. A negative AND result also gives 0.
                if(0 < (a_list[0].intValue&a_list[1].intValue)) {
                    a_list[0].intValue = 1;
                }
                else {
                    a_list[0].intValue = 0;
                }
            }
            else if(a_list.Count == 3) {
                if(0 < (a_list[1].intValue&a_list[2].intValue)) {
                    a_list[0].intValue = 1;
                }
                else {
                    a_list[0].intValue = 0;
                }
            }
            else {
                throw new Exception("");
            }
            return true;
        }

        /// <summary>
        /// Checks the first given parameter against the second parameter and returns a delayed result if a certain character has been found by a show message box call.
        /// </summary>
        /// <param name="a_params">the given list of ITreeItems that builds the parameters of this method: 
        /// [0] property "PropertyResult"
        /// [1] the forbidden character
        /// [2] the message to display
        /// [3] the title of the message</param>
        /// <param name="a_applicationInfo">the application info class, necessary for the MessageBox</param>
        public static CDelayedActionResult checkForbiddenCharacter(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            //get the values
            string inputValue = a_params[0].Value;
            string search = a_params[1].Value;
            string message = a_params[2].Value;
            string title = a_params[3].Value;


            // The search uses string Contains, so it matches a substring, not only a single
            // character.
            if(inputValue.Contains(search)) {
                CDelayedActionResult result = CMessageBox.showDelayedMessageBox(
                    message,
                    title,
                    a_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Error,
                    ProviderMessageBoxDefaultButton.Button1,
                    a_delayedOperations,
                    0);

                // Any result other than ok, whatever the message box returned, is turned into
                // abort.
                if(result.result == TResult.OK) {
                    //insert ok
                    return result;
                }
                //insert "abort" as default case
                return CDelayedActionResult.abort();
            } else {
                //the property has no forbidden character
                return CDelayedActionResult.ok(0);
            }
        }
    }

    /// <summary>
    /// Provides property range evaluation methods used by the Trovis 3738's DTM entries.
    /// </summary>
    public class CRange {
        /// <summary>
        /// Evaluates the range of the tolerance band given the dimensions of the valve, the tolerance and a flow coefficient. All parameters are factory parameters of the valve and cannot be changed by the user.
        /// </summary>
        /// <param name="a_data">The required parameters:
        /// [0] "Plug travel" (double): The plug travel of the valve: 14, 16, 25 etc.
        /// [1] "Upper valve seat diameter" (double): The upper valve seat diameter: 2.63, 6.04, 38.9 etc.
        /// [2] "Lower valve seat diameter" (double): The lower valve seat diameter: 2.03, 5.45, 38.9 etc.
        /// [2x] "Flow coefficient": (double): The flow coefficient: 1.02, 3.26, 39.1 etc.
        /// [2x+1] "Percentual tolerance" (double): The tolerance as a percentage. 10x: 20%, avoids decimal error.
        /// [2x+2] "Absolute tolerance" (double): The tolerance as an absolute difference. 10x: 2mm, avoids decimal error.
        /// </param>
        /// <param name="a_info">The currently used application infoClass.</param>
        public static string evaluateToleranceBand(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_info) {
            double centerSeatHalftravelDistance = a_data[0].doubleValue;
            double upperSeatDiameter = a_data[1].doubleValue * 10;
            double lowerSeatDiameter = a_data[2].doubleValue * 10;
            double lowerFlowCoef = a_data[3].doubleValue;
            double lowerFlowCoef10 = a_data[4].doubleValue * 10;

            // Both candidates are twice the absolute distance from the half travel. Example:
            // travel 14, seat diameters 2.63 and 2.03 scaled to 26.3 and 20.3, and [4] = 2 scaled
            // to 20 give upperResult = |20.3 + 10 - 14| * 2 = 32.6 and lowerResult = |26.3 - 10 -
            // 14| * 2 = 4.6.
            double upperResult = Math.Abs(((lowerSeatDiameter + lowerFlowCoef10 / 2) - centerSeatHalftravelDistance) * 2);
            double lowerResult = Math.Abs((upperSeatDiameter - lowerFlowCoef10 / 2) - centerSeatHalftravelDistance) * 2;

            // The smaller candidate becomes the upper bound, raised to at least the lower bound.
            // The lower bound is always the scaled [4] value. With the example above, 4.6 is
            // raised to 20, giving "20..20".
            if(upperResult > lowerResult) {
                if(lowerResult < lowerFlowCoef10) {
                    lowerResult = lowerFlowCoef10;
                }
                // Invariant culture keeps '.' as the decimal separator whatever the user's locale.
                return lowerFlowCoef10.ToString(CultureInfo.InvariantCulture) + ".." + lowerResult.ToString(CultureInfo.InvariantCulture);
            } else {
                if(upperResult < lowerFlowCoef10) {
                    upperResult = lowerFlowCoef10;
                }
                return lowerFlowCoef10.ToString(CultureInfo.InvariantCulture) + ".." + upperResult.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Evaluates the range of the step height (limit phase delta) given the dimensions of the valve and a flow coefficient. All parameters are factory parameters of the valve and cannot be changed by the user.
        /// </summary>
        /// <param name="a_data">The required parameters:
        /// [0] "Plug travel" (double): The plug travel of the valve: 14, 16, 25 etc.
        /// [1] "Upper valve seat diameter" (double): The upper valve seat diameter: 2.63, 6.04, 38.9 etc.
        /// [2] "Lower valve seat diameter" (double): The lower valve seat diameter: 2.03, 5.45, 38.9 etc.
        /// [2x] "Flow coefficient": (double): The flow coefficient: 1.02, 3.26, 39.1 etc.
        /// </param>
        /// <param name="a_info">The currently used application infoClass.</param>
        public static string evaluateStepHeight(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_info) {

            double centerSeatHalftravelDistance = a_data[0].doubleValue;
            // Seat diameters are scaled by 10 to match the scaled [4] value. The plug travel is
            // not scaled.
            double upperSeatDiameter = a_data[1].doubleValue * 10;
            double lowerSeatDiameter = a_data[2].doubleValue * 10;
            double lowerFlowCoef = a_data[3].doubleValue;
            double lowerFlowCoef10 = a_data[4].doubleValue * 10;

            // The half difference between [3] and the scaled [4] moves each seat diameter in
            // opposite directions. Example: 26.3 and 20.3 with [3] = 1.02 and [4] = 2 (scaled 20)
            // give Round(26.3 - 9.49) = 17 and Round(20.3 + 9.49) = 30, so the range is "17..30".
            double lowerResult = Math.Round(upperSeatDiameter + (lowerFlowCoef - lowerFlowCoef10) / 2);
            // Math.Round with no mode rounds .5 to the nearest even number, so 16.5 gives 16.
            double upperResult = Math.Round(lowerSeatDiameter + (lowerFlowCoef10 - lowerFlowCoef) / 2);

            return lowerResult + ".." + upperResult;
        }
    }
}
