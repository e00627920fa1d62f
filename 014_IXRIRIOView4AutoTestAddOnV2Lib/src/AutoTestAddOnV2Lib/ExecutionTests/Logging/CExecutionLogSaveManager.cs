using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

public class CExecutionLogSaveManager
{
    public const string EXT_CONTROL = "tc_logs";
    public const string EXT_TEST = "ts_logs";
    public const string EXT_MAIN_LOG = "log";

    public const string TABLE_EXECUTION_LOG_DATA_CONTAINER = "ContainerLogs";
    public const string TABLE_EXECUTION_CHILD_TESTS_CONTROL = "ContainerChildTests";
    public const string TABLE_EXECUTION_LOG_DATA_CONTROL = "ControlFileLogs";
    public const string TABLE_EXECUTION_LOG_DATA_TEST = "TestFileLogs";
    public const string TABLE_EXECUTION_PARAMETER_LOG_DATA_TEST = "TestFileParameterLogs";


    private ConcurrentDictionary<string, int> m_SavedFilesCounter = new ConcurrentDictionary<string, int>();
    private Dictionary<Guid, string> m_Filenames = new Dictionary<Guid, string>();
    private string m_LogFolder = "";

    private static readonly object m_FilenamesLock = new object();

    public class CMainLog
    {
        private const string MAIN_LOG_TABLE_FILES = "Files";
        private const string MAIN_LOG_TABLE_HEADER = "Header";

        public CMainLogTableHeader Header = new();
        public List<CMainLogTableFiles> LogFiles { get; set; } = new();

        public CMainLog()
        {
            
        }
        
        [Description("Tab=Header")]
        public record CMainLogTableHeader
        {
            #region Properties

            [Description("Col=SavedAt")]
            public string Filename { get; set; }
            
            [Description("Col=SavedBy")]
            public string SavedBy { get; set; }
            
            [Description("Col=TotalTestFiles")] 
            public int? TotalTestFiles { get; set; }
            
            #endregion
        }
        
        [Description("Tab=Files")]
        public record CMainLogTableFiles
        {
            #region Properties

            [Description("Col=Filename")] 
            public string Filename { get; set; }

            #endregion
        }


        /// <summary>
        /// Writes the summary index: a Header table with save time, user and total test count, and
        /// a Files table with one row per container in the order of a_tests. GetFilename is called
        /// here, so names for containers that were never prepared are created on the spot.
        /// </summary>
        public static void SaveMainLogFile(string filename, List<CExecutionContainerBase> a_tests, CExecutionLogSaveManager saveManager)
        {
            var mainLogDs = new CTurboDataSet();
            var mainLogHeaderTable = new CTurboDataTable(MAIN_LOG_TABLE_HEADER);
            mainLogHeaderTable.addColumn("SavedAt");
            mainLogHeaderTable.addColumn("SavedBy");
            mainLogHeaderTable.addColumn("TotalTestFiles");
            mainLogDs.addTable(mainLogHeaderTable);

            var savedBy = WindowsIdentity.GetCurrent().Name;
            mainLogHeaderTable.addRow([
                DateTime.Now.ToString(),
                savedBy,
                a_tests.Aggregate(0, (count, container) => count + container.TestCount).ToString()
            ]);

            var mainLogFilesTable = new CTurboDataTable(MAIN_LOG_TABLE_FILES);
            mainLogFilesTable.addColumn("Filename");
            mainLogDs.addTable(mainLogFilesTable);

            var dirname = Path.GetDirectoryName(filename);
            foreach (var file in a_tests.Select(container => saveManager.GetFilename(container)))
            {
                // Files in the same folder as the index are stored by bare name, so the folder can
                // be moved or zipped and still reload. Other files keep their full path. For
                // example, with the index at C:\Savedir\MAIN.log, C:\Savedir\a.ts_logs.xml is
                // stored as a.ts_logs.xml.
                if (Path.GetDirectoryName(file) == dirname)
                {
                    mainLogFilesTable.addRow([Path.GetFileName(file)]);
                }
                else
                {
                    mainLogFilesTable.addRow([file]);
                }
                
            }

            mainLogDs.saveXml(filename);
        }

        /// <summary>
        /// Returns null when either the Header table or the Files table is missing or empty, so a
        /// caller can tell an index file from any other data set.
        /// </summary>
        public static CMainLog? Load(string filename)
        {
            var mainLogDs = CTurboDataSet.createFromFile(filename);
            var mainLog = new CMainLog();

            var headerTable = mainLogDs.getTable(MAIN_LOG_TABLE_HEADER);
            if (headerTable != null && headerTable.rowCount > 0)
            {
                var header = new CMainLogTableHeader();
                if (CTurboDataSetHelper.ReadLineFromTurboDataTable(0, header, headerTable))
                {
                    mainLog.Header = header;
                }
            }
            else
            {
                return null;
            }

            var logFileTable = mainLogDs.getTable(MAIN_LOG_TABLE_FILES);
            if (logFileTable != null && logFileTable.rowCount > 0)
            {
                var dirName = Path.GetDirectoryName(filename);
                for (var i = 0; i < logFileTable.rowCount; i++)
                {
                    var tableFiles = new CMainLogTableFiles();
                    if (CTurboDataSetHelper.ReadLineFromTurboDataTable(i, tableFiles, logFileTable))
                    {
                        // Relative names are resolved against the index file's folder, falling
                        // back to the current directory, to match how SaveMainLogFile stored them.
                        // Rooted paths are kept unchanged.
                        if (tableFiles.Filename != null && !Path.IsPathRooted(tableFiles.Filename))
                        {
                            tableFiles.Filename = Path.Combine(dirName?? Environment.CurrentDirectory, tableFiles.Filename);
                        }
                        mainLog.LogFiles.Add(tableFiles);
                    }
                }
            }
            else
            {
                return null;
            }
            return mainLog;
        }
    }

    public CExecutionLogSaveManager()
    {
        
    }
    
    /// <summary>
    /// replaces environment variables
    /// </summary>
    /// <param name="input">text with environment variables like %ABC%/...</param>
    /// <returns>returns text with replaced environment variables</returns>
    public static string ReplaceEnvironmentVariables(string input)
    {
        // Only names that start with a letter or underscore are matched, so a lone or doubled % is
        // left alone. An unknown variable is replaced by its bare name without the percent signs.
        // For example, "%NOPE%/x" becomes "NOPE\x".
        const string envVarPattern = @"%([A-Za-z_][A-Za-z0-9_]*)%";
        return Regex.Replace(input, envVarPattern, (m) => {
            var matchedValue = m.Groups[1].Value;
            return Environment.GetEnvironmentVariable(matchedValue) ?? matchedValue;
        }).Replace("/", "\\");
    }

    #region Reset

    /// <summary>
    /// Clears the per-run naming state. After this, the same base name starts again without a
    /// suffix, and the same Guid gets a new name.
    /// </summary>
    public void Reset()
    {
        m_SavedFilesCounter = new ConcurrentDictionary<string, int>();
        m_Filenames = new Dictionary<Guid, string>();
        m_LogFolder = "";
    }
    
    /// <summary>
    /// first step if you want to save multiple single selected tests, while running tests.
    /// also resets the internal states
    /// </summary>
    /// <param name="a_tests">tests which will be saved later</param>
    /// <param name="a_SaveFolder">base folder for the tests to be saved</param>
    public void PrepareSavingSingleTests(List<CExecutionContainerBase> a_tests, string a_SaveFolder)
    {
        // The reset must come before setLogFolder and createFilenames. Otherwise names and
        // counters from an earlier run would carry over and shift the _N suffixes.
        Reset();
        setLogFolder(a_SaveFolder);
        createFilenames(a_tests);
    }
    
    /// <summary>
    /// saves a single test, prefer this method over async method, because this works better (LogStoreUnit)
    /// single tests are only saved in .ts_logs.xml or .tc_logs.xml file format and without .tt files (no parameter resources)
    ///
    /// use PrepareSavingSingleTests before using this method
    /// </summary>
    /// <param name="test">test to be saved</param>
    /// <param name="a_SaveFolder">Folder to be saved in</param>
    /// <param name="a_includeTestData">include the test data (.tt files) with save</param>
    /// <param name="a_inBackground">start saving async</param>
    public CTurboDataSet SaveSingleTest(CExecutionContainerBase test, string a_SaveFolder, bool a_includeTestData = true, bool a_inBackground = true)
    {
        CountdownEvent? evt = null;
        if (a_inBackground)
        {
            evt = new CountdownEvent(1);
        }

        switch (test)
        {
            case CExecutionContainerControl control:
                return saveControl(control, a_SaveFolder, a_includeTestData, evt, false);
            case CExecutionContainerTest container:
                return saveTest(container, a_SaveFolder, a_includeTestData, evt);
            default:
                throw new NotSupportedException("Unsupported container type");
        }
    }

    /// <summary>
    /// saves a single test as a file asynchronously (doesn't work that well if .ts_logs are to big e.g. ~ 2 GB)
    /// single tests are only saved in .ts_logs.xml or .tc_logs.xml file format and without .tt files (no parameter resources)
    ///
    /// use PrepareSavingSingleTests before using this method
    /// </summary>
    /// <param name="test">test to save</param>
    /// <param name="a_SaveFolder">Folder to be saved in</param>
    /// <param name="a_includetestData">includes .tt files as well</param>
    public async Task SaveSingleTestAsync(CExecutionContainerBase test, string a_SaveFolder, bool a_includetestData = true)
    {
        await Task.Run(() =>
        {
            switch (test)
            {
                case CExecutionContainerControl control:
                    saveControl(control, a_SaveFolder, a_includetestData, null, false);
                    return;
                case CExecutionContainerTest container:
                    saveTest(container, a_SaveFolder, a_includetestData);
                    return;
                default:
                    throw new NotSupportedException("Unsupported container type");
            }
        });
    }

    /// <summary>
    /// second and last step after saving multiple tests synchronously after execution (e.g. TestCenter19)
    /// checks that all logs are actually saved and then creates a main log file
    /// this can be coupled to a zip file if a_saveZip = true
    /// </summary>
    /// <param name="a_tests">tests which were saved</param>
    /// <param name="a_MainSaveFilePath">main log file path, e.g. C:\Savedir\MAIN.log</param>
    /// <param name="a_saveZip">save tests in one zipfile</param>
    /// <returns>path of zip file or null if no zip file was created or not all logs were saved</returns>
    public string FinishSavingSingleTests(List<CExecutionContainerBase> a_tests, string a_MainSaveFilePath, bool a_saveZip)
    {
        // The index is written before the existence check, so it exists even when this method
        // returns null because some logs are still missing.
        CExecutionLogSaveManager.CMainLog.SaveMainLogFile(a_MainSaveFilePath, a_tests, this);
        foreach (var file in m_Filenames.Values)
        {
            // check if everything was saved up at this point
            if (!Path.Exists(file))
            {
                return null;
            }
        }
        
        string? zipFilename = null;
        if (a_saveZip)
        {
            // Replaces the last three characters with "zip", which assumes a three-letter
            // extension. For example, C:\Savedir\MAIN.log becomes C:\Savedir\MAIN.zip.
            zipFilename = a_MainSaveFilePath.Remove(a_MainSaveFilePath.Length-3, 3) + "zip";
            byte[] buffer = new byte[4096];
            using var stream = new ZipOutputStream(File.Create(zipFilename));
            // highest compression settings
            stream.SetLevel(9);
            
            // The index is added as the last entry. Every entry uses only the file name, so the
            // archive is flat, and two files with the same name in different folders would produce
            // the same entry name.
            var allFiles = m_Filenames.Values.Concat(new List<string> { a_MainSaveFilePath });
            foreach (var file in allFiles)
            {
                var entry = new ZipEntry(Path.GetFileName(file));
                stream.PutNextEntryAsync(entry).Wait();
                using var s = File.OpenRead(file);
                StreamUtils.Copy(s, stream, buffer);
            }
        }
        // State is reset only on the success path. After an early return, the prepared names stay
        // in place, so the call can be repeated once the remaining logs exist.
        Reset();
        return zipFilename;
    }

    #endregion

    /// <summary>
    /// save a list of tests synchronously to a folder (e.gg TestCenter19StorageManager)
    /// </summary>
    /// <param name="a_tests">tests to be saved</param>
    /// <param name="a_FilePath">file in folder to saved -> e.g. C:\savedir\last_execution_testlist.tlc</param>
    /// <param name="a_includeTestData">save .tt files aswell (parameter resources)</param>
    /// <param name="a_inBackground">save in background (means in another thread)</param>
    public void Save(List<CExecutionContainerBase> a_tests, string a_FilePath, bool a_includeTestData = true, bool a_inBackground = false)
    {
        Reset();
        setLogFolder(a_FilePath);
        var setFilepath = ReplaceEnvironmentVariables(a_FilePath);
        // Names are created for the whole tree first. The returned count covers every container,
        // nested ones included, and becomes the initial count of the CountdownEvent that Wait
        // blocks on below.
        var countersToCount = createFilenames(a_tests);
        CountdownEvent? evt = null;
        if (a_inBackground)
        {
            evt = new CountdownEvent(countersToCount);
        }
        save(a_tests, m_LogFolder, a_includeTestData, evt);
        evt?.Wait();
        // The index is written only after Wait returns, so in background mode it is not written
        // before the event has been signalled once for every container.
        CExecutionLogSaveManager.CMainLog.SaveMainLogFile(setFilepath, a_tests, this);
        Reset();
    }

    /// <summary>
    /// set log folder
    /// </summary>
    /// <param name="a_FilePath">file or folder path to save to</param>
    /// <exception cref="FileNotFoundException"></exception>
    private void setLogFolder(string a_FilePath)
    {
        a_FilePath = ReplaceEnvironmentVariables(a_FilePath);
        
        // The path is used as the folder only if it exists and its attributes include
        // Directory. Otherwise its parent is used, so a file path that does not exist yet, such as
        // ...\run.tlc, saves into ...\.
        var folder = (Path.Exists(a_FilePath) 
                      && (File.GetAttributes(a_FilePath) & FileAttributes.Directory) == FileAttributes.Directory) 
            ? a_FilePath 
            : Path.GetDirectoryName(a_FilePath);
        if (folder == null)
        {
            throw new FileNotFoundException("No folder found for save path " + a_FilePath);
        }
        // The folder is created up front so that the later writes of the single log files find it
        // in place.
        Directory.CreateDirectory(folder);
        
        m_LogFolder = folder;
    }
    

    /// <summary>
    /// goes through each test and generate right names for each test save file
    /// </summary>
    private int createFilenames(List<CExecutionContainerBase> containers)
    {
        // Counts one for every container and recurses into control children. For example, one
        // control with two tests gives 3.
        int nameCount = 0;
        foreach (var container in containers)
        {
            GetFilename(container);
            nameCount++;
            if (container is CExecutionContainerControl control)
            {
                nameCount += createFilenames(control.ExecutionContainers);
            }
        }

        return nameCount;
    }

    #region Save

    
    /// <summary>
    /// goes through each test and save it if it is a control file and for each test the number of test files is saved accordingly
    /// </summary>
    private void save(List<CExecutionContainerBase> a_tests, string a_saveFolder, bool a_includeTestData = true, CountdownEvent? a_CountdownEvent = null, bool a_saveChildren = true)
    {
        // save the other way around -> so that we know how many test files are saved in total
        foreach (var container in a_tests)
        {
            switch (container)
            {
                case CExecutionContainerControl control:
                    saveControl(control, a_saveFolder, a_includeTestData, a_CountdownEvent, a_saveChildren);
                    break;
                case CExecutionContainerTest container2:
                    saveTest(container2, a_saveFolder, a_includeTestData, a_CountdownEvent);
                    break;
            }
        }
    }

    #endregion

    #region Load

    /// <summary>
    /// loads multiple .ts_log, .tc_logs or main .log files
    /// </summary>
    /// <param name="filepaths">List of filepaths to load</param>
    /// <param name="a_TestExecutionControlUnit">reference to the runtime test execution</param>
    /// <returns>List of tests which were loaded with the files</returns>
    public List<CExecutionContainerBase> Load(List<string> filepaths, CTestExecutionControlUnit a_TestExecutionControlUnit)
    {
        List<CExecutionContainerBase> tests = new(filepaths.Count);
        foreach (var filepath in filepaths)
        {
            if (File.Exists(filepath))
            {
                // Any name ending in "log.xml" is treated as an index, including names like
                // x.ts_logs.xml and x.tc_logs.xml. For those, CMainLog.Load returns null when the
                // Files or Header table is absent, and nothing is loaded from that file.
                if (filepath.EndsWith("log.xml"))
                {
                    var log = CMainLog.Load(filepath);
                    if (log != null)
                    {
                        foreach (var file in log.LogFiles)
                        {
                            if (file != null && file.Filename != null && file.Filename != string.Empty)
                            {
                                // Path.Combine returns the second path unchanged when it is
                                // rooted, so names already made absolute by CMainLog.Load stay as
                                // they are.
                                var subFilePath = Path.Combine(Path.GetDirectoryName(filepath) ?? "", file.Filename);
                                if (File.Exists(subFilePath))
                                {
                                    var cntrList = Load([subFilePath], a_TestExecutionControlUnit);
                                    if (cntrList != null)
                                    {
                                        tests.AddRange(cntrList);
                                    }
                                }
                            }
                        }
                    }
                    
                }
                else
                {
                    var ds = CTurboDataSet.createFromFile(filepath);
                    var header = CExecutionContainerBase.CExecutionContainerHeader.Load(ds);
                    // Files without a header or without a container type are skipped silently
                    // instead of throwing.
                    if (header != null && header.ContainerType != null)
                    {
                        var container = load(filepath, ds, header, a_TestExecutionControlUnit);
                        if (container != null)
                        {
                            tests.Add(container);
                        }
                    }
                }
            }
        }
        return tests;
    }

    /// <summary>
    /// loads a test log from file with the testlog
    /// </summary>
    /// <param name="filepath">.ts_logs.xml filepath</param>
    /// <param name="ds">preloaded dataset</param>
    /// <param name="header">preloaded .ts_log header</param>
    /// <param name="a_Parent">optional parent container if this container is a child</param>
    /// <param name="a_TestExecutionControlUnit">reference to the runtime test execution</param>
    private CExecutionContainerBase? load(string filepath, CTurboDataSet ds, CExecutionContainerBase.CExecutionContainerHeader header, CTestExecutionControlUnit a_TestExecutionControlUnit, CExecutionContainerControl? a_Parent = null)
    {
        if (header.ContainerType == nameof(CExecutionContainerControl))
        {
            var control = CExecutionContainerControl.LoadLogs(filepath, ds, header, header.IncludedTestData ?? false, a_TestExecutionControlUnit, a_Parent);
            if (control == null)
            {
                return null;
            }
            
            var loadedDatas = CExecutionContainerControl.CExecutionContainerControlData.Load(ds);
            if (loadedDatas == null)
            {
                return null;
            }

            var directory = Path.GetDirectoryName(filepath);
            foreach (var childData in loadedDatas)
            {
                if (childData.Filename != null && childData.ContainerType != null)
                {
                    CExecutionContainerBase? childController = null;
                    string checkedFilepath;
                    // When the parent header has IncludedTestData set, child names are taken as
                    // relative to the parent's folder. When it is null, the stored name is used as
                    // it is.
                    if (header.IncludedTestData != null)
                    {
                        checkedFilepath = Path.Combine(directory??"", childData.Filename);
                    }
                    else
                    {
                        checkedFilepath = childData.Filename;
                    }

                    // A missing child file throws, which aborts loading of the whole tree. A child
                    // whose header type differs from the type recorded in the parent is only
                    // skipped.
                    if (!File.Exists(checkedFilepath))
                    {
                        throw new FileNotFoundException(checkedFilepath + " not found");
                    }
                    var childDs = CTurboDataSet.createFromFile(checkedFilepath);
                    var childHeader = CExecutionContainerBase.CExecutionContainerHeader.Load(childDs);
                    if (childHeader != null && childData.ContainerType == childHeader.ContainerType)
                    {
                        if (childData.ContainerType == nameof(CExecutionContainerControl))
                        {
                            // Loads recursively with the current control as parent, so nested
                            // controls rebuild the full hierarchy.
                            childController = load(checkedFilepath, childDs, childHeader, a_TestExecutionControlUnit, control);
                        }
                        else if (childData.ContainerType == nameof(CExecutionContainerTest))
                        {
                            childController = load(checkedFilepath, childDs, childHeader, a_TestExecutionControlUnit, control);
                        }

                        if (childController != null)
                        {
                            control.AddExecutionContainer(childController);
                        }
                    }
                }
            }
            return control;
        }
        
        if (header.ContainerType == nameof(CExecutionContainerTest))
        {
            return CExecutionContainerTest.LoadLogs(filepath, ds, header, header.IncludedTestData ?? false, a_TestExecutionControlUnit, a_Parent);
        }

        return null;
    }

    #endregion

    #region Filenames

    /// <summary>
    /// generates a unique filename for a container (also for control tests with children)
    /// </summary>
    /// <param name="executionContainer">test to generate unique filename</param>
    public string GetFilename(CExecutionContainerBase executionContainer)
    {
        string filename;
        // The lock is static, so it serializes name creation across all instances, and concurrent
        // saves of sibling containers cannot both take the same counter value.
        lock (m_FilenamesLock)
        {
            var basename = Path.GetFileName(executionContainer.FilePath);
            
            // One name per Guid: calling this again for the same container returns the cached name
            // and does not increase the counter.
            var dictFilename = m_Filenames.GetValueOrDefault(executionContainer.Guid);
            if (dictFilename != null)
            {
                return dictFilename;
            }
            
            // The counter is keyed by the file name including its extension. The first use stores
            // 0 and gets no suffix; later uses get _1, _2 and so on. For example, two containers
            // from suite.tlc give suite.ts_logs.xml and suite_1.ts_logs.xml.
            increaseCounterForFilename(basename);
            var counter = m_SavedFilesCounter.GetValueOrDefault(basename, -1);
            var stringBuilder = new StringBuilder(Path.GetFileNameWithoutExtension(basename));
            if (counter > 0)
            {
                stringBuilder.Append("_" + counter);
            }
            switch (executionContainer)
            {
                case CExecutionContainerControl:
                    stringBuilder.Append($".{EXT_CONTROL}.xml");
                    break;
                case CExecutionContainerTest:
                    stringBuilder.Append($".{EXT_TEST}.xml");
                    break;
            }
            // The returned name is rooted in m_LogFolder. If m_LogFolder is empty, only the bare
            // name remains.
            filename = Path.Combine(m_LogFolder, stringBuilder.ToString());
            
            m_Filenames.Add(executionContainer.Guid, filename);
        }

        return filename;
    }

    /// <summary>
    /// increase counter for file to save
    /// </summary>
    private void increaseCounterForFilename(string filename)
    {
        if (m_SavedFilesCounter.ContainsKey(filename))
        {
            m_SavedFilesCounter[filename]++;
        }
        else
        {
            m_SavedFilesCounter.TryAdd(filename, 0);
        }
    }

    #endregion
    
    /// <summary>
    /// save a control test and optionally its child tests
    /// </summary>
    private CTurboDataSet saveControl(CExecutionContainerControl a_control, string a_saveFolder, bool a_includeTestData, CountdownEvent? a_CountdownEvent = null, bool a_saveChildren = true)
    {
        var containerFilename = GetFilename(a_control);
        // containerFilename already contains the log folder, and Path.Combine keeps a rooted
        // second argument. So a_saveFolder only matters when the name is relative.
        var ds = a_control.SaveLogs(this, Path.Combine(a_saveFolder, containerFilename), a_includeTestData, a_CountdownEvent);
        if (a_saveChildren)
        {
            // Children are saved after the control's own file, and they share the same
            // CountdownEvent, so a single Wait covers the whole tree.
            save(a_control.ExecutionContainers, a_saveFolder, a_includeTestData, a_CountdownEvent);
        }
        return ds;
    }
    
    /// <summary>
    /// save a test file, in countdownEvent to check if everything is finished
    /// </summary>
    private CTurboDataSet saveTest(CExecutionContainerTest a_test, string saveFolder, bool a_includeTestData, CountdownEvent? countdownEvent = null)
    {
        var containerFilename = GetFilename(a_test);
        var filepath = Path.Combine(saveFolder, containerFilename);
        return a_test.SaveLogs(this, filepath, a_includeTestData, countdownEvent);
    }

    
    /// <summary>
    /// create a folder in temp folder for the given folder name with a prefix of a guid and the datetime
    /// </summary>
    /// <param name="folderName">name of the folder to create</param>
    public string CreateTempLogFolder(string folderName)
    {
        // Six characters of a new Guid, together with the date, keep folders with the same
        // folderName apart. The result looks like 20240101_1a2b3c_name.
        var guid = Guid.NewGuid().ToString().Substring(0, 6);
        var dateTime = DateTime.Now.ToString("yyyyMMdd");
        var folder = Path.Combine(Path.GetTempPath(), $"{dateTime}_{guid}_{folderName}");
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        return folder;
    }
}
