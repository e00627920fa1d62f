/*
 * Static methods that each work out which values a setting may take, from the current values of
 * related settings. Each one gets those values as a list of tree items read by fixed position,
 * builds a string with ';' between entries and '..' between the two ends of a run, and returns it.
 * What each position means differs from method to method, and the caller must supply at least as
 * many items as the highest index a method reads. Several methods call CMain helpers for the
 * assigned controller, the number of control loops or ratio control. One also reads the database
 * version and another the user level. No state is shared, and every call builds a new string.
 */
namespace IXRIRIO.Trovis6495_TV4 {
	using System.Collections.Generic;
    using IXRIRIO.CoreDatabaseLogic;
	using IXRIRIO.CoreObjects;

    /// <remarks> Methods for determining the range of variables. </remarks>
    public class CRange {
        public static string RangeInputUnit(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            // Casting to the enum does not check the value, so numbers outside the declared
            // members reach the default branch below.
            TSignalType signalType = (TSignalType) a_data[0].intValue;
            string range = "";
            switch (signalType) {
                case TSignalType.SIGNAL_TYPE_4_20_mA:
                case TSignalType.SIGNAL_TYPE_0_20_mA:
                case TSignalType.SIGNAL_TYPE_0_10_V:
                case TSignalType.SIGNAL_TYPE_2_10_V:
                case TSignalType.SIGNAL_TYPE_VIA_INTERFACE:
                case TSignalType.SIGNAL_TYPE_POTENTIOMETER_100:
                case TSignalType.SIGNAL_TYPE_POTENTIOMETER_200:
                case TSignalType.SIGNAL_TYPE_POTENTIOMETER_500:
                case TSignalType.SIGNAL_TYPE_POTENTIOMETER_1000:
                    // Current, voltage, interface and potentiometer inputs get an empty string
                    // instead of a numeric span.
                    range = "";
                    break;
                case TSignalType.SIGNAL_TYPE_PT100:
                case TSignalType.SIGNAL_TYPE_PT1000:
                    range = "1..2";
                    break;
                case TSignalType.SIGNAL_TYPE_NONE:
                default:
                    // Covers SIGNAL_TYPE_NONE and any unknown number, so the result is "0..0".
                    range = "0..0";
                    break;
            }
            return range;
        }

        public static string RangeInputManual(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            // The range always starts with 0 and ends with 6; only entries 1 to 5 depend on the
            // data.
            string range = "0";
            // Items 1 to 5 are output assignments, and item 0 is a controller value used as a bit
            // mask. Entry i is added when every bit of item 0 is also set in the controller
            // assigned to output i. For example, item 0 = 1 and an assigned controller of 3 give 3
            // & 1 = 1, so i is added. If item 0 is 0, the test is 0 == 0 and all five entries are
            // added.
            for (int i = 1; i <= 5; i++) {
                //controller assignment is "controlled by controller"
                if ((a_data[0].intValue & CMain.getAOAssignedController((CMain.TOutputAssignement)a_data[i].intValue))
                     == a_data[0].intValue) {
                    range += ";" + i.ToString();
                }
            }
            range += ";6";
            return range;
        }

        public static string RangeRestartCondition(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            string range = "0";
            for (int i = 0; i < 15; i++) {
                // The 15 entries cycle over the same five outputs three times. For example, i = 7
                // gives output item 1 + 7 % 5 = 3 and adds entry 8, so a passing output 3 adds 3,
                // 8 and 13 together.
                int outputAssignment = 1 + i % 5;
                //controller assignment is "controlled by controller"
                if ((a_data[0].intValue & CMain.getAOAssignedController((CMain.TOutputAssignement)a_data[outputAssignment].intValue))
                     == a_data[0].intValue) {
                    range += ";" + (i + 1).ToString();
                }
            }
            return range;
        }

        /// <remarks> Shared between several variables. </remarks>
        public static string RangeAssignmentDO56(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            // Entries 0 to 4, 8 and 9 are always allowed, and every other entry depends on the
            // items. Items 0 to 13 are always read. Item 14 is read only when the database version
            // is at least 120 and every earlier test in that condition was false.
            string range = "0..4";
            if (a_data[1].intValue > 0
                || a_data[2].intValue > 0
                || a_data[3].intValue > 0
                || a_data[4].intValue > 0) {
                range += ";5";
            }
            // Entry 6 accepts the same items as entry 5, plus items 12 and 13. From database
            // version 120 on, it also accepts item 14.
            if (a_data[1].intValue > 0
                || a_data[2].intValue > 0
                || a_data[3].intValue > 0
                || a_data[4].intValue > 0
                || a_data[12].intValue > 0
                || a_data[13].intValue > 0
                || (   a_info.getDatabase().versionTable.currentVersionNr >= 120
                    && a_data[14].intValue > 0)) {
                range += ";6";
            }
            if (a_data[0].intValue == 3) {
                range += ";7";
            }
            range += ";8";
            range += ";9";
            // Only SIGNAL_MONITORING_ON (1) adds entry 10. SIGNAL_MONITORING_DEFAULT (2) does not.
            if (a_data[5].intValue == (int)TSignalMonitoring.SIGNAL_MONITORING_ON) {
                range += ";10";
            }
            if (a_data[6].intValue > 0) {
                range += ";11";
			}
            // Entries 12 and 13 are added only for operating controls that CMain reports as having
            // more than one control loop. Entries 14 and 15 also need their items to be set.
            if (CMain.getCountControlLoops((CMain.TOperatingControl) a_data[0].intValue) > 1) {
                range += ";12";
                range += ";13";
                if (a_data[7].intValue > 0) {
                    range += ";14";
                }
                if (a_data[8].intValue > 0) {
                    range += ";15";
                }
            }
            // Items 9 and 10 add entries 16 and 17 for the codes 1, 2, 5 and 6. Item 11 adds entry
            // 18 only for codes 3 and 4.
            switch (a_data[9].intValue) {
                case 1:
                case 2:
                case 5:
                case 6:
                    range += ";16";
                    break;
            }
            switch (a_data[10].intValue) {
                case 1:
                case 2:
                case 5:
                case 6:
                    range += ";17";
                    break;
            }
            switch (a_data[11].intValue) {
                case 3:
                case 4:
                    range += ";18";
                    break;
            }
            return range;
        }

        public static string RangeControllerDisplayLine1(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            // Ratio control allows one more line choice: "0..4" instead of "0..3".
            string range = "0..";
            if (CMain.isControlRatio((CMain.TOperatingControl) a_data[0].intValue)) {
                range += "4";
            } else {
                range += "3";
            }
            return range;
        }

        public static string RangeControllerDisplayLine3(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            string range = "0..";
            if (CMain.isControlRatio((CMain.TOperatingControl) a_data[0].intValue)) {
                range += "3";
            } else {
                range += "2";
            }
            return range;
        }

        public static string RangeControllerDisplay(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            // Item 0 is a controller number and item 1 an operating control. Items 7 to 11 are
            // output assignments, and items 2 to 6 and 12 to 20 are feature values. At least 21
            // items are needed.
            string range = "0";
            int iAssignement = int.MinValue;
            // && binds tighter than ||, so this reads: item 0 is 1, or item 0 is 2 with item 1
            // neither 3 nor 4. For example, item 0 = 1 with item 1 = 3 adds entry 1, while item 0
            // = 2 with item 1 = 3 does not.
            if ((1 == a_data[0].intValue)
                || (2 == a_data[0].intValue)
                   && ((3 != a_data[1].intValue)
                        && (4 != a_data[1].intValue))) {
                range += ";1";
            }
            // Each of items 7 to 11 adds entries 2 to 6 when that output is assigned at all and
            // its controller is 0, 3 or equal to item 0. For example, item 0 = 1 with item 7
            // mapped to controller 1 adds entry 2, but controller 2 does not.
            iAssignement = CMain.getAOAssignedController((CMain.TOutputAssignement) a_data[7].intValue);
            if ((0 != a_data[7].intValue)
                && ((0 == iAssignement) || (a_data[0].intValue == iAssignement) || (3 == iAssignement))) {
                range += ";2";
            }
            iAssignement = CMain.getAOAssignedController((CMain.TOutputAssignement) a_data[8].intValue);
            if ((0 != a_data[8].intValue)
                && ((0 == iAssignement) || (a_data[0].intValue == iAssignement) || (3 == iAssignement))) {
                range += ";3";
            }
            iAssignement = CMain.getAOAssignedController((CMain.TOutputAssignement) a_data[9].intValue);
            if ((0 != a_data[9].intValue)
                && ((0 == iAssignement) || (a_data[0].intValue == iAssignement) || (3 == iAssignement))) {
                range += ";4";
            }
            iAssignement = CMain.getAOAssignedController((CMain.TOutputAssignement) a_data[10].intValue);
            if ((0 != a_data[10].intValue)
                && ((0 == iAssignement) || (a_data[0].intValue == iAssignement) || (3 == iAssignement))) {
                range += ";5";
            }
            iAssignement = CMain.getAOAssignedController((CMain.TOutputAssignement) a_data[11].intValue);
            if ((0 != a_data[11].intValue)
                && ((0 == iAssignement) || (a_data[0].intValue == iAssignement) || (3 == iAssignement))) {
                range += ";6";
            }
            if (1 == a_data[0].intValue) {
                range += ";7";
            }
            if (2 == a_data[0].intValue) {
                range += ";8";
            }
            // Operating control 3 in item 1 adds entries 10 and 31.
            if (3 == a_data[1].intValue) {
                range += ";10";
            }
            // Items 2 to 6 each unlock a pair of entries when positive. Entry 14 also needs ratio
            // control.
            if (a_data[2].intValue > 0) {
                range += ";11;12";
            }
            range += ";13";
            if ((a_data[2].intValue > 0)
                && CMain.isControlRatio((CMain.TOperatingControl) a_data[1].intValue)) {
                range += ";14";
            }
            if (a_data[3].intValue > 0) {
                range += ";15;16";
            }
            if (a_data[4].intValue > 0) {
                range += ";17;18";
            }
            if (a_data[5].intValue > 0) {
                range += ";19;20";
            }
            if (a_data[6].intValue > 0) {
                range += ";22;23";
            }
            // Entry 24 is added when either item 18 or item 19 is positive. Entry 25 needs item 19
            // alone.
            if (a_data[18].intValue > 0
                || a_data[19].intValue > 0) {
                range += ";24";
            }
            if (a_data[19].intValue > 0) {
                range += ";25";
            }
            // Item 20 acts as a count: a value n adds entries 26 up to 25 + n, capped at 29. For
            // example, 3 gives 26, 27 and 28.
            if (a_data[20].intValue > 0) {
                range += ";26";
            }
            if (a_data[20].intValue > 1) {
                range += ";27";
            }
            if (a_data[20].intValue > 2) {
                range += ";28";
            }
            if (a_data[20].intValue > 3) {
                range += ";29";
            }
            range += ";30";
            if (3 == a_data[1].intValue) {
                range += ";31";
            }
            // Entry 32 needs item 20 to be exactly 2, not merely at least 2.
            if (2 == a_data[20].intValue) {
                range += ";32";
            }
            range += ";33"; //actual value at setpoint
            range += ";34"; //control deviation
            if (CMain.isControlRatio((CMain.TOperatingControl) a_data[1].intValue)) {
                range += ";35"; //ratio
            }
            range += ";36"; //output variable
            // Items 12 to 15 are the only ones read for entry 37.
            if ((a_data[12].intValue > 0)
                || (a_data[13].intValue > 0)
                || (a_data[14].intValue > 0)
                || (a_data[15].intValue > 0)) {
                range += ";37"; //output variable 2
            }

            range += ";38"; // reversing switch in neutral zone
            range += ";39"; //continue P-component if decoupling
            range += ";40;41"; //loop on/off
            return range;
        }

        public static string RangeControllerDisplayRepresentation(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            // The result depends only on item 0. Codes 1, 5 and 6 allow 1 to 5, codes 37 to 39
            // allow only 6, and every other code allows 1 to 4.
            string range = "";
            switch (a_data[0].intValue) {
                case 1:
                case 5:
                case 6:
                    range = "1..5";
                    break;
                case 37:
                case 38:
                case 39:
                    range = "6";
                    break;
                default:
                    range = "1..4";
                    break;
            }
            return range;
        }

        public static string RangeSetPointExternal(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            string range = "0";
            CMain.TOperatingControl controlType = (CMain.TOperatingControl)a_data[1].intValue;
            // A cascade control with item 0 = 1 always allows 0 to 2. Otherwise, item 2 = 0 drops
            // entry 1, giving "0;2", and any other value of item 2 gives "0..2". Item 2 is read
            // only when the first test fails.
            if ((controlType == CMain.TOperatingControl.REGELUNGSART_KASKADENREGELUNG)
                && (a_data[0].intValue == 1)) {
                range += "..2";
            } else if (a_data[2].intValue == 0) {
                range += ";2";
            } else {
                range += "..2";
            }
            return range;
        }

        public static string RangeLinkPV(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            // The counter reads items 0 to 5 in order, so the order of these lines fixes the item
            // layout.
            int counter = 0;
            int controllerCount = a_data[counter++].intValue;
            int sourceFirst     = a_data[counter++].intValue;
            int sourceSecond    = a_data[counter++].intValue;
            int sourceThird     = a_data[counter++].intValue;
            int assignFirst     = a_data[counter++].intValue;
            int assignSecond    = a_data[counter++].intValue;

            // A source counts as set only for values 1 to 4. Zero, negative values and values
            // above 4 are all treated as unset.
            bool first = (sourceFirst  >= 1)
                      && (sourceFirst  <= 4);
            bool second = (sourceSecond >= 1)
                      && (sourceSecond <= 4);
            bool third = (sourceThird  >= 1)
                      && (sourceThird  <= 4);
            string range = "0";
            // Outside one to four controllers the result stays "0". For example, a count of 2 with
            // sources 1, 3, 0 and assignments 0, 0 gives "0;8..11;12..15;16..18".
            if( (controllerCount >= 1) && (controllerCount <= 4)) {
                if(   (assignFirst == 1)
                    || (assignSecond == 1)) { 
                    range += ";1..7";
                }
                if(first) { 
                    range += ";8..11";
                }
                if(second) { 
                    range += ";12..15";
                }
                // Entries 16 to 18 need the first two sources, and entries 19 to 21 need all
                // three.
                if(first && second) { 
                    range += ";16..18";
                }
                if(first && second && third) { 
                    range += ";19..21";
                }
            }
            return range;
        }
        
        public static string RangeOutputAssignment(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            // Item 0 is the control type and items 1 to 7 are the first loop's flags. Items 8 to
            // 14 are read only for two-loop types, so the list needs 8 items or 15. These reads
            // must stay in this order because the counter assigns the positions.
            int counter = 0;
            CMain.TOperatingControl controlType = (CMain.TOperatingControl) a_data[counter++].intValue;
            string range = "0"; //autoreset
            range += ";1"; //tracking
            if(CMain.getCountControlLoops(controlType) == 2) { 
                range += ";2"; //split-range operation
            }
            range += ";4"; //on/off 2-position/3-position
            int on_off1_fault = a_data[counter++].intValue;
            int on_off1_limit = a_data[counter++].intValue;
            int on_off1_ready = a_data[counter++].intValue;
            int on_off1_run = a_data[counter++].intValue;
            int on_off2_fault_limit = a_data[counter++].intValue;
            int on_off2_ready = a_data[counter++].intValue;
            int tracking_info = a_data[counter++].intValue;
            if(on_off1_fault > 0) { 
                range += ";5;6"; //fault indicator to on/off1 d/i
            }
            range += ";7"; //tracking
            if(on_off1_limit > 0) { 
                range += ";8;9"; //limit1 d/i
            }
            if(on_off1_ready > 0) { 
                range += ";10;11"; //controller ready d/i
            }
            if(on_off1_run > 0) { 
                range += ";12;13"; //run time
            }
            if(on_off2_fault_limit > 0) { 
                range += ";14"; //limit2 d/i
            }
            if(on_off2_ready > 0 || tracking_info > 0) { 
                range += ";15"; //blocking2 d/i
            }
            if(tracking_info > 0) { 
                range += ";16"; //m/a tracking
            }
            range += ";17..19"; //additional functions
            if(CMain.isControlRatio(controlType)) {
                range += ";20;21"; //ratio control scale range
            }
            if (CMain.getCountControlLoops(controlType) == 2) {
                // The second loop's flags follow the first loop's directly. They add entries 22 to
                // 36, which mirror the first loop's entries 5 to 19 shifted by 17.
                int SS_on_off1_fault = a_data[counter++].intValue;
                int SS_on_off1_limit = a_data[counter++].intValue;
                int SS_on_off1_ready = a_data[counter++].intValue;
                int SS_on_off1_run = a_data[counter++].intValue;
                int SS_on_off2_fault_limit = a_data[counter++].intValue;
                int SS_on_off2_ready = a_data[counter++].intValue;
                int SS_tracking_info = a_data[counter++].intValue;
                if (SS_on_off1_fault > 0) {
                    range += ";22;23";
                }
                range += ";24"; //tracking
                if (SS_on_off1_limit > 0) {
                    range += ";25;26";
                }
                if (SS_on_off1_ready > 0) {
                    range += ";27;28";
                }
                if (SS_on_off1_run > 0) {
                    range += ";29;30";
                }
                if (SS_on_off2_fault_limit > 0) {
                    range += ";31";
                }
                if (SS_on_off2_ready > 0 || SS_tracking_info > 0) {
                    range += ";32";
                }
                if (SS_tracking_info > 0) {
                    range += ";33";
                }
                range += ";34..36"; //additional functions
            }
            if(controlType == CMain.TOperatingControl.REGELUNGSART_KASKADENREGELUNG) {
                range += ";37";
            }
            if (CMain.getCountControlLoops(controlType) == 2) {
                range += ";38;39";
            }
            // Entries 40 to 46 are added only at user level exactly 2.
            int userLevel = a_info.getDatabase().userLevel;
            if (userLevel == 2) {
                range += ";40..46";
            }
            return range;
        }

        /// <remarks> Shared between several variables. </remarks>
        public static string RangeGeneralDisplay(IList<ITreeItem> a_data, IApplicationInfo a_info) {
            // Item 1 names one display entry to leave out of the full list. One control loop gives
            // 0 to 2, two loops give 0 to 4, and any other count gives only "0". Entry 0 is never
            // removed. For example, two loops with item 1 = 3 give "0..2;4". A value of item 1
            // outside the list's entries removes nothing.
            string range = "0";
            int iVis = a_data[1].intValue;
            switch (CMain.getCountControlLoops((CMain.TOperatingControl) a_data[0].intValue)) {
                case 1:
                    range = "0;1;2";
                    if (1 == iVis) {
                        range = "0;2";
                    }
                    if (2 == iVis) {
                        range = "0;1";
                    }
                    break;
                case 2:
                    range = "0..4";
                    if (1 == iVis) {
                        range = "0;2..4";
                    }
                    if (2 == iVis) {
                        range = "0;1;3;4";
                    }
                    if (3 == iVis) {
                        range = "0..2;4";
                    }
                    if (4 == iVis) {
                        range = "0..3";
                    }
                    break;
                default:
                    range = "0";
                    break;
            }
            return range;
        }

        public static string RangeDigitalausgangFunktion(IList<ITreeItem> a_Data, IApplicationInfo a_Info) {
            // The trailing ';' in "0;1;" and "2;" keeps the separators right whether or not entry
            // 2 is added before "3..6".
            string range = "0;1;";
            // Entry 2 is allowed only for item 0 values 3 to 6.
            if((a_Data[0].intValue > 2)&&(a_Data[0].intValue < 7)) {
                range += "2;";
            }
            range += "3..6";
            // Items 1 and 2 must exceed 4 to add entries 7 and 8.
            if(a_Data[1].intValue > 4) {
                range += ";7";
            }
            if(a_Data[2].intValue > 4) {
                range += ";8";
            }
            return range;
        }

        public static string RangeDigitalausgangSignal(IList<ITreeItem> a_Data, IApplicationInfo a_Info) {
            // Item 16 selects the group. Group 1 reads items 1 to 5 with items 1, 2 and 3 as its
            // three tests. Group 2 reads items 6 to 10, shifted down by 5 so they also map to
            // entries 1 to 5, with items 6, 7 and 8 as its tests. Any other value returns "0" at
            // once.
            string range = "0";                 // none
            int index1 = 1;
            int index2 = 6;
            int offset = 0;
            int threshold1 = 1;
            int threshold2 = 2;
            int threshold3 = 3;
            switch(a_Data[16].intValue) {
                case 1:
                    break;
                case 2:
                    index1 = 6;
                    index2 = 11;
                    offset = -5;
                    threshold1 = 6;
                    threshold2 = 7;
                    threshold3 = 8;
                    break;
                default: // all others
                    return range;
            }
            // For example, in group 2 a positive item 7 gives entry 7 - 5 = 2.
            for(int iPos = index1;iPos < index2;iPos++) {
                if(a_Data[iPos].intValue > 0) {
                    range += ";" + (iPos + offset).ToString();
                }
            }
            // The test items are also the first three items of the group, so entries 6 to 9 follow
            // from combinations of those: 6 for the first alone, 7 for the first and second, 8 for
            // the first and third, and 9 for the second and third.
            if(a_Data[threshold1].intValue > 0) {
                range += ";6";
            }
            if((a_Data[threshold1].intValue > 0)&&(a_Data[threshold2].intValue > 0)) {
                range += ";7";
            }
            if((a_Data[threshold1].intValue > 0)&&(a_Data[threshold3].intValue > 0)) {
                range += ";8";
            }
            if((a_Data[threshold2].intValue > 0)&&(a_Data[threshold3].intValue > 0)) {
                range += ";9";
            }

            range += ";10";
            range += ";11";
            // Items 11 to 15 add entries 12 to 16 whatever the group.
            for(int i = 11;i < 16;i++) {
                if(a_Data[i].intValue > 0) {
                    range += ";" + (i + 1).ToString();
                }
            }
            if (a_Data[16].intValue == 1) {
                if ((a_Data[0].intValue == 2) || (a_Data[0].intValue == 6)) {
                    range += ";17";
                }
            }
            // Groups other than 1 and 2 have already returned, so at this point entry 18 depends
            // only on item 0 being above 2.
            if (a_Data[0].intValue > 2) {
                if ((a_Data[16].intValue == 1) || (a_Data[16].intValue == 2)) {
                    range += ";18";
                }
            }
            return range;
        }
    }
}
