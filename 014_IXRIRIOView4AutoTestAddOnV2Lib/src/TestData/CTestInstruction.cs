using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    /// <summary>
    /// A test instruction: the parameters written to configure the device, the parameters written
    /// to start the test and the parameters watched while it runs, with the settings of the run
    /// (table "Configuration"), the message boxes the test expects and the parameters it reads.
    /// </summary>
    public class CTestInstruction : CTestBase, ITestInstruction
    {
        public const string CONFIGURATION_TABLE = "Configuration";

        /// <summary>
        /// Settings of the run: device, display check, data logger and documentation.
        /// </summary>
        public class ConfigurationData : ICloneable
        {
            public string Device { get; set; } = "";
            /// <summary>
            /// How the display is read for display checks, e.g. "SSP" or "COM".
            /// </summary>
            public string HowToCheckDisplay { get; set; } = "";
            public bool DisplayTestsActivated { get; set; }
            public string DisplayComPort { get; set; } = "";
            public string DisplayAdresses { get; set; } = "";
            /// <summary>
            /// Parsed again on each get. Entries are split at ';', ',' or a space, and a "0x"
            /// prefix is read as hex. For example, "0x10; 17" gives [16, 17]. An entry that is not
            /// a number throws a FormatException.
            /// </summary>
            public List<int> SSPDisplayAdresses
            {
                get
                {
                    return DisplayAdresses.Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(a => a.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(a, 16) : int.Parse(a)).ToList();
                }
            }
            public bool SaveDataLoggerData { get; set; }
            public int DataLoggerID { get; set; } = -1;
            public bool SaveParamsToDocu { get; set; }
            public string[] Mantiseintraege { get; set; } = Array.Empty<string>();
            public string[] Anforderungen { get; set; } = Array.Empty<string>();
            public List<CReadParameterModel> ReadParameterIdModels { get; set; } = new List<CReadParameterModel>();

            /// <summary>
            /// MemberwiseClone copies the strings, flags and the id. The arrays and the list are
            /// copied as well, so the clone can be edited separately.
            /// </summary>
            public object Clone()
            {
                var clone = (ConfigurationData)MemberwiseClone();
                clone.Mantiseintraege = (string[])Mantiseintraege.Clone();
                clone.Anforderungen = (string[])Anforderungen.Clone();
                clone.ReadParameterIdModels = ReadParameterIdModels.Select(m => (CReadParameterModel)m.Clone()).ToList();
                return clone;
            }

            /// <summary>
            /// Element-wise and in order. The read parameter models must match in count first,
            /// because Zip stops at the shorter list.
            /// </summary>
            public bool IsEqual(ConfigurationData a_Other)
            {
                return a_Other != null && Device == a_Other.Device && HowToCheckDisplay == a_Other.HowToCheckDisplay
                    && DisplayTestsActivated == a_Other.DisplayTestsActivated && DisplayComPort == a_Other.DisplayComPort
                    && DisplayAdresses == a_Other.DisplayAdresses && SaveDataLoggerData == a_Other.SaveDataLoggerData
                    && DataLoggerID == a_Other.DataLoggerID && SaveParamsToDocu == a_Other.SaveParamsToDocu
                    && Mantiseintraege.SequenceEqual(a_Other.Mantiseintraege) && Anforderungen.SequenceEqual(a_Other.Anforderungen)
                    && ReadParameterIdModels.Count == a_Other.ReadParameterIdModels.Count
                    && ReadParameterIdModels.Zip(a_Other.ReadParameterIdModels).All(p => p.First.IsEqual(p.Second));
            }

            /// <summary>
            /// The order must match the order of the values in Write's addRow.
            /// </summary>
            private static readonly string[] COLUMNS = { "Device", "HowToCheckDisplay", "DisplayTestsActivated", "DisplayComPort",
                "DisplayAdresses", "SaveDataLoggerData", "DataLoggerID", "SaveParamsToDocu", "Mantiseintraege", "Anforderungen" };

            internal void Read(CTurboDataSet a_Ds)
            {
                CTurboDataTable table = a_Ds.getTable(CONFIGURATION_TABLE);
                // Without the table or a row, the fields keep their current values. The read
                // parameter models are loaded either way.
                if (table != null && table.rowCount > 0)
                {
                    // A missing column or a null cell reads as "". Flags then become false and
                    // DataLoggerID becomes -1.
                    string read(string a_strColumn) => table.containsColumn(a_strColumn) ? table.getItem(a_strColumn, 0) ?? "" : "";
                    Device = read("Device");
                    HowToCheckDisplay = read("HowToCheckDisplay");
                    // Flags are written with bool.ToString, and only the exact text "True" counts
                    // as set.
                    DisplayTestsActivated = read("DisplayTestsActivated") == "True";
                    DisplayComPort = read("DisplayComPort");
                    DisplayAdresses = read("DisplayAdresses");
                    SaveDataLoggerData = read("SaveDataLoggerData") == "True";
                    DataLoggerID = int.TryParse(read("DataLoggerID"), out int id) ? id : -1;
                    SaveParamsToDocu = read("SaveParamsToDocu") == "True";
                    // Stored joined by ';'. Empty entries are dropped, so "" gives an empty array.
                    Mantiseintraege = read("Mantiseintraege").Split(';', StringSplitOptions.RemoveEmptyEntries);
                    Anforderungen = read("Anforderungen").Split(';', StringSplitOptions.RemoveEmptyEntries);
                }
                // A null from LoadAsList gives an empty list, so the property is never null after
                // a read.
                ReadParameterIdModels = CManagedTurboDataTable.LoadAsList<CReadParameterModel>(a_Ds)?.ToList() ?? new List<CReadParameterModel>();
            }

            internal void Write(CTurboDataSet a_Ds)
            {
                var table = new CTurboDataTable(CONFIGURATION_TABLE);
                foreach (string column in COLUMNS)
                {
                    table.addColumn(column);
                }
                table.addRow(new[] { Device, HowToCheckDisplay, DisplayTestsActivated.ToString(), DisplayComPort, DisplayAdresses,
                    SaveDataLoggerData.ToString(), DataLoggerID.ToString(), SaveParamsToDocu.ToString(),
                    string.Join(";", Mantiseintraege), string.Join(";", Anforderungen) });
                a_Ds.addTable(table);
                CManagedTurboDataTable.WriteListToDataSet(ReadParameterIdModels, a_Ds, false);
            }
        }

        /// <summary>
        /// Tree node ids of the parameters already looked up, by item id.
        /// </summary>
        public static Dictionary<int, int> TreeItemIdCache { get; } = new Dictionary<int, int>();

        public CTestInstruction(string a_FileName) : base(a_FileName)
        {
        }

        /// <summary>
        /// A new, empty instruction for a_strFileName with a new identification.
        /// </summary>
        public static CTestInstruction CreateNew(string a_strFileName)
        {
            var test = new CTestInstruction(a_strFileName);
            // The name is the file name without its extension, e.g. "Check.xml" gives "Check".
            test.Header.Name = Path.GetFileNameWithoutExtension(a_strFileName);
            // A new Guid each time, so two tests made for the same file name still differ.
            test.Header.IdentTest = Guid.NewGuid();
            test.TakeCurrentModule();
            return test;
        }

        /// <summary>
        /// The tree node of each parameter the instruction writes or watches, by item id. Emulator
        /// IO parameters have no tree node and are left out.
        /// </summary>
        public Dictionary<int, CParaID> ParaIDs => OListStartParam.Concat(OListConfigureParam).Concat(OListWatchParam)
            .Where(p => !p.IsEmulatorIoParameter).GroupBy(p => p.itemId).ToDictionary(g => g.Key, g => new CParaID(g.First().treeId));

        /// <summary>
        /// In ParaIDs, when several parameters share an item id, the first one's tree id is kept.
        /// </summary>
        public record CParaID(int TreeID);

        /// <summary>
        /// Whether the module and version the instruction was made for are those loaded; a test
        /// whose header names none, or no loaded module, matches.
        /// </summary>
        public bool MatchesCurrentDatabase()
        {
            var module = LoadedModule();
            return module == null || ((Header.ModulKey == "" || Header.ModulKey == module.Value.Key)
                && (Header.ModulVersion == "" || Header.ModulVersion == module.Value.Version));
        }

        public ConfigurationData ConfigHeader { get; private set; } = new ConfigurationData();

        public List<CInstructionStartParam> StartParam { get; private set; } = new List<CInstructionStartParam>();
        public List<CInstructionConfigureParam> ConfigureParam { get; private set; } = new List<CInstructionConfigureParam>();
        public List<CInstructionWatchParam> WatchParam { get; private set; } = new List<CInstructionWatchParam>();

        /// <summary>
        /// The message box texts per language that the parameters refer to by Id.
        /// </summary>
        public List<CMessageBoxModelData> MessageBoxModelData { get; private set; } = new List<CMessageBoxModelData>();

        public FullyObservableCollection<CAutoTestBasisParameter> OListStartParam { get; private set; } = new FullyObservableCollection<CAutoTestBasisParameter>();
        public FullyObservableCollection<CAutoTestBasisParameter> OListConfigureParam { get; private set; } = new FullyObservableCollection<CAutoTestBasisParameter>();
        public FullyObservableCollection<CAutoTestBasisParameter> OListWatchParam { get; private set; } = new FullyObservableCollection<CAutoTestBasisParameter>();

        public CMessageBoxModelData GetMessageBoxData(int a_nId)
        {
            // null when no message box has this Id. If several share the Id, the first is
            // returned.
            return MessageBoxModelData.FirstOrDefault(m => m.Id == a_nId);
        }

        public void AddMessageBoxData(CMessageBoxModelData a_Data)
        {
            // Skips an object already in the list, as judged by its Equals.
            if (!MessageBoxModelData.Contains(a_Data))
            {
                MessageBoxModelData.Add(a_Data);
            }
        }

        /// <summary>
        /// The name the editor shows for a parameter with no tree node, such as an emulator IO.
        /// </summary>
        public string HandleSpecialParameterName(int a_nItemId)
        {
            // null when no edit helper is set.
            return m_EditHelper?.MainViewEditHelper?.HandleSpecialParameterName(a_nItemId);
        }

        protected override void ReadData(CTurboDataSet a_Ds)
        {
            ConfigHeader.Read(a_Ds);
            MessageBoxModelData = CManagedTurboDataTable.LoadAsList<CMessageBoxModelData>(a_Ds)?.ToList() ?? new List<CMessageBoxModelData>();
            StartParam = rows(a_Ds, CStartParameterItem.TABLE_NAME, (t, i) => CInstructionStartParam.Read(t, i));
            ConfigureParam = rows(a_Ds, CConfigurationParameterItem.TABLE_NAME, (t, i) => CInstructionConfigureParam.Read(t, i));
            // Watch parameters also get the whole data set, not just their table.
            WatchParam = rows(a_Ds, CWatchParameterItem.TABLE_NAME, (t, i) => CInstructionWatchParam.Read(a_Ds, t, i));
            // Runs last, because the items are made from the rows read above.
            BuildParameterItems();
        }

        /// <summary>
        /// A missing table gives an empty list.
        /// </summary>
        private static List<T> rows<T>(CTurboDataSet a_Ds, string a_strTable, Func<CTurboDataTable, int, T> a_read)
        {
            CTurboDataTable table = a_Ds.getTable(a_strTable);
            var list = new List<T>();
            for (int i = 0; table != null && i < table.rowCount; i++)
            {
                list.Add(a_read(table, i));
            }
            return list;
        }

        /// <summary>
        /// Builds the editable parameter items from the saved rows.
        /// </summary>
        public void BuildParameterItems()
        {
            // The collections are replaced, not refilled. Handlers added earlier by
            // AddToChangeEvents stay on the old collections.
            OListStartParam = new FullyObservableCollection<CAutoTestBasisParameter>(StartParam.Select(p => (CAutoTestBasisParameter)new CStartParameterItem(this, p)));
            OListConfigureParam = new FullyObservableCollection<CAutoTestBasisParameter>(ConfigureParam.Select(p => (CAutoTestBasisParameter)new CConfigurationParameterItem(this, p)));
            OListWatchParam = new FullyObservableCollection<CAutoTestBasisParameter>(WatchParam.Select(p => (CAutoTestBasisParameter)new CWatchParameterItem(this, p)));
        }

        /// <summary>
        /// Counts each added, removed or edited parameter item of the lists as a change of the test.
        /// </summary>
        public void AddToChangeEvents()
        {
            // Attaches to the collections present now. Collections that BuildParameterItems
            // creates later report nothing until this runs again.
            foreach (var list in new[] { OListStartParam, OListConfigureParam, OListWatchParam })
            {
                list.CollectionChanged += (sender, e) => RaiseDataChanged("OListParam");
                list.ItemPropertyChanged += (sender, e) => RaiseDataChanged("OListParam");
            }
        }

        /// <summary>
        /// The rows are written from the editable items, so edits made there are saved.
        /// </summary>
        protected override void WriteData(CTurboDataSet a_Ds)
        {
            // The parameter rows come from the O-lists, not from StartParam, ConfigureParam or
            // WatchParam. Those three lists are refreshed only by ApplyParameterItems.
            ConfigHeader.Write(a_Ds);
            CManagedTurboDataTable.WriteListToDataSet(MessageBoxModelData, a_Ds, false);
            writeItems(a_Ds, CStartParameterItem.CreateDataSetTable(), OListStartParam);
            writeItems(a_Ds, CConfigurationParameterItem.CreateDataSetTable(), OListConfigureParam);
            writeItems(a_Ds, CWatchParameterItem.CreateDataSetTable(), OListWatchParam);
        }

        private static void writeItems(CTurboDataSet a_Ds, CTurboDataTable a_Table, IEnumerable<CAutoTestBasisParameter> a_Items)
        {
            a_Ds.addTable(a_Table);
            foreach (CAutoTestBasisParameter item in a_Items)
            {
                item.WriteToDataSetTable(a_Table, a_Ds);
            }
        }

        /// <summary>
        /// The saved rows again, made from the editable items.
        /// </summary>
        public void ApplyParameterItems()
        {
            // Each item must create the matching instruction type, or the cast throws an
            // InvalidCastException.
            StartParam = OListStartParam.Select(p => (CInstructionStartParam)p.CreateInstructionParameter()).ToList();
            ConfigureParam = OListConfigureParam.Select(p => (CInstructionConfigureParam)p.CreateInstructionParameter()).ToList();
            WatchParam = OListWatchParam.Select(p => (CInstructionWatchParam)p.CreateInstructionParameter()).ToList();
        }

        public override object Clone()
        {
            var clone = new CTestInstruction(FileName);
            CloneBase(clone);
            // Refreshes this instruction's own rows from its items first, so the clone includes
            // unsaved edits.
            ApplyParameterItems();
            clone.ConfigHeader = (ConfigurationData)ConfigHeader.Clone();
            clone.MessageBoxModelData = MessageBoxModelData.Select(m => (CMessageBoxModelData)m.Clone()).ToList();
            // The row lists are shared with the clone, not copied. The clone builds its own items
            // from them below.
            clone.StartParam = StartParam;
            clone.ConfigureParam = ConfigureParam;
            clone.WatchParam = WatchParam;
            clone.BuildParameterItems();
            return clone;
        }

        public override bool IsEqual(CTestBase a_Other)
        {
            // Parameters are compared by the XML text of the written tables. Any difference in a
            // written column counts, including the order of rows.
            return base.IsEqual(a_Other) && a_Other is CTestInstruction other && same(ConfigHeader.IsEqual(other.ConfigHeader), CONFIGURATION_TABLE)
                && same(dataText() == other.dataText(), "Parameters");
        }

        /// <summary>
        /// The tables the instruction writes, as text.
        /// </summary>
        private string dataText()
        {
            // A separate data set, so comparing writes nothing into this instruction's own data.
            var ds = new CTurboDataSet();
            WriteData(ds);
            using var stream = new MemoryStream();
            ds.saveXml(stream);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
