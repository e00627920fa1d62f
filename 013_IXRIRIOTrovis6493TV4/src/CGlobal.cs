/*
 * Hooks that run over a whole parameter set around transfers and edits. UpdateAfterUpload
 * reconciles six parameters with six mirror items and gives unreadable device values their
 * defaults. UpdateYPID clamps a low and a high value to a range and stores them back as formatted
 * text. ConvertVersion moves output signal, sensor signal and operation mode between the three
 * parameter layouts named by the VERSION_ constants. Each hook reads a_data by fixed slot
 * positions, so the items supplied must follow the order its code walks.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;

namespace IXRIRIO.Trovis6493_TV4
{
    public class CGlobal
    {
        /// <summary>
        /// ConvertVersion compares modes with &lt;=, so the numeric order of these members decides
        /// which modes survive a downgrade unchanged.
        /// </summary>
        private enum TOutputSignal
        {
            OUTPUT_SIGNAL_NONE = 0,
            OUTPUT_SIGNAL_0_20mA = 1,
            OUTPUT_SIGNAL_4_20mA = 2,
            OUTPUT_SIGNAL_0_10V = 3,
            OUTPUT_SIGNAL_2_10V = 4
        }

        /// <summary>
        /// These values are matched against the from-version and to-version slots in
        /// ConvertVersion.
        /// </summary>
        private const int VERSION_2 = 203;
        private const int VERSION_3 = 303;
        private const int VERSION_4 = 401;

        /// <summary>
        /// Needs at least 32 items: 0-5 are paired with 6-11, and 12-31 are checked for
        /// placeholders.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int slot = 0;
            for (int i = slot; i < slot + 6; ++i)
            {
                ITV4Parameter parameter = (ITV4Parameter)a_data[i];
                // A value that came from the device moves to its mirror: the first item loses its
                // device flag and the mirror is marked as device-sourced. Otherwise the first item
                // takes the mirror's value back. Example: a device-sourced item 2 passes its text
                // to item 8.
                if ((parameter.parameterSource & TParameterDataSource.device) == TParameterDataSource.device)
                {
                    parameter.parameterSource &= (~TParameterDataSource.device);

                    a_data[i + 6].Value = a_data[i].Value;
                    ((ITV4Parameter)a_data[i + 6]).parameterSource = TParameterDataSource.device;
                }
                else
                {
                    a_data[i].Value = a_data[i + 6].Value;
                }
            }
            slot += 12;

            // Of the next 20 items, those that came from the device with the text "?" get their
            // default value; the rest keep their text.
            for (int i = 0; i < 20; ++i)
            {
                if ((((ITV4Parameter)a_data[slot + i]).parameterSource & TParameterDataSource.device) == TParameterDataSource.device &&
                    a_data[slot + i].Value == "?")
                {
                    a_data[slot + i].Value = a_data[slot + i].defaultValue;
                }
            }
            slot += 20;

            return true;
        }

        /// <summary>
        /// Returns true without touching a_data.
        /// </summary>
        public static CSimpleActionResult UpdateBeforeDownload(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {

            return true;
        }

        /// <summary>
        /// a_data layout: 0 format mask, 1-2 minimum and maximum, and 3-4 the new low and high
        /// values, which are replaced by clamped, formatted text.
        /// </summary>
        public static CSimpleActionResult UpdateYPID (IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int slot = 0;
            string format = a_data[slot].Value;
            ++slot;
            double minYPID = a_data[slot].doubleValue;
            ++slot;
            double maxYPID = a_data[slot].doubleValue;
            ++slot;
            double ylow = a_data[slot].doubleValue; // new value
            ++slot;
            double yhigh = a_data[slot].doubleValue; // new value

            // Each value is clamped to [minYPID, maxYPID]. The lower check runs last, so if
            // minYPID exceeds maxYPID the result is minYPID. Example: with range 0..100, ylow 120
            // becomes 100 and yhigh -5 becomes 0. The two values are not ordered against each
            // other.
            if (ylow > maxYPID)
            {
                ylow = maxYPID;
            }

            if (ylow < minYPID)
            {
                ylow = minYPID;
            }

            if (yhigh > maxYPID)
            {
                yhigh = maxYPID;
            }

            if (yhigh < minYPID)
            {
                yhigh = minYPID;
            }

            // The text is produced through CAnsiCFormatProvider with the slot-0 mask.
            a_data[3].Value = string.Format(new CAnsiCFormatProvider(), "{0:" + format + "}", ylow);
            a_data[4].Value = string.Format(new CAnsiCFormatProvider(), "{0:" + format + "}", yhigh);

            return true;
        }

        /// <summary>
        /// a_params layout: 0 from version, 1 to version, then three groups of output signal,
        /// sensor signal and mode (laid out for VERSION_2, VERSION_3 and VERSION_4 in that order),
        /// then the minimum and the maximum.
        /// </summary>
        public static CSimpleActionResult ConvertVersion(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            ((IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager)CStaticLanguage.rm).setLanguage(a_applicationInfo.language);
            int slot = 0;

            int fromVersion = a_params[slot].intValue;
            ++slot;
            int toVersion = a_params[slot].intValue;
            ++slot;
            CSignalVmA old_outputSignal = new CSignalVmA();
            // extractData advances slot by ref past the items it consumes, so the groups must be
            // read in exactly this order for each one to start at its own item.
            old_outputSignal.extractData(a_params, ref slot);
            CSignalOhm old_sensorSignal = new CSignalOhm();
            old_sensorSignal.extractData(a_params, ref slot);
            TOutputSignal old_operationMode = (TOutputSignal)a_params[slot].intValue;
            ++slot;

            CSignalVmA new_outputSignal = new CSignalVmA();
            new_outputSignal.extractData(a_params, ref slot);
            CSignalVmA new_sensorSignal = new CSignalVmA();
            new_sensorSignal.extractData(a_params, ref slot);
            TOutputSignal new_operationMode = (TOutputSignal)a_params[slot].intValue;
            ++slot;

            // 4
            CSignalUniversal new_outputSignal2 = new CSignalUniversal();
            new_outputSignal2.extractData(a_params, ref slot);
            CSignalUniversal new_sensorSignal2 = new CSignalUniversal();
            new_sensorSignal2.extractData(a_params, ref slot);
            TOutputSignal new_operationMode2 = (TOutputSignal)a_params[slot].intValue;
            ++slot;

            // The minimum and maximum are adjusted only in the two branches that convert from
            // VERSION_4.
            double newMin = a_params[slot].doubleValue;
            ++slot;
            double newMax = a_params[slot].doubleValue;
            ++slot;

            // Only the target version's group is reassigned. The source group is only read from,
            // and the remaining group stays as extracted.
            try
            {
                switch (toVersion)
                {
                    case VERSION_2:
                        switch (fromVersion)
                        {
                            // Coming from VERSION_3, the output signal and mode carry over. The
                            // sensor types differ (CSignalVmA against CSignalOhm), so the
                            // VERSION_2 sensor becomes a new CSignalOhm.
                            case VERSION_3:
                                old_outputSignal = new_outputSignal;
                                old_sensorSignal = new CSignalOhm(); // reset
                                old_operationMode = new_operationMode;

                                break;
                            case VERSION_4:
                                // An output signal is taken over only when its type is below
                                // OUTPUT_SIGNAL_NONE; otherwise it is replaced by a new
                                // CSignalVmA.
                                if (new_outputSignal2.type < (int)CSignalUniversal.TOutputSignal.OUTPUT_SIGNAL_NONE)
                                {
                                    old_outputSignal = (CSignalVmA)new_outputSignal2;
                                }
                                else
                                {
                                    old_outputSignal = new CSignalVmA(); // reset;
                                }
                                // Only sensors at or above SENSOR_SIGNAL_TYPE_Ohm carry into the
                                // CSignalOhm slot. The VERSION_3 branch below takes the types
                                // below that into its CSignalVmA sensor.
                                if (new_sensorSignal2.type >= (int)CSignalUniversal.TSensorSignal.SENSOR_SIGNAL_TYPE_Ohm)
                                {
                                    old_sensorSignal = (CSignalOhm)new_sensorSignal2;
                                }
                                else
                                {
                                    old_sensorSignal = new CSignalOhm(); // reset;
                                }

                                // Modes above OUTPUT_SIGNAL_4_20mA are mapped to
                                // OUTPUT_SIGNAL_4_20mA. Example: a VERSION_4 mode of
                                // OUTPUT_SIGNAL_0_10V (3) becomes OUTPUT_SIGNAL_4_20mA (2).
                                if (new_operationMode2 <= TOutputSignal.OUTPUT_SIGNAL_4_20mA)
                                {
                                    old_operationMode = new_operationMode2;
                                }
                                else
                                {
                                    old_operationMode = TOutputSignal.OUTPUT_SIGNAL_4_20mA;
                                }

                                if (newMin < 0)
                                {
                                    newMin = 0;
                                }
                                if (newMax > 0)
                                {
                                    newMax = 0;
                                }

                                break;
                            default:
                                // An unsupported version pair throws with localized text, which
                                // the catch below fills in.
                                throw new Exception(((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strFromVersionNotSupported"));
                        }
                        break;

                    case VERSION_3:
                        switch (fromVersion)
                        {
                            // This mirrors the VERSION_3-to-VERSION_2 case: output and mode carry
                            // over, and the VERSION_3 sensor becomes a new CSignalVmA.
                            case VERSION_2:
                                new_outputSignal = old_outputSignal;
                                new_sensorSignal = new CSignalVmA(); // reset
                                new_operationMode = old_operationMode;

                                break;
                            case VERSION_4:
                                if (new_outputSignal2.type <
                                    (int)CSignalUniversal.TOutputSignal.OUTPUT_SIGNAL_NONE)
                                {
                                    new_outputSignal = (CSignalVmA)new_outputSignal2;
                                }
                                else
                                {
                                    new_outputSignal = new CSignalVmA(); // reset;
                                }

                                // Sensors below SENSOR_SIGNAL_TYPE_Ohm fit the CSignalVmA sensor;
                                // Ohm types are replaced by a new CSignalVmA.
                                if (new_sensorSignal2.type
                                    < (int)CSignalUniversal.TSensorSignal.SENSOR_SIGNAL_TYPE_Ohm)
                                {
                                    new_sensorSignal = (CSignalVmA)new_sensorSignal2;
                                }
                                else
                                {
                                    new_sensorSignal = new CSignalVmA(); // reset;
                                }

                                if (new_operationMode2 <= TOutputSignal.OUTPUT_SIGNAL_4_20mA)
                                {
                                    new_operationMode = new_operationMode2;
                                }
                                else
                                {
                                    new_operationMode = TOutputSignal.OUTPUT_SIGNAL_4_20mA;
                                }

                                if (newMin < 0)
                                {
                                    newMin = 0;
                                }
                                if (newMax > 0)
                                {
                                    newMax = 0;
                                }

                                break;
                            default:
                                throw new Exception(((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strFromVersionNotSupported"));
                        }
                        break;

                    case VERSION_4:
                        switch (fromVersion)
                        {
                            // An upgrade takes all three settings from the chosen source group
                            // through CSignalUniversal casts; the minimum and maximum stay as
                            // read.
                            case VERSION_2:
                                new_outputSignal2 = (CSignalUniversal)old_outputSignal;
                                new_sensorSignal2 = (CSignalUniversal)old_sensorSignal;
                                new_operationMode2 = old_operationMode;
                                break;
                            case VERSION_3:
                                new_outputSignal2 = (CSignalUniversal)new_outputSignal;
                                new_sensorSignal2 = (CSignalUniversal)new_sensorSignal;
                                new_operationMode2 = new_operationMode;
                                break;
                            default:
                                throw new Exception(((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strFromVersionNotSupported"));
                        }
                        break;

                    default:
                        throw new Exception(((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strToVersionNotSupported"));
                }
            }
            catch (Exception e)
            {
                // Any exception from the switch, including an unsupported version, ends in a
                // warning box. The %FROMVERSION% and %TOVERSION% placeholders in the localized
                // text receive the version numbers. Execution then continues, so the groups are
                // still written back.
                string message = e.Message;
                message = message.Replace("%FROMVERSION%", fromVersion.ToString());
                message = message.Replace("%TOVERSION%", toVersion.ToString());
                IMessageBoxProvider msgProvider = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");

                msgProvider.Show(message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning);
            }



            // Writing back restarts at the first group and follows the extraction order, so each
            // updateData call and mode value lands on the items it was read from. For an
            // unsupported version pair nothing was reassigned before the throw.
            slot = 2;

            old_outputSignal.updateData(a_params, ref slot);
            old_sensorSignal.updateData(a_params, ref slot);
            a_params[slot].intValue = (int)old_operationMode;
            ++slot;

            new_outputSignal.updateData(a_params, ref slot);
            new_sensorSignal.updateData(a_params, ref slot);
            a_params[slot].intValue = (int)new_operationMode;
            ++slot;

            new_outputSignal2.updateData(a_params, ref slot);
            new_sensorSignal2.updateData(a_params, ref slot);
            a_params[slot].intValue = (int)new_operationMode2;
            ++slot;

            //min and max
            a_params[slot].doubleValue = newMin;
            ++slot;
            a_params[slot].doubleValue = newMax;
            ++slot;

            return true;
        }
    }
}
