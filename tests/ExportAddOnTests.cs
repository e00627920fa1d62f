using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Model.MappingFile;
using IXRIRIO.View4.LorraVia.Model.MappingRules;
using IXRIRIO.View4.LorraVia.Services;
using IXRIRIO.View4.TrovisERPExporterAddOn;
using ERPDataManager = IXRIRIO.View4.TrovisERPExporterAddOn.Model.ERPDataManager;
using ITrovisERPExporterDataRecord = IXRIRIO.View4.TrovisERPExporterAddOn.Model.ITrovisERPExporterDataRecord;
using TrovisERPExporterConfigurationManager = IXRIRIO.View4.TrovisERPExporterAddOn.Model.TrovisERPExporterConfigurationManager;
using TrovisERPExporterDataRecord = IXRIRIO.View4.TrovisERPExporterAddOn.Model.TrovisERPExporterDataRecord;
using TrovisERPExporterDataRecordItem = IXRIRIO.View4.TrovisERPExporterAddOn.Model.TrovisERPExporterDataRecordItem;
using TrovisERPExporterDataRecordItemStates = IXRIRIO.View4.TrovisERPExporterAddOn.Model.TrovisERPExporterDataRecordItemStates;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.ConversionRules;
using TrovisERPExporterMappingFile = IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.TrovisERPExporterMappingFile;
using TrovisERPExporterMappingFileCache = IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.TrovisERPExporterMappingFileCache;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The device data export add-ons: 029 (Oracle data records) and 056 (records of the vendor's
    /// data API, mapping files from SharePoint) as the configuration names them.
    /// </summary>
    [Collection("LocalServers")]
    public class ExportAddOnTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance; it is deleted in Dispose.
        /// </summary>
        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "ExportAddOnTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// LocalConfigFolder is static, so it is saved here and restored in Dispose to keep other
        /// tests unaffected.
        /// </summary>
        private readonly string m_strLocalConfigFolder = TrovisERPExporterConfigurationManager.LocalConfigFolder;

        public ExportAddOnTests()
        {
            Directory.CreateDirectory(m_strDirectory);
            // Mapping files of the ERP add-on are then found only where writeERPMappingFile puts
            // them.
            TrovisERPExporterConfigurationManager.LocalConfigFolder = Path.Combine(m_strDirectory, "Config");
        }

        public void Dispose()
        {
            TrovisERPExporterConfigurationManager.LocalConfigFolder = m_strLocalConfigFolder;
            Directory.Delete(m_strDirectory, true);
        }

        private static string shippedMappingFile
        {
            get { return Path.Combine(AppContext.BaseDirectory, "LorraVia", "MappingFiles", "3730.xml"); }
        }

        /// <summary>
        /// A mapping file of 056 for device type 3730 in configuration version 1.0.0: the ERP
        /// properties with their parameters of the Trovis3730 module and conversion tables.
        /// </summary>
        private void writeERPMappingFile()
        {
            string strFolder = Path.Combine(TrovisERPExporterConfigurationManager.LocalConfigFolder, "v1.0.0", "MappingFiles");
            Directory.CreateDirectory(strFolder);
            string[] columns = { "ID", "ERPPropertyName", "TV4ParameterId", "Flags", "FirmwareVersionDependency", "ERPValueConversion" };
            CTurboDataSet ds = new CTurboDataSet();
            // Firmware 1.10 maps to module Trovis3730 in version 2.
            ds.addTable(table("_FirmwareVersions", new[] { "ID", "TV4Version", "TV4ModuleKey" }, new[] { "1.10", "2", "Trovis3730" }));
            // Rows without a TV4ParameterId get their value from conversion rules, not from the
            // device. Row 9 depends on module version 1, so for firmware 1.10 it is dropped. Row 8
            // is Required and is the one left empty in the record test.
            ds.addTable(table("_Parameters", columns,
                new[] { "1", "serialNumber", "1", "Compare|Required", "", "" },
                new[] { "2", "firmware", "3", "Compare", "", "" },
                new[] { "3", "tagNumber", "4", "Apply|Writable", "", "" },
                new[] { "4", "longTagNumber", "", "Apply", "", "OrderTag" },
                new[] { "5", "productionDate", "", "", "", "" },
                new[] { "6", "productionDay", "", "Apply", "", "" },
                new[] { "7", "productionYear", "", "Apply", "", "YearOffset" },
                new[] { "8", "ratedTravel", "10", "Apply|Required", "", "" },
                new[] { "9", "operatingHoursCounter", "10", "", "1", "" }));
            // longTagNumber is "{0}/{1}" over salesOrder and salesOrderItem, for example
            // "4500012345/10".
            ds.addTable(table("OrderTag", new[] { "ConversionKey", "ConversionValue" }, new[] { "stringFormat", "{0}/{1}" }, new[] { "parameters", "salesOrder, salesOrderItem" }));
            // The year is stored less the offset: 2024 - 2000 = 24.
            ds.addTable(table("YearOffset", new[] { "ConversionKey", "ConversionValue" }, new[] { "Offset", "2000" }));
            ds.saveXml(Path.Combine(strFolder, "3730.xml"));
        }

        [Fact]
        public void theConfigurationNamesBothAddOnsAndTheCommandLineStartsTheirExports()
        {
            CTurboDataSet config = new CTurboDataSet();
            config.readXml(Path.Combine(AppContext.BaseDirectory, "View4Config.xml"));
            CTurboDataTable addOns = config.getTable("_AddOns");
            foreach (string strName in new[] { "LorraVia", "TrovisERPExporterAddOn" })
            {
                int nRow = addOns.findRowIndex("Name", strName);
                // Loads each add-on by the assembly and type names in the configuration, so a
                // rename there fails here.
                Type type = Assembly.Load(addOns.getItem("Assembly", nRow)).GetType(addOns.getItem("Type", nRow));
                Assert.True(typeof(ITV4AddOn).IsAssignableFrom(type));
            }

            string[] args = { "IXRIRIOView4.exe", "/db", "Trovis3730:2", "/LorraVia:SerialNumber=123456;IsLaunchedByModuleChange=True" };
            LorraViaCommandLineArguments lorraVia = LorraViaCommandLineArguments.Parse(args);
            Assert.Equal("123456", lorraVia.SerialNumber);
            Assert.True(lorraVia.IsLaunchedByModuleChange);
            // Parse gives null when its own switch is absent, even though other switches are
            // present.
            Assert.Null(TrovisERPExporterAddOnCommandLineArguments.Parse(args));
            // An unknown key throws instead of being ignored.
            Assert.Throws<ArgumentException>(() => LorraViaCommandLineArguments.Parse(new[] { "/LorraVia:Serial=1" }));

            // ToString and Parse must round-trip.
            TrovisERPExporterAddOnCommandLineArguments erp = TrovisERPExporterAddOnCommandLineArguments.Parse(new[] { new TrovisERPExporterAddOnCommandLineArguments("SN-77", false).ToString() });
            Assert.Equal("SN-77", erp.SerialNumber);
            Assert.False(erp.IsLaunchedByModuleChange);
            // A missing SerialNumber throws.
            Assert.Throws<ArgumentNullException>(() => TrovisERPExporterAddOnCommandLineArguments.Parse(new[] { "/TrovisERPExporterAddOn:IsLaunchedByModuleChange=True" }));
        }

        [Fact]
        public void mappingFilesAreReadForTheFirmwareAndKeptInTheCache()
        {
            RenvirexExportMappingFile mappingFile = RenvirexExportMappingFileCache.GetMappingFile(shippedMappingFile);
            // The cache returns the same instance for the same path.
            Assert.Same(mappingFile, RenvirexExportMappingFileCache.GetMappingFile(shippedMappingFile));
            // Firmware not listed in the file gives null, not an exception.
            Assert.Null(mappingFile.GetMappingData("9.99"));
            FirmwareDependingMappingData data = mappingFile.GetMappingData("1.10");
            Assert.Equal(("Trovis3730", 2), (data.TrovisViewModuleKey, data.TrovisViewModuleVersion));
            // Compare wins over the import, Required over IGNORE_IF_EMPTY
            Assert.Equal(ParameterMappingEntryFlags.Compare | ParameterMappingEntryFlags.Required, data.ParameterMappingEntries.Single(e => e.OracleParameterId == "SERIALNO").Flags);
            Assert.Equal("1", data.ParameterMappingEntries.Single(e => e.OracleParameterId == "VALVE_TYPE").SapValueMapping["ROTARY"]);

            writeERPMappingFile();
            Assert.True(TrovisERPExporterMappingFileCache.TryGetMappingFile("3730", out TrovisERPExporterMappingFile erpMappingFile));
            Assert.True(TrovisERPExporterMappingFileCache.TryGetMappingFile("3730", out TrovisERPExporterMappingFile again));
            Assert.Same(erpMappingFile, again);
            // No file for a device type gives false, not an exception.
            Assert.False(TrovisERPExporterMappingFileCache.TryGetMappingFile("3738", out _));
            // the entry of another module version is left out
            Assert.DoesNotContain(erpMappingFile.GetMappingData("1.10").ParameterMappingEntries, e => e.ERPPropertyName == "operatingHoursCounter");
        }

        [Fact]
        public void theMappingAndConversionRulesSetTheExportValuesOfARecord()
        {
            // The values of ARBA and ARBE name other keys, whose values ("5" and "7") become the
            // export values.
            Dictionary<string, string> oracleValues = new Dictionary<string, string>
            {
                { "SERIALNO", "123456" }, { "DEVICE_TYPE", "3730" }, { "FIRMWARE", "1.10" }, { "ARBA", "FEBA" }, { "FEBA", "5" },
                { "ARBE", "FRBE" }, { "FRBE", "7" }, { "BS", "PN 40 = 40 bar" }, { "VD", "4 bar" }, { "NORM", "ANSI B16.34" },
                { "KVS", "6.3" }, { "MANUFACTURER_VALVE", "Other" }, { "VALVE_TYPE", "GLOBE = straight-through" }
            };
            RenvirexExportDataRecord record = new RenvirexExportDataRecord(oracleValues);
            foreach (MappingRule rule in new MappingRule[] { new ArbaMappingRule(), new ArbeMappingRule(), new BsMappingRule(), new VdMappingRule(), new NormMappingRule(),
                new ManufacturerActorMappingRule(), new ManufacturerValveMappingRule(), new ProductionDateMappingRule(), new UseLeftExpressionWhenDetectingEqualTokenMappingRule() })
            {
                rule.ApplyRuleForDataRecord(record);
            }
            Func<string, RenvirexExportDataRecordItem> item = id => record.SourceItems.Single(i => i.OracleParameterId == id);
            // BS keeps the part left of " = ", VD "4 bar" becomes "4.0", and GLOBE maps to "0".
            // KVS_UNIT and MANUFACTURER_ACTUATOR are set by the rules without being in the source.
            Assert.Equal(new[] { "5", "7", "PN 40", "4.0", "1", "IXRIRIO AG", "Other", "0" },
                new[] { "ARBA", "ARBE", "BS", "VD", "KVS_UNIT", "MANUFACTURER_ACTUATOR", "MANUFACTURER_VALVE", "VALVE_TYPE" }.Select(id => item(id).ExportValue));
            Assert.Equal(RenvirexExportDataRecordItemStates.NotExportable, item("KVS").ExportState);
            Assert.Equal(RenvirexExportDataRecordItemStates.NotExportableDueToMissingOracleParameterValue, item("TAGNO").ExportState);
            // ARBA names a key the record lacks.
            Assert.Throws<InvalidOperationException>(() => new ArbaMappingRule().ApplyRuleForDataRecord(new RenvirexExportDataRecord(new Dictionary<string, string> { { "ARBA", "FEBA" } })));

            writeERPMappingFile();
            TrovisERPExporterDataRecord erpRecord = new TrovisERPExporterDataRecord(new Dictionary<string, string>
            {
                { "serialNumber", "123456" }, { "deviceType", "3730" }, { "firmware", "1.10" }, { "salesOrder", "4500012345" }, { "salesOrderItem", "10" },
                { "productionDate", "2024-03-05" }
            });
            new ProductionDateConversionRule().ApplyRuleForDataRecord(erpRecord);
            new StringFormatConversionRule().ApplyRuleForDataRecord(erpRecord);
            Func<string, TrovisERPExporterDataRecordItem> erpItem = name => erpRecord.SourceItems.Single(i => i.ERPPropertyName == name);
            Assert.Equal(new[] { "5", "24", "4500012345/10" }, new[] { "productionDay", "productionYear", "longTagNumber" }.Select(name => erpItem(name).ExportValue));
            // ratedTravel is Required but the record has no value for it, which marks the record
            // as failed.
            Assert.Equal(TrovisERPExporterDataRecordItemStates.MissingRequiredERPPropertyValue, erpItem("ratedTravel").ExportState);
            Assert.True(erpRecord.HasError);
        }

        [Fact]
        public void theUserLevelStepOfAnERPExportRunsWithAMappingFileWithoutItsTable()
        {
            writeERPMappingFile();
            CTV4BaseDatabase database = new CTV4BaseDatabase("Positioner\\Trovis3730");
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            database.setAdditionalValue("ApplicationRemoteControl", new CTV4ApplicationControlManager(database, null));
            View4.TrovisERPExporterAddOn.Services.DataManagerService dataManagerService = new View4.TrovisERPExporterAddOn.Services.DataManagerService { DataManager = new View4.TrovisERPExporterAddOn.Model.MockDataManager() };
            // The record is fetched and waited for before the activity runs.
            dataManagerService.GetDataRecordAsync("123456").Wait();
            View4.TrovisERPExporterAddOn.Model.Activities.ChangeUserLevelActivity activity = new View4.TrovisERPExporterAddOn.Model.Activities.ChangeUserLevelActivity(dataManagerService,
                new View4.TrovisERPExporterAddOn.Services.TrovisViewModuleService(database, false));
            activity.execute();
            // errorMessage becomes the failure text.
            Assert.False(activity.isFailed, activity.errorMessage);
        }

        /// <summary>
        /// The device: its registers by the subcommand of their read and write commands in the
        /// module's SSP device database; a read of an unknown one answers "unknown command".
        /// </summary>
        private sealed class CRegisterDevice : IDisposable
        {
            private readonly SSPTests.CFakeDevice m_device;
            private readonly Dictionary<string, byte> m_registerOfItem = new Dictionary<string, byte>();
            private readonly Dictionary<byte, byte[]> m_registers = new Dictionary<byte, byte[]>();

            public CRegisterDevice(string a_strPipeName, string a_strDeviceDatabase)
            {
                CTurboDataSet dataSet = new CTurboDataSet();
                dataSet.readXml(a_strDeviceDatabase);
                CTurboDataTable commands = dataSet.getTable("Commands");
                CTurboDataTable parameters = dataSet.getTable("Parameters");
                for (int i = 0; i < commands.rowCount; i++)
                {
                    // An item with no read command is served by the subcommand of its write
                    // command.
                    string strCommand = commands.getItem("READ_COMMAND", i);
                    strCommand = string.IsNullOrEmpty(strCommand) ? commands.getItem("WRITE_COMMAND", i) : strCommand;
                    // The second token of the command, read as hex, is the subcommand; each STRUCT
                    // name maps to it.
                    m_registerOfItem[commands.getItem("STRUCT", i)] = Convert.ToByte(strCommand.Split(' ')[1], 16);
                }
                for (int i = 0; i < parameters.rowCount; i++)
                {
                    string strType = parameters.getItem("TYPE", i);
                    // Register size: "ASCII STRING n" gives n bytes (Substring(13) skips "ASCII
                    // STRING "), BYTE gives 1, WORD gives 2, any other type 4. A Parameters ID
                    // without a command throws KeyNotFoundException. Registers start zero-filled.
                    m_registers[m_registerOfItem[parameters.getItem("ID", i)]] = new byte[strType.StartsWith("ASCII STRING") ? int.Parse(strType.Substring(13)) : strType.EndsWith("BYTE") ? 1 : strType.EndsWith("WORD") ? 2 : 4];
                }
                m_device = new SSPTests.CFakeDevice(a_strPipeName) { defaultAnswer = answer };
            }

            public string this[string a_strItem]
            {
                // Trailing zero padding is dropped.
                get { lock (m_registers) return Encoding.ASCII.GetString(m_registers[m_registerOfItem[a_strItem]]).TrimEnd('\0'); }
                // Shorter values are padded to the register length; PadRight never cuts a longer
                // value.
                set { lock (m_registers) m_registers[m_registerOfItem[a_strItem]] = Encoding.ASCII.GetBytes(value.PadRight(m_registers[m_registerOfItem[a_strItem]].Length, '\0')); }
            }

            private byte[] answer(byte[] a_nRequest)
            {
                byte nRegister = a_nRequest[8];
                lock (m_registers)
                {
                    // Byte 7 of 0x02 is handled as a write; anything else is handled as a read of
                    // the register in byte 8.
                    if (a_nRequest[7] == 0x02)
                    {
                        // The data starts at byte 9 and stops before the last two bytes: a 15-byte
                        // request stores 4 bytes. A write to an unknown register creates it.
                        m_registers[nRegister] = a_nRequest.Skip(9).Take(a_nRequest.Length - 11).ToArray();
                        return SSPTests.answer(a_nRequest, 1, 0x02, nRegister);
                    }
                    return m_registers.TryGetValue(nRegister, out byte[] nValue) ? SSPTests.answer(a_nRequest, 1, 0x01, nRegister, nValue) : SSPTests.answer(a_nRequest, 1, 0x00, 0x01);
                }
            }

            public void Dispose()
            {
                m_device.Dispose();
            }
        }

        /// <summary>
        /// The user's choice in the save dialog: the file proposed, in the test's folder.
        /// </summary>
        private sealed class CSaveDialogAnswer : IDialogService
        {
            private readonly string m_strDirectory;

            public CSaveDialogAnswer(string a_strDirectory)
            {
                m_strDirectory = a_strDirectory;
            }

            public string GetFilePathViaSaveFileDialog(string a_lastFullFileNamePath)
            {
                // Keeps the proposed file name but puts it in the test's folder.
                return Path.Combine(m_strDirectory, Path.GetFileName(a_lastFullFileNamePath));
            }
        }

        [Fact]
        public void anExportOfMockDataWritesTheDeviceAndEndsInASavedDataSet()
        {
            // The suffix makes the connection name and pipe name unique per run.
            string strSuffix = "_" + Guid.NewGuid().ToString("N");
            CTV4BaseDatabase database = new CTV4BaseDatabase("Positioner\\Trovis3730");
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            database.language = "eng";
            // No constructor runs; the object only fills the provider argument.
            ITrovisView4LogicProvider provider = (ITrovisView4LogicProvider)RuntimeHelpers.GetUninitializedObject(typeof(CWindowsTrovisView4LogicProvider));
            CTV4ApplicationControlManager applicationControlManager = new CTV4ApplicationControlManager(database, provider);
            database.setAdditionalValue("ApplicationRemoteControl", applicationControlManager);
            database.setAdditionalValue("ModuleDirectory", database.moduleDirectory);
            database.setAdditionalValue("OperatingMode", applicationControlManager.operatingMode);
            database.setAdditionalValue("EasyCommunicationAdapter", new CEasyCommunicationAdapterFactory(applicationControlManager.communicationManager));
            // Uses the same suffix as the pipe name of the fake device below.
            applicationControlManager.communicationManager.communicationInterface.setCommunicationParameters(new SortedList<string, string>() { { "Connection", "EMULATOR" + strSuffix } });
            using (CRegisterDevice device = new CRegisterDevice("IXRIRIO.SSPEmulator" + strSuffix, applicationControlManager.communicationManager.communicationInterface.getCommunicationParameter("DeviceDatabase")))
            {
                // The serial number and firmware the export reads from the device.
                device["SerialNumber"] = "123456";
                device["Firmware"] = "1.10";
                DeviceCommunicationService deviceCommunicationService = new DeviceCommunicationService(database);
                ExportService exportService = new ExportService(new DataManagerService { DataManager = new MockDataManager() }, new TrovisViewModuleService(database, false),
                    deviceCommunicationService, new CSaveDialogAnswer(m_strDirectory));
                try
                {
                    // A hang fails after 120 s instead of blocking the run.
                    Assert.True(exportService.ExportDeviceDataFromSapAsync(123456).Wait(120000));
                }
                finally
                {
                    // Released in finally so the pipe and communication stop even when the wait
                    // fails.
                    deviceCommunicationService.Dispose();
                    applicationControlManager.communicationManager.shutDownCommunication();
                }

                // Compared with an empty array so a failure lists each failed activity and its
                // message.
                Assert.Equal(new string[0], exportService.ExportActivities.Where(a => a.isFailed).Select(a => a.name + ": " + a.errorMessage));
                Assert.Equal("FV-4711", device["TagNumber"]);
                Assert.Equal(0, database.userLevel);
                // The data set is named after order number, serial number and tag.
                string strDataSet = Path.Combine(m_strDirectory, "4500012345_123456_FV-4711.tro");
                Assert.True(File.Exists(strDataSet));
                Assert.Contains("[Validating data record items ...]", File.ReadAllText(Path.ChangeExtension(strDataSet, ".SAP-Export.log")));
            }
        }

        [Fact]
        public void aRecordIsFetchedFromTheVendorsDataAPI()
        {
            writeERPMappingFile();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            List<string> requests = new List<string>();
            Task server = Task.Run(() =>
            {
                // Exactly two requests: the suid lookup, then the core record.
                for (int i = 0; i < 2; i++)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        string strRequestLine = reader.ReadLine();
                        string strLine;
                        // Headers end at the empty line; only Authorization is kept with the
                        // request line.
                        while (!string.IsNullOrEmpty(strLine = reader.ReadLine()))
                        {
                            if (strLine.StartsWith("Authorization:")) strRequestLine += " " + strLine;
                        }
                        requests.Add(strRequestLine);
                        // The suid contains a space, so the second request must escape it as %20.
                        string strBody = strRequestLine.StartsWith("GET /suid?serialNumber=123456 ")
                            ? "{\"suid\":\"S 1\"}"
                            : "{\"serialNumber\":\"123456\",\"deviceType\":\"3730\",\"firmware\":\"1.10\",\"tagNumber\":\"FV-4711\",\"ratedTravel\":\"30\"}";
                        // With ASCII the character count equals the byte count, so Content-Length
                        // is correct.
                        byte[] nResponse = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + strBody.Length + "\r\nConnection: close\r\n\r\n" + strBody);
                        stream.Write(nResponse, 0, nResponse.Length);
                    }
                }
            });
            string strAddress = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            // The settings are static and are cleared in finally.
            View4.TrovisERPExporterAddOn.Properties.Settings.Default.IxririoAPISUIDURL = strAddress + "/suid";
            View4.TrovisERPExporterAddOn.Properties.Settings.Default.IxririoAPICoreURL = strAddress + "/core/";
            View4.TrovisERPExporterAddOn.Properties.Settings.Default.IxririoApiCredentials = "export:secret";
            try
            {
                ITrovisERPExporterDataRecord record = new ERPDataManager().GetDataRecordBySerialNumberAsync("123456").Result;

                // Both requests must have been served within 10 s.
                Assert.True(server.Wait(10000));
                Assert.Equal("GET /core/S%201 HTTP/1.1 Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("export:secret")), requests[1]);
                Assert.Equal(("123456", "Trovis3730", 2), (record.SerialNumber, record.TrovisViewModuleKey, record.TrovisViewModuleVersion));
                // Parameter ID "4" is tagNumber in the mapping file.
                Assert.Equal("FV-4711", record.ExportItems.Single(i => i.TrovisViewParameterId == "4").ExportValue);
                // The API record has ratedTravel, so the Required check passes here.
                Assert.False(record.HasError);
            }
            finally
            {
                // Stopping the listener ends a server still blocked in AcceptTcpClient.
                listener.Stop();
                View4.TrovisERPExporterAddOn.Properties.Settings.Default.IxririoAPISUIDURL = "";
                View4.TrovisERPExporterAddOn.Properties.Settings.Default.IxririoAPICoreURL = "";
                View4.TrovisERPExporterAddOn.Properties.Settings.Default.IxririoApiCredentials = "";
            }
        }
    }
}
