/*
 * Key-figure callbacks for a valve setup. They compute air consumption from thirteen moving times
 * and a fixed interpolation profile, the energy of an electric positioner, an energy-saving
 * percentage from a 22-bin histogram, and a throttle capacity. Each reads its inputs from fixed
 * list positions and uses -1 as an internal error marker. The computing methods end the same way:
 * they read the user level from the "OperatingMode" value in a_info. At level 2 the output item
 * keeps its value. A result within 0.001 of -1 writes an error text into the output. Any other
 * result is stored as a number.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;

namespace IXRIRIO.StandardTrovis3730_TV4
{
    public class CKPIIndex
    {

        #region //calculateAirConsumption: Berechnung des Luftverbrauchs

        /// <summary>
        /// Inputs are items 0 to 18 and outputs are items 19 and 20, so the list needs at least 21
        /// entries. It returns true even when it writes the error text.
        /// </summary>
        public static CSimpleActionResult calculateAirConsumption(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {

            // One moving time for each of the 13 profile steps. Each is weighted by the matching
            // entry of profMixingTimeConstant below.
            double[] MovingTime = new double[13];
            for (int i = 0; i < 13; i++)
            {
                MovingTime[i] = a_params[i].doubleValue;
            }
            double Pressure1 = a_params[13].doubleValue / 1000;          // Druck Eingang in bar
            double Pressure2 = a_params[14].doubleValue / 1000;          // Druck Ausgang in bar
            double AirSupply = a_params[15].doubleValue;                 // Zuluftmenge in Ln3/min
            double ActuatorArea = a_params[16].doubleValue;              // Membranfläche in cm2
            double StrokeLength = a_params[17].doubleValue;              // Hublänge in mm
            int UpDirection = a_params[18].intValue;                     // Stellrichtung auf

            double pL2 = 1.2761547572048952;                             //Dichteverhältnis Luft
            double ActAreaConv = 10000d;                                 //Membranfläche in m
            double AirSupplyConv = 1000d;                                //Zuluftmenge in L

            #region // Listen die ein festgelegtes Profil abbilden zur Volumenstromberechung in Abhängigkeit zur Zuluftmenge

            double[] profMixingTimeConstant = { 0.01, 0.035, 0.075, 0.15, 0.25, 0.35, 0.45, 0.55, 0.65, 0.75, 0.85, 0.95, 1.0 };
            // Breakpoints for a piecewise-linear lookup of VL. ActuatorArea is compared against
            // these values, and profVolumenStream holds the value at each breakpoint.
            double[] profAirSupply = { 0.0, 80.0, 120.0, 240.0, 350.0, 355.0, 700.0, 1000.0, 1400.0, 2800.0 };
            double[] profVolumenStream = { 0.0, 0.000127, 0.0001, 0.000386, 0.000616, 0.0008, 0.00245, 0.0036, 0.00574, 0.02 };
            #endregion

            #region //Berechnung des Gesamtluftverbrauchs

            // A shared factor for every step: half the density ratio times the pressure difference
            // times AirSupply/1000 times ActuatorArea/10000.
            double VE = 0.5 * pL2 * (Pressure2 - Pressure1) * (AirSupply / AirSupplyConv) * (ActuatorArea / ActAreaConv);
            double VL = 0.0;

            for (int i = 0; i < profAirSupply.Length; i++)
            {
                // Areas above 2800.001 match no breakpoint, so VL stays 0.0 for them.
                if (ActuatorArea <= 2800.001)
                {
                    // An area within 0.001 of a breakpoint takes that breakpoint's value directly.
                    // The one exception is 1400: it gives 0.0047 when AirSupply is about 120, and
                    // 0.00574 otherwise.
                    if ((ActuatorArea < (profAirSupply[i] + 0.001)) && (ActuatorArea > (profAirSupply[i] - 0.001)))
                    {
                        if ((ActuatorArea < 1400.001) && (ActuatorArea > 1399.999))
                        {
                            if ((AirSupply < 120.001) && (AirSupply > 119.999))
                            {
                                VL = 0.0047;
                            }
                            else
                            {
                                VL = 0.00574;
                            }
                        }
                        else
                        {
                            VL = profVolumenStream[i];
                        }
                    }
                    else if ((ActuatorArea > profAirSupply[i]) && (ActuatorArea < profAirSupply[i + 1]))
                    {
                        double m = 0.0;
                        // A NaN slope is replaced by 1.
                        if (Double.IsNaN((profVolumenStream[i + 1] - profVolumenStream[i]) / (profAirSupply[i + 1] - profAirSupply[i])) == true)
                        {
                            m = 1;
                        }
                        else
                        {
                            m = (profVolumenStream[i + 1] - profVolumenStream[i]) / (profAirSupply[i + 1] - profAirSupply[i]);
                        }
                        double b = profVolumenStream[i] - m * profAirSupply[i];
                        VL = m * ActuatorArea + b;
                    }
                }
            }

            double AA = 0.0;
            for (int i = 0; i < MovingTime.Length; i++)
            {
                // Each of the 13 steps adds VE × (time constant + VL over the supply-area term +
                // (Pressure1 + 1.0132)/(Pressure2 − Pressure1)) × time constant × moving time. A
                // NaN term resets AA to the -1 marker.
                if (Double.IsNaN(VE * (profMixingTimeConstant[i] + VL / (AirSupply / AirSupplyConv * (ActuatorArea / ActAreaConv)) + (Pressure1 + 1.0132) / (Pressure2 - Pressure1)) * profMixingTimeConstant[i] * MovingTime[i]))
                {
                    AA = -1.0;
                }
                else
                {
                    AA += VE * (profMixingTimeConstant[i] + VL / (AirSupply / AirSupplyConv * (ActuatorArea / ActAreaConv)) + (Pressure1 + 1.0132) / (Pressure2 - Pressure1)) * profMixingTimeConstant[i] * MovingTime[i];
                }
            }

            #endregion

            #region //Berechnung des Gesamtluftverbauchs und der Energieaufnahme des elektr Verstellmagneten

            double TotalVolumeConsumption = 0.0;
            double AirConsumption = 0.0;

            // A valid result needs a positive area and both pressures positive, a nonzero
            // direction, an area below 2800.001, and AA not equal to -1. Anything else yields -1
            // for both outputs.
            if ((ActuatorArea > 0) && (Pressure1 > 0) && (Pressure2 > 0) && (UpDirection != 0) && (ActuatorArea < 2800.001) && (AA != -1.0))
            {
                // For example, AA = 2 and StrokeLength = 15 give 2/15 × 0.27 × 1000 / 1.293 ≈
                // 27.84.
                TotalVolumeConsumption = (AA / StrokeLength) * 0.27 * 1000 / 1.293;
                AirConsumption = AA;
            }
            else
            {
                TotalVolumeConsumption = -1;
                AirConsumption = -1;
            }

            #endregion
            // The cast requires "OperatingMode" to hold an IOperatingMode.
            IOperatingMode OperatingMode = (IOperatingMode)a_info.getAdditionalValue("OperatingMode");
            int CurrentLevel = OperatingMode.getUserLevel();

            // At user level 2, item 19 is assigned its own value and item 20 is not touched, so no
            // computed value is written.
            if (CurrentLevel == 2)
            {
                a_params[19].doubleValue = a_params[19].doubleValue;
            }
            else if ((TotalVolumeConsumption < -0.999) && (TotalVolumeConsumption > -1.001))
            {
                a_params[19].Value = "Fehler, siehe Tooltip";
                a_params[20].Value = "Fehler, siehe Tooltip";
            }
            else
            {
                a_params[19].doubleValue = TotalVolumeConsumption;
                a_params[20].doubleValue = AirConsumption;
            }

            return true;

        }

        #endregion

        #region //calculateAirConsumptionkg: Berechnung des Luftverbrauch pro Tag

        /// <summary>
        /// Does no calculation. Only at user level 2 does it assign item 0 its own value. At every
        /// other level it leaves the list as it is.
        /// </summary>
        public static CSimpleActionResult calculateAirConsumptionKG(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            IOperatingMode OperatingMode = (IOperatingMode)a_info.getAdditionalValue("OperatingMode");
            int CurrentLevel = OperatingMode.getUserLevel();

            if (CurrentLevel == 2)
            {
                a_params[0].doubleValue = a_params[0].doubleValue;
            }

            return true;
        }
        #endregion

        #region //calculateElectricEnergyConsumption: Berechnung des elektrischen Energieverbrauch

        public static CSimpleActionResult calculateElectricEnergyConsumption(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            double thirdWayTime = a_params[0].doubleValue;
            // Item 1 is the output. Item 0 is a time in seconds, converted to hours by dividing by
            // 3600.
            int electricPositioner = a_params[2].intValue;    // 0 = false, 1 = true

            // For example, 7200 s gives 0.0000996 × 2 = 0.0001992.
            double electricEnergyConsumption = 0.0000996 * ((thirdWayTime / 3600.0));  // in Watt

            // Without an electric positioner, the result becomes the -1 marker, which is later
            // shown as the error text.
            if (electricPositioner == 0)
            {
                electricEnergyConsumption = -1;
            }

            IOperatingMode OperatingMode = (IOperatingMode)a_info.getAdditionalValue("OperatingMode");
            int CurrentLevel = OperatingMode.getUserLevel();

            if (CurrentLevel == 2)
            {
                a_params[1].doubleValue = a_params[1].doubleValue;
            }
            else if ((electricEnergyConsumption < -0.999) && (electricEnergyConsumption > -1.001))
            {
                a_params[1].Value = "Fehler, siehe Tooltip";
            }
            else
            {
                a_params[1].doubleValue = electricEnergyConsumption;
            }

            return true;
        }

        #endregion

        #region //calculateEnergySavingPotential: Energieersparnis

        /// <summary>
        /// Reads items 0 to 6 and 8, the 22 histogram bins in items 9 to 30, and writes item 7. The
        /// list therefore needs at least 31 entries.
        /// </summary>
        public static CSimpleActionResult calculateEnergySavingPotential(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {

            int positionerType = a_params[0].intValue;
            int exponent = a_params[1].intValue;
            double pressureDropMinimum = a_params[2].doubleValue;
            double pressureDropRated = a_params[3].doubleValue;
            double pressureDropMaximum = a_params[4].doubleValue;
            int upDirection = a_params[5].intValue;
            int flow2travel = a_params[6].intValue;
            int calculatedVelocity = a_params[8].intValue;
            double[] po = new double[22];
            for (int i = 0; i < 22; i++)
            {
                po[i] = a_params[i + 9].doubleValue;
            }
            double currentAverage = 0.0;
            // The last positive bin decides currentAverage as (5y − 2.5)/100, capped at 1.0. Bin
            // 10 gives 0.475, bin 21 gives 1.025 capped to 1.0, and bin 0 gives -0.025. If no bin
            // is positive, the value stays 0.
            for (int y = 0; y < 22; y++)
            {
                if (po[y] > 0.0)
                {
                    currentAverage = (((y * 5) - 2.5) / 100.0);

                    if (currentAverage > 1.0)
                    {
                        currentAverage = 1.0;
                    }

                }
            }

            double effectivePressureDrop = 0.0;
            // Directions 1, 2, 4, 6 and 8 use the fourth power of currentAverage, and all other
            // directions use the square. The single | still gives a plain OR here.
            if ((upDirection == 1) | (upDirection == 2) | (upDirection == 4) | (upDirection == 6) | (upDirection == 8))
            {
                effectivePressureDrop = Math.Pow(currentAverage, 4) * pressureDropMinimum;
            }
            else
            {
                effectivePressureDrop = Math.Pow(currentAverage, 2) * pressureDropMinimum;
            }

            double pressureDrop = 0;
            if (flow2travel == 0)
            {
                pressureDrop = pressureDropRated;
            }
            else
            {
                pressureDrop = pressureDropMaximum;
            }

            // Adds 1.0132 to the chosen rated or maximum drop before it enters the logarithmic
            // formula.
            pressureDrop = pressureDrop + 1.0132;

            double CPr = 0.0;
            // Exponent 0 reduces to (1 − currentAverage^n) × 100. For example, 0.5 squared gives
            // 75, which the cap below lowers to 70. Exponents 1 and 2 use the logarithmic ratio,
            // and any other exponent gives -1.
            if (exponent == 0)
            {
                CPr = (1 - (effectivePressureDrop / pressureDropMinimum)) * 100;
            }
            else if ((exponent == 1) | (exponent == 2))
            {
                CPr = (1 - (Math.Log10(1 - (effectivePressureDrop / (pressureDrop - pressureDropMinimum + effectivePressureDrop))) / Math.Log10(1 - (pressureDropMinimum / pressureDrop)))) * 100;
            }
            else
            {
                CPr = -1;
            }

            // The cap of 70 is applied before the validity checks, so a -1 passes through it
            // unchanged.
            if (CPr > 70)
            {
                CPr = 70;
            }
            // A zero velocity flag, a zero minimum drop, a positioner type other than 1, or a NaN
            // result all force the -1 marker.
            if ((calculatedVelocity == 0) | (pressureDropMinimum == 0.0) | (!(positionerType == 1)) | (Double.IsNaN(CPr) == true))
            {
                CPr = -1;
            }

            IOperatingMode OperatingMode = (IOperatingMode)a_info.getAdditionalValue("OperatingMode");
            int CurrentLevel = OperatingMode.getUserLevel();

            if (CurrentLevel == 2)
            {
                a_params[7].doubleValue = a_params[7].doubleValue;
            }
            else if ((CPr < -0.999) && (CPr > -1.001))
            {
                a_params[7].Value = "Fehler, siehe Tooltip";
            }
            else
            {
                a_params[7].doubleValue = CPr;
            }

            return true;
        }

        #endregion

        #region //calculateThrottleCapacity: Drosselfaehigkeit

        /// <summary>
        /// Inputs are items 0 to 9 and 11, and the output is item 10. Any of several checks sets
        /// dblReturn to -1, and that blocks the calculation further down.
        /// </summary>
        public static CSimpleActionResult calculateThrottleCapacity(IList<ITreeItem> a_params, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            int intRegulation = a_params[0].intValue;
            double doubleFlowRate = a_params[1].doubleValue;
            double doublePressureOut = a_params[2].doubleValue;
            int intAVTOrDVT = a_params[3].intValue;
            int intDVTPressureOutMinimumOrMaximum = a_params[4].intValue;   // minimum = 0 maximum = 1
            double doubleDVTPressureOutMinimum = a_params[5].doubleValue;
            double doubleDVTPressureOutMaximum = a_params[6].doubleValue;
            double doubleEnthropyCoefficient = a_params[8].doubleValue;
            double doubleEnthropy = a_params[7].doubleValue;
            int intFlowCharacteristicSensitive = a_params[9].intValue;      // true = 1, false = 0
            int intFlowChracteristicState = a_params[11].intValue;
            double dblReturn = 0.0;

            // Flow rate is divided by 3600, and the outlet pressure is multiplied by 100000.
            doubleFlowRate = doubleFlowRate * 1.0 / 3600.0;
            doublePressureOut = doublePressureOut * 100000.0;

            //Adiabatenkonstante und Vorfaktor
            double Vf = 0.0;
            // A sensitivity flag of 0 or 1 picks the factor. Any other value leaves Vf at 0 and
            // marks the result -1.
            if (intFlowCharacteristicSensitive == 0)
            {
                Vf = 0.69;
            }
            else if (intFlowCharacteristicSensitive == 1)
            {
                Vf = 0.54;
            }
            else
            {
                dblReturn = -1;
            }

            if (intAVTOrDVT != 1)
            {
                dblReturn = -1;
            }

            double doublePressureIn;
            if (intDVTPressureOutMinimumOrMaximum == 0)
            {
                doublePressureIn = doubleDVTPressureOutMinimum;
            }
            else
            {
                doublePressureIn = doubleDVTPressureOutMaximum;
            }

            // The chosen minimum or maximum pressure gets 1.0132 added, then is multiplied by
            // 100000, in the same way as the outlet pressure above.
            doublePressureIn = (doublePressureIn + 1.0132) * 100000.0;

            //Volumenstrom am Ventil
            double doubleVolumeCurrent = doublePressureIn * doubleFlowRate;

            if (intFlowChracteristicState == 0)
            {
                dblReturn = -1;
            }

            // This is an exact comparison with -1. Only the marker set by the checks above skips
            // the calculation.
            if (dblReturn != -1)
            {
                /*einfache Berechnung*/
                if (intRegulation == 0)
                {
                    // For example, a flow rate of 3600 becomes 1, and an outlet pressure of 2
                    // becomes 200000, so the result is 0.001 × 1 × 200000 = 200.
                    dblReturn = 0.001 * doubleFlowRate * doublePressureOut;
                }
                else
                {
                    //kritische Enthalpieziffer
                    double procriticalE = (doubleEnthropyCoefficient / (doubleEnthropyCoefficient - 1)) * ((Vf * doubleEnthropyCoefficient * 0.442) / (1.4 * Math.Pow(0.31 + 0.122 * doubleEnthropyCoefficient, 2)));
                    double procriticalpressureratio = 1 - Math.Pow(2 / (doubleEnthropyCoefficient + 1), procriticalE);

                    // The same expression is evaluated twice. If it is NaN, for example when the
                    // log of a non-positive value is taken because the outlet pressure reaches the
                    // inlet pressure, the result becomes -1.
                    if (Double.IsNaN(doubleVolumeCurrent * (doublePressureIn / doubleEnthropy) * (doubleEnthropyCoefficient / (doubleEnthropyCoefficient + 1)) * (Math.Log10(1 - (doublePressureOut / doublePressureIn)) / Math.Log10(1 - procriticalpressureratio)) * 0.001) == true)
                    {
                        dblReturn = -1;
                    }
                    else
                    {
                        //Normvolumenstrom
                        dblReturn = (doubleVolumeCurrent * (doublePressureIn / doubleEnthropy) * (doubleEnthropyCoefficient / (doubleEnthropyCoefficient + 1)) * (Math.Log10(1 - (doublePressureOut / doublePressureIn)) / Math.Log10(1 - procriticalpressureratio)) * 0.001);
                    }

                }
            }

            IOperatingMode OperatingMode = (IOperatingMode)a_info.getAdditionalValue("OperatingMode");
            int CurrentLevel = OperatingMode.getUserLevel();

            if (CurrentLevel == 2)
            {
                a_params[10].doubleValue = a_params[10].doubleValue;
            }
            else if ((dblReturn < -0.999) && (dblReturn > -1.001))
            {
                a_params[10].Value = "Fehler, siehe Tooltip";
            }
            else
            {
                a_params[10].doubleValue = dblReturn;
            }

            return true;

        }
        #endregion
    }
}
