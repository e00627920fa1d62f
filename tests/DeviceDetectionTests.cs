using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IXRIRIO.DeviceDetection;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.View4ModuleChooser;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// CDeviceDetection over the connections this machine offers: the emulator connection, which
    /// is probed while a process named SDE runs, answered by a device the test plays. Shares the
    /// static CSettingsManager.settingsProvider with the settings tests, so it runs in their
    /// collection.
    /// </summary>
    [Collection("CSettingsManager")]
    public class DeviceDetectionTests
    {
        /// <summary>
        /// Installation with a fixed list of installed modules, which lie where the program ships
        /// them (Modules/&lt;family&gt;/&lt;module&gt;/&lt;module&gt;.xml in the program folder).
        /// </summary>
        private class CInstalledModules : ITV4SettingsProvider
        {
            private readonly string[] m_strFullKeys;

            public CInstalledModules(params string[] a_strFullKeys)
            {
                m_strFullKeys = a_strFullKeys;
            }

            public string[] getInstalledModulesFullKeys()
            {
                return m_strFullKeys;
            }

            public string getModuleDirectory(string a_strModuleFullKey, bool a_bSearchCurrentUserAlso)
            {
                return Path.Combine(AppContext.BaseDirectory, "Modules", a_strModuleFullKey.Replace('\\', '/'));
            }

            public string getModuleDatabaseName(string a_strModuleFullKey)
            {
                return a_strModuleFullKey.Split('\\')[1] + ".xml";
            }

            public IList<CAddOnDesc> getInstalledAddOns(string a_strModuleFullKey)
            {
                return new List<CAddOnDesc>();
            }
        }

        /// <summary>
        /// Runs a detection while a process named SDE runs and returns the detected devices.
        /// </summary>
        private static List<CDetectedDeviceInfo> detect(SSPTests.CFakeDevice a_device, out Exception a_error)
        {
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            string strSDE = Path.Combine(strDir, "SDE");
            File.Copy("/bin/sleep", strSDE);
            Process sde = Process.Start(strSDE, "30");
            // the started process carries its name only once it has replaced its image
            for (int i = 0; i < 200 && Process.GetProcessesByName("SDE").Length == 0; i++)
            {
                Thread.Sleep(25);
            }
            List<CDetectedDeviceInfo> devices = new List<CDetectedDeviceInfo>();
            Exception error = null;
            try
            {
                using (ManualResetEvent completed = new ManualResetEvent(false))
                using (CDeviceDetection detection = new CDeviceDetection("eng"))
                {
                    detection.unknownVersionText = "unknown";
                    detection.deviceDetectedEvent += (s, e) => devices.Add(e.detectedDevice);
                    detection.detectionCompletedEvent += (s, e) =>
                    {
                        error = error ?? e.exception;
                        completed.Set();
                    };
                    detection.startDetection();
                    Assert.True(completed.WaitOne(20000));
                }
            }
            finally
            {
                sde.Kill();
                sde.WaitForExit();
                Directory.Delete(strDir, true);
            }
            a_error = error;
            return devices;
        }

        [Fact]
        public void emulatorDeviceOfAnInstalledModuleIsDetected()
        {
            CSettingsManager.settingsProvider = new CInstalledModules("Positioner\\Trovis5724-3");
            using (SSPTests.CFakeDevice device = new SSPTests.CFakeDevice("IXRIRIO.SSPEmulator"))
            {
                // Device type 5724 (0x165C) in the header, serial number 12345, firmware 123.
                device.answers.Enqueue(r =>
                {
                    byte[] nAnswer = SSPTests.answer(r, 12345, r[7], r[8], 0x00, 0x7B);
                    nAnswer[0] = 0x16;
                    nAnswer[1] = 0x5C;
                    IXRIRIO.CommunicationDatabase.SSP.CSSPCommand.setCRC(nAnswer);
                    return nAnswer;
                });

                Exception error;
                List<CDetectedDeviceInfo> devices = detect(device, out error);

                Assert.Null(error);
                CDetectedDeviceInfo found = Assert.Single(devices);
                Assert.Equal("Trovis5724-3", found.moduleKey);
                Assert.Equal("12345", found.serialNr);
                Assert.Equal("EMULATOR", found.connection);
                Assert.Equal(0, found.version);
                Assert.Equal("unknown", found.deviceVersionDesc);
                // The firmware read asks any device (device type 0xFFFF) for $$DEVICE_FIRMWARE.
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0xD5 }, new byte[] { device.requests[0][0], device.requests[0][1], device.requests[0][7] });
            }
        }

        /// <summary>
        /// A device of a shipped SSP module, with the shipped SSP modules installed, is reported with
        /// that module and the version of its firmware, which the module chooser lists for the
        /// module (so choosing the device selects a version node and hands on its connection).
        /// </summary>
        [Theory]
        [InlineData(3730, 110, "Positioner\\Trovis3730", 2)]
        [InlineData(57248, 211, "Actuator\\Trovis5724", 211)]
        public void shippedDeviceIsDetectedWithItsModuleAndAVersionTheChooserLists(int a_nDeviceType, int a_nFirmware, string a_strModuleFullKey, int a_nVersion)
        {
            CSettingsManager.settingsProvider = new CInstalledModules("Positioner\\Trovis3730", "Controller\\Trovis6493", "Controller\\Trovis6495", "Controller\\Trovis5610", "Actuator\\Trovis5724", "Actuator\\Trovis3374");
            using (SSPTests.CFakeDevice device = new SSPTests.CFakeDevice("IXRIRIO.SSPEmulator"))
            {
                device.answers.Enqueue(r =>
                {
                    byte[] nAnswer = SSPTests.answer(r, 4711, r[7], r[8], (byte)(a_nFirmware >> 8), (byte)a_nFirmware);
                    nAnswer[0] = (byte)(a_nDeviceType >> 8);
                    nAnswer[1] = (byte)a_nDeviceType;
                    IXRIRIO.CommunicationDatabase.SSP.CSSPCommand.setCRC(nAnswer);
                    return nAnswer;
                });

                Exception error;
                CDetectedDeviceInfo found = Assert.Single(detect(device, out error));

                Assert.Null(error);
                Assert.Equal(a_strModuleFullKey.Split('\\')[1], found.moduleKey);
                Assert.Equal(a_nVersion, found.version);
                CVersionInfo listed = Assert.Single(new CVersionXMLParser(a_strModuleFullKey, "eng").versionInfos, v => v.version == found.version);
                Assert.Equal(listed.translatedVersionName, found.deviceVersionDesc);
            }
        }

        [Fact]
        public void deviceOfAModuleNotInstalledIsNotReported()
        {
            CSettingsManager.settingsProvider = new CInstalledModules("Positioner\\Trovis5757-3");
            using (SSPTests.CFakeDevice device = new SSPTests.CFakeDevice("IXRIRIO.SSPEmulator"))
            {
                device.answers.Enqueue(r =>
                {
                    byte[] nAnswer = SSPTests.answer(r, 1, r[7], r[8], 0x00, 0x7B);
                    nAnswer[0] = 0x16;
                    nAnswer[1] = 0x5C;
                    IXRIRIO.CommunicationDatabase.SSP.CSSPCommand.setCRC(nAnswer);
                    return nAnswer;
                });

                Exception error;
                List<CDetectedDeviceInfo> devices = detect(device, out error);

                Assert.Null(error);
                Assert.Empty(devices);
                Assert.Single(device.requests);
            }
        }
    }
}
