using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    /// <summary>
    /// A test file: a test instruction (parameters to configure, start and watch) or a test control
    /// (an ordered list of other test files). The file is a TurboDataSet with the table "Header"
    /// (one row: name, id, type, version it was saved with, ...), the execution times of earlier
    /// runs and the tables of its kind.
    /// </summary>
    public abstract class CTestBase : ITestInstructionBase, ITestBase, ITestBaseEditHelper, ICloneable
    {
        /// <summary>
        /// Version of the file format written by SaveDataInstance.
        /// </summary>
        public static readonly Version SaveFormatVersion = new Version("2.1.0");

        public const string HEADER_TABLE = "Header";
        public const string TYPE_INSTRUCTION = "TestInstruction";
        public const string TYPE_CONTROL = "TestControl";

        /// <summary>
        /// The header of a test: identity, description and how it runs and reports.
        /// </summary>
        public class HeaderData : IHeaderData, ICloneable
        {
            public string Name { get; set; } = "";
            /// <summary>
            /// Whether the name is kept when the file is renamed.
            /// </summary>
            public bool NameFix { get; set; } = true;
            public string Description { get; set; } = "";
            public Guid IdentTest { get; set; } = Guid.Empty;
            public string SavedWithVersion { get; set; } = SaveFormatVersion.ToString();
            public int Revision { get; set; }
            public string Author { get; set; } = "";
            public string EMail { get; set; } = "";
            public bool EnableEMail { get; set; }
            public bool StopOnError { get; set; }
            public string ReportPortalProjectName { get; set; } = "";
            public uint Repetitions { get; set; } = 1;
            /// <summary>
            /// The module the test was made for: family, module key and version.
            /// </summary>
            public string ModulFamily { get; set; } = "";
            public string ModulKey { get; set; } = "";
            public string ModulVersion { get; set; } = "";

            /// <summary>
            /// Set when the file was written by an older version and should be saved again.
            /// </summary>
            public bool IsOutdated { get; set; }
            public bool IsIdentTestChanged { get; set; }

            public object Clone()
            {
                return MemberwiseClone();
            }

            public bool IsEqual(HeaderData a_Other)
            {
                return a_Other != null && Name == a_Other.Name && NameFix == a_Other.NameFix && Description == a_Other.Description
                    && IdentTest == a_Other.IdentTest && Revision == a_Other.Revision && Author == a_Other.Author
                    && EMail == a_Other.EMail && EnableEMail == a_Other.EnableEMail && StopOnError == a_Other.StopOnError
                    && ReportPortalProjectName == a_Other.ReportPortalProjectName && Repetitions == a_Other.Repetitions;
            }

            internal static readonly string[] COLUMNS = { "Type", "Name", "NameFix", "Description", "IdentTest", "SavedWithVersion",
                "Revision", "Author", "EMail", "EnableEMail", "StopOnError", "ReportPortalProjectName", "Repetitions", "ModulFamily", "ModulKey", "ModulVersion" };

            internal void Read(CTurboDataTable a_Table)
            {
                string read(string a_strColumn) => a_Table.containsColumn(a_strColumn) ? a_Table.getItem(a_strColumn, 0) ?? "" : "";
                Name = read("Name");
                NameFix = read("NameFix") != "False";
                Description = read("Description");
                IdentTest = Guid.TryParse(read("IdentTest"), out Guid ident) ? ident : Guid.Empty;
                // Files of the first format carry no version.
                SavedWithVersion = read("SavedWithVersion") != "" ? read("SavedWithVersion") : "2.0.0";
                Revision = int.TryParse(read("Revision"), out int revision) ? revision : 0;
                Author = read("Author");
                EMail = read("EMail");
                EnableEMail = read("EnableEMail") == "True";
                StopOnError = read("StopOnError") == "True";
                ReportPortalProjectName = read("ReportPortalProjectName");
                Repetitions = uint.TryParse(read("Repetitions"), out uint repetitions) ? repetitions : 1;
                ModulFamily = read("ModulFamily");
                ModulKey = read("ModulKey");
                ModulVersion = read("ModulVersion");
                IsOutdated = new Version(SavedWithVersion) < SaveFormatVersion;
            }

            internal CTurboDataTable Write(string a_strType)
            {
                var table = new CTurboDataTable(HEADER_TABLE);
                foreach (string column in COLUMNS)
                {
                    table.addColumn(column);
                }
                table.addRow(new[] { a_strType, Name, NameFix.ToString(), Description, IdentTest.ToString(), SavedWithVersion,
                    Revision.ToString(), Author, EMail, EnableEMail.ToString(), StopOnError.ToString(), ReportPortalProjectName, Repetitions.ToString(),
                    ModulFamily, ModulKey, ModulVersion });
                return table;
            }
        }

        /// <summary>
        /// Tells what changed in a test.
        /// </summary>
        public class DataChangedArgs : EventArgs
        {
            public string PropertyName { get; set; }
            public CTestBase Data { get; set; }
        }

        /// <summary>
        /// Two tests are the same test when they have the same identification.
        /// </summary>
        public class CTestBaseComparer : IEqualityComparer<CTestBase>
        {
            public bool Equals(CTestBase a_X, CTestBase a_Y)
            {
                if (ReferenceEquals(a_X, a_Y))
                {
                    return true;
                }
                return a_X != null && a_Y != null && a_X.Identification == a_Y.Identification;
            }

            public int GetHashCode(CTestBase a_Test)
            {
                return a_Test.Identification.GetHashCode();
            }
        }

        /// <summary>
        /// Raised on each change of the test's data.
        /// </summary>
        public event Action<DataChangedArgs> OnDataChanged;

        /// <summary>
        /// How many changes the test has had since it was loaded or saved.
        /// </summary>
        public int DataChanged { get; private set; }

        protected CTestBaseEditHelper m_EditHelper;

        protected CTestBase(string a_FileName)
        {
            FileName = a_FileName;
            VariableDict = new CVariableDict<object>(this);
        }

        public HeaderData Header { get; protected set; } = new HeaderData();
        public IHeaderData HeaderInterface => Header;

        public string FileName { get; protected set; }
        public DateTime FileDate { get; protected set; }
        public string ModulKey { get; set; } = "";
        public string Version { get; set; } = "";
        public Guid Identification => Header.IdentTest;
        public string IdentTestExt => Identification.ToString();
        public CVariableDict<object> VariableDict { get; protected set; }

        /// <summary>
        /// The test control that holds this test, if any.
        /// </summary>
        public CTestBase Parent { get; set; }
        public bool HasParent => Parent != null;

        public uint Repetitions
        {
            get => Header.Repetitions;
            set
            {
                if (Header.Repetitions != value)
                {
                    Header.Repetitions = value;
                    RaiseDataChanged(nameof(Repetitions));
                }
            }
        }

        /// <summary>
        /// What the conversion from an older file version changed when the test was loaded.
        /// </summary>
        public List<CTestConversion.CConvertedFieldLog> ConversionLog { get; protected set; } = new List<CTestConversion.CConvertedFieldLog>();

        public CExecutionTimeStatistics ExecutionTimeStatistics { get; protected set; } = new CExecutionTimeStatistics(Enumerable.Empty<CExecutionTime>());

        public void InjectEditHelper(CTestBaseEditHelper a_helper)
        {
            m_EditHelper = a_helper;
        }

        public void RaiseDataChanged(string a_strPropertyName)
        {
            DataChanged++;
            OnDataChanged?.Invoke(new DataChangedArgs { PropertyName = a_strPropertyName, Data = this });
        }

        public void Changed(object sender, string strName)
        {
            RaiseDataChanged(strName);
        }

        /// <summary>
        /// The identification of a file without one, the same for the same path.
        /// </summary>
        public static Guid GenerateGuidByFilePath(string a_strFilePath)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(a_strFilePath).ToLowerInvariant()));
            return new Guid(hash);
        }

        /// <summary>
        /// Names the module loaded in the program, family, key and version, as the one the test is made for.
        /// </summary>
        protected void TakeCurrentModule()
        {
            var module = LoadedModule();
            if (module != null)
            {
                string fullKey = module.Value.FullKey;
                Header.ModulFamily = fullKey.Contains('\\') ? fullKey.Substring(0, fullKey.IndexOf('\\')) : "";
                Header.ModulKey = module.Value.Key;
                Header.ModulVersion = module.Value.Version;
            }
        }

        /// <summary>
        /// Full key, key and version of the module loaded in the program; null when none is loaded.
        /// </summary>
        protected static (string FullKey, string Key, string Version)? LoadedModule()
        {
            IXRIRIO.CoreObjects.IBaseDatabase database = CSingletonData.Instance.Database;
            if (database == null)
            {
                return null;
            }
            return (database.getAdditionalValue("ModuleFullKey")?.ToString() ?? "", database.getAdditionalValue("ModuleKey")?.ToString() ?? "",
                database.versionTable?.currentVersionName ?? "");
        }

        /// <summary>
        /// Loads a test file; a file of an older format is converted and its changes are listed in
        /// ConversionLog. A file that can't be read gives no test and an error.
        /// </summary>
        public static (CTestBase, CTestLoader.LoadError) CreateFromFile(string a_strFileName)
        {
            try
            {
                if (!File.Exists(a_strFileName))
                {
                    return (null, new CTestLoader.LoadError { State = CTestLoader.LoadError.States.Exception, Text = "File not found: " + a_strFileName });
                }
                var ds = new CTurboDataSet();
                ds.readXml(a_strFileName);
                var loaded = CreateFromDataSet(ds, a_strFileName);
                if (loaded.Item1 != null)
                {
                    loaded.Item1.FileDate = File.GetLastWriteTime(a_strFileName);
                }
                return loaded;
            }
            catch (Exception e)
            {
                return (null, new CTestLoader.LoadError { State = CTestLoader.LoadError.States.Exception, Text = a_strFileName + ": " + e.Message });
            }
        }

        /// <summary>
        /// The test held by a_Ds (a test file or a result log that includes its test), which stands
        /// for the file a_strFileName.
        /// </summary>
        public static (CTestBase, CTestLoader.LoadError) CreateFromDataSet(CTurboDataSet a_Ds, string a_strFileName)
        {
            try
            {
                CTurboDataTable header = a_Ds.getTable(HEADER_TABLE);
                if (header == null || header.rowCount < 1)
                {
                    return (null, new CTestLoader.LoadError { State = CTestLoader.LoadError.States.Exception, Text = "No test header in " + a_strFileName });
                }
                string type = header.containsColumn("Type") ? header.getItem("Type", 0) : "";
                CTestBase test;
                if (type == TYPE_CONTROL)
                {
                    test = new CTestControl(a_strFileName);
                }
                else if (type == TYPE_INSTRUCTION)
                {
                    test = new CTestInstruction(a_strFileName);
                }
                else
                {
                    return (null, new CTestLoader.LoadError { State = CTestLoader.LoadError.States.Exception, Text = "Unknown test type '" + type + "' in " + a_strFileName });
                }
                test.Header.Read(header);
                test.ExecutionTimeStatistics = new CExecutionTimeStatistics(a_Ds);
                test.ReadData(a_Ds);
                test.ConversionLog = CTestConversion.ConvertVersions(test);
                return (test, new CTestLoader.LoadError());
            }
            catch (Exception e)
            {
                return (null, new CTestLoader.LoadError { State = CTestLoader.LoadError.States.Exception, Text = a_strFileName + ": " + e.Message });
            }
        }

        /// <summary>
        /// Writes the test to its file in the current format.
        /// </summary>
        public bool SaveDataInstance(CTestControl a_Parent = null, bool a_bWriteFile = true, bool a_bNewRevision = false,
            CTimeHelper.Statistics a_TimeStat = null, bool a_RaiseDataChanged = true)
        {
            if (a_Parent != null)
            {
                Parent = a_Parent;
            }
            if (a_bNewRevision)
            {
                Header.Revision++;
            }
            Header.SavedWithVersion = SaveFormatVersion.ToString();
            Header.IsOutdated = false;
            if (a_bWriteFile)
            {
                var ds = new CTurboDataSet();
                ds.addTable(Header.Write(this is CTestControl ? TYPE_CONTROL : TYPE_INSTRUCTION));
                foreach (CExecutionTime executionTime in ExecutionTimeStatistics.ExecutionsTimes)
                {
                    CExecutionTime.WriteToDataSet(executionTime, ds);
                }
                WriteData(ds);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
                ds.saveXml(FileName);
                FileDate = File.GetLastWriteTime(FileName);
                ConversionLog.Clear();
            }
            DataChanged = 0;
            if (a_RaiseDataChanged)
            {
                OnDataChanged?.Invoke(new DataChangedArgs { PropertyName = nameof(SaveDataInstance), Data = this });
            }
            return true;
        }

        /// <summary>
        /// Adds the test's tables (header and the tables of its kind) to a_Ds, e.g. to a result log.
        /// </summary>
        public void SaveDataTable(CTurboDataSet a_Ds)
        {
            a_Ds.addTable(Header.Write(this is CTestControl ? TYPE_CONTROL : TYPE_INSTRUCTION));
            WriteData(a_Ds);
        }

        /// <summary>
        /// The name the test is shown and logged under.
        /// </summary>
        public string UsedTestName => string.IsNullOrEmpty(Header.Name) ? Path.GetFileNameWithoutExtension(FileName) : Header.Name;

        /// <summary>
        /// Gives the test another file, e.g. after its file was renamed.
        /// </summary>
        public void RenameFile(string a_strNewFileName)
        {
            FileName = a_strNewFileName;
            if (!Header.NameFix)
            {
                Header.Name = Path.GetFileNameWithoutExtension(a_strNewFileName);
            }
            RaiseDataChanged(nameof(FileName));
        }

        /// <summary>
        /// Reads the tables of the test's kind.
        /// </summary>
        protected abstract void ReadData(CTurboDataSet a_Ds);

        /// <summary>
        /// Writes the tables of the test's kind.
        /// </summary>
        protected abstract void WriteData(CTurboDataSet a_Ds);

        public abstract object Clone();

        /// <summary>
        /// Copies the parts every test has into a_Clone.
        /// </summary>
        protected void CloneBase(CTestBase a_Clone)
        {
            a_Clone.Header = (HeaderData)Header.Clone();
            a_Clone.FileDate = FileDate;
            a_Clone.ModulKey = ModulKey;
            a_Clone.Version = Version;
            a_Clone.Parent = Parent;
            a_Clone.ConversionLog = new List<CTestConversion.CConvertedFieldLog>(ConversionLog);
            a_Clone.ExecutionTimeStatistics = (CExecutionTimeStatistics)ExecutionTimeStatistics.Clone();
            a_Clone.m_EditHelper = m_EditHelper;
        }

        /// <summary>
        /// Whether a_Other holds the same test data (header and the tables of its kind).
        /// </summary>
        public virtual bool IsEqual(CTestBase a_Other)
        {
            DifferenceDescription = "";
            return same(a_Other != null && a_Other.GetType() == GetType(), "Type") && same(FileName == a_Other.FileName, nameof(FileName))
                && same(Header.IsEqual(a_Other.Header), HEADER_TABLE);
        }

        /// <summary>
        /// The part of the test that differed at the last IsEqual, or "" when nothing did.
        /// </summary>
        public string DifferenceDescription { get; private set; } = "";

        /// <summary>
        /// Gives a_bSame; where it is false, a_strPart is the part that differs.
        /// </summary>
        protected bool same(bool a_bSame, string a_strPart)
        {
            if (!a_bSame)
            {
                DifferenceDescription = a_strPart;
            }
            return a_bSame;
        }

        public override string ToString()
        {
            return Header.Name + " (" + GetType().Name + ")";
        }
    }
}
