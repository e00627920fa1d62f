/*
 * Holds one medium's densities, filling limits, capacities and differential-pressure limits, and
 * derives them from a container and a container system in init. init works in a fixed order, and
 * later steps read values that earlier steps wrote. It first fixes the relative volume and the
 * reference end value, and can back-solve the three densities from demanded pressures. It then
 * derives the load and operating filling limits, the mixed density and the capacities, and finally
 * the minimum and maximum differential pressures. The two conversion methods undo each other for
 * every supported unit and read the stored standard-gas and fluid densities, so those must be set
 * before converting.
 */
using System;

using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Containers;

namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    /// <summary>
    /// <see cref="IListMedium">Medium</see> DataType implementation of Standard Trovis5007
    /// </summary>
    public class CMedium : CNotifyPropertyChangedObject, IListMedium
    {
        #region IListMedium Members

        /// <see cref="IListMedium.demandedMaxDifferentialPressure"/>
        public double demandedMaxDifferentialPressure { get; set; }
        /// <see cref="IListMedium.demandedMinDifferentialPressure"/>
        public double demandedMinDifferentialPressure { get; set; }
        /// <see cref="IListMedium.isGasColumnCorrectionActive"/>
        public bool isGasColumnCorrectionActive { get; set; }
        /// <see cref="IListMedium.isPressureAdded"/>
        public bool isPressureAdded { get; set; }

        /// <see cref="IListMedium.loadFillingLimit"/>
        public double loadFillingLimit
        {
            get { return m_fLoadFillingLimit; }
            set { m_fLoadFillingLimit = value; }
        }
        
        /// <see cref="IListMedium.mediumFlags"/>
        public EMediumFlags mediumFlags { get; set; }
        /// <see cref="IListMedium.operatingPressure"/>
        public double operatingPressure { get; set; }
        /// <see cref="IListMedium.referenceEndValue"/>
        public double referenceEndValue { get; set; }

        /// <see cref="IListMedium.relativeVolume"/>
        public double relativeVolume
        {
            get { return m_fRelativeVolume; }
            set { m_fRelativeVolume = value; }
        }

        /// <see cref="IListMedium.rhoContainer"/>
        public double rhoContainer
        {
            get { return m_fRhoContainer; }
            set { m_fRhoContainer = value; }
        }

        /// <see cref="IListMedium.rhoFluid"/>
        public double rhoFluid
        {
            get { return m_fRhoFluid; }
            set { m_fRhoFluid = value; }
        }

        /// <see cref="IListMedium.rhoMeasuringLine"/>
        public double rhoMeasuringLine
        {
            get { return m_fRhoMeasuringLine; }
            set { m_fRhoMeasuringLine = value; }
        }

        /// <see cref="IListMedium.rhoMixed"/>
        public double rhoMixed
        {
            get { return m_fRhoMixed; }
            set { m_fRhoMixed = value; }
        }

        /// <see cref="IListMedium.rhoStandardGas"/>
        public double rhoStandardGas
        {
            get { return m_fRhoStandardGas; }
            set { m_fRhoStandardGas = value; }
        }

        /// <see cref="IListMedium.shrinkFactor"/>
        public double shrinkFactor
        {
            get { return m_fShrinkFactor; }
            set { m_fShrinkFactor = value; }
        }

        /// <see cref="IListMedium.usePressureData"/>
        public bool usePressureData { get; set; }
        /// <see cref="IListMedium.code"/>
        public string code { get; set; }

        /// <see cref="IListMedium.IsMaxDP100Valid"/>
        public bool IsMaxDP100Valid
        {
            get { return m_isMaxDP100Valid; }
            set
            {
                // The event fires only on a real change, so assigning the same value again raises
                // nothing. In this class only the two DP100 validity flags raise notifications at
                // all.
                if (value != m_isMaxDP100Valid)
                {
                    m_isMaxDP100Valid = value;

                    raisePropertyChangedEvent("IsMaxDP100Valid");
                }
            }
        }

        /// <see cref="IListMedium.IsMinDP100Valid"/>
        public bool IsMinDP100Valid
        {
            get { return m_isMinDP100Valid; }
            set
            {
                if (value != m_isMinDP100Valid)
                {
                    m_isMinDP100Valid = value;

                    raisePropertyChangedEvent("IsMinDP100Valid");
                }
            }
        }

        /// <see cref="IListMedium.maxCapacityNominal"/>
        public double maxCapacityNominal { get; set; }
        
        /// <see cref="IListMedium.maxDifferentialPressure"/>
        public double maxDifferentialPressure { get; set; }
        
        /// <see cref="IListMedium.minDifferentialPressure"/>
        public double minDifferentialPressure { get; set; }

        /// <see cref="IListMedium.operatingFillingLimit"/>
        public double operatingFillingLimit
        {
            get { return m_fOperatingFillingLimit; }
            set { m_fOperatingFillingLimit = value; }
        }

        /// <see cref="IListMedium.safeCapacityNominal"/>
        public double safeCapacityNominal { get; set; }
        /// <see cref="IListMedium.unit"/>
        public EMediumUnit unit { get; set; }
        /// <see cref="IListMedium.usableCapacityWork"/>
        public double usableCapacityWork { get; set; }

        /// <see cref="IListMedium.convertFromCubicMetersToUnit"/>
        public double convertFromCubicMetersToUnit(double a_fBaseValue, EMediumUnit a_unit,
                                                   double a_fRelativeVolume)
        {
            // Converts cubic meters to the requested unit. Mass units go through the standard-gas
            // density, PERCENT is relative to the passed volume, and LITER scales by the ratio of
            // standard-gas density to fluid density. Example for LITER with rhoStandardGas 0.8, a
            // base of 10 and rhoFluid 500: 0.8 * 10 * 1000 / 500 gives 16.
            switch (a_unit)
            {
                case EMediumUnit.KILOGRAM:
                    return m_fRhoStandardGas * a_fBaseValue;
                case EMediumUnit.CUBIC_METER:
                    return a_fBaseValue;
                case EMediumUnit.CUBIC_FEET:
                    return a_fBaseValue * CUBIC_FEET_PER_CUBIC_METER;
                case EMediumUnit.POUND:
                    return m_fRhoStandardGas * a_fBaseValue * KILOGRAMM_PER_POUND;
                case EMediumUnit.PERCENT:
                    // Example: a base of 50 with a relative volume of 200 gives 25 percent. A
                    // relative volume of 0 yields infinity or NaN, not an exception, because this
                    // is double arithmetic.
                    return (a_fBaseValue / a_fRelativeVolume) * 100.0;
                case EMediumUnit.LITER:
                    return (m_fRhoStandardGas * a_fBaseValue * THOUSAND) / m_fRhoFluid;
                default:
                    throw new NotSupportedException(String.Format("Unknown or not supported unit {0}!", a_unit));
            }
        }

        /// <see cref="IListMedium.convertFromUnitToCubicMeters"/>
        public double convertFromUnitToCubicMeters(double a_fValue, EMediumUnit a_unit, double a_fRelativeVolume)
        {
            // Each case undoes the matching case of convertFromCubicMetersToUnit. For LITER, 16
            // with rhoFluid 500 and rhoStandardGas 0.8 gives 16 * 500 / 800 = 10 again. Units
            // outside the switch throw NotSupportedException in both directions.
            switch (a_unit)
            {
                case EMediumUnit.KILOGRAM:
                    return a_fValue / m_fRhoStandardGas;
                case EMediumUnit.CUBIC_METER:
                    return a_fValue;
                case EMediumUnit.CUBIC_FEET:
                    return a_fValue / CUBIC_FEET_PER_CUBIC_METER;
                case EMediumUnit.POUND:
                    return a_fValue / (m_fRhoStandardGas * KILOGRAMM_PER_POUND);
                case EMediumUnit.PERCENT:
                    // a_fValue is a percentage of a_fRelativeVolume, so this inverts
                    // convertFromCubicMetersToUnit.
                    return (a_fValue * a_fRelativeVolume) / 100.0;
                case EMediumUnit.LITER:
                    return (a_fValue * m_fRhoFluid) / (m_fRhoStandardGas * THOUSAND);
                default:
                    throw new NotSupportedException(String.Format("Unknown or not supported unit {0}!", a_unit));
            }
        }

        /// <see cref="IListMedium.getCapacityNominalForVolume"/>
        public double getCapacityNominalForVolume(double a_fVolume)
        {
            // Scales the volume by the cube of shrinkFactor and by the ratio of fluid density to
            // standard-gas density. Example: volume 2, shrinkFactor 1, rhoFluid 600 and
            // rhoStandardGas 1.2 give 1000.
            return a_fVolume * Math.Pow(shrinkFactor, 3) * rhoFluid / rhoStandardGas;
        }

        /// <see cref="IListMedium.init"/>
        public void init(CContainer a_container, CContainerSystem a_containerSystem)
        {
            // Without gas column correction the measuring line gets the container density. This
            // makes the static column term of the demanded-pressure formula below drop out.
            if (!isGasColumnCorrectionActive)
            {
                rhoMeasuringLine = rhoContainer;
            }

            // SAFE capacity bases the relative volume on the container's permissible volume; any
            // other mode uses its full volume. Both are then scaled by shrinkFactor cubed, the
            // same scaling that getCapacityNominalForVolume applies.
            relativeVolume = (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE ?
                              a_container.permissibleVolume : a_container.volume);
            relativeVolume *= Math.Pow(shrinkFactor, 3);

            if (usePressureData)
            {
                // Unless the user changed the reference end value, it is derived from fluid
                // density and relative volume. Otherwise the stored value is read as a quantity in
                // unit and converted to cubic meters. A NaN result, such as from 0/0, is stored as
                // 0.
                if ((mediumFlags & EMediumFlags.REFERENCE_END_VALUE_CHANGED) != EMediumFlags.REFERENCE_END_VALUE_CHANGED)
                {
                    referenceEndValue = Double.IsNaN((rhoFluid * relativeVolume) / rhoStandardGas) ?
                                        0 : ((rhoFluid * relativeVolume) / rhoStandardGas);
                }
                else
                {
                    referenceEndValue = Double.IsNaN(convertFromUnitToCubicMeters(referenceEndValue, 
                                                                                  unit, 
                                                                                  relativeVolume)) ?
                                        0 : convertFromUnitToCubicMeters(referenceEndValue, unit, relativeVolume);
                }

                // fl is the filling height that matches the chosen nominal capacity. It is scaled
                // linearly by shrinkFactor, while the volumes above use its cube.
                double fl = (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE ?
                             a_container.permissibleHeight : a_container.staticColumn);
                fl *= shrinkFactor;

                // The demanded maximum is recomputed only when the nominal capacity type changed
                // flag is set. Filling height, measuring line and static column each contribute
                // height times a density difference. The sum times gravity is divided by 100, a
                // factor the back-solve below multiplies out again.
                if ((mediumFlags & EMediumFlags.NOMINAL_CAPACITY_TYPE_CHANGED) == EMediumFlags.NOMINAL_CAPACITY_TYPE_CHANGED)
                {
                    demandedMaxDifferentialPressure = (fl * (rhoFluid - rhoContainer) +
                                                      a_container.measuringLineHeight * (rhoFluid - rhoMeasuringLine) +
                                                      a_container.staticColumn * (rhoContainer - rhoMeasuringLine))
                                                      * CTrovis5007Constants.GRAVITY / 100.0;
                }

                // The three densities are back-solved from the reference end value and the
                // demanded pressure band, overwriting the stored densities, so every later step of
                // init uses these derived values. rhoContainer comes from the span between
                // demanded maximum and minimum pressure over the filling height. rhoMeasuringLine
                // is chosen so that the height-weighted sum matches the demanded minimum. A zero
                // fl or a zero combined height gives infinity or NaN, not an exception.
                rhoFluid = (referenceEndValue * rhoStandardGas) / relativeVolume;
                rhoContainer = rhoFluid - ((demandedMaxDifferentialPressure - demandedMinDifferentialPressure) * 100.0)
                                          / (fl * CTrovis5007Constants.GRAVITY);
                rhoMeasuringLine = (a_container.staticColumn * rhoContainer +
                                    a_container.measuringLineHeight * rhoFluid -
                                    demandedMinDifferentialPressure * 100.0 / CTrovis5007Constants.GRAVITY)
                                    / (a_container.staticColumn + a_container.measuringLineHeight);
            }
            else
            {
                referenceEndValue = Double.IsNaN((rhoFluid * relativeVolume) / rhoStandardGas) ?
                                    0 : ((rhoFluid * relativeVolume) / rhoStandardGas);
            }

            // For a vehicle with nonzero weight, the payload limits the filling: 100 * maxPayload
            // is divided by the mass of a full container, then capped at the permissible filling
            // limit. Example: payload 1000, rhoFluid 500, volume 4 and shrinkFactor 1 give 50
            // percent, which is kept if the permissible limit is 85.
            if (a_containerSystem.isVehicle && (a_containerSystem.vehicleWeight != 0.0d))
            {
                loadFillingLimit = (100.0 * a_containerSystem.maxPayload) / (rhoFluid * a_container.volume *
                                                                             Math.Pow(shrinkFactor, 3));

                if (loadFillingLimit > a_container.permissibleFillingLimit)
                {
                    loadFillingLimit = a_container.permissibleFillingLimit;
                }
            }
            else
            {
                loadFillingLimit = a_container.permissibleFillingLimit;
            }

            // When the user set the mixed density, the operating filling limit is derived from it
            // and rounded to a whole percent. SAFE mode rounds to even, other modes round away
            // from zero. Example outside SAFE: loadFillingLimit 80, rhoMixed 300 and rhoFluid 600
            // give 40.
            if ((mediumFlags & EMediumFlags.MIXED_DENSITY_CHANGED) == EMediumFlags.MIXED_DENSITY_CHANGED)
            {
                if (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE)
                {
                    operatingFillingLimit = Math.Round((100.0 * a_container.permissibleFillingLimit * rhoMixed) /
                                                        (rhoFluid * loadFillingLimit),
                                                       MidpointRounding.ToEven);
                }
                else
                {
                    operatingFillingLimit = Math.Round(loadFillingLimit * rhoMixed / rhoFluid,
                                                       MidpointRounding.AwayFromZero);
                }
            }

            // The operating limit may not exceed 100 percent in SAFE mode, or the load filling
            // limit in other modes. This cap applies whether or not the value was just derived.
            double fMaxLimit = a_containerSystem.nominalCapacity == ENominalCapacity.SAFE ? 100.0 : loadFillingLimit;

            if (operatingFillingLimit > fMaxLimit)
            {
                operatingFillingLimit = fMaxLimit;
            }

            // Otherwise the mixed density is derived the other way round, from the operating
            // limit. Outside SAFE, 40 * 600 / 80 gives back the 300 of the example above.
            if ((mediumFlags & EMediumFlags.MIXED_DENSITY_CHANGED) != EMediumFlags.MIXED_DENSITY_CHANGED)
            {
                if (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE)
                {
                    rhoMixed = (rhoFluid * loadFillingLimit * operatingFillingLimit) /
                               (100.0 * a_container.permissibleFillingLimit);
                }
                else
                {
                    rhoMixed = Double.IsNaN((operatingFillingLimit * rhoFluid) /
                                            loadFillingLimit) ? 0 : (operatingFillingLimit * rhoFluid) / loadFillingLimit;
                }
            }

            // The capacities build on each other. The safe capacity is the nominal maximum scaled
            // by loadFillingLimit percent. The usable work capacity is the capacity selected by
            // the nominal capacity mode, scaled by operatingFillingLimit percent. NaN results
            // become 0.
            maxCapacityNominal = Double.IsNaN(getCapacityNominalForVolume(a_container.volume)) ?
                                 0 : getCapacityNominalForVolume(a_container.volume);
            safeCapacityNominal = Double.IsNaN(maxCapacityNominal * loadFillingLimit / 100.0) ?
                                  0 : maxCapacityNominal * loadFillingLimit / 100.0;
            // The enum value 0 selects the full nominal capacity; any other value selects the safe
            // capacity.
            double currentCapacity = (int)a_containerSystem.nominalCapacity == 0 ?
                                     maxCapacityNominal :
                                     safeCapacityNominal;
            usableCapacityWork = Double.IsNaN(currentCapacity * operatingFillingLimit / 100.0) ?
                                 0 : currentCapacity * operatingFillingLimit / 100.0;
            // The minimum differential pressure is taken at level 0 and rounded to a whole number;
            // the maximum below is not rounded.
            minDifferentialPressure = Math.Round(a_containerSystem.calculateDifferentialPressure(0, a_container, this),
                                                 MidpointRounding.AwayFromZero);

            double nTemp = a_container.staticColumn;

            // In SAFE mode the maximum is evaluated at the level that holds loadFillingLimit
            // percent of the container volume, instead of at the static column.
            if (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE)
            {
                nTemp = a_container.getLevelForVolume((loadFillingLimit * a_container.volume) / 100.0);
            }

            maxDifferentialPressure = a_containerSystem.calculateDifferentialPressure(nTemp,
                                                                                      a_container,
                                                                                      this);

            // With pressure data, the computed pressures are clamped into the demanded band.
            // Without it, the demanded band is copied from the computed values, and a negative
            // minimum is raised to 0.
            if (usePressureData)
            {
                if (maxDifferentialPressure > demandedMaxDifferentialPressure)
                {
                    maxDifferentialPressure = demandedMaxDifferentialPressure;
                }
                if (minDifferentialPressure < demandedMinDifferentialPressure)
                {
                    minDifferentialPressure = demandedMinDifferentialPressure;
                }
            }
            else
            {
                demandedMaxDifferentialPressure = maxDifferentialPressure;
                demandedMinDifferentialPressure = minDifferentialPressure < 0 ? 0 : minDifferentialPressure;
            }
        }

        #endregion

        #region private fields

        private double m_fRelativeVolume;
        private double m_fRhoFluid;
        private double m_fRhoContainer;
        private double m_fRhoMeasuringLine;
        private double m_fRhoMixed;
        private double m_fRhoStandardGas;
        private double m_fShrinkFactor;

        #endregion
        #region private but injected fields

        /// <summary>
        /// Both filling limits start at 100 percent, so they report no restriction until init or a
        /// setter writes them.
        /// </summary>
        private double m_fLoadFillingLimit = 100.0;
        private double m_fOperatingFillingLimit = 100.0;

        private bool m_isMaxDP100Valid;
        private bool m_isMinDP100Valid;

        #endregion
        #region private constants

        private const double CUBIC_FEET_PER_CUBIC_METER = 35.314667;
        private const double KILOGRAMM_PER_POUND = 2.2046226; // definition of the international pound
        private const double THOUSAND = 1000.0;

        #endregion
    }
}
