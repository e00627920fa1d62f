using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisE71Functions;
using IXRIRIO.TrovisE71Functions.DistrictHeating;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5610 district-heating module calls the E71 functions by name: its time
    /// programme and special use times, the rules of its plant schemes, their defaults and ranges.
    /// </summary>
    public class TrovisE71FunctionsTests
    {
        /// <summary>
        /// Loaded once per test instance from the shipped TROVIS 5610 module, so every test starts
        /// from the module's loaded values.
        /// </summary>
        private readonly CTV4BaseDatabase m_database;

        public TrovisE71FunctionsTests()
        {
            m_database = new CTV4BaseDatabase(@"Controller\Trovis5610");
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", "Trovis5610", "Trovis5610.xml"));
            m_database.language = "eng";
            // The hooks and the write test look up the operating mode under "OperatingMode", so it
            // is stored before any test runs.
            CTV4ApplicationControlManager manager = new CTV4ApplicationControlManager(m_database, null);
            m_database.setAdditionalValue("OperatingMode", manager.operatingMode);
        }

        private CBaseParameter parameter(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        private static List<IDelayedOperation> none()
        {
            return new List<IDelayedOperation>();
        }

        /// <summary>
        /// Sets the parameter as the user would and runs its post-edit hook.
        /// </summary>
        private bool edit(int a_nId, string a_strValue)
        {
            // The value is set before postEdit runs, so the hook sees the new value; the hook's
            // result is what the tests assert.
            parameter(a_nId).Value = a_strValue;
            return parameter(a_nId).postEdit(none());
        }

        /// <summary>
        /// The switch points of a day as the device gives them, with the hook that runs after their read.
        /// </summary>
        private void readSwitchPoints(int a_nFirstId, params string[] a_astrPoints)
        {
            // All points of the day are set first, because the single hook on the first point
            // builds the whole day from them.
            for (int i = 0; i < a_astrPoints.Length; i++)
            {
                parameter(a_nFirstId + i).Value = a_astrPoints[i];
            }
            Assert.True(parameter(a_nFirstId).postRead(none()).success);
        }

        /// <summary>
        /// A switch point counts quarter hours: 24 × 15 min = 06:00, 32 = 08:00, 64 = 16:00, 88 =
        /// 22:00.
        /// </summary>
        [Fact]
        public void ATimeProgrammeIsReadFromItsSwitchPointsAndASpecialUseTimeWrittenAsItsSingleItems()
        {
            // Monday as the device holds it: on at 06:00 and 16:00, off at 08:00 and 22:00
            readSwitchPoints(211, "24", "32", "64", "88", "0", "0");

            // Each of the 12 bytes covers two hours, one bit per quarter hour: byte 3 (FF) is
            // 06:00 to 08:00, bytes 8 to 10 are 16:00 to 22:00.
            Assert.Equal("000000FF00000000FFFFFF00", parameter(201).Value);
            Assert.Equal("06:00 - 08:00; 16:00 - 22:00", parameter(201).getProcessed());

            // the edited special use time is split into the items written to the device
            Assert.True(edit(301, "3.15.32.3.20.64.1"));
            // The seven items are month, day and quarter hour of the start, then of the end, then
            // the mode: 3.15 at 32 is 15.3. 08:00, 3.20 at 64 is 20.3. 16:00, 1 is Nominal.
            Assert.Equal(new[] { "3", "15", "32", "3", "20", "64", "1" }, Enumerable.Range(302, 7).Select(id => parameter(id).Value));
            Assert.Equal("15.3. 08:00 - 20.3. 16:00 (Nominal)", parameter(301).getProcessed());

            // and read back from them
            parameter(304).Value = "36";
            // Item 304 is the start quarter hour: 36 × 15 min = 09:00, and only that part of the
            // joined value changes.
            Assert.True(parameter(304).postRead(none()).success);
            Assert.Equal("3.15.36.3.20.64.1", parameter(301).Value);
        }

        [Fact]
        public void APlantSchemeWithoutHeatingCircuitRefusesTheRoomTemperatureMeasurement()
        {
            // Scheme 160 has no heating circuit, so the measurement is forced back to 0 and hidden
            // while the edit still reports success.
            edit(1, ((int)TAnlage5610.Anlage_160).ToString());
            Assert.True(edit(14, "1"));

            Assert.Equal("0", parameter(14).Value);
            Assert.False(parameter(14).currentTreeNode.isItemVisible);
            Assert.Equal(TTreeItemFlags.None, parameter(14).treeItemFlags & (TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable));
            Assert.Equal(TTreeItemFlags.None, parameter(13).treeItemFlags & TTreeItemFlags.item_visible);

            // a scheme with heating circuit 1 takes it again
            edit(1, ((int)TAnlage5610.Anlage_100).ToString());
            Assert.True(edit(14, "1"));
            Assert.Equal("1", parameter(14).Value);
            Assert.True(parameter(14).currentTreeNode.isItemVisible);
        }

        [Fact]
        public void TheCircuitLockAndTheRoomSensorOnTheBinaryInputClearTheMeasurementButKeepItShown()
        {
            edit(1, ((int)TAnlage5610.Anlage_100).ToString());
            edit(14, "1");
            // The circuit lock clears the measurement but leaves it visible, unlike a scheme
            // without the circuit.
            Assert.True(edit(10, "1"));
            Assert.Equal("0", parameter(14).Value);
            Assert.True(parameter(14).currentTreeNode.isItemVisible);

            // schemes 200 and the like follow the binary input instead of the lock
            edit(1, ((int)TAnlage5610.Anlage_200).ToString());
            edit(14, "1");
            Assert.Equal("1", parameter(14).Value);
            edit(11, "1");
            // In scheme 200 the room sensor set on the binary input clears it instead of the lock.
            Assert.True(edit(12, "2"));
            Assert.Equal("0", parameter(14).Value);
        }

        [Fact]
        public void TheGradientDefaultAndRangeNarrowOnlyForSchemesWithTheirCircuitOnTheRoomSensorAndSpeedControl()
        {
            Assert.Equal("14", loadedDefault(30));
            Assert.Equal("2..32", parameter(30).rangeString);

            // Both the scheme's circuit on the room sensor (32) and speed control (33) must be set
            // for the default of 30 to drop from 14 to 10 and the maximum from 32 to 10.
            edit(1, ((int)TAnlage5610.Anlage_110).ToString());
            parameter(32).Value = "1";
            parameter(33).Value = "1";
            Assert.Equal("10", loadedDefault(30));
            Assert.Equal("2..10", parameter(30).rangeString);
            Assert.Equal(10, ((IBaseValueParameter)parameter(30)).maxValue);

            // the free control has no such circuit
            edit(1, ((int)TAnlage5610.Anlage_160).ToString());
            Assert.Equal("14", loadedDefault(30));

            // the maximum flow temperature follows the external circuit
            edit(1, ((int)TAnlage5610.Anlage_100).ToString());
            parameter(31).Value = "1";
            Assert.Equal("500", loadedDefault(34));
            Assert.Equal("50..500", parameter(34).rangeString);
        }

        private string loadedDefault(int a_nId)
        {
            // loadDefault is evaluated against the parameters as they stand, so the defaults
            // follow the scheme set just before.
            parameter(a_nId).loadDefault();
            return parameter(a_nId).Value;
        }

        [Fact]
        public void SwitchPointsWithoutLengthOrOnAnOnPointAlreadyTakenAreLeftOut()
        {
            // On 8 (02:00) off 12 (03:00) is kept; 20 to 20 has no length and 8 to 40 reuses an on
            // point already taken, so both are left out.
            readSwitchPoints(221, "8", "12", "20", "20", "8", "40");

            Assert.Equal("02:00 - 03:00", parameter(202).getProcessed());
            // A day none of whose points were read shows "---".
            Assert.Equal("---", parameter(203).getProcessed());
        }

        [Fact]
        public void AReadFlowGuideValueLimitsTheExternalFlowOnlyForItsExactValues()
        {
            parameter(81).Value = "100";
            parameter(83).Value = "1120";
            // The text "110.0" does not count as the exact value 110, so 83 keeps its 1120; with
            // "110" both 82 and 83 take the 100 of 81.
            parameter(80).Value = "110.0";
            Assert.True(parameter(80).postRead(none()).success);
            Assert.Equal("1120", parameter(83).Value);

            parameter(80).Value = "110";
            Assert.True(parameter(80).postRead(none()).success);
            Assert.Equal(new[] { "100", "100" }, new[] { parameter(82).Value, parameter(83).Value });
        }

        [Fact]
        public void TheShownFlagOfTheExternalDemandComparesTheCircuitAndOnlyKnownOperatorsAreTaken()
        {
            parameter(31).Value = "1";
            // The default of 36 follows whether 31 is set, and editing 31 gives 37 the
            // EditWhenDesign flag or takes it away.
            Assert.Equal("True", loadedDefault(36));
            Assert.True(edit(31, "1"));
            Assert.Equal(TTreeItemFlags.EditWhenDesign, parameter(37).treeItemFlags & TTreeItemFlags.EditWhenDesign);

            parameter(31).Value = "0";
            Assert.Equal("False", loadedDefault(36));
            Assert.True(edit(31, "0"));
            Assert.Equal(TTreeItemFlags.None, parameter(37).treeItemFlags & TTreeItemFlags.EditWhenDesign);

            // "==" is not among the known operators, so the expression throws rather than being
            // evaluated.
            Assert.ThrowsAny<Exception>(() => CCOPADefaults5610.BerechneLogischenAusdruck(new ITreeItem[] { new CConstantTreeItem("1"), new CConstantTreeItem("=="), new CConstantTreeItem("1") }, m_database));
        }

        [Fact]
        public void ATimeOfDayIsShownFromItsHourAndMinuteBytes()
        {
            // The high byte is the hour and the low byte the minute: 0x0A = 10, 0x05 = 5, shown as
            // 10:05.
            parameter(401).intValue = 0x0A05;
            Assert.Equal("10:05", parameter(401).getProcessed());
        }

        [Fact]
        public void TheTimeProgrammeTheSpecialUseTimeAndTheSwitchOverTimeRefuseATypedTextForTheirDialogs()
        {
            foreach (int id in new[] { 201, 301, 401 })
            {
                string strRaw = parameter(id).Value;
                // The typed text is refused by the hook with a NotSupportedException inside the
                // CHookException, and the raw value stays as it was.
                Assert.IsType<NotSupportedException>(Assert.Throws<CHookException>(() => parameter(id).setProcessed(parameter(id).getProcessed())).InnerException);
                Assert.Equal(strRaw, parameter(id).Value);
            }
        }
        /// <summary>
        /// A shipped actuator module as the program loads it.
        /// </summary>
        private static CTV4BaseDatabase actuator(string a_strModule)
        {
            CTV4BaseDatabase database = new CTV4BaseDatabase(@"Actuator\" + a_strModule);
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Actuator", a_strModule, a_strModule + ".xml"));
            database.language = "eng";
            database.setAdditionalValue("OperatingMode", new CTV4ApplicationControlManager(database, null).operatingMode);
            return database;
        }

        [Fact]
        public void AConversionOfTheActuatorKeepsAChangedCommunicationAndResetsAnOutOfRangeValueWithAWarning()
        {
            CTV4BaseDatabase database = actuator("Trovis5724");
            CTV4ApplicationControlManager manager = new CTV4ApplicationControlManager(database, null);
            database.setAdditionalValue("OperatingMode", manager.operatingMode);
            // DispatchProxy.Create returns a generated type derived from CMessageBoxRecorder, so
            // the cast yields the recorder that collects the shown texts.
            Trovis6495Tests.CMessageBoxRecorder messages = (Trovis6495Tests.CMessageBoxRecorder)(object)System.Reflection.DispatchProxy.Create<IMessageBoxProvider, Trovis6495Tests.CMessageBoxRecorder>();
            database.setAdditionalValue("MessageBoxProvider", messages);
            // The module is reloaded with 200 before converting to 210, so the changed
            // communication value of 62 must reach 64 and 65.
            database.loadDatabase(database.databaseFilename, 200);
            database.getParameter(62).Value = "19200";

            manager.convertVersion(210, out bool bDataLoss, out bool bChanged, out bool bVariable);

            Assert.Equal(new[] { "2", "19200" }, new[] { database.getParameter(64).Value, database.getParameter(65).Value });
            // A conversion that keeps all values shows no message.
            Assert.Empty(messages.texts);

            database.loadDatabase(database.databaseFilename, 211);
            database.getParameter(67).Value = "9";
            manager.convertVersion(210, out bDataLoss, out bChanged, out bVariable);

            // The out-of-range 9 is reset to 0 and the conversion warning is shown once.
            Assert.Equal("0", database.getParameter(67).Value);
            Assert.Equal(new[] { "Conversion" }, messages.texts);
        }

        [Fact]
        public void ThePositioningTimeFollowsTheTravelAndIsZeroWithoutRatedStroke()
        {
            CTV4BaseDatabase database = actuator("Trovis5724");
            database.getParameter(51).Value = "50";
            Assert.True(database.getParameter(51).postEdit(none()));
            Assert.Equal(60, database.getParameter(50).doubleValue);

            database.getParameter(53).Value = "0";
            Assert.True(database.getParameter(53).postEdit(none()));
            // A rated stroke of 0 gives a positioning time of 0.
            Assert.Equal(0, database.getParameter(50).doubleValue);
        }

        [Fact]
        public void TwoConfigurationSetWritesToTheMemoryPenLeaveNoParameterWritableAfterwards()
        {
            COperatingMode mode = (COperatingMode)m_database.getAdditionalValue("OperatingMode");
            IBaseTreeNode locked = m_database.currentTreeTable.nodeList.First(n => n.treeItemParameter != null && n.isItemWriteable);
            // A node made non-writable before the writes must still be so afterwards.
            locked.writeFlag = false;
            // Protocol 1 is written twice and then 0, so a second run and a switch of protocol are
            // both covered.
            foreach (int nProtocol in new[] { 1, 1, 0 })
            {
                m_database.currentMainTable.sdcCurrentProtocolIndex = nProtocol;
                Assert.True(mode.run(TTV4Action.TTV4_ACTION_WRITE_AS_CONFIGURATION_SET, () => m_database.callGlobalHook("GlobalPreWrite", none())));
            }
            Assert.False(locked.writeFlag);
        }

        [Fact]
        public void ThePositionFeedbackShowsItsValueATextForAKnownValueAndTheIconOfItsSource()
        {
            CBaseParameter feedback = actuator("Trovis5724").getParameter(4);
            Assert.Equal("100.0", feedback.getProcessed());

            feedback.Value = "0000C84201";
            // The raw value carries its source along with the value, and the source decides the
            // icon index.
            Assert.Equal(5, feedback.getProcessedFromRaw(feedback.Value).iconIndex);

            feedback.Value = "000080BF00";
            // A known value is shown as its text rather than as a number.
            Assert.Equal("Sensor break", feedback.getProcessed());
        }
    }
}
