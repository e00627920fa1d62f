using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.TrovisLogic.Services;
using IXRIRIO.Common;

namespace IXRIRIO.StandardTrovis5007_TV4
{
    /// <summary>
    /// Factory-class for all media related objects
    /// </summary>
    public class CMediaFactory
    {
        #region Properties

        /// <summary> Contains the error messages </summary>
        public static string eventMessage
        {
            // Shared static state: every factory call on any thread reads and overwrites the same
            // message.
            get;
            private set;
        } = String.Empty;

        /// <summary> Contains the validity </summary>
        public static bool isValid
        {
            // Static and shared like eventMessage; approximateValue clears it, and the update
            // methods set or reset it afterwards.
            get;
            private set;
        } = true;

        #endregion

        #region Functions

        /// <summary>
        /// Approximates a value by using a binary search algorithm to find the value of the function
        /// </summary>
        /// <param name="a_fValue"> The target value </param>
        /// <param name="a_fMaxResultValue"> The maximally permissible value </param>
        /// <param name="a_calculateValue"> 
        /// The function for which the calculation is performed.
        /// The function takes the individual approximation value (declared as a dot) and returns the result of the function (declared by y).
        /// Example: f(x) = 2*x + 1, so we need:
        ///     a_fValue = 5 
        ///     a_fMaxResultValue = 20;  
        ///     a_calculateValue = (x) => 2*x + 1;
        /// </param>
        /// <returns> Returns the approximation corresponding to the target value </returns>
        public static double approximateValue(double a_fValue, double a_fMaxResultValue, Func<double, double> a_calculateValue)
        {
            // Define the search limits and specify the precision
            double fMax = a_fMaxResultValue;
            // The search only covers [0, a_fMaxResultValue], so the function is assumed to
            // increase over that range and reach the target inside it.
            double fMin = 0;
            double precision = 0.0000001;

            // Define auxiliary container
            double resultValue = 0;
            // Starting both the result and the previous result at 0 means a target of 0 skips the
            // loop and returns 0 without calling the function.
            double prevResultValue = 0;
            double midEstimate = 0;

            // Example from the summary: f(x)=2x+1, target 5, max 20 first tries 10 (f=21, too
            // high), then 5 (f=11), 2.5 (f=6), and converges on 2.
            while(Math.Abs(a_fValue - resultValue) > precision)
            {
                // Bisects the subinterval [fMin;fMax] and calculate the result
                midEstimate = (fMax + fMin) / 2.0;
                prevResultValue = resultValue;

                // When the interval has shrunk below double resolution the midpoint repeats and
                // gives the same result, which the check below then reports as invalid.
                resultValue = a_calculateValue(midEstimate);

                // Check for data validity
                if(prevResultValue == resultValue)
                {
                    // Any two equal successive results, including a flat region of the function,
                    // end the search as a failure and return 0.
                    eventMessage = "Invalid container dimensions!";
                    isValid = false;
                    return 0.0;
                }

                // Shrinks the search subinterval to the half, where the necessary value lies
                if(resultValue > a_fValue)
                {
                    fMax = midEstimate;
                }
                else
                {
                    fMin = midEstimate;
                }
            }

            return midEstimate;
        }

        /// <summary>
        /// Updates the container data.
        /// </summary>
        /// <param name="a_parameters">The parameters array.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_knownParametersForBall">The known parameters for ball.</param>
        /// <param name="a_initialOffset">The initial.</param>
        /// <returns></returns>
        public static bool updateContainerData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, EKnownParameters a_knownParametersForBall, int a_initialOffset)
        {
            // A copy of the start offset is advanced by the readers so the writers below can
            // restart from the same position.
            int nOffset = a_initialOffset;

            // The container and characteristic are read back to back, so the characteristic block
            // must directly follow the container block in the list.
            CContainer obContainer = createContainerFromData(a_parameters, ref nOffset, a_knownParametersForBall);
            CCharacteristic characteristic = createCharacteristicFromData(a_parameters, ref nOffset);

            // The container is initialised from the characteristic's grid points before the
            // characteristic is recalculated from the container.
            obContainer.init(characteristic.gridPoints);
            if(!obContainer.isValid || !isValid)
            {
                // Here the flag is set back to true after an invalid container, unlike the
                // characteristic check below, which leaves it false.
                eventMessage = !String.IsNullOrEmpty(obContainer.validityMessage) ? obContainer.validityMessage : eventMessage;
                isValid = true;
            }

            // Recomputes the characteristic from the container using 1000 as the second argument.
            characteristic.init(obContainer, 1000);
            if(!characteristic.isValid)
            {
                eventMessage = !String.IsNullOrEmpty(characteristic.validityMessage) ? characteristic.validityMessage : eventMessage;
                isValid = false;
            }

            // Writers restart at the same offset so every value lands in the slot it was read
            // from.
            nOffset = a_initialOffset;
            extractDataFromContainer(obContainer, a_parameters, ref nOffset);
            extractDataFromCharacteristic(characteristic, a_parameters, ref nOffset);

            // Always returns true; validity is only reported through isValid and eventMessage.
            return true;
        }

        /// <summary>
        /// Updates the medium data.
        /// </summary>
        /// <param name="a_parameters">The parameters array.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_mediumFlag">The medium flag.</param>
        /// <param name="a_initialOffset">The initial offset.</param>
        /// <returns></returns>
        public static bool updateMediumData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, EMediumFlags a_mediumFlag, int a_initialOffset)
        {
            // Container, vehicle and medium blocks are read consecutively, in this order, and
            // written back in the same order.
            int fOffset = a_initialOffset;

            CContainer obContainer = createContainerFromData(a_parameters, ref fOffset);
            CContainerSystem obContainerSystem = createContainerSystemFromData(a_parameters, ref fOffset);
            CMedium obMedium = createMediumFromData(a_parameters, ref fOffset, a_mediumFlag);

            obContainer.init();
            if(!obContainer.isValid || !isValid)
            {
                eventMessage = !String.IsNullOrEmpty(obContainer.validityMessage) ? obContainer.validityMessage : eventMessage;
                isValid = true;
            }

            // The medium is computed from the already initialised container and the vehicle data.
            obMedium.init(obContainer, obContainerSystem);

            fOffset = a_initialOffset;
            extractDataFromContainer(obContainer, a_parameters, ref fOffset);
            extractDataFromContainerSystem(obContainerSystem, a_parameters, ref fOffset);
            extractDataFromMedium(obMedium, a_parameters, ref fOffset);
 
            return true;
        }

        /// <summary>
        /// Updates the container data by permissible value.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_permissibleParameter">The permissible parameter.</param>
        /// <param name="a_nOffset">The offset.</param>
        /// <returns></returns>
        public static bool updateContainerDataByPermissibleValue(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, EPermissibleParameter a_permissibleParameter, int a_nOffset)
        {
            // init container
            CContainer obContainer = createContainerFromData(a_parameters, ref a_nOffset);
            // No grid points are passed, so the container is built only from its dimensions and
            // the permissible parameter.
            obContainer.init((List<CGridPoint>)null, a_permissibleParameter);

            // Writing restarts at index 1, not at the offset passed in, so the container block is
            // assumed to begin there.
            a_nOffset = 1;
            extractDataFromContainer(obContainer, a_parameters, ref a_nOffset);

            return true;
        }

        /// <summary>
        /// Creates the characteristic from mediaulation data.
        /// </summary>
        /// <param name="a_parameters">The medium parameters.</param>
        /// <param name="a_nOffset">The offset.</param>
        /// <returns> Returns a new CCharacteristic object </returns>
        public static CCharacteristic createCharacteristicFromData(IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            CCharacteristic obResult = new CCharacteristic();

            // Layout: a grid point count followed by that many level/volume pairs; a count larger
            // than the remaining items throws ArgumentOutOfRangeException.
            obResult.gridPointCount = a_parameters[a_nOffset].intValue;

            a_nOffset++;
            for(int i = 0; i < obResult.gridPointCount; ++i)
            {
                // Values are stored scaled by 100000; for example 150000 becomes 1.5.
                obResult.gridPoints.Add(new CGridPoint() { level = a_parameters[a_nOffset].doubleValue * 0.00001, volume = a_parameters[a_nOffset + 1].doubleValue * 0.00001 });
                a_nOffset += 2;
            }

            return obResult;
        }

        /// <summary>
        /// Creates the container from mediaulation data.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_nOffset">The offset.</param>
        /// <returns>Returns a new CContainer object</returns>
        public static CContainer createContainerFromData(IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            return createContainerFromData(a_parameters, ref a_nOffset, EKnownParameters.DIAMETER_HEIGHT);
        }

        /// <summary>
        /// Creates the container from mediaulation data.
        /// </summary>
        /// <param name="a_parameters">The medium parameters.</param>
        /// <param name="a_nOffset">The offset.</param>
        /// <param name="a_knownParametersForBall">The known parameters for ball</param>
        /// <returns> Returns a new CContainer object </returns>
        public static CContainer createContainerFromData(IList<ITreeItem> a_parameters, ref int a_nOffset, EKnownParameters a_knownParametersForBall)
        {
            // Fixed item order: known parameters, type, bottom shape, diameter, height, radius,
            // flanging radius, volume, one skipped item, then the four permissible and line
            // values.
            EKnownParameters knownParameters = (EKnownParameters)a_parameters[a_nOffset].intValue;
            a_nOffset++;

            EContainerType type = (EContainerType)a_parameters[a_nOffset].intValue;
            a_nOffset++;

            EContainerBottomShape bottomShape = (EContainerBottomShape)a_parameters[a_nOffset].intValue;
            a_nOffset++;

            // Lengths are stored in thousandths; 2500 becomes 2.5.
            double diameter = a_parameters[a_nOffset].doubleValue * 0.001;
            a_nOffset++;

            double height = a_parameters[a_nOffset].doubleValue * 0.001;
            a_nOffset++;

            double r = a_parameters[a_nOffset].doubleValue * 0.001;
            // R comes from the same item's maximum value, scaled and rounded to a whole number,
            // not from a separate item.
            double R = Math.Round(a_parameters[a_nOffset].maxValue * 0.001);
            a_nOffset++;

            double re = a_parameters[a_nOffset].doubleValue * 0.001;
            a_nOffset++;

            // Volume is taken unscaled, unlike the lengths around it.
            double volume = a_parameters[a_nOffset].doubleValue;
            a_nOffset++;

            //for a Ball (kugel) the user may enter height, diameter or volume (with permissible height/volume)
            if(type == EContainerType.BALL)
            {
                switch(a_knownParametersForBall)
                {
                    case EKnownParameters.DIAMETER_VOLUME:
                    case EKnownParameters.DIAMETER_HEIGHT:
                        // When the diameter is known, the flanging radius is set equal to the
                        // radius.
                        re = r;
                        knownParameters = EKnownParameters.DIAMETER_HEIGHT;
                        break;

                    case EKnownParameters.HEIGHT:
                        // When only the height is known, the radius takes the flanging radius
                        // instead.
                        r = re;
                        knownParameters = EKnownParameters.DIAMETER_HEIGHT;
                        break;

                    case EKnownParameters.HEIGHT_VOLUME:
                    case EKnownParameters.VOLUME:
                        knownParameters = EKnownParameters.VOLUME;
                        break;

                    default:
                        // Any other enum value, including one cast from an unexpected integer,
                        // throws here.
                        throw new NotSupportedException(a_knownParametersForBall.ToString());
                }
            }

            CContainer obContainer = new CContainer(type, knownParameters, diameter, height, r, R, re, volume, bottomShape);
            // Skips the item after the volume, which the writer fills with the static column plus
            // the measuring line height.
            a_nOffset++;
            obContainer.permissibleHeight = a_parameters[a_nOffset].doubleValue;
            a_nOffset++;
            obContainer.permissibleVolume = a_parameters[a_nOffset].doubleValue;
            a_nOffset++;
            // The filling limit is stored in hundredths; 9500 becomes 95.
            obContainer.permissibleFillingLimit = a_parameters[a_nOffset].doubleValue * 0.01;
            a_nOffset++;
            obContainer.measuringLineHeight = a_parameters[a_nOffset].doubleValue * 0.001;
            a_nOffset++;

            return obContainer;
        }

        /// <summary>
        /// Creates the container system from parameters.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_nOffset">The offset.</param>
        /// <returns>Returns a new object </returns>
        public static CContainerSystem createContainerSystemFromData(IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            CContainerSystem obContainerSystem = new CContainerSystem();

            // Only the value 1 counts as a vehicle; every other value means no vehicle.
            obContainerSystem.isVehicle = a_parameters[a_nOffset].intValue == 1 ? true : false;
            a_nOffset++;
            obContainerSystem.permissibleTotalWeight = a_parameters[a_nOffset].intValue;
            a_nOffset++;
            obContainerSystem.vehicleWeight = a_parameters[a_nOffset].intValue;
            a_nOffset++;

            // maxPayload still holds its initial value here, so a stored payload differing from it
            // takes precedence and the vehicle weight is derived from it; for example total 40000
            // and payload 25000 give a vehicle weight of 15000.
            if(obContainerSystem.maxPayload != a_parameters[a_nOffset].intValue)
            {
                obContainerSystem.maxPayload = a_parameters[a_nOffset].intValue;
                obContainerSystem.vehicleWeight = obContainerSystem.permissibleTotalWeight - obContainerSystem.maxPayload;
            }
            else
            {
                // Otherwise the payload is derived: total 40000 minus vehicle 15000 gives 25000.
                obContainerSystem.maxPayload = obContainerSystem.permissibleTotalWeight - obContainerSystem.vehicleWeight;
            }

            a_nOffset++;
            obContainerSystem.nominalCapacity = (ENominalCapacity)a_parameters[a_nOffset].intValue;
            a_nOffset++;

            return obContainerSystem;
        }

        /// <summary>
        /// Creates the medium from parameters.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_nOffset">The offset.</param>
        /// <param name="a_mediumFlags">The medium flag.</param>
        /// <returns>Returns a new object</returns>
        public static CMedium createMediumFromData(IList<ITreeItem> a_parameters, ref int a_nOffset, EMediumFlags a_mediumFlags)
        {
            CMedium obMedium = new CMedium();
            obMedium.mediumFlags = a_mediumFlags;

            obMedium.code = a_parameters[a_nOffset].Value;
            a_nOffset++;
            obMedium.unit = (EMediumUnit)a_parameters[a_nOffset].intValue;
            a_nOffset++;
            // The shrink factor is stored scaled by 100000 and the densities below by 10000; 8500
            // becomes 0.85.
            obMedium.shrinkFactor = a_parameters[a_nOffset].doubleValue * 0.00001;
            a_nOffset++;

            obMedium.rhoFluid = a_parameters[a_nOffset].doubleValue * 0.0001;
            a_nOffset++;
            obMedium.rhoStandardGas = a_parameters[a_nOffset].doubleValue * 0.0001;
            a_nOffset++;
            obMedium.rhoContainer = a_parameters[a_nOffset].doubleValue * 0.0001;
            a_nOffset++;
            obMedium.rhoMeasuringLine = a_parameters[a_nOffset].doubleValue * 0.0001;
            a_nOffset++;
            obMedium.rhoMixed = a_parameters[a_nOffset].doubleValue * 0.0001;
            a_nOffset++;

            obMedium.loadFillingLimit = a_parameters[a_nOffset].intValue;
            a_nOffset++;
            // Read as an integer and scaled to hundredths, so the fractional part stored in the
            // item is dropped.
            obMedium.operatingFillingLimit = a_parameters[a_nOffset].intValue * 0.01;
            a_nOffset++;

            obMedium.isPressureAdded = Convert.ToBoolean(a_parameters[a_nOffset].intValue);

            a_nOffset++;
            obMedium.operatingPressure = a_parameters[a_nOffset].doubleValue * 0.001;

            // The pressure and weight items are not read here and are left for the device to fill.
            a_nOffset++; // pressure
            a_nOffset++; // weight

            obMedium.usePressureData = Convert.ToBoolean(a_parameters[a_nOffset].intValue);

            a_nOffset++;
            obMedium.demandedMinDifferentialPressure = a_parameters[a_nOffset].doubleValue * 0.01;
            a_nOffset++;
            obMedium.demandedMaxDifferentialPressure = a_parameters[a_nOffset].doubleValue * 0.01;
            a_nOffset++;
            obMedium.referenceEndValue = a_parameters[a_nOffset].doubleValue * 0.01;
            a_nOffset++;
            // Any nonzero integer switches the correction on.
            obMedium.isGasColumnCorrectionActive = Convert.ToBoolean((a_parameters[a_nOffset].intValue) != 0);
            a_nOffset++;
            obMedium.maxCapacityNominal = a_parameters[a_nOffset].intValue;
            a_nOffset++;
            obMedium.safeCapacityNominal = a_parameters[a_nOffset].intValue;
            a_nOffset++;
            obMedium.usableCapacityWork = a_parameters[a_nOffset].intValue;
            a_nOffset++;
            obMedium.minDifferentialPressure = a_parameters[a_nOffset].intValue;
            a_nOffset++;

            obMedium.maxDifferentialPressure = a_parameters[a_nOffset].intValue;
            a_nOffset++;

            return obMedium;
        }

        /// <summary>
        /// Extracts the characteristic data to medium parameters array object
        /// </summary>
        /// <param name="a_characteristic">The CCharacteristic object</param>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_nOffset">The offset.</param>
        public static void extractDataFromCharacteristic(CCharacteristic a_characteristic, IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            // Skips the grid point count, which is left as it was read; more points than the list
            // holds would overrun it.
            a_nOffset++;
            for(int i = 0; i < a_characteristic.gridPoints.Count; ++i)
            {
                // Dividing by the read scale reverses it, so a level of 1.5 is written back as
                // 150000.
                a_parameters[a_nOffset].doubleValue = a_characteristic.gridPoints[i].level / 0.00001;
                a_parameters[a_nOffset + 1].doubleValue = a_characteristic.gridPoints[i].volume / 0.00001;

                a_nOffset += 2;
            }
        }

        /// <summary>
        /// Extracts the container data to medium parameters array object
        /// </summary>
        /// <param name="a_container">The CContainer object</param>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_nOffset">The offset.</param>
        public static void extractDataFromContainer(CContainer a_container, IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            //skip known parameters, container type and container bottom shape
            a_nOffset += 3;

            // Only the first container end part supplies the radius and flanging radius; without
            // one, both items keep their previous values.
            CContainerEnd obBottom = (CContainerEnd)a_container.parts.FirstOrDefault(item => item is CContainerEnd);

            if(obBottom != null)
            {
                a_parameters[a_nOffset].doubleValue = obBottom.radius / 0.001;
                a_parameters[a_nOffset + 1].doubleValue = obBottom.flangingRadius / 0.001;
            }

            a_nOffset += 2;

            a_parameters[a_nOffset].doubleValue = a_container.diameter / 0.001;
            a_nOffset++;
            a_parameters[a_nOffset].doubleValue = a_container.height / 0.001;
            a_nOffset++;
            a_parameters[a_nOffset].doubleValue = a_container.volume;
            a_nOffset++;
            // This goes into the item the reader skips, so it is output only.
            a_parameters[a_nOffset].doubleValue = a_container.staticColumn + a_container.measuringLineHeight;
            a_nOffset++;

            a_parameters[a_nOffset].doubleValue = a_container.permissibleHeight;
            a_nOffset++;
            a_parameters[a_nOffset].doubleValue = a_container.permissibleVolume;
            a_nOffset++;
            a_parameters[a_nOffset].doubleValue = a_container.permissibleFillingLimit / 0.01;
            a_nOffset++;

            // skip measuring line height
            a_nOffset++;
        }

        /// <summary>
        /// Extracts the container system data to medium parameters array object.
        /// </summary>
        /// <param name="a_containerSysten">The CContainerSystem object.</param>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_nOffset">The offset.</param>
        public static void extractDataFromContainerSystem(CContainerSystem a_containerSysten, IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            //skip isVehicle
            a_nOffset++;

            a_parameters[a_nOffset].intValue = a_containerSysten.permissibleTotalWeight;
            a_nOffset++;
            a_parameters[a_nOffset].intValue = a_containerSysten.vehicleWeight;
            a_nOffset++;
            a_parameters[a_nOffset].intValue = a_containerSysten.maxPayload;
            a_nOffset++;

            // skip nominal capacity
            a_nOffset++;
        }

        /// <summary>
        /// Extracts the medium data to medium parameters array object
        /// </summary>
        /// <param name="a_medium">a medium object</param>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_nOffset">The offset.</param>
        public static void extractDataFromMedium(CMedium a_medium, IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            a_parameters[a_nOffset].Value = a_medium.code;
            a_nOffset++;

            // skip unit type
            a_nOffset++;

            // skip shrinkage factor
            a_nOffset++;

            a_parameters[a_nOffset].doubleValue = a_medium.rhoFluid / 0.0001;
            a_nOffset++;

            a_parameters[a_nOffset].doubleValue = a_medium.rhoStandardGas / 0.0001;
            a_nOffset++;

            a_parameters[a_nOffset].doubleValue = a_medium.rhoContainer / 0.0001;
            a_nOffset++;

            a_parameters[a_nOffset].doubleValue = a_medium.rhoMeasuringLine / 0.0001;
            a_nOffset++;

            // Convert.ToInt32 rounds half to even, so 0.00005 above an integer step can round
            // down.
            a_parameters[a_nOffset].intValue = Convert.ToInt32(a_medium.rhoMixed / 0.0001);
            a_nOffset++;
            // NaN is cast directly because Convert.ToInt32 throws OverflowException on NaN.
            a_parameters[a_nOffset].intValue = double.IsNaN(a_medium.loadFillingLimit) ? (int)(a_medium.loadFillingLimit) : Convert.ToInt32(a_medium.loadFillingLimit);
            a_nOffset++;

            a_parameters[a_nOffset].doubleValue = a_medium.operatingFillingLimit / 0.01;
            a_nOffset++;

            // add input pressure
            a_parameters[a_nOffset].intValue = a_medium.isPressureAdded == true ? 1 : 0;
            a_nOffset++;

            // Uses the named constant equal to the 0.001 scale that the reader applies.
            a_parameters[a_nOffset].doubleValue = a_medium.operatingPressure / CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            a_nOffset++;

            // pressure and physical filling limit - read only
            a_nOffset++;

            // physical filling limit - read only
            a_nOffset++;

            // skip use pressure data
            a_nOffset++;

            a_parameters[a_nOffset].doubleValue = a_medium.demandedMinDifferentialPressure / 0.01;
            a_nOffset++;
            a_parameters[a_nOffset].doubleValue = a_medium.demandedMaxDifferentialPressure / 0.01;
            a_nOffset++;
            // The reference end value is written in the medium's unit, with one hundredth as the
            // step.
            a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.referenceEndValue, a_medium.unit, a_medium.referenceEndValue) / 0.01;
            a_nOffset++;

            //skip CIsGasColumnCorrectionActive editable
            a_nOffset++;

            // The capacities are read unscaled as integers but are written back as doubles
            // converted into the medium's unit.
            a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.maxCapacityNominal, a_medium.unit, a_medium.referenceEndValue);
            a_nOffset++;

            a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.safeCapacityNominal, a_medium.unit, a_medium.referenceEndValue);
            a_nOffset++;

            a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.usableCapacityWork, a_medium.unit, a_medium.referenceEndValue);
            a_nOffset++;

            // Like the filling limit, NaN bypasses Convert.ToInt32, which would throw on it.
            a_parameters[a_nOffset].intValue = double.IsNaN(a_medium.minDifferentialPressure) ? (int)(a_medium.minDifferentialPressure) : Convert.ToInt32(a_medium.minDifferentialPressure);
            a_nOffset++;

            a_parameters[a_nOffset].intValue = double.IsNaN(a_medium.maxDifferentialPressure) ? (int)(a_medium.maxDifferentialPressure) : Convert.ToInt32(a_medium.maxDifferentialPressure);
            a_nOffset++;
        }

        #endregion
    }
}
