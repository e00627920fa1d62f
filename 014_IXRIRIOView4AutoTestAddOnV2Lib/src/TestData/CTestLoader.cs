/*
 * Loads a tree of test files from a root file and keeps the loaded data shared per path. LoadTest
 * reads the root through CItemTestHierarchie.CreateFromFile, then ParseTest walks each test
 * control's child entries depth first and loads every referenced file the same way. LoadedFiles
 * maps each path string to one ItemLoadedFiles entry, so a file referenced several times is read
 * once and gets one wrapper per use. A file whose first load fails is replaced by a generated
 * dummy control in the temp folder. Errors and per-file timings are collected in lists for the
 * caller.
 */
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.TurboDataSet;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    public class CTestLoader
    {
        #region defs
        /// <summary>
        /// Outcome of one load step; a new instance means OK with empty text. Warning marks a file
        /// that was replaced by a dummy, and Exception marks a failure that aborted loading.
        /// </summary>
        public class LoadError
        {
            public enum States
            {
                OK,
                Warning,
                Exception
            }
            public LoadError()
            {
                State = States.OK;
                Text = "";
            }

            public string Text { get; set; }
            public States State { get; set; }
        }

        /// <summary>
        /// One use of a loaded file: a wrapper paired with the ItemLoadedFiles entry that created
        /// it, so all uses of the same file share one error.
        /// </summary>
        public class ItemLoadedFile
        {
            public ItemLoadedFile(ItemLoadedFiles a_ref, CWrapperTestBase a_test)
            {
                RefList = a_ref;
                Test = a_test;
            }

            public ItemLoadedFiles RefList { get; private set; }
            public CWrapperTestBase Test { get; private set; }

            /// <summary>
            /// Reads the owning entry's error, and throws when the item was built without an owning
            /// entry.
            /// </summary>
            public LoadError Error
            {
                get
                {
                    if (RefList != null)
                        return RefList.Error;
                    throw new Exception("ItemLoadedFile::Error(): fails => RefList is null");
                }
            }
            public override string ToString()
            {
                return Test.ToString();
            }
        }

        /// <summary>
        /// Shared by the wrappers of one file: Original holds the test as read, and Working starts
        /// null until it is set through a wrapper such as the RefWorking setter.
        /// </summary>
        public class RefDataContainer
        {
            public LoadError Error { get; internal set; }
            public CTestBase? Original { get; internal set; }
            public CTestBase? Working { get; internal set; }
        }
        public class ItemLoadedFiles
        {
            private List<ItemLoadedFile> m_list = new List<ItemLoadedFile>();

            private RefDataContainer m_refData;
            /// <summary>
            /// Three-way result: -1 when there is no container or either side is null (including
            /// before any working copy exists), 0 when IsEqual reports equal, and 1 otherwise.
            /// </summary>
            public int IsOriginalAndWorkingEqual()
            {
                if (m_refData != null && m_refData.Original != null && m_refData.Working != null)
                    return m_refData.Original.IsEqual(m_refData.Working) ? 0 : 1;
                return -1;
            }
            /// <summary>
            /// Every call builds a new container, so any Working copy held by the previous one is
            /// dropped.
            /// </summary>
            public void SetTestReference((CTestBase? Item1, CTestLoader.LoadError Item2) a_refTest)
            {
                m_refData = new RefDataContainer()
                {
                    Error = a_refTest.Item2,
                    Original = a_refTest.Item1,
                    Working = null
                };
            }

            /// <summary>
            /// Must come after SetTestReference, because m_refData is read without a null check.
            /// The wrapper type follows the original's runtime type, and a_Value is handed on so a
            /// rebuilt wrapper can keep an earlier one's identification. A null original, or one of
            /// another type, ends in the second exception, which carries the stored error text.
            /// </summary>
            public ItemLoadedFile CreateAndAddNewInstance(CWrapperTestBase? a_Value = null)
            {
                CWrapperTestBase? l_test = null;
                if (m_refData.Original != null)
                {
                    if (m_refData.Original is CTestControl)
                        l_test = new CTestControl.CWrapperTestControl(m_refData, a_Value);
                    else if (m_refData.Original is CTestInstruction)
                        l_test = new CWrapperTestInstruction(m_refData, a_Value);
                }
                if (l_test != null)
                {
                    // Caps the uses of one file: with LimitFileUse at 1000, the 1001st request
                    // throws a localized message with $FILE$ and $NUM$ filled in.
                    if (CountUsedFiles < LimitFileUse)
                    {
                        var item = new ItemLoadedFile(this, l_test);
                        m_list.Add(item);
                        return item;
                    }
                    else throw new Exception(CSingletonData.Instance.LanguageManager.getString("strCreateAndAddNewInstance_LoadFileErrMsg1").Replace("$FILE$", Path.GetFileName(m_refData!.Original!.FileName)).Replace("$NUM$", LimitFileUse.ToString()));
                }
                throw new Exception(CSingletonData.Instance.LanguageManager.getString("strCreateAndAddNewInstance_LoadFileErrMsg2").Replace("$TEXT$", m_refData.Error.Text));

            }

            /// <summary>
            /// Removes only the first instance whose IdentTestExt matches, and returns whether one
            /// was found.
            /// </summary>
            public bool Delete( string strIdentTestExt )
            {
                var index = m_list.FindIndex(x => x.Test.IdentTestExt == strIdentTestExt);
                if (index >= 0)
                {
                    m_list.RemoveAt(index);
                    return true;
                }
                return false;
            }

            public ReadOnlyCollection<ItemLoadedFile> List
            {
                get { return m_list.AsReadOnly(); }
            }

            public int CountUsedFiles
            {
                get { return m_list.Count; }
            }

            public LoadError Error => m_refData.Error;
        }
        /// <summary>
        /// Timing record for one CreateFromFile call; TimeToLoad is in milliseconds, and Info holds
        /// the wrapper's text or "ERROR".
        /// </summary>
        public class ItemTestFileInfo
        {
            public string FullFileName { get; set; }
            public double TimeToLoad { get; set; }
            public string Info { get; set; }
        }
        /// <summary>
        /// Node of the loaded test tree. It holds one wrapper and the directory used to resolve its
        /// children's relative paths. Children exist only after ParseTest, and only when the node
        /// is a test control.
        /// </summary>
        public class CItemTestHierarchie
        {
            private CTestLoader m_Loader;
            private List<CItemTestHierarchie>? m_listHierarchie;

            string m_path = "";

            public CItemTestHierarchie(string a_Name, CWrapperTestBase a_test, string a_Path, CTestLoader a_Loader)
            {
                Name = a_Name;
                m_path = a_Path;
                Test = a_test;
                m_Loader = a_Loader;

                // A non-empty header name replaces the passed name. An empty header name is filled
                // with the passed name, which writes into the shared original test.
                if (!String.IsNullOrEmpty(Test.RefOriginalBase.Header.Name))
                    Name = Test.RefOriginalBase.Header.Name;
                else Test.RefOriginalBase.Header.Name = Name; //test is unknown in historic
            }

            #region statics
            /// <summary>
            /// Returns a new wrapper for a file. When the file's entry already has instances, it
            /// reuses that entry, so the file is read once. A successful first load with an empty
            /// GUID gets one derived from the path. A failed first load records a Warning holding
            /// the path and substitutes a dummy test control instead.
            /// </summary>
            public static ItemLoadedFile CreateFromFile(string a_FileName, CTestLoader a_Manager)
            {
                if( !a_Manager.LoadedFiles.ContainsKey(a_FileName))
                    a_Manager.LoadedFiles.Add(a_FileName, new ItemLoadedFiles());

                var l_refData = a_Manager.LoadedFiles[a_FileName];
                // A count of 0 means the file has not been read yet, or no earlier attempt
                // produced an instance.
                if (l_refData.List.Count <= 0)
                {
                    var rl_test = CTestBase.CreateFromFile(a_FileName);
                    if (rl_test.Item1 != null && rl_test.Item2.State == LoadError.States.OK )
                    {
                        if( rl_test.Item1.Header.IdentTest == Guid.Empty )
                        {
                            rl_test.Item1.Header.IdentTest = CTestBase.GenerateGuidByFilePath(a_FileName);
                        }
                        l_refData.SetTestReference(rl_test);
                        return l_refData.CreateAndAddNewInstance();
                    }
                    else
                    {
                        try
                        {
                            a_Manager.SetError(new LoadError { State = CTestLoader.LoadError.States.Warning, Text = a_FileName });

                            //mind possible same test names => path to TMP also in hashcode build
                            var strDummyFile = NameTestDummyFile + CTestLoader.GetHashCodeFromString(a_FileName);
                            // The dummy is keyed by a hash of the failing path. The 8 hex digits
                            // come from string.GetHashCode, which .NET randomizes per process, so
                            // the name stays the same only within one run.
                            var strDummyPath = Path.Combine(Path.GetTempPath(), strDummyFile);
                            if (!a_Manager.LoadedFiles.ContainsKey(strDummyPath))
                                a_Manager.LoadedFiles.Add(strDummyPath, new ItemLoadedFiles());
                            l_refData = a_Manager.LoadedFiles[strDummyPath];
                            // A dummy already made for this path is reused in the same way as a
                            // normal file entry.
                            if (l_refData.List.Count > 0)
                                return l_refData.CreateAndAddNewInstance();

                            //WARNING: following handling has to fit with "CAutotestAddOnWindowV2.CheckFileAccess"
                            var l_blIsKnonw = File.Exists(a_FileName);

                            //cerate dummy file
                            //WARNING: CreateNew without lead to digit like String[][/0].xml
                            var l_dummy = CTestControl.CreateNew(strDummyPath);
                            // The description is built from a localized heading, the failing path,
                            // a localized line chosen by whether the file exists, and then the
                            // original load error text.
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();

                            l_dummy.Header.Name = Path.GetFileNameWithoutExtension(a_FileName);
                            l_dummy.Header.NameFix = false;
                            sb.AppendLine();
                            sb.AppendLine(CSingletonData.Instance.LanguageManager.getString("strTestDummyHandline_Msg1"));
                            sb.AppendLine("FILE=[" + a_FileName + "]");
                            sb.AppendLine();
                            if (l_blIsKnonw)
                                sb.Append(CSingletonData.Instance.LanguageManager.getString("strTestDummyHandline_Msg2"));
                            else
                                sb.Append(CSingletonData.Instance.LanguageManager.getString("strTestDummyHandline_Msg3"));
                            sb.AppendLine();
                            sb.AppendLine(rl_test.Item2.Text);
                            l_dummy.Header.Description = sb.ToString();
                            // The dummy is written to disk and read back through
                            // CTestBase.CreateFromFile, so its data goes through the same loader
                            // as real files.
                            l_dummy.SaveDataInstance(null, true, false, null, false);

                            var l_testdummy = CTestBase.CreateFromFile(strDummyPath);
                            if (l_testdummy.Item1 != null && l_testdummy.Item2.State == LoadError.States.OK)
                            {
                                // The dummy always gets a GUID derived from its temp path, and
                                // IsDummy is set on the copy that was read back.
                                l_testdummy.Item1.Header.IdentTest = CTestBase.GenerateGuidByFilePath(strDummyPath);
                                ((CTestControl)l_testdummy.Item1).IsDummy = true;

                                l_refData.SetTestReference(l_testdummy);
                                return l_refData.CreateAndAddNewInstance();
                            }

                        }
                        catch (Exception e)
                        {
                            throw new Exception("Dummy file handling fails (" + e.Message + ")");
                        }

                        // Reached without an exception when the saved dummy could not be read back
                        // with an OK state.
                        throw new Exception("Dummy file handling fails");
                    }
                }
                // The entry already has instances, so this adds one more use of the same shared
                // data.
                return l_refData.CreateAndAddNewInstance();
            }
            #endregion

            /// <summary>
            /// Only test controls have children. Each child entry is resolved to a file path,
            /// loaded through CreateFromFile (timed and recorded with SetInfo), wrapped in a child
            /// node and parsed recursively before the next entry. A failed child is recorded with
            /// SetError and skipped; only an Exception state stops the walk by throwing.
            /// </summary>
            public void ParseTest()
            {
                if (Test.RefOriginalBase is CTestControl)
                {
                    m_listHierarchie = new List<CItemTestHierarchie>();
                    int l_iOrder = 0;
                    foreach (CTestControl.CItemTest? item in ((CTestControl)Test.RefOriginalBase).ListTests)
                    {
                        //Fix for old testbanks => numbered subtests
                        String l_path = ((CTestControl)Test.RefBase).GetPathTestFile(item.KeyNameTestFile);
                        string l_tFilePath;
                        // With no stored path for the key, the file is taken to be <key>.xml in
                        // this node's folder, and it is written into DicTestFiles only if that
                        // file exists.
                        if (l_path == null) //test correct only opened in autotestaddon
                        {
                            l_tFilePath = Path.Combine(m_path, item.KeyNameTestFile + ".xml");
                            if (File.Exists(l_tFilePath))
                                ((CTestControl)Test.RefBase).DicTestFiles[item.KeyNameTestFile] = l_tFilePath;
                        }
                        else l_tFilePath = new FileInfo(Path.Combine(m_path, l_path)).FullName;

                        var l_timeNow = System.DateTime.Now;
                        var testRef = CItemTestHierarchie.CreateFromFile(l_tFilePath, m_Loader);
                        m_Loader.SetInfo(new ItemTestFileInfo
                        {
                            FullFileName = l_tFilePath,
                            TimeToLoad = (System.DateTime.Now - l_timeNow).TotalMilliseconds,
                            Info = testRef != null ? testRef.ToString() : "ERROR"
                        });
                        
                        if( testRef.Error.State == LoadError.States.OK )
                        {
                            // The child's folder becomes its base path, so grandchildren resolve
                            // relative to the file that lists them, not relative to the root.
                            var l_Child = new CItemTestHierarchie(item.KeyNameTestFile, testRef.Test, Path.GetDirectoryName(l_tFilePath)!, m_Loader);
                            l_Child.ParseTest();

                            if (testRef.Test.RefOriginalBase is CTestControl)
                            {
                                // Pairs by index: the child control's i-th entry receives the
                                // RefBase of the i-th parsed grandchild.
                                for (int i = 0; i < ((CTestControl)testRef.Test.RefOriginalBase).ListTests.Count; i++)
                                    ((CTestControl)testRef.Test.RefOriginalBase).ListTests[i].SetChildTest(l_Child.m_listHierarchie![i].Test.RefBase);
                            }

                            // Links the child's original to this control's original, and copies
                            // the child's IdentTestExt into the entry so the entry can find its
                            // wrapper later. The child then goes into the wrapper's ListTests with
                            // an order counter that counts only children that loaded.
                            testRef.Test.RefOriginalBase.Parent = Test.RefOriginalBase;
                            item.IdentTestExt = l_Child.Test.IdentTestExt;
                            m_listHierarchie!.Add(l_Child);

                            ((CTestControl.CWrapperTestControl)this.Test).ListTests.Insert(-1, l_iOrder++, l_Child.Test.IdentTestExt);
                        }
                        else
                        {
                            m_Loader.SetError(testRef.Error);
                            if (testRef.Error.State == LoadError.States.Exception)
                                throw new Exception(testRef.Error.Text);
                        }
                    }
                }
            }

            /// <summary>
            /// Depth-first search by exact string match on each descendant's FileName; this node's
            /// own test is not compared, and the first match in list order is returned.
            /// </summary>
            public CItemTestHierarchie? findTestByPath( string a_Path )
            {
                if (m_listHierarchie == null)
                    return null;
                foreach (var hierarchie in m_listHierarchie)
                {
                    if (hierarchie.Test.FileName == a_Path)
                        return hierarchie;
                    var found = hierarchie.findTestByPath(a_Path);
                    if (found != null)
                        return found;
                }
                return null;
            }

            public string Name { get; set; }
            public List<CItemTestHierarchie>? ListHierarchie { get { return m_listHierarchie; } }
            public CWrapperTestBase Test {  get; private set; }

            public override string ToString()
            {
                if (Test == null)
                    return "---";
                else return Test.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Prefix of the generated dummy file names in the temp folder.
        /// </summary>
        public const string NameTestDummyFile = "_testdummy__";

        #region members
        /// <summary>
        /// Stays NaN until LoadTest has run at least once.
        /// </summary>
        private double m_LoadTimeInMS = double.NaN;
        private string m_rootFilePath;
        private List<LoadError> m_ErrorList = new List<LoadError>();
        private List<ItemTestFileInfo> m_LoadFileInfo = new List<ItemTestFileInfo>();
        /// <summary>
        /// Keyed by the path string as passed, so two spellings of the same file get separate
        /// entries.
        /// </summary>
        private Dictionary<string, ItemLoadedFiles> m_dicLoadedFiles = new Dictionary<string, ItemLoadedFiles>();
        private CItemTestHierarchie m_RootHierarchie;
        #endregion

        #region ctor
        public CTestLoader()
        { }
        public CTestLoader(LoadError a_err)
        {
            SetError(a_err);
        }
        #endregion

        #region methods

        /// <summary>
        /// Returns the SHA-256 of the text's UTF-16 little-endian bytes as lowercase hex, two
        /// digits per byte.
        /// </summary>
        private static string GetSHA256(string text)  
        {
            byte[] message = new UnicodeEncoding().GetBytes(text);   
            SHA256 shaM = SHA256.Create();   
            string hashValue = "";   
            byte[] hashBytes = shaM.ComputeHash(message);   
            foreach (byte x in hashBytes) {            
                hashValue += String.Format("{0:x2}", x);       
            }   
            return hashValue;   
        }
        private static string GetHashCodeFromString( string a_strText )
        {
            return a_strText.GetHashCode().ToString("X8");
        }

        protected void SetInfo(ItemTestFileInfo a_item)
        {
            this.m_LoadFileInfo.Add(a_item);
        }

        protected void SetError(LoadError a_item)
        {
            this.m_ErrorList.Add(a_item);
        }

        /// <summary>
        /// Reads each control file's XML. In each Testfiles row whose FilePath ends with the old
        /// extension, it changes the extension only if the resolved absolute path, or its twin with
        /// the new extension, is a key in a_dicControls. a_strOldExtension must be lowercase,
        /// because only the path is lowercased. A file is saved only when a row changed, and a
        /// failure adds an ERR message and moves on to the next file.
        /// </summary>
        protected List<string> ConvertTestControlFilesTo( string a_strOldExtension, string a_strNewExtension, List<CTestControl.CWrapperTestControl> a_listAffectedFiles, Dictionary<string, CTestControl.CWrapperTestControl>  a_dicControls)
        {
            List<string> l_Messages = new List<string>();
            foreach( var ctr in a_listAffectedFiles )
            {
                int l_iCounter = 0;
                try
                {
                    var l_testCtrXml = new CTurboDataSet();
                    l_testCtrXml.readXml(ctr.FileName);
                    var testFiles = l_testCtrXml.getTable("Testfiles");

                    //loop over all childs of test control
                    if (testFiles != null && testFiles.containsColumn("FilePath") && testFiles.rowCount > 0)
                    {
                        for (int i = 0; i < testFiles.rowCount; i++)
                        {
                            string strPath = testFiles.getItem("FilePath", i).Trim();
                            if (strPath.ToLower().EndsWith(a_strOldExtension))
                            {
                                //check if xml extension can be converted to tc extension i.g. min 1 neighbour file with tc extension exist
                                bool blIsConvertable = false;
                                // Child paths are stored relative to the control, so they are
                                // resolved against the control file's own folder.
                                string strAbsPath = CTestLoader.ConvertToAbsolutePathToParent(Path.GetDirectoryName(ctr.FileName)!, strPath);
                                if (!a_dicControls.ContainsKey(strAbsPath))
                                {
                                    var newFile = Path.ChangeExtension(strAbsPath, a_strNewExtension);
                                    if (a_dicControls.ContainsKey(newFile))
                                        blIsConvertable = true;
                                }
                                else blIsConvertable = true;

                                if (blIsConvertable)
                                {
                                    strPath = Path.ChangeExtension(strPath, a_strNewExtension);
                                    testFiles.setItem("FilePath", i, strPath);
                                    l_iCounter++;
                                }
                            }
                        }
                    }

                    //save changed only
                    if (l_iCounter > 0)
                        l_testCtrXml.saveXml(ctr.FileName);
                }
                catch (Exception e)
                {
                    l_Messages.Add("ERR: " + ctr.FileName + ": conversion extension fails (" + e.Message + ")");
                }
            }

            return l_Messages;
        }

        /// <summary>
        /// Clears errors and file info but not LoadedFiles, so a second call on the same loader
        /// adds more instances to the entries from the first. Failures are stored in Errors rather
        /// than thrown, and the method returns 0 in every case, so callers must check Errors.
        /// </summary>
        public int LoadTest(string a_RootTestfile)
        {
            m_ErrorList.Clear();
            m_LoadFileInfo.Clear();

            DateTime l_time_start = System.DateTime.Now;
            try
            {
                //create test files
                var l_strNameTest = System.IO.Path.GetFileNameWithoutExtension(a_RootTestfile);
                // Kept for RootFilePath and used as the root node's base folder for resolving
                // child paths.
                this.m_rootFilePath = System.IO.Path.GetDirectoryName(a_RootTestfile)!;
                DateTime l_timeLoadStart = System.DateTime.Now; 
                var l_TestRef = CItemTestHierarchie.CreateFromFile(a_RootTestfile, this);
                SetInfo(new ItemTestFileInfo
                {
                    FullFileName = a_RootTestfile,
                    TimeToLoad = (System.DateTime.Now - l_timeLoadStart).TotalMilliseconds,
                    Info = l_TestRef != null ? l_TestRef.ToString() : "ERROR"

                });
                if (l_TestRef.Error.State == LoadError.States.OK)
                {
                    m_RootHierarchie = new CItemTestHierarchie(l_strNameTest, l_TestRef.Test, m_rootFilePath, this);
                    //parse test-control for child tests
                    m_RootHierarchie.ParseTest();

                    // sort child identifications
                    if( m_RootHierarchie.Test.RefBase is CTestControl )
                    {
                        // Same index pairing as in ParseTest, applied to the root control's
                        // entries and its parsed children.
                        for (int i = 0; i < ((CTestControl)m_RootHierarchie.Test.RefBase).ListTests.Count; i++)
                            ((CTestControl)m_RootHierarchie.Test.RefBase).ListTests[i].SetChildTest(m_RootHierarchie.ListHierarchie![i].Test.RefBase);
                    }
                }
                else this.SetError(l_TestRef.Error);

                Repetitions = (uint)m_RootHierarchie.Test.Repetition;
            }
            catch (Exception e)
            {
                SetError(new LoadError { State = LoadError.States.Exception, Text = e.Message });
            }

            // Measures the whole call, including nested loads, the tree walk and any error
            // handling.
            m_LoadTimeInMS = (System.DateTime.Now - l_time_start).TotalMilliseconds;
            
            return (0);
        }

        //special implemetation for TestControlFile extension change => rename XML => TC
        public (bool blConverted, string RootTestfile) CheckConditionsLoadedFiles(string a_strFileName)
        {
            // Takes the first wrapper of each loaded entry, splits them by type and keys them by
            // FileName. If any test control still has a .xml extension, it asks the user in a
            // Yes/No box that defaults to No. On Yes, child references in all loaded controls are
            // rewritten, each .xml control is renamed to .tc unless the target exists, and a
            // renamed root's new path is returned with blConverted true.
            string l_strFileName = a_strFileName;
            bool l_blChanged = false;
            try
            {
                Dictionary<string, CWrapperTestInstruction> l_TestFiles = new Dictionary<string, CWrapperTestInstruction>();
                Dictionary<string, CTestControl.CWrapperTestControl> l_ControlFiles = new Dictionary<string, CTestControl.CWrapperTestControl>();

                //collect loaded instances
                foreach (var item in m_dicLoadedFiles.Values)
                {
                    if (item.List.Count > 0)
                    {
                        var testInst = item.List[0].Test;
                        if (testInst != null && testInst is CWrapperTestInstruction)
                        {
                            if (!l_TestFiles.ContainsKey(testInst.FileName))
                                l_TestFiles.Add(testInst.FileName, (CWrapperTestInstruction)testInst);
                        }
                        else if (testInst != null && testInst is CTestControl.CWrapperTestControl)
                        {
                            if (!l_ControlFiles.ContainsKey(testInst.FileName))
                                l_ControlFiles.Add(testInst.FileName, (CTestControl.CWrapperTestControl)testInst);
                        }
                    }
                }
                //collect XML files
                var listCtrInst = l_ControlFiles.Values.Where(x => Path.GetExtension(x.FileName).ToLower() == ".xml").ToList();
                if (listCtrInst.Count > 0)
                {
                    List<string>? l_listInfos = new List<string>();
                    try
                    {
                        // Clears the override cursor on the UI thread through the dispatcher so
                        // the dialog shows a normal pointer, and sets the Wait cursor again after
                        // the answer.
                        Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = null; });
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        sb.AppendLine(listCtrInst.Count.ToString() + " test control file(s) with old extension .xml detected.");
                        sb.AppendLine();
                        sb.AppendLine("Would you like to convert test controls .xml to .tc ?");
                        var answer = Xceed.Wpf.Toolkit.MessageBox.Show(sb.ToString(), CSingletonData.Instance.LanguageManager.getString("strAutoTestAddOnWindowV2Title"), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                        Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = Cursors.Wait; });

                        if (answer == MessageBoxResult.Yes)
                        {
                            // All loaded controls are passed, not only the .xml ones, because a
                            // .tc control can still reference .xml children.
                            l_listInfos = this.ConvertTestControlFilesTo(".xml", ".tc", l_ControlFiles.Values.ToList(), l_ControlFiles);
                            foreach (var l_testctr in listCtrInst)
                            {
                                var l_strOldFile = l_testctr.FileName;
                                var l_strNewFile = Path.ChangeExtension(l_strOldFile, ".tc");
                                if (File.Exists(l_strOldFile))
                                {
                                    if (!File.Exists(l_strNewFile))
                                        File.Move(l_strOldFile, l_strNewFile);
                                    else 
                                        l_listInfos.Add("ERR: rename fails [" + l_strNewFile + " exists]");
                                }
                                // When the root file was renamed, the caller gets the new .tc path
                                // to load.
                                if (l_strOldFile == a_strFileName)
                                    l_strFileName = l_strNewFile;
                            }
                            l_blChanged = true;
                        }
                    }
                    catch (Exception e)
                    {
                        l_listInfos.Add("ERR: Check and Convert old extension .xml to .tc fails [" + e.Message + "]");
                    }


                    // Conversion messages and rename failures are shown together in one error box
                    // after the conversion.
                    if (l_listInfos.Count > 0)
                    {
                        var l_str = new System.Text.StringBuilder();
                        foreach (var str in l_listInfos)
                            l_str.AppendLine(str);

                        Xceed.Wpf.Toolkit.MessageBox.Show(l_str.ToString(), CSingletonData.Instance.LanguageManager.getString("strAutoTestAddOnWindowV2Title"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

            }
            catch { }

            return (l_blChanged, l_strFileName);
        }

        /// <summary>
        /// Example: parent C:\a with file C:\a\b\t.xml gives GetRelativePath "b" and the result
        /// b\t.xml.
        /// </summary>
        public static string ConvertToRelativePathToParent(string a_strParentDir, string a_strFileName)
        {
            var l_parentdir = a_strParentDir;
            var l_origindir = Path.GetDirectoryName(a_strFileName)!;
            var l_filename = Path.GetFileName(a_strFileName)!;
            var l_relpath = Path.GetRelativePath(l_parentdir, l_origindir)!;
            return Path.Combine(l_relpath, l_filename)!;
        }
        /// <summary>
        /// Example: parent C:\a\ctrl with file ..\x\t.xml resolves the folder ..\x to C:\a\x, which
        /// gives C:\a\x\t.xml; an absolute file path keeps its own folder.
        /// </summary>
        public static string ConvertToAbsolutePathToParent(string a_strParentDir, string a_strFileName)
        {
            var l_parentdir = a_strParentDir;
            var l_origindir = Path.GetDirectoryName(a_strFileName)!;
            var l_filename = Path.GetFileName(a_strFileName)!;
            return Path.Combine(Path.GetFullPath(l_origindir, l_parentdir), l_filename);
        }
        /// <summary>
        /// Returns true on an exact string match; otherwise it compares the FileInfo.FullName forms
        /// of both paths, which resolves segments such as .. and unifies separators.
        /// </summary>
        public static bool IsAbsolutePathsEqual( string a_strFullPathDir1, string a_strFullPathDir2 )
        {
            //fast check
            if (a_strFullPathDir1 == a_strFullPathDir2)
                return true;
            //check UPPER/lower and other sytem specials
            var l_FullFileName1 = new FileInfo(a_strFullPathDir1).FullName;
            var l_FullFileName2 = new FileInfo(a_strFullPathDir2).FullName;

            return l_FullFileName1 == l_FullFileName2;
        }

        #endregion

        #region properties
        /// <summary>
        /// Maximum number of wrapper instances per loaded file, enforced in
        /// CreateAndAddNewInstance.
        /// </summary>
        public static int LimitFileUse { get { return 1000; } }
        public uint Repetitions { get; set; }
        public IBaseDatabase Database { get; set; }

        public ReadOnlyCollection<LoadError> Errors
        {
            get { return m_ErrorList.AsReadOnly(); }
        }
        public string RootFilePath { get { return m_rootFilePath; } }
        public double LoadTime { get { return m_LoadTimeInMS; } }
        public CItemTestHierarchie TestHierarchie { get { return m_RootHierarchie; } }
        public ReadOnlyCollection<ItemTestFileInfo> LoadFiles { get { return m_LoadFileInfo.AsReadOnly(); } }
        /// <summary>
        /// Returns the live dictionary rather than a copy; CreateFromFile adds entries to it,
        /// including dummy paths in the temp folder.
        /// </summary>
        public Dictionary<string, ItemLoadedFiles> LoadedFiles { get { return m_dicLoadedFiles; } }

        #endregion
    }
}
