/*
 * Builds the checks and conversions a tree of device parameters goes through around download: an
 * overview dialog shown before download for device versions 300 and up, a converter that rewrites
 * parameters between versions 202, 210, 300 and 310, two text formatters for an S-factor, and an
 * S-factor edit dialog. Every action reads its inputs by position from a_params, using a running
 * index, so the order of reads must match the order in which the caller fills the list. The dialog
 * and converter actions first switch the shared language resource manager to the application
 * language, so every resource string they fetch afterwards uses that language. Message boxes come
 * from the provider stored in the application info. The converter and the editor write their
 * results back into the same parameter objects they read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using System.Windows;
using IXRIRIO.TV4Interfaces;
using System.Collections;

namespace IXRIRIO.Trovis5006_TV4
{
    public partial class CMain
    {
        #region Actions

        /// <summary>
        /// Shows a read-only summary window of the configured mode before download and returns
        /// whether the user confirmed it. After a fixed header (version, option text/value pairs,
        /// an SSP cell range slot and the operating mode), the rest of a_params is read in a layout
        /// that depends on the operating mode. A bool result is returned as the action result.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            ((CBaseLanguageResourceManager)CStaticLanguage.rm).setLanguage(a_applicationInfo.language);

            // Running read position into a_params. Each read must be followed by an increment, or
            // every later field is read from the wrong slot.
            int argCount = 0;

            // Supplies the medium objects that are filled from the parameters further down through
            // getMedium300 or getMedium.
            CObject5006_300 container = new CObject5006_300();


            // Starts as true, so the default case, which only shows a message, still lets the
            // download go ahead.
            bool bReturn = true;

            // The operating mode object is fetched from the application info by key and cast. Its
            // user level decides whether the full overview window is built at all.
            IOperatingMode mode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            int userLevel = mode.getUserLevel();

            // At user level 2 the method ends here. It reads none of a_params and returns true
            // only if the user picks OK in the OK/Cancel box.
            if (userLevel == 2)
            {
                // Expertenanwender
                IMessageBoxProvider box = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                return box.Show(((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("STR_OVERVIEW_ADJUSTMENT"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.OK;
            }

            // The window is created before any parameter is read because each header field is
            // assigned straight onto it.
            COverviewWindow win = new COverviewWindow(a_applicationInfo);
            // Owning the dialog to the main window keeps it modal on top of the application.
            win.Owner = System.Windows.Application.Current.MainWindow;

            // The first slot holds the device version as an integer, such as 300 or 310.
            int version = a_params[argCount].intValue;
            argCount++;

            // Version 300 turns on only the LCD view. Version 310 or higher turns on both the LCD
            // and battery views.
            win.isModeLCD = version >= 300;
            win.isModeBatterie = version >= 310;

            // The next slots come as text/value pairs, one pair per option shown in the window,
            // and each pair takes two slots.
            win.optionBargraphText = a_params[argCount].Value;
            argCount++;
            win.optionBargraphValue = a_params[argCount].Value;
            argCount++;

            win.optionRecognitionText = a_params[argCount].Value;
            argCount++;
            win.optionRecognitionValue = a_params[argCount].Value;
            argCount++;

            win.optionLCDText = a_params[argCount].Value;
            argCount++;
            win.optionLCDValue = a_params[argCount].Value;
            argCount++;

            // The battery pair only exists for version 310 and up. For version 300 the later
            // fields therefore begin two slots earlier.
            if (version >= 310)
            {
                win.optionBatterieText = a_params[argCount].Value;
                argCount++;
                win.optionBatterieValue = a_params[argCount].Value;
                argCount++;
            }

            // Reset first so the window shows an empty range unless the protocol library matches.
            win.cellRangeSspID = "";
            // The range value is only taken when the current protocol table uses the named
            // library.
            if (a_applicationInfo.getDatabase().currentMainTable.currentSdcProtocolTable.library == "SdcSSP5GUI")
            {
                win.cellRangeSspID = a_params[argCount].Value;
            }
            // The slot is skipped in both cases, so the layout after it does not depend on the
            // library.
            argCount++;

            // The integer in this slot selects which of the mode-specific layouts below is parsed.
            TOperatingMode operatingMode = (TOperatingMode)a_params[argCount].intValue;
            argCount++;


            IMessageBoxProvider box2;
            switch (operatingMode)
            {
                // Both filling-level variants share one layout: tag, two alarm limits, container
                // geometry and then four media.
                case TOperatingMode.MODE_FILLING_LEVEL:
                case TOperatingMode.MODE_FILLING_LEVEL_TRUCK:
                {
                    // Creates the tank drawing helper that collects geometry and limit marks until
                    // createTankDrawing is called.
                    CTankDrawingCreator creator = new CTankDrawingCreator(System.Windows.Application.Current.MainWindow);
                    creator.isOverview = true;

                    win.TAGText = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewTAG");
                    win.TAGName = a_params[argCount].Value;
                    argCount++;

                    // A monitoring value of 0 sets bMCN on the drawing. Any other value leaves
                    // that flag at its default.
                    int limit1Monitoring = a_params[argCount].intValue;
                    argCount++;
                    if (limit1Monitoring == 0) { creator.bMCN = true; }

                    win.legendText1 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewLegendText1");

                    TMinMaxLimit limit1Min = (TMinMaxLimit)a_params[argCount].intValue;
                    argCount++;

                    // The legend combines the localized alarm label with the text the window
                    // returns for the min/max setting.
                    win.legendValue1 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewAlarm1") + " " + win.getAlarmText(limit1Min);

                    double limit1 = a_params[argCount].doubleValue;
                    argCount++;
                    // The limit is written with no decimals into the token text, so a limit of
                    // 80.4 shows as "80".
                    creator.textLimit1 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewAlarm1Token").Replace("$VALUE$", limit1.ToString("0.", CultureInfo.InvariantCulture));

                    win.legendText2 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewLegendText2");

                    TMinMaxLimit limit2Min = (TMinMaxLimit)a_params[argCount].intValue;
                    argCount++;

                    win.legendValue2 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewAlarm2") + " " + win.getAlarmText(limit2Min);

                    double limit2 = a_params[argCount].doubleValue;
                    argCount++;

                    creator.textLimit2 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewAlarm2Token").Replace("$VALUE$", limit2.ToString("0.", CultureInfo.InvariantCulture));

                    // extractData takes the index by ref and moves it past all the container
                    // fields it consumes. The reads that follow depend on that update.
                    CContainer300 container300 = new CContainer300();

                    container300.extractData(a_params, ref argCount);

                    creator.type = container300.Type;
                    creator.bottom = container300.Bottom;
                    creator.D = container300.Diameter;
                    creator.L = container300.Length;
                    creator.Hmark = container300.Hmark;
                    creator.angle = container300.Angle;
                    creator.radius = container300.Radius;
                    // Limits are percentages of the container volume turned into a filling height.
                    // For example, V = 1000 and limit1 = 80 pass a volume of 800 to
                    // GetFillingHeight.
                    creator.limit1 = container300.GetFillingHeight((container300.V * limit1 / 100));
                    creator.limit2 = container300.GetFillingHeight((container300.V * limit2 / 100));

                    // The characteristic always has 16 points, taken from the first two columns of
                    // each row of Line.
                    creator.characteristic = new Point[16];
                    for (int i = 0; i < 16; i++)
                    {
                        creator.characteristic[i] = new Point(container300.Line[i, 0], container300.Line[i, 1]);
                    }

                    // The drawing is created only after all geometry and limits are set on the
                    // creator.
                    win.tank = creator.createTankDrawing();

                    // Reads ahead ten slots past the current position without moving it, to seed
                    // the minimum. The position still points at the first medium index.
                    win.minDP100 = a_params[argCount + 10].doubleValue;
                    // The maximum starts at 0, so any positive DP100 among the four media replaces
                    // it.
                    win.maxDP100 = 0;

                    IList<String>[] mediumData = new IList<String>[4];
                    // Exactly four media follow. Each one is a medium index followed by the data
                    // that ExtractData consumes, and the read position moves past both.
                    for (int i = 0; i < 4; i++)
                    {
                        int mediumIndex = a_params[argCount].intValue;
                        argCount++;

                        CMedium300 medium = container.getMedium300(mediumIndex);
                        medium.ExtractData(a_params, ref argCount);

                        // Each row has ten display columns: name, unit, three values with two
                        // decimals, three with no decimals, the fixed unit "bar" and the pressure
                        // with two decimals.
                        mediumData[i] = new String[10];
                        IList<String> mediumData2 = mediumData[i];
                        mediumData2[0] = (medium.gasName);
                        mediumData2[1] = (medium.gasUnit);
                        mediumData2[2] = (medium.MCN.ToString("0.00", CultureInfo.InvariantCulture));
                        mediumData2[3] = (medium.SCN.ToString("0.00", CultureInfo.InvariantCulture));
                        mediumData2[4] = (medium.UCW.ToString("0.00", CultureInfo.InvariantCulture));
                        mediumData2[5] = (medium.limitOperatingInPercent.ToString("0.", CultureInfo.InvariantCulture));
                        mediumData2[6] = (medium.DP0.ToString("0.", CultureInfo.InvariantCulture));
                        mediumData2[7] = (medium.DP100.ToString("0.", CultureInfo.InvariantCulture));
                        mediumData2[8] = ("bar");
                        mediumData2[9] = (medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture));


                        // Tracks the smallest and largest DP100 over the four media so the window
                        // can show their range.
                        if (medium.DP100 < win.minDP100)
                        {
                            win.minDP100 = medium.DP100;
                        }
                        if (medium.DP100 > win.maxDP100)
                        {
                            win.maxDP100 = medium.DP100;
                        }
                    }

                    win.setMediumData(mediumData);
                    win.isModeStandard = true;
                    // ShowDialog returns a nullable bool. Its Value is true only when the window
                    // closes with an accepted result.
                    bReturn = win.ShowDialog().Value;
                    break;
                }

                // Flow-rate layout: tag, a monitoring slot, two limit pairs, DP0, DP100, medium
                // unit, a two-slot pressure unit, and then one medium.
                case TOperatingMode.MODE_FLOW_RATE:
                {
                    win.TAGText = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewFlowTAG");
                    win.TAGName = a_params[argCount].Value;
                    argCount++;

                    // Stores the position of the monitoring slot rather than its value, and skips
                    // it. The slot is overwritten later in this case.
                    int limit1Monitoring = argCount;
                    argCount++;
                    win.legendText1 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewFlowAlarm1");

                    TMinMaxLimit limit1Min = (TMinMaxLimit)a_params[argCount].intValue;
                    argCount++;
                    double limit1 = a_params[argCount].doubleValue;
                    argCount++;
                    // Unlike the filling-level case, the formatted limit value comes first and is
                    // followed by the min/max text.
                    win.legendValue1 = (((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewAlarm1Token").Replace("$VALUE$", limit1.ToString("0.", CultureInfo.InvariantCulture))) + " " + win.getAlarmText(limit1Min);

                    win.legendText2 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewFlowAlarm2");

                    TMinMaxLimit limit2Min = (TMinMaxLimit)a_params[argCount].intValue;
                    argCount++;
                    double limit2 = a_params[argCount].doubleValue;
                    argCount++;
                    win.legendValue2 = (((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewAlarm2Token").Replace("$VALUE$", limit2.ToString("0.", CultureInfo.InvariantCulture))) + " " + win.getAlarmText(limit2Min);

                    double dp0 = a_params[argCount].doubleValue;
                    argCount++;
                    double dp100 = a_params[argCount].doubleValue;
                    argCount++;
                    String mediumUnit = a_params[argCount].Value;
                    argCount++;
                    // The pressure unit is taken from two slots joined by a space, so the position
                    // moves by two.
                    String pressureUnit = a_params[argCount].Value + " " + a_params[argCount + 1].Value;
                    argCount += 2;

                    int mediumIndex = a_params[argCount].intValue;
                    argCount++;
                    // getMedium returns a general type that is cast to CMedium300 so ExtractData
                    // can read the 300-layout medium fields.
                    CMedium300 medium = (CMedium300)container.getMedium(mediumIndex);
                    medium.ExtractData(a_params, ref argCount);

                    win.flowMediumName = medium.gasName;
                    win.flowMediumUnit = mediumUnit;
                    // The text shows dp100 with two decimals followed by the medium unit. dp0 is
                    // shown with no decimals as mbar.
                    win.flowMCN = dp100.ToString("0.00", CultureInfo.InvariantCulture) + " " + mediumUnit;
                    win.flowDP100 = dp0.ToString("0.", CultureInfo.InvariantCulture) + " mbar";
                    win.flowPTank = medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture) + " " + pressureUnit;
                    // Min and max are both set to dp0, so the window gets a single value instead
                    // of a range.
                    win.minDP100 = dp0;
                    win.maxDP100 = dp0;

                    win.isModeFlow = true;

                    // The monitoring slot in the caller's list is set to 0 before the dialog
                    // opens, so the change stays even if the user cancels.
                    a_params[limit1Monitoring].intValue = 0;

                    bReturn = win.ShowDialog().Value;
                    if (bReturn)
                    {
                        for (int i = 2; i <= 4; ++i)
                        {
                            container.setMedium(a_params[argCount].intValue, medium);
                        }
                    }
                    break;
                }
                // Counter layout: like flow rate but with only one limit pair. After the pressure
                // unit come two slots holding the counter text shown as the second legend.
                case TOperatingMode.MODE_FLOW_RATE_COUNTER:
                {
                    win.TAGText = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewFlowTAG");
                    win.TAGName = a_params[argCount].Value;
                    argCount++;

                    int limit1Monitoring = argCount;
                    argCount++;
                    win.legendText1 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewFlowAlarm1");

                    TMinMaxLimit limit1Min = (TMinMaxLimit)a_params[argCount].intValue;
                    argCount++;
                    double limit1 = a_params[argCount].doubleValue;
                    argCount++;
                    win.legendValue1 = (((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewAlarm1Token").Replace("$VALUE$", limit1.ToString("0.", CultureInfo.InvariantCulture))) + " " + win.getAlarmText(limit1Min);


                    double dp0 = a_params[argCount].doubleValue;
                    argCount++;
                    double dp100 = a_params[argCount].doubleValue;
                    argCount++;
                    String mediumUnit = a_params[argCount].Value;
                    argCount++;
                    String pressureUnit = a_params[argCount].Value + " " + a_params[argCount + 1].Value;
                    argCount += 2;

                    win.legendText2 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewFlowCounter");
                    // The counter legend is the two slot values joined by a space. Both slots are
                    // consumed.
                    win.legendValue2 = a_params[argCount].Value + " " + a_params[argCount + 1].Value;
                    argCount += 2;

                    int mediumIndex = a_params[argCount].intValue;
                    argCount++;
                    CMedium300 medium = (CMedium300)container.getMedium(mediumIndex);
                    medium.ExtractData(a_params, ref argCount);

                    win.flowMediumName = medium.gasName;
                    win.flowMediumUnit = mediumUnit;
                    win.flowMCN = dp100.ToString("0.00", CultureInfo.InvariantCulture) + " " + mediumUnit;
                    win.flowDP100 = dp0.ToString("0.", CultureInfo.InvariantCulture) + " mbar";
                    win.flowPTank = medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture) + " " + pressureUnit;
                    win.minDP100 = dp0;
                    win.maxDP100 = dp0;

                    win.isModeFlowCount = true;
                    // In this mode the second row is not shown as a text box.
                    win.isRow2TextBox = false;

                    a_params[limit1Monitoring].intValue = 0;

                    bReturn = win.ShowDialog().Value;
                    if (bReturn)
                    {
                        for (int i = 2; i <= 4; ++i)
                        {
                            container.setMedium(a_params[argCount].intValue, medium);
                        }
                    }
                    break;
                 }

                // Pressure-difference layout: like flow rate, plus one slot after DP100 that
                // selects the scaling unit for DP100.
                case TOperatingMode.MODE_PRESSURE_DIFF:
                {
                    win.TAGText = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewFlowTAG");
                    win.TAGName = a_params[argCount].Value;
                    argCount++;

                    int limit1Monitoring = argCount;
                    argCount++;
                    win.legendText1 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewFlowAlarm1");

                    TMinMaxLimit limit1Min = (TMinMaxLimit)a_params[argCount].intValue;
                    argCount++;
                    double limit1 = a_params[argCount].doubleValue;
                    argCount++;
                    win.legendValue1 = (((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewAlarm1Token").Replace("$VALUE$", limit1.ToString("0.", CultureInfo.InvariantCulture))) + " " + win.getAlarmText(limit1Min);

                    win.legendText2 = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewFlowAlarm2");
                    TMinMaxLimit limit2Min = (TMinMaxLimit)a_params[argCount].intValue;
                    argCount++;
                    double limit2 = a_params[argCount].doubleValue;
                    argCount++;
                    win.legendValue2 = (((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strOverviewAlarm2Token").Replace("$VALUE$", limit2.ToString("0.", CultureInfo.InvariantCulture))) + " " + win.getAlarmText(limit2Min);

                    double dp0 = a_params[argCount].doubleValue;
                    argCount++;
                    double dp100 = a_params[argCount].doubleValue;
                    argCount++;
                    int pfUnit = a_params[argCount].intValue;
                    argCount++;
                    // DP100 is multiplied by the factor for the unit code read just before it,
                    // before it is formatted and used for min and max.
                    dp100 *= CMedium300.getDimensionFactor(pfUnit);
                    String mediumUnit = a_params[argCount].Value;
                    argCount++;
                    String pressureUnit = a_params[argCount].Value + " " + a_params[argCount + 1].Value;
                    argCount += 2;

                    int mediumIndex = a_params[argCount].intValue;
                    argCount++;
                    CMedium300 medium = (CMedium300)container.getMedium(mediumIndex);
                    medium.ExtractData(a_params, ref argCount);

                    win.flowMediumName = medium.gasName;
                    win.flowMediumUnit = mediumUnit;
                    // Here DP0 is shown with two decimals and the medium unit, and the scaled
                    // DP100 with two decimals and mbar.
                    win.flowDP0 = dp0.ToString("0.00", CultureInfo.InvariantCulture) + " " + mediumUnit;
                    win.flowDP100 = dp100.ToString("0.00", CultureInfo.InvariantCulture) + " mbar";
                    win.flowPTank = medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture) + " " + pressureUnit;
                    win.minDP100 = dp100;
                    win.maxDP100 = dp100;

                    // This case sets the basic view flag instead of one of the flow flags.
                    win.isModeBasic = true;

                    a_params[limit1Monitoring].intValue = 0;

                    bReturn = win.ShowDialog().Value;
                    if (bReturn)
                    {
                        for (int i = 2; i <= 4; ++i)
                        {
                            container.setMedium(a_params[argCount].intValue, medium);
                        }
                    }
                    break;
                 }

                // Any other mode value shows a message and skips the window, so bReturn stays
                // true.
                default:
                    box2 = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                    box2.Show(((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("STR_MSG_6"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                    break;
            }
            // Returns true for confirmed dialogs and for unsupported modes, and false when the
            // window was cancelled.
            return bReturn;
        }

        /// <summary>
        /// Conversion is divided into two groups
        /// 1. version based converting because of parameter changes
        /// 2. mode dimension converting
        /// </summary>
        public static CSimpleActionResult ConvertVersion(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            ((CBaseLanguageResourceManager)CStaticLanguage.rm).setLanguage(a_applicationInfo.language);

            // Fixed layout of 21 slots: 0 source version, 1 target version, 2 operating mode, 3
            // mode, 4 to 7 pressure unit settings, 8 to 15 text fields, 16 to 19 limit settings,
            // 20 the flow zero adjustment. All slots are read first and written back at the end.
            int argCount = 0;
            int fromVersion = a_params[argCount].intValue;
            argCount++;
            int toVersion = a_params[argCount].intValue;
            argCount++;
            TOperatingMode converterMode = (TOperatingMode)a_params[argCount].intValue;
            argCount++;
            int mode = a_params[argCount].intValue;
            argCount++;
            int pressureUnitFlag = a_params[argCount].intValue;
            argCount++;
            int pressureUnit1 = a_params[argCount].intValue;
            argCount++;
            int pressureUnit2 = a_params[argCount].intValue;
            argCount++;
            int pressureDimension = a_params[argCount].intValue;
            argCount++;
            String mediumName = a_params[argCount].Value;
            argCount++;
            String converterDescription = a_params[argCount].Value;
            argCount++;
            String serialNo = a_params[argCount].Value;
            argCount++;
            String specialFieldValue1 = a_params[argCount].Value;
            argCount++;
            String specialFieldValue2 = a_params[argCount].Value;
            argCount++;
            String blankFieldValue = a_params[argCount].Value;
            argCount++;
            String blankFieldValue2 = a_params[argCount].Value;
            argCount++;
            String blankFieldValue3 = a_params[argCount].Value;
            argCount++;
            int limit1Monitoring = a_params[argCount].intValue;
            argCount++;
            int limit1MinMax = a_params[argCount].intValue;
            argCount++;
            int limit2Monitoring = a_params[argCount].intValue;
            argCount++;
            int limit2MinMax = a_params[argCount].intValue;
            argCount++;
            double flowAdjZero = a_params[argCount].doubleValue;
            argCount++;

            // Prefix for the not-supported messages, showing both versions on separate lines.
            String fromInfo = "From version: " + fromVersion.ToString() + "\r\nTo version: " + toVersion.ToString() + "\r\n";

            // Outer switch on the target version, inner switch on the source version. Any pair not
            // listed, including same-version pairs such as 202 to 202, falls to a default that
            // shows a message.
            switch (toVersion)
            {
                case 202:   // v2.0.2

                    switch (fromVersion)
                    {
                        // From 210 to 202 the single mode value is rebuilt from the three pressure
                        // unit fields.
                        case 210:

                            // Flag 0 uses pressureUnit1 directly. Otherwise pressureDimension is
                            // used when pressureUnit2 is 0, else the smaller of pressureUnit1 and
                            // pressureDimension; for example 40 and 75 give 40.
                            if (pressureUnitFlag == 0)
                            {
                                mode = pressureUnit1;
                            }
                            else
                            {
                                if (pressureUnit2 == 0)
                                {
                                    mode = pressureDimension;
                                }
                                else
                                {
                                    mode = Math.Min(pressureUnit1, pressureDimension);
                                }
                            }
                            break;

                        case 300:
                        case 310:

                            // Flow-rate, counter and pressure-difference modes cannot be taken
                            // back to 202. The user is told so, and the method returns false
                            // before anything is written back.
                            if (converterMode == TOperatingMode.MODE_FLOW_RATE || converterMode == TOperatingMode.MODE_FLOW_RATE_COUNTER || converterMode == TOperatingMode.MODE_PRESSURE_DIFF)
                            {
                                // The version is shown as a decimal with two places, so 202
                                // becomes "2.02".
                                double ver = toVersion / 100.0;
                                String sVer = ver.ToString(".00", CultureInfo.InvariantCulture);
                                String msg = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("STR_CONVERT_IMPOSSIBLE").Replace("$VERSION$", sVer);
                                IMessageBoxProvider mb = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                                mb.Show(msg, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
  
                                return false;
                            }

                            if (pressureUnitFlag == 0)
                            {
                                mode = pressureUnit1;
                            }
                            else
                            {
                                if (pressureUnit2 == 0)
                                {
                                    mode = pressureDimension;
                                }
                                else
                                {
                                    mode = Math.Min(pressureUnit1, pressureDimension);
                                }
                            }
                          

                            // Each 202 text field receives at most the first five characters of
                            // its 300-layout counterpart. For example "ABCDEFG" becomes "ABCDE",
                            // and "AB" stays "AB".
                            mediumName = specialFieldValue2.Substring(0, Math.Min(5, specialFieldValue2.Length));
                            converterDescription = blankFieldValue.Substring(0, Math.Min(5, blankFieldValue.Length));
                            serialNo = blankFieldValue2.Substring(0, Math.Min(5, blankFieldValue2.Length));
                            specialFieldValue1 = blankFieldValue3.Substring(0, Math.Min(5, blankFieldValue3.Length));
                            // Limit settings are set to 1 and the flow zero adjustment to 0 for
                            // the older layout.
                            limit1Monitoring = 1;
                            limit1MinMax = 1;
                            limit2Monitoring = 1;
                            limit2MinMax = 1;
                            flowAdjZero = 0;

                            break;


                        // An unknown source version only shows a warning. The method still writes
                        // back the values unchanged and returns true.
                        default:
                            IMessageBoxProvider mb1 = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                            mb1.Show(fromInfo + "From version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
                            break;
                    }
                    break;
                case 210:   // v2.1.0

                    switch (fromVersion)
                    {
                        // From 202 to 210, mode becomes pressureUnit1 with flag 0 and
                        // pressureUnit2 = 1. pressureDimension is at least 75, so mode 40 gives 75
                        // and mode 100 gives 100.
                        case 202:
                            pressureUnitFlag = 0;
                            pressureUnit1 = mode;
                            pressureUnit2 = 1;
                            pressureDimension = Math.Max(pressureUnit1, 75);
                            break;

                        case 300:
                        case 310:
                            // Same refusal as for target 202, with the message showing "2.10".
                            if (converterMode == TOperatingMode.MODE_FLOW_RATE || converterMode == TOperatingMode.MODE_FLOW_RATE_COUNTER || converterMode == TOperatingMode.MODE_PRESSURE_DIFF)
                            {
                                double ver = toVersion / 100.0;
                                String sVer = ver.ToString(".00", CultureInfo.InvariantCulture);
                                String msg = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("STR_CONVERT_IMPOSSIBLE").Replace("$VERSION$", sVer);
                                IMessageBoxProvider mb = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                                mb.Show(msg, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
  
                                return false;
                            }

                            // The 210 text fields are copied from the 300-layout fields, then
                            // anything longer than five characters loses its first five. For
                            // example "ABCDEFG" becomes "FG", while "ABCDE" stays as it is.
                            mediumName = specialFieldValue2;
                            converterDescription = blankFieldValue;
                            serialNo = blankFieldValue2;
                            specialFieldValue1 = blankFieldValue3;

                            if (mediumName.Length > 5)
                            {
                                mediumName = mediumName.Substring(5);
                            }
                            if (converterDescription.Length > 5)
                            {
                                converterDescription = converterDescription.Substring(5);
                            }
                            if (serialNo.Length > 5)
                            {
                                serialNo = serialNo.Substring(5);
                            }
                            if (specialFieldValue1.Length > 5)
                            {
                                specialFieldValue1 = specialFieldValue1.Substring(5);
                            }

                            limit1Monitoring = 1;
                            limit1MinMax = 1;
                            limit2Monitoring = 1;
                            limit2MinMax = 1;
                            flowAdjZero = 0.0;

                            break;

                        default:
                            IMessageBoxProvider mb1 = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                            mb1.Show(fromInfo + "From version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
                            break;
                    }
                    break;

                case 300:
                    switch (fromVersion)
                    {
                        // From 202 to 300 the pressure fields are rebuilt as for 202 to 210. The
                        // texts are copied into the 300-layout text slots and the flow zero
                        // adjustment is cleared.
                        case 202:
                            pressureUnitFlag = 0;
                            pressureUnit1 = mode;
                            pressureUnit2 = 1;
                            pressureDimension = Math.Max(pressureUnit1, 75);
                            specialFieldValue2 = mediumName;
                            blankFieldValue = converterDescription;
                            blankFieldValue2 = serialNo;
                            blankFieldValue3 = specialFieldValue1;
                            flowAdjZero = 0.0;
                            break;

                        // From 210 to 300 the pressure fields already fit, so only the texts are
                        // copied and the flow zero adjustment is cleared.
                        case 210:
                            specialFieldValue2 = mediumName;
                            blankFieldValue = converterDescription;
                            blankFieldValue2 = serialNo;
                            blankFieldValue3 = specialFieldValue1;
                            flowAdjZero = 0.0;
                            break;

                        case 310:
                            // Only the truck filling-level mode blocks the step from 310 down to
                            // 300. Every other mode converts with no changes.
                            if (converterMode == TOperatingMode.MODE_FILLING_LEVEL_TRUCK)
                            {
                                double ver = toVersion / 100.0;
                                String sVer = ver.ToString(".00", CultureInfo.InvariantCulture);
                                String msg = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("STR_CONVERT_IMPOSSIBLE").Replace("$VERSION$", sVer);
                                IMessageBoxProvider mb = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                                mb.Show(msg, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);

                                return false;
                            }
                            break;

                        default:
                            IMessageBoxProvider mb2 = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                            mb2.Show(fromInfo + "From version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
                            break;
                    }
                    break;

                case 310:   // v3.1.0
                    switch (fromVersion)
                    {
                        // From 300 to 310 the layouts match, so nothing is changed.
                        case 300:
                            break;

                        // From 202 to 310 the work is the same as 202 to 300: rebuild the pressure
                        // fields, copy the texts and clear the flow zero adjustment.
                        case 202:
                            pressureUnitFlag = 0;
                            pressureUnit1 = mode;
                            pressureUnit2 = 1;
                            pressureDimension = Math.Max(pressureUnit1, 75);
                            specialFieldValue2 = mediumName;
                            blankFieldValue = converterDescription;
                            blankFieldValue2 = serialNo;
                            blankFieldValue3 = specialFieldValue1;
                            flowAdjZero = 0.0;
                            break;

                        case 210:
                            specialFieldValue2 = mediumName;
                            blankFieldValue = converterDescription;
                            blankFieldValue2 = serialNo;
                            blankFieldValue3 = specialFieldValue1;
                            flowAdjZero = 0.0;
                            break;

                        default:
                            IMessageBoxProvider msg = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                            msg.Show(fromInfo + "From version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
                            break;
                    }
                    break;

                // An unknown target version shows a warning. The method still writes back the
                // values unchanged and returns true.
                default:
                    IMessageBoxProvider msg1 = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                    msg1.Show(fromInfo + "To version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
                    break;
            }

            // Writing starts at slot 2, so the source and target versions in slots 0 and 1 are
            // never overwritten. The order below must match the order of the reads above.
            argCount = 2;
            a_params[argCount].intValue = (int)converterMode;
            argCount++;
            a_params[argCount].intValue = mode;
            argCount++;
            a_params[argCount].intValue = pressureUnitFlag;
            argCount++;
            a_params[argCount].intValue = pressureUnit1;
            argCount++;
            a_params[argCount].intValue = pressureUnit2;
            argCount++;
            a_params[argCount].intValue = pressureDimension;
            argCount++; ;
            a_params[argCount].Value = mediumName;
            argCount++;
            a_params[argCount].Value = converterDescription;
            argCount++;
            a_params[argCount].Value = serialNo;
            argCount++;
            a_params[argCount].Value = specialFieldValue1;
            argCount++;
            a_params[argCount].Value = specialFieldValue2;
            argCount++;
            a_params[argCount].Value = blankFieldValue;
            argCount++;
            a_params[argCount].Value = blankFieldValue2;
            argCount++;
            a_params[argCount].Value = blankFieldValue3;
            argCount++;
            a_params[argCount].intValue = limit1Monitoring;
            argCount++;
            a_params[argCount].intValue = limit1MinMax;
            argCount++;
            a_params[argCount].intValue = limit2Monitoring;
            argCount++;
            a_params[argCount].intValue = limit2MinMax;
            argCount++;
            // Slot 20 is the last one. The index is still incremented after it, but nothing
            // further is written.
            a_params[argCount].doubleValue = flowAdjZero;

            argCount++;
            return true;
        }

        /// <summary>
        /// Turns the stored S-factor into display text. Slot 0 holds the raw factor and slot 1 the
        /// handling mode; only mode 1 rescales the value.
        /// </summary>
        public static string ConvertSFactorToProcessed(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int spHandling = a_params[1].intValue;
            double sfactor1 = a_params[0].doubleValue;

            if (spHandling == 1)
            {
                // In mode 1 the factor is shown as (1 - factor) * 100000. For example, a raw 0.25
                // becomes 75000.
                sfactor1 = (1 - sfactor1) * 100000;
            }

            String sSFactor = null;
            if (spHandling == 1)
            {
                // The rescaled value is shown as a whole number, so 75000.4 becomes "75000".
                sSFactor = sfactor1.ToString("0.", CultureInfo.InvariantCulture);
            }
            else
            {
                // In any other mode the raw factor is shown with five decimals, for example
                // "0.25000".
                sSFactor = sfactor1.ToString("0.00000", CultureInfo.InvariantCulture);
            }
            
            
            return sSFactor;

        }

        /// <summary>
        /// Reverses ConvertSFactorToProcessed, using the same slots, and turns display text back
        /// into the raw factor.
        /// </summary>
        public static string ConvertSFactorToRaw(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int spHandling = a_params[1].intValue;
            double sfactor1 = a_params[0].doubleValue;

            if (spHandling == 1)
            {
                // Any mode other than 1 keeps the value as it is.
                sfactor1 = 1 - sfactor1 / 100000;   // 75000 -> 0,25
            }

            String sSFactor = null;
            if (spHandling == 1)
            {
                // Both branches give five decimals, so 0.25 becomes "0.25000" in either mode.
                sSFactor = sfactor1.ToString("0.00000", CultureInfo.InvariantCulture);
            }
            else
            {
                sSFactor = sfactor1.ToString("0.00000", CultureInfo.InvariantCulture);
            }
            
            return sSFactor;
        }
        /// <summary>
        /// Opens the S-factor editor with the factor from slot 0 and a view chosen from slot 1. If
        /// the user confirms, the edited factor and the view mode are written back into the same
        /// two slots.
        /// </summary>
        public static CSimpleEditActionResult EditSFactor(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            ((CBaseLanguageResourceManager)CStaticLanguage.rm).setLanguage(a_applicationInfo.language);
            CSFactorWindow win = new CSFactorWindow();
            win.sf1 = a_params[0].doubleValue;
            // Mode 0 selects the standard view. Mode 1 and any other value select the other view.
            switch (a_params[1].intValue)
            {
                case 0:
                    win.isStandardView = true;
                    break;
                case 1:
                    win.isStandardView = false;
                    break;

                default:
                    win.isStandardView = false;
                    break;
            }

            win.Owner = System.Windows.Application.Current.MainWindow;

            // On cancel the method returns false and leaves both slots unchanged.
            if (!win.ShowDialog().Value)
            {
                return false;
            }

            // The edited factor is written back exactly as the window holds it, with no rescaling.
            a_params[0].doubleValue = win.sf1;
            // isStandardView is read through Value, so it must be set when the dialog closes. A
            // non-standard view is stored as 1 and the standard view as 0.
            if (!win.isStandardView.Value)
            {
                a_params[1].intValue = 1;
            }
            else
            {
                a_params[1].intValue = 0;
            }

            // Returning true tells the caller that the parameters were changed.
            return true;
        }
    }
}
#endregion
