using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 3730 module database calls the hooks of the 3730 module and of the
    /// positioner helpers: key figures, the Kv characteristic from the module's characteristic
    /// table, the travel calibration and characteristic, the edit and post-edit routines, the
    /// validation and the global hook after a read.
    /// </summary>
    public class Trovis3730Tests
    {
        private const string ERROR_TEXT = "Fehler, siehe Tooltip";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts from the loaded defaults.
        /// </summary>
        private readonly CBaseDatabase m_database = new CBaseDatabase();
        private readonly COperatingMode m_operatingMode = new COperatingMode();

        /// <summary>
        /// The operating mode the program hands the hooks.
        /// </summary>
        private class COperatingMode : IOperatingMode
        {
            /// <summary>
            /// This starts at 0, the lowest level; a test raises it where a level matters.
            /// </summary>
            public int userLevel;
            public TTV4Action action = TTV4Action.All;

            public int getUserLevel()
            {
                return userLevel;
            }

            public TTV4Action getAction()
            {
                return action;
            }
        }

        public Trovis3730Tests()
        {
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            m_database.loadDefaults();
            // The hooks read these additional values by name; the characteristic table is found
            // through the module directory.
            m_database.setAdditionalValue("ModuleDirectory", m_database.moduleDirectory);
            m_database.setAdditionalValue("OperatingMode", m_operatingMode);
        }

        private CBaseParameter parameter(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        private void set(params (int id, string value)[] a_values)
        {
            foreach ((int nId, string strValue) in a_values)
            {
                parameter(nId).Value = strValue;
            }
        }

        private bool edit(int a_nId, string a_strValue)
        {
            parameter(a_nId).Value = a_strValue;
            // postEdit runs the routines that follow an edit of the parameter; its result is
            // asserted true after each edit.
            return parameter(a_nId).postEdit(new List<IDelayedOperation>());
        }

        [Fact]
        public void electricEnergyConsumptionFollowsTheThirdWayTime()
        {
            Assert.True(edit(30, "3600"));

            // The value is compared to 10 decimal places.
            Assert.Equal(0.0000996, parameter(31).doubleValue, 10);
        }

        [Fact]
        public void electricEnergyConsumptionWithoutElectricPositionerIsAnError()
        {
            Assert.True(edit(32, "0"));

            Assert.Equal(ERROR_TEXT, parameter(31).Value);
        }

        [Fact]
        public void electricEnergyConsumptionStaysAsEnteredAtServiceLevel()
        {
            // At level 2 the calculated value does not replace one that was entered.
            m_operatingMode.userLevel = 2;
            parameter(31).Value = "5";

            Assert.True(edit(30, "3600"));

            Assert.Equal("5", parameter(31).Value);
        }

        [Fact]
        public void kvCharacteristicIsTakenFromTheCharacteristicTable()
        {
            parameter(43).Value = "10";
            parameter(45).Value = "25";
            Assert.True(edit(47, "24"));

            // Parameters 64 and 65 hold the result state; 61 and 62 hold values taken from the
            // characteristic table.
            Assert.Equal(3, parameter(64).intValue);
            Assert.Equal((int)ECharacteristicState.CharacteristicStateOk, parameter(65).intValue);
            Assert.Equal(0.909, parameter(51).doubleValue, 6);
            Assert.Equal(10, parameter(61).doubleValue, 6);
            Assert.Equal(10.1, parameter(62).doubleValue, 6);
        }

        [Fact]
        public void kvCharacteristicReadsTheColumnsOfTheChosenUnits()
        {
            // The unit parameters are edited first, so the table is read in the columns of those
            // units.
            Assert.True(edit(44, "0"));
            Assert.True(edit(45, "0.5"));
            Assert.True(edit(42, "1"));
            Assert.True(edit(43, "4.7"));

            Assert.Equal(1, parameter(64).intValue);
            Assert.Equal(4, parameter(61).doubleValue, 6);
        }

        [Fact]
        public void kvCharacteristicReportsTheDeepestMismatch()
        {
            Assert.True(edit(47, "13"));

            // Both state parameters report the same mismatch code, -6.
            Assert.Equal(-6, parameter(64).intValue);
            Assert.Equal(-6, parameter(65).intValue);
            Assert.Equal(0, parameter(61).doubleValue);
            Assert.Equal(5000, parameter(62).doubleValue);
        }

        [Fact]
        public void kvCharacteristicBeforeWritingRunsOnlyForTheWholeDevice()
        {
            m_operatingMode.action = TTV4Action.All;
            Assert.True(m_database.callGlobalHook("GlobalPreWrite", new List<IDelayedOperation>()));
            // With action All the pre-write hook recalculates 64 from the defaults, giving 1.
            Assert.Equal(1, parameter(64).intValue);

            parameter(64).Value = "0";
            m_operatingMode.action = TTV4Action.Write;
            Assert.True(m_database.callGlobalHook("GlobalPreWrite", new List<IDelayedOperation>()));
            // With action Write the hook leaves 64 at the 0 set above.
            Assert.Equal(0, parameter(64).intValue);
        }

        [Fact]
        public void tagNumberGetsALeadingBlankWithinItsLength()
        {
            Assert.True(edit(4, "FV-101"));
            // The leading blank is added only once; an existing one is kept.
            Assert.Equal(" FV-101", parameter(4).Value);

            Assert.True(edit(4, " FV-101"));
            Assert.Equal(" FV-101", parameter(4).Value);

            Assert.True(edit(4, "ABCDEFGHIJKLMNOP"));
            // The result is cut to 16 characters including the blank, so the last letter is lost.
            Assert.Equal(" ABCDEFGHIJKLMNO", parameter(4).Value);
        }

        [Fact]
        public void favouredNominalSizeFollowsTheNominalSizeUntilACharacteristicIsCalculated()
        {
            Assert.True(edit(66, "80"));
            // Before a characteristic is calculated, the entered 80 is replaced by 15.
            Assert.Equal(15, parameter(66).doubleValue);

            // Editing parameter 45 calculates a characteristic, and after that an entered size is
            // kept.
            Assert.True(edit(45, "15"));
            Assert.True(edit(66, "80"));
            Assert.Equal(80, parameter(66).doubleValue);
        }

        [Fact]
        public void accuracyBoundsAreShownReadOnlyAfterAReadOnlyForBoundsFromTheCharacteristic()
        {
            parameter(67).Value = "3";
            parameter(68).Value = "0";
            Assert.True(m_database.callGlobalHook("GlobalPostRead", new List<IDelayedOperation>()));

            // With 68 at 0 the bounds are read-only after a read; with 68 at 1 they are hidden.
            Assert.Equal(TParameterFlags.FlagReadOnly, parameter(69).parameterFlags);
            Assert.Equal(TParameterFlags.FlagReadOnly, parameter(70).parameterFlags);

            parameter(68).Value = "1";
            Assert.True(m_database.callGlobalHook("GlobalPostRead", new List<IDelayedOperation>()));

            Assert.Equal(TParameterFlags.FlagInvisible, parameter(69).parameterFlags);
            Assert.Equal(TParameterFlags.FlagInvisible, parameter(70).parameterFlags);
        }

        [Fact]
        public void uniqueIdIsShownInItsFields()
        {
            // The processed text shows the fields separated by "|", followed by the raw number in
            // brackets.
            Assert.Equal("1|0|0|3|1, (536871681)", parameter(2).getProcessed());

            parameter(2).setProcessed("1|2|3|4|5");
            // setProcessed packs the fields back into the raw number.
            Assert.Equal("721421317", parameter(2).Value);
        }

        /// <summary>
        /// The module's validation as the program runs it (the main table's global validation):
        /// the Kvs value kept between the smallest Kvs value and the largest flow, the Kvs value
        /// fixed while the Kv table is updated from an uncalculated linear characteristic, the
        /// characteristic height shown read-only for three-way valves only.
        /// </summary>
        [Fact]
        public void validationKeepsTheKvsValueInItsLimitsAndShowsTheThreeWayValveItems()
        {
            const TParameterFlags READ_ONLY = TParameterFlags.FlagReadOnly | TParameterFlags.FlagDisabled;
            set((301, "10"), (302, "50"), (43, "60"), (303, "3")); // limits, Kvs value, three-way valve

            // This runs the main table's global validation, as the program does.
            m_database.currentMainTable.globalValidate();

            // A Kvs value of 60 is brought back to the upper limit of 50.
            Assert.Equal(50, parameter(43).doubleValue);
            // Only the read-only and invisible flags are compared, so other flags do not affect
            // the result.
            Assert.Equal(TParameterFlags.FlagReadOnly, parameter(304).parameterFlags & (TParameterFlags.FlagReadOnly | TParameterFlags.FlagInvisible));
            Assert.Equal(TParameterFlags.None, parameter(43).parameterFlags & READ_ONLY);

            set((43, "5"), (303, "1"), (300, "1")); // linear, the Kv table is updated

            m_database.currentMainTable.globalValidate();

            // A Kvs value of 5 is raised to the lower limit of 10 and then fixed.
            Assert.Equal(10, parameter(43).doubleValue);
            Assert.Equal(READ_ONLY, parameter(43).parameterFlags & READ_ONLY);
            Assert.Equal(TParameterFlags.FlagInvisible, parameter(304).parameterFlags & (TParameterFlags.FlagReadOnly | TParameterFlags.FlagInvisible));
        }

        [Fact]
        public void airConsumptionFollowsTheMovingTimesAndThePressures()
        {
            // moving times of the middle and the last section, the pressures, air supply and area
            set((326, "500"), (332, "1000"), (333, "6000"), (334, "8000"), (335, "120"), (336, "240"));

            // Editing 337 runs the calculation from the values set above.
            Assert.True(edit(337, "1"));

            Assert.Equal(20.438556155, parameter(339).doubleValue, 6);
            Assert.Equal(284.527463877, parameter(338).doubleValue, 6);

            // With 334 at 0 no air consumption can be given, so the error text is shown.
            Assert.True(edit(334, "0"));
            Assert.Equal(ERROR_TEXT, parameter(338).Value);
        }

        [Fact]
        public void energySavingPotentialFollowsTheHighestValvePosition()
        {
            // shares of the lowest position and of 85 to 90 %, direction, pressure drops, velocity
            set((360, "20"), (378, "5"), (337, "1"), (352, "2"), (353, "3"), (356, "1"));

            Assert.True(edit(351, "1"));
            Assert.Equal(33.479061148, parameter(355).doubleValue, 6);

            // Without a calculated velocity the potential shows the error text.
            Assert.True(edit(356, "0")); // no calculated velocity
            Assert.Equal(ERROR_TEXT, parameter(355).Value);
        }

        [Fact]
        public void throttleCapacityNeedsACalculatedCharacteristic()
        {
            parameter(391).Value = "3600";
            // With 65 at 1 the capacity is calculated; with 65 at 0 the error text is shown.
            parameter(65).Value = "1";

            Assert.True(edit(392, "2"));
            Assert.Equal(200, parameter(399).doubleValue, 6);

            parameter(65).Value = "0";
            Assert.True(edit(392, "2"));
            Assert.Equal(ERROR_TEXT, parameter(399).Value);
        }

        [Fact]
        public void thePinPositionGivesTheTravelUntilTheDeviceIsInitialised()
        {
            Assert.True(edit(401, "5"));
            // The pin position gives the travel in 10, and 408 gets 1002.
            Assert.Equal(new[] { 40.0, 1002 }, new[] { parameter(10).doubleValue, parameter(408).doubleValue });

            // Once 400 is 1, the travel entered in 10 is kept and 408 follows it.
            parameter(400).Value = "1";
            parameter(10).Value = "55";
            Assert.True(edit(401, "0"));
            Assert.Equal(new[] { 55.0, 55 }, new[] { parameter(10).doubleValue, parameter(408).doubleValue });
        }

        [Fact]
        public void theStateOfUnitSetsTheFlagsOfClosingDirectionAndBlockingPosition()
        {
            Assert.True(edit(409, "1"));
            Assert.Equal(TParameterFlags.FlagReadOnly, parameter(410).parameterFlags);
            Assert.Equal(TParameterFlags.FlagReadOnly, parameter(411).parameterFlags);
        }

        [Fact]
        public void onlyAUserDefinedTravelCharacteristicKeepsAnEditedPoint()
        {
            Assert.True(edit(420, "1")); // equal percentage
            Assert.Equal(new[] { 35.0, 7.9 }, new[] { parameter(424).doubleValue, parameter(425).doubleValue });
            Assert.True(edit(424, "50"));
            // For a characteristic that is not user-defined, an edited point returns to its
            // calculated value.
            Assert.Equal(35, parameter(424).doubleValue);

            Assert.True(edit(420, "9")); // user-defined
            Assert.True(edit(424, "20"));
            Assert.True(edit(420, "0"));
            Assert.True(edit(420, "9"));
            // A point edited on the user-defined characteristic is still there after switching to
            // another characteristic and back.
            Assert.Equal(20, parameter(424).doubleValue);
        }
    }
}
