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
    /// The shipped TROVIS 3730 module database calls the hooks of the 3730 module: key figures,
    /// the Kv characteristic from the module's characteristic table, the edit and post-edit
    /// routines and the global hook after a read.
    /// </summary>
    public class Trovis3730Tests
    {
        private const string ERROR_TEXT = "Fehler, siehe Tooltip";

        private readonly CBaseDatabase m_database = new CBaseDatabase();
        private readonly COperatingMode m_operatingMode = new COperatingMode();

        /// <summary>
        /// The operating mode the program hands the hooks.
        /// </summary>
        private class COperatingMode : IOperatingMode
        {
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
            m_database.setAdditionalValue("ModuleDirectory", m_database.moduleDirectory);
            m_database.setAdditionalValue("OperatingMode", m_operatingMode);
        }

        private CBaseParameter parameter(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        private bool edit(int a_nId, string a_strValue)
        {
            parameter(a_nId).Value = a_strValue;
            return parameter(a_nId).postEdit(new List<IDelayedOperation>());
        }

        [Fact]
        public void electricEnergyConsumptionFollowsTheThirdWayTime()
        {
            Assert.True(edit(30, "3600"));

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

            Assert.Equal(3, parameter(64).intValue);
            Assert.Equal((int)ECharacteristicState.CharacteristicStateOk, parameter(65).intValue);
            Assert.Equal(0.909, parameter(51).doubleValue, 6);
            Assert.Equal(10, parameter(61).doubleValue, 6);
            Assert.Equal(10.1, parameter(62).doubleValue, 6);
        }

        [Fact]
        public void kvCharacteristicReadsTheColumnsOfTheChosenUnits()
        {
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
            Assert.Equal(1, parameter(64).intValue);

            parameter(64).Value = "0";
            m_operatingMode.action = TTV4Action.Write;
            Assert.True(m_database.callGlobalHook("GlobalPreWrite", new List<IDelayedOperation>()));
            Assert.Equal(0, parameter(64).intValue);
        }

        [Fact]
        public void tagNumberGetsALeadingBlankWithinItsLength()
        {
            Assert.True(edit(4, "FV-101"));
            Assert.Equal(" FV-101", parameter(4).Value);

            Assert.True(edit(4, " FV-101"));
            Assert.Equal(" FV-101", parameter(4).Value);

            Assert.True(edit(4, "ABCDEFGHIJKLMNOP"));
            Assert.Equal(" ABCDEFGHIJKLMNO", parameter(4).Value);
        }

        [Fact]
        public void favouredNominalSizeFollowsTheNominalSizeUntilACharacteristicIsCalculated()
        {
            Assert.True(edit(66, "80"));
            Assert.Equal(15, parameter(66).doubleValue);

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

            Assert.Equal(TParameterFlags.FlagReadOnly, parameter(69).parameterFlags);
            Assert.Equal(TParameterFlags.FlagReadOnly, parameter(70).parameterFlags);

            parameter(68).Value = "1";
            Assert.True(m_database.callGlobalHook("GlobalPostRead", new List<IDelayedOperation>()));

            Assert.Equal(TParameterFlags.FlagInvisible, parameter(69).parameterFlags);
            Assert.Equal(TParameterFlags.FlagInvisible, parameter(70).parameterFlags);
        }
    }
}
