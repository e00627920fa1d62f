/*
 * Runs a check before a download for two parameter layouts of the same device object. Both methods
 * take one path: set the UI language, then either ask a yes/no question at user level 2 or read
 * the flat parameter list with a single advancing cursor, fill a modal overview window and return
 * whether the user accepted it. Every field is read by position, and each branch consumes a
 * different number of items, so the read order must match how the list was built. The
 * filling-level branch draws a tank from container data and tabulates four media. The flow-rate
 * branch shows one medium and, on acceptance, passes it to setMedium for three further medium
 * numbers; CheckBeforeDownload_210 also reads a limit-type code before each alarm value and takes
 * the upper alarm value from the list.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace IXRIRIO.Trovis5006_TV4
{
    public partial class CMain
    {
        /// <summary>
        /// This function is called from Communication Library before download action is done. 
        /// if this method returns false the download will be aborted.
        /// </summary>
        /// <param name="a_params">ArrayList with parameters.</param>
        /// <param name="a_applicationInfo">Information about IXRIRIO System.</param>
        /// <param name="a_delayedOperations">Available only if method is called after download.</param>
        /// <returns>If function returns false the package won't be downloaded.</returns>
        public static CSimpleActionResult CheckBeforeDownload(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // The language is set first so that every getString call below, including the message
            // for the early user-level-2 return, yields text in the application's language.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            // index is the read cursor into a_params; each read is followed by an increment, and
            // the nested extractData and ExtractData calls advance it by ref, so the order of
            // reads in this method defines the expected layout of the list.
            int index = 0;
            // obj is used only to look up media by number and, in flow mode, to hand the accepted
            // medium back through setMedium.
            CObject5006_200 obj = new CObject5006_200();
            bool checkResult = true;
            IOperatingMode opMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            int userLevel = opMode.getUserLevel();
            // User level 2 skips the overview entirely and reads no parameters; the result depends
            // only on the answer to the yes/no question.
            if (userLevel == 2)
            {
                IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                // The comparison is true only when the user picks Yes, and that bool is returned
                // directly as the method result, so any other answer yields false.
                return messageBoxProvider.Show(
                    CStaticLanguage.rm.getString("STR_OVERVIEW_ADJUSTMENT"),
                    a_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.YesNo,
                    ProviderMessageBoxIcon.Information,
                    ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.Yes;
            }

            // Owning the window by the application's main window keeps it tied to that window
            // while it is shown modally below.
            COverviewWindow overviewWindow = new COverviewWindow(a_applicationInfo);
            overviewWindow.Owner = Application.Current.MainWindow;
            // The first four items are always read as strings in this fixed order: bargraph text,
            // bargraph value, recognition text, recognition value.
            overviewWindow.optionBargraphText = a_params[index].Value;
            index++;
            overviewWindow.optionBargraphValue = a_params[index].Value;
            index++;
            overviewWindow.optionRecognitionText = a_params[index].Value;
            index++;
            overviewWindow.optionRecognitionValue = a_params[index].Value;
            index++;
            // The fifth item is copied into cellRangeSspID only for the "SdcSSP5GUI" protocol
            // library, but the cursor steps over it in every case, so later positions do not
            // depend on the library.
            overviewWindow.cellRangeSspID = "";
            if (a_applicationInfo.getDatabase().currentMainTable.currentSdcProtocolTable.library == "SdcSSP5GUI")
            {
                overviewWindow.cellRangeSspID = a_params[index].Value;
            }
            index++;

            // The sixth item selects the branch; its intValue is cast to TOperatingMode, and a
            // value that matches neither case falls through to the default message.
            TOperatingMode rangeMode = (TOperatingMode)a_params[index].intValue;
            index++;
            switch (rangeMode)
            {
                case TOperatingMode.MODE_FILLING_LEVEL:
                    {
                        // The tank drawing is built in overview mode and then receives the alarm
                        // texts, container geometry, limits and characteristic points before it is
                        // rendered.
                        CTankDrawingCreator tankDrawingCreator = new CTankDrawingCreator(Application.Current.MainWindow);
                        tankDrawingCreator.isOverview = true;

                        // Get TAG name
                        overviewWindow.TAGName = a_params[index].Value;
                        index++;

                        // Get ranging mode (maxVol or filling level)
                        int percentTyp = a_params[index].intValue;
                        index++;
                        // A ranging mode of 0 sets bMCN on the drawing; any other value leaves
                        // that flag as the creator initialised it.
                        if (percentTyp == 0)
                        {
                            tankDrawingCreator.bMCN = true;
                        }

                        // Both alarm values are read to keep the cursor aligned, but the upper one
                        // is replaced by 100 further down, so in this layout the upper limit is
                        // always drawn at full volume and labelled "100".
                        double upperAlarmValue = a_params[index].doubleValue;
                        index++;
                        double lowerAlarmValue = a_params[index].doubleValue;
                        index++;

                        overviewWindow.legendText1 = CStaticLanguage.rm.getString("strOverviewLegendText1");
                        overviewWindow.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1") + " " + CStaticLanguage.rm.getString("strOverviewMIN");
                        // The "0." format with invariant culture rounds to a whole number with no
                        // decimal separator, for example 12.6 becomes "13", and that text replaces
                        // $VALUE$ in the token template.
                        tankDrawingCreator.textLimit1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", lowerAlarmValue.ToString("0.", CultureInfo.InvariantCulture));
                        upperAlarmValue = 100;

                        overviewWindow.legendText2 = CStaticLanguage.rm.getString("strOverviewLegendText2");
                        overviewWindow.legendValue2 = CStaticLanguage.rm.getString("strOverviewAlarm2") + " " + CStaticLanguage.rm.getString("strOverviewMAX");
                        tankDrawingCreator.textLimit2 = CStaticLanguage.rm.getString("strOverviewAlarm2Token").Replace("$VALUE$", upperAlarmValue.ToString("0.", CultureInfo.InvariantCulture));                        
                        // CheckBeforeDownload_210 does not set this flag in either branch.
                        overviewWindow.isRow2TextBox = false;

                        // Get Container data
                        CContainer container = new CContainer();
                        // extractData consumes the whole container block and leaves index on the
                        // first medium number.
                        container.extractData(a_params, ref index);
                        tankDrawingCreator.type = container.Type;
                        tankDrawingCreator.bottom = container.Bottom;
                        tankDrawingCreator.D = container.Diameter;
                        tankDrawingCreator.L = container.Length;
                        tankDrawingCreator.Hmark = container.Hmark;
                        tankDrawingCreator.angle = container.Angle;
                        tankDrawingCreator.radius = container.Radius;
                        // The limits are percentages of the total volume V turned into heights:
                        // with V = 2000 and a lower value of 25, GetFillingHeight receives 500,
                        // while the upper call here always receives V because the upper value is
                        // 100.
                        tankDrawingCreator.limit1 = container.GetFillingHeight(container.V * lowerAlarmValue / 100);
                        tankDrawingCreator.limit2 = container.GetFillingHeight(container.V * upperAlarmValue / 100);
                        // The drawing takes exactly 16 characteristic points, copied from the
                        // first two columns of container.Line, so the loop requires Line to have
                        // at least 16 rows.
                        tankDrawingCreator.characteristic = new Point[16];

                        for (int i = 0; i < 16; i++)
                        {
                            tankDrawingCreator.characteristic[i] = new Point(container.Line[i, 0], container.Line[i, 1]);
                        }
                        // createTankDrawing is called only after every drawing property above has
                        // been assigned, and its result becomes the window's tank.
                        overviewWindow.tank = tankDrawingCreator.createTankDrawing();

                        // Before any medium is read, minDP100 is seeded from the item ten
                        // positions past the cursor, which lies inside the first medium's block.
                        // maxDP100 starts at 0, and the loop then widens both bounds over the
                        // DP100 of all four media; for example, DP100 values of 40, 60, 25 and 80
                        // give min 25 and max 80.
                        overviewWindow.minDP100 = a_params[index + 10].doubleValue;
                        overviewWindow.maxDP100 = 0;
                        // Each medium becomes a row of ten strings in a fixed column order: name,
                        // unit, MCN, SCN, UCW, limit percent, DP0, DP100, the constant "bar" and
                        // pressure. setMediumData receives exactly four such rows.
                        IList<string>[] medium = new IList<string>[4];
                        for (int i = 0; i < 4; i++)
                        {
                            // Each medium block starts with its number, which selects the CMedium
                            // from obj; ExtractData then reads the rest of the block and leaves
                            // index on the next medium's number.
                            int mediumNumber = a_params[index].intValue;
                            index++;
                            CMedium currentMedium = obj.getMedium(mediumNumber);
                            currentMedium.ExtractData(a_params, ref index);
                            medium[i] = new string[10];
                            medium[i][0] = currentMedium.gasName;
                            medium[i][1] = currentMedium.gasUnit;
                            medium[i][2] = currentMedium.MCN.ToString("0.00", CultureInfo.InvariantCulture);
                            medium[i][3] = currentMedium.SCN.ToString("0.00", CultureInfo.InvariantCulture);
                            medium[i][4] = currentMedium.UCW.ToString("0.00", CultureInfo.InvariantCulture);
                            medium[i][5] = currentMedium.limitOperatingInPercent.ToString("0.", CultureInfo.InvariantCulture);
                            medium[i][6] = currentMedium.DP0.ToString("0.", CultureInfo.InvariantCulture);
                            medium[i][7] = currentMedium.DP100.ToString("0.", CultureInfo.InvariantCulture);
                            medium[i][8] = "bar";
                            medium[i][9] = currentMedium.rPressure.ToString("0.00", CultureInfo.InvariantCulture);
                            if (currentMedium.DP100 < overviewWindow.minDP100)
                                overviewWindow.minDP100 = currentMedium.DP100;
                            if (currentMedium.DP100 > overviewWindow.maxDP100)
                                overviewWindow.maxDP100 = currentMedium.DP100;
                        }
                        overviewWindow.setMediumData(medium);
                        overviewWindow.isModeStandard = true;
                        // The dialog result, cast to bool, becomes checkResult, and it is returned
                        // unchanged at the end, so a false result stops the download.
                        checkResult = (bool)overviewWindow.ShowDialog();
                    }
                    break;
                case TOperatingMode.MODE_FLOW_RATE:
                    {
                        // In flow mode the tag label text is replaced with the flow wording before
                        // the tag name is read.
                        overviewWindow.TAGText = CStaticLanguage.rm.getString("strOverviewFlowTAG");
                        overviewWindow.TAGName = a_params[index].Value;
                        index++;

                        // The item after the tag is the correction flag; its position is
                        // remembered and the cursor steps over it so that it can be overwritten
                        // later.
                        int correctionIndex = index;
                        ++index;

                        overviewWindow.legendText1 = CStaticLanguage.rm.getString("strOverviewFlowAlarm1");
                        // Only the lower alarm value comes from the list in this branch; the upper
                        // value is fixed at 100 and is shown in the legend as "100" followed by
                        // the MAX label.
                        double lowerAlarmValue = a_params[index].doubleValue;
                        index++;
                        overviewWindow.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", lowerAlarmValue.ToString("0.", CultureInfo.InvariantCulture)) + " " + CStaticLanguage.rm.getString("strOverviewMIN");
                        overviewWindow.legendText2 = CStaticLanguage.rm.getString("strOverviewFlowAlarm2");

                        double upperAlarmValue = 100;
                        overviewWindow.legendValue2 = CStaticLanguage.rm.getString("strOverviewAlarm2Token").Replace("$VALUE$", upperAlarmValue.ToString("0.", CultureInfo.InvariantCulture)) + " " + CStaticLanguage.rm.getString("strOverviewMAX");


                        // DP100, MCN and both unit strings are read from the list, not from the
                        // medium. DP100 is always labelled "mbar", and MCN uses the flow unit read
                        // here.
                        double DP100Value = a_params[index].doubleValue;
                        index++;
                        double MCN = a_params[index].doubleValue;
                        index++;
                        string unit = a_params[index].Value;
                        index++;
                        string pressureUnit = a_params[index].Value;
                        index++;

                        // This branch reads a single medium block; its pressure is shown with the
                        // pressureUnit read just above rather than the medium's own unit.
                        int mediumNumber = a_params[index].intValue;
                        index++;
                        CMedium currentMedium = obj.getMedium(mediumNumber);
                        currentMedium.ExtractData(a_params, ref index);

                        overviewWindow.flowMediumName = currentMedium.gasName;
                        overviewWindow.flowMediumUnit = unit;
                        overviewWindow.flowMCN = MCN.ToString("0.00", CultureInfo.InvariantCulture) + " " + unit;
                        overviewWindow.flowDP100 = DP100Value.ToString("0.", CultureInfo.InvariantCulture) + " mbar";
                        overviewWindow.flowPTank = currentMedium.rPressure.ToString("0.00", CultureInfo.InvariantCulture) + " " + pressureUnit;
                        // The minimum and maximum both equal the one DP100 value, so the window's
                        // DP100 range collapses to a single point in flow mode.
                        overviewWindow.minDP100 = DP100Value;
                        overviewWindow.maxDP100 = DP100Value;
                        overviewWindow.isModeFlow = true;
                        overviewWindow.isRow2TextBox = false;

                        // deactivate correction button
                        a_params[correctionIndex].intValue = 0;

                        // The correction flag was set to 0 in the caller's list just before this
                        // call, so it stays 0 whether or not the user accepts the dialog.
                        checkResult = (bool)overviewWindow.ShowDialog();
                        if (checkResult == true)
                        {
                            // The loop runs for i = 2, 3 and 4, so three times. Each pass reads
                            // another medium number and passes the medium shown in the dialog to
                            // setMedium for it; if the dialog is rejected, these three items are
                            // never read.
                            for (int i = 2; i <= 4; ++i)
                            {
                                int tmpMediumNumber = a_params[index].intValue;
                                index++;
                                obj.setMedium(tmpMediumNumber, currentMedium);
                            }
                        }
                    }
                    break;
                default:
                    {
                        IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                        // For an unknown mode only an information message is shown; checkResult
                        // keeps its initial true, so the download goes ahead without an overview.
                        messageBoxProvider.Show(CStaticLanguage.rm.getString("STR_MSG_6"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                    }
                    break;
            }
            return checkResult;
        }

        /// <summary>
        /// This function is called from Communication Library before download action is done. 
        /// if this method returns false the download will be aborted.
        /// </summary>
        /// <param name="a_params">ArrayList with parameters.</param>
        /// <param name="a_applicationInfo">Information about IXRIRIO System.</param>
        /// <param name="a_delayedOperations">Available only if method is called after download.</param>
        /// <returns>If function returns false the package won't be downloaded.</returns>
        public static CSimpleActionResult CheckBeforeDownload_210(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // This variant follows the same steps as CheckBeforeDownload; only the alarm blocks of
            // both branches read differently.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            int index = 0;
            CObject5006_200 obj = new CObject5006_200();
            bool checkResult = true;
            IOperatingMode opMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            int userLevel = opMode.getUserLevel();
            // As in the first method, user level 2 returns the yes/no answer and reads no
            // parameters.
            if (userLevel == 2)
            {
                IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                return messageBoxProvider.Show(
                    CStaticLanguage.rm.getString("STR_OVERVIEW_ADJUSTMENT"),
                    a_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.YesNo,
                    ProviderMessageBoxIcon.Information,
                    ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.Yes;
            }
            COverviewWindow overviewWindow = new COverviewWindow(a_applicationInfo);
            overviewWindow.Owner = Application.Current.MainWindow;

            // The four option strings come first, in the same order as in the first method.
            overviewWindow.optionBargraphText = a_params[index].Value;
            index++;
            overviewWindow.optionBargraphValue = a_params[index].Value;
            index++;
            overviewWindow.optionRecognitionText = a_params[index].Value;
            index++;
            overviewWindow.optionRecognitionValue = a_params[index].Value;
            index++;
            overviewWindow.cellRangeSspID = "";
            // The fifth item is always consumed but is copied only for the "SdcSSP5GUI" library.
            if (a_applicationInfo.getDatabase().currentMainTable.currentSdcProtocolTable.library == "SdcSSP5GUI")
            {
                overviewWindow.cellRangeSspID = a_params[index].Value;
            }

            index++;
            // The sixth item selects the branch, and unknown values reach the default message.
            TOperatingMode rangeMode = (TOperatingMode)a_params[index].intValue;
            index++;
            switch (rangeMode)
            {
                case TOperatingMode.MODE_FILLING_LEVEL:
                    {
                        CTankDrawingCreator tankDrawingCreator = new CTankDrawingCreator(Application.Current.MainWindow);
                        tankDrawingCreator.isOverview = true;

                        // Get TAG name
                        overviewWindow.TAGName = a_params[index].Value;
                        index++;

                        // Get ranging mode (maxVol or filling level)
                        int percentTyp = a_params[index].intValue;
                        index++;
                        if (percentTyp == 0)
                        {
                            // A ranging mode of 0 marks the drawing with bMCN; other values leave
                            // it unchanged.
                            tankDrawingCreator.bMCN = true;
                        }

                        overviewWindow.legendText1 = CStaticLanguage.rm.getString("strOverviewLegendText1");
                        // In this layout each alarm value is preceded by a TMinMaxLimit code, so
                        // the block holds four items: lower code, lower value, upper code, upper
                        // value. getAlarmText turns each code into the legend label in place of
                        // the fixed MIN and MAX strings.
                        TMinMaxLimit lowerLimitRange = (TMinMaxLimit)a_params[index].intValue;
                        index++;
                        overviewWindow.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1") + " " + overviewWindow.getAlarmText(lowerLimitRange);
                        double lowerAlarmValue = a_params[index].doubleValue;
                        index++;
                        tankDrawingCreator.textLimit1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", lowerAlarmValue.ToString("0.", CultureInfo.InvariantCulture));

                        overviewWindow.legendText2 = CStaticLanguage.rm.getString("strOverviewLegendText2");
                        TMinMaxLimit upperLimitRange = (TMinMaxLimit)a_params[index].intValue;
                        index++;
                        overviewWindow.legendValue2 = CStaticLanguage.rm.getString("strOverviewAlarm2") + " " + overviewWindow.getAlarmText(upperLimitRange);
                        // The upper alarm value is used as read, so limit2 follows it rather than
                        // full volume; for example, V = 2000 and 90 give GetFillingHeight(1800).
                        double upperAlarmValue = a_params[index].doubleValue;
                        index++;
                        tankDrawingCreator.textLimit2 = CStaticLanguage.rm.getString("strOverviewAlarm2Token").Replace("$VALUE$", upperAlarmValue.ToString("0.", CultureInfo.InvariantCulture));

                        // Get Container data
                        CContainer container = new CContainer();
                        // The container block is consumed here, and index ends on the first medium
                        // number.
                        container.extractData(a_params, ref index);
                        tankDrawingCreator.type = container.Type;
                        tankDrawingCreator.bottom = container.Bottom;
                        tankDrawingCreator.D = container.Diameter;
                        tankDrawingCreator.L = container.Length;
                        tankDrawingCreator.Hmark = container.Hmark;
                        tankDrawingCreator.angle = container.Angle;
                        tankDrawingCreator.radius = container.Radius;
                        tankDrawingCreator.limit1 = container.GetFillingHeight(container.V * lowerAlarmValue / 100);
                        tankDrawingCreator.limit2 = container.GetFillingHeight(container.V * upperAlarmValue / 100);
                        // Exactly 16 characteristic points are copied from container.Line.
                        tankDrawingCreator.characteristic = new Point[16];

                        for (int i = 0; i < 16; i++)
                        {
                            tankDrawingCreator.characteristic[i] = new Point(container.Line[i, 0], container.Line[i, 1]);
                        }
                        overviewWindow.tank = tankDrawingCreator.createTankDrawing();

                        // The minimum is seeded from the item ten places ahead, the maximum from
                        // 0, and both are widened by the four media below.
                        overviewWindow.minDP100 = a_params[index + 10].doubleValue;
                        overviewWindow.maxDP100 = 0;
                        IList<string>[] medium = new IList<string>[4];
                        // Four media are read in sequence, and each advances the cursor through
                        // its own block.
                        for (int i = 0; i < 4; i++)
                        {
                            int mediumNumber = a_params[index].intValue;
                            index++;
                            CMedium currentMedium = obj.getMedium(mediumNumber);
                            currentMedium.ExtractData(a_params, ref index);
                            medium[i] = new string[10];
                            medium[i][0] = currentMedium.gasName;
                            medium[i][1] = currentMedium.gasUnit;
                            medium[i][2] = currentMedium.MCN.ToString("0.00", CultureInfo.InvariantCulture);
                            medium[i][3] = currentMedium.SCN.ToString("0.00", CultureInfo.InvariantCulture);
                            medium[i][4] = currentMedium.UCW.ToString("0.00", CultureInfo.InvariantCulture);
                            medium[i][5] = currentMedium.limitOperatingInPercent.ToString("0.", CultureInfo.InvariantCulture);
                            medium[i][6] = currentMedium.DP0.ToString("0.", CultureInfo.InvariantCulture);
                            medium[i][7] = currentMedium.DP100.ToString("0.", CultureInfo.InvariantCulture);
                            medium[i][8] = "bar";
                            medium[i][9] = currentMedium.rPressure.ToString("0.00", CultureInfo.InvariantCulture);
                            if (currentMedium.DP100 < overviewWindow.minDP100)
                                overviewWindow.minDP100 = currentMedium.DP100;
                            if (currentMedium.DP100 > overviewWindow.maxDP100)
                                overviewWindow.maxDP100 = currentMedium.DP100;
                        }
                        overviewWindow.setMediumData(medium);
                        overviewWindow.isModeStandard = true;
                        // The dialog result becomes the method's result.
                        checkResult = (bool)overviewWindow.ShowDialog();
                    }
                    break;
                case TOperatingMode.MODE_FLOW_RATE:
                    {
                        overviewWindow.TAGText = CStaticLanguage.rm.getString("strOverviewFlowTAG");
                        overviewWindow.TAGName = a_params[index].Value;
                        index++;

                        // The correction flag's position is remembered and skipped, then set to 0
                        // before the dialog.
                        int correctionIndex = index;
                        ++index;

                        overviewWindow.legendText1 = CStaticLanguage.rm.getString("strOverviewFlowAlarm1");
                        // The flow alarm block also carries limit codes. Both values come from the
                        // list here, and each legend value is the token text followed by the label
                        // from getAlarmText.
                        TMinMaxLimit lowerLimitRange = (TMinMaxLimit)a_params[index].intValue;
                        index++;
                        double lowerAlarmValue = a_params[index].doubleValue;
                        index++;
                        overviewWindow.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", lowerAlarmValue.ToString("0.", CultureInfo.InvariantCulture)) + " " + overviewWindow.getAlarmText(lowerLimitRange);
                        overviewWindow.legendText2 = CStaticLanguage.rm.getString("strOverviewFlowAlarm2");

                        TMinMaxLimit upperLimitRange = (TMinMaxLimit)a_params[index].intValue;
                        index++;
                        double upperAlarmValue = a_params[index].doubleValue;
                        index++;
                        overviewWindow.legendValue2 = CStaticLanguage.rm.getString("strOverviewAlarm2Token").Replace("$VALUE$", upperAlarmValue.ToString("0.", CultureInfo.InvariantCulture)) + " " + overviewWindow.getAlarmText(upperLimitRange);


                        // DP100, MCN, the flow unit and the pressure unit follow the alarm block
                        // in this order.
                        double DP100Value = a_params[index].doubleValue;
                        index++;
                        double MCN = a_params[index].doubleValue;
                        index++;
                        string unit = a_params[index].Value;
                        index++;
                        string pressureUnit = a_params[index].Value;
                        index++;

                        int mediumNumber = a_params[index].intValue;
                        index++;
                        CMedium currentMedium = obj.getMedium(mediumNumber);
                        // ExtractData reads the single flow medium and leaves index on the first
                        // of the three trailing medium numbers.
                        currentMedium.ExtractData(a_params, ref index);


                        overviewWindow.flowMediumName = currentMedium.gasName;
                        overviewWindow.flowMediumUnit = unit;
                        overviewWindow.flowMCN = MCN.ToString("0.00", CultureInfo.InvariantCulture) + " " + unit;
                        overviewWindow.flowDP100 = DP100Value.ToString("0.", CultureInfo.InvariantCulture) + " mbar";
                        overviewWindow.flowPTank = currentMedium.rPressure.ToString("0.00", CultureInfo.InvariantCulture) + " " + pressureUnit;
                        // As in the first method, min and max DP100 both equal the one value read
                        // from the list.
                        overviewWindow.minDP100 = DP100Value;
                        overviewWindow.maxDP100 = DP100Value;
                        overviewWindow.isModeFlow = true;

                        // deactivate correction button
                        a_params[correctionIndex].intValue = 0;

                        // The correction flag is already 0 at this point, regardless of the user's
                        // choice.
                        checkResult = (bool)overviewWindow.ShowDialog();
                        if (checkResult == true)
                        {
                            // On acceptance, three further medium numbers (i = 2 to 4) each
                            // receive the displayed medium through setMedium.
                            for (int i = 2; i <= 4; ++i)
                            {
                                int tmpMediumNumber = a_params[index].intValue;
                                index++;
                                obj.setMedium(tmpMediumNumber, currentMedium);
                            }
                        }
                    }
                    break;
                default:
                    {
                        // An unknown mode only shows a notice and leaves checkResult true.
                        IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                        messageBoxProvider.Show(CStaticLanguage.rm.getString("STR_MSG_6"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                    }
                    break;
            }
            // Returns true for an unknown mode, otherwise the dialog's result.
            return checkResult;
        }



    }
}
