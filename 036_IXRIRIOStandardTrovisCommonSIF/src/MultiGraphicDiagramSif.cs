/*
 * Hosts a multi-graphic diagram as a SIF data core. It loads a layout XML file named by the first
 * incoming parameter and lets layout terms read live parameter values through a link resolver.
 * onUpdateToSIF does its work through invokeObject. It hands the parameters to the resolver with
 * offset 1, skipping the file name, and reloads the model when the file name changes. A file
 * watcher reloads the model when the file is edited, and an unchanged file name only refreshes the
 * language. Each load builds a new CMultiGraphicDiagramDataModel, points the resolver at its links
 * table and raises DataChanged. The resolver turns a link name into a _LINKS row index n and reads
 * params[n + offset].
 */
using System;
using System.Collections.Generic;
using System.IO;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// Carries the reason a DataChanged event was raised: model reloaded, language changed, or
    /// language unchanged.
    /// </summary>
    public class CMultiGraphicDiagramDataChangedEventArgs : EventArgs
    {
        public EMultiGraphicDiagramDataChangedReason dataChangedReason { get; }


        public CMultiGraphicDiagramDataChangedEventArgs(EMultiGraphicDiagramDataChangedReason a_reason)
        {
            dataChangedReason = a_reason;
        }
    }



    /// <summary>
    /// loadTable classifies each table. Main is tested first, so a table meeting both the main and
    /// panel tests becomes the main table. Main and panel tables go into layoutTables, while the
    /// links table is only kept in its property. A second matching _MAIN table would replace
    /// mainTable while both stay in layoutTables. Any table that passes no test yields false.
    /// </summary>
    public class CMultiGraphicDiagramDataModel : BaseLayoutEngine.DataModel.CBaseLayoutEngineDataModel
    {
        public CMultiGraphMainTable mainTable { get; private set; }
        public CMultiGraphicDiagramLinksTable linksTable { get; private set; }



        /// <summary>
        /// Panel tables are recognized by their columns alone, whatever their name. The _MAIN and
        /// _LINKS tables also need an exact, case-sensitive name.
        /// </summary>
        protected override bool loadTable(CTurboDataTable a_table)
        {
            if(isMainTable(a_table))
            {
                mainTable = new CMultiGraphMainTable(a_table, this);
                layoutTables.Add(mainTable);
                return true;
            }
            else if(isPanelTable(a_table))
            {
                BaseLayoutEngine.DataModel.CPanelTable panelTable = new CMultiGraphPanelTable(a_table, this);
                layoutTables.Add(panelTable);
                return true;
            }
            else if(isLinksTable(a_table))
            {
                linksTable = new CMultiGraphicDiagramLinksTable(a_table);
                return true;
            }
            return false;
        }



        /// <summary>
        /// Both properties are reset first, so a reused instance cannot pass the checks below with
        /// tables left from an earlier load. A missing _MAIN table is reported before a missing
        /// _LINKS table.
        /// </summary>
        public override void loadFromDataset(CTurboDataSet a_dataset)
        {
            mainTable  = null;
            linksTable = null;
            base.loadFromDataset(a_dataset);
            if(mainTable == null)
            {
                throw new Exception("Missing _MAIN Table!");
            }
            if(linksTable == null)
            {
                throw new Exception("Missing _LINKS Table!");
            }
        }



        /// <summary>
        /// Requires the ID and Name columns and the exact name "_LINKS".
        /// </summary>
        private bool isLinksTable(CTurboDataTable a_table)
        {
            if(!a_table.containsColumn("ID"))
            {
                return false;
            }
            if(!a_table.containsColumn("Name"))
            {
                return false;
            }
            if(a_table.name != "_LINKS")
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Requires the ID, Type and Value columns and the exact name "_MAIN".
        /// </summary>
        private bool isMainTable(CTurboDataTable a_table)
        {
            if(!a_table.containsColumn("ID"))
            {
                return false;
            }
            if(!a_table.containsColumn("Type"))
            {
                return false;
            }
            if(!a_table.containsColumn("Value"))
            {
                return false;
            }
            if(a_table.name != "_MAIN")
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Requires only the ID, ElementType and ElementValue columns, with no name check.
        /// </summary>
        private bool isPanelTable(CTurboDataTable a_table)
        {
            if(!a_table.containsColumn("ID"))
            {
                return false;
            }
            if(!a_table.containsColumn("ElementType"))
            {
                return false;
            }
            if(!a_table.containsColumn("ElementValue"))
            {
                return false;
            }
            return true;
        }
    }



    /// <summary>
    /// Resolves &amp; variables for layout terms. Precondition: applyData must have set the
    /// parameter list, offset and database, and linksTable must be set. Otherwise the lookups below
    /// dereference null.
    /// </summary>
    public class CMultiGraphicDiagramLinkResolver : TermResolver.ILinkResolver
    {
        private IList<ITreeItem> m_params;
        private int m_nOffset;
        private IBaseDatabase m_database;
        private IApplicationControlManagerBase m_applicationRemoteControl;


        public CMultiGraphicDiagramLinksTable linksTable { get; set; }




        /// <summary>
        /// Example: "&amp;Temp.Max" is stripped to "Temp.Max" and splits at the first dot into the
        /// link "Temp" and the column "Max". "&amp;A.B.C" gives the column "B.C". A leading dot
        /// gives index 0, which fails the &gt; 0 test, so ".x" is treated as a whole link name.
        /// Names wrapped in % are built-in values, and an unknown one comes back unchanged with its
        /// &amp; restored. Any name without &amp; throws.
        /// </summary>
        public object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            if(!a_strVarName.StartsWith("&", StringComparison.Ordinal))
            {
                throw new ArgumentException("A variable name must start with a &");
            }
            a_strVarName = a_strVarName.Substring(1);
            if(a_strVarName.StartsWith("%", StringComparison.Ordinal) && a_strVarName.EndsWith("%", StringComparison.Ordinal))
            {
                switch(a_strVarName)
                {
                    case "%UserLevel%":
                        return m_database.userLevel;
                    case "%UserLevelName%":
                        // Searches the level table's parallel ids and names arrays for the current
                        // user level. It throws if that level is not listed.
                        for(int i = 0; i < m_database.currentLevelTable.ids.Length; i++)
                        {
                            if(m_database.currentLevelTable.ids[i] == m_database.userLevel)
                            {
                                return m_database.currentLevelTable.names[i];
                            }
                        }
                        throw new Exception("Unknown UserLevel!");
                    case "%Version%":
                        return m_database.versionTable.currentVersionNr;
                    case "%VersionName%":
                        return m_database.versionTable.currentVersionName;
                    case "%LastPropertyValue%":
                        return a_lastPropertyValue;
                    case "%OnlineMode%":
                        return m_applicationRemoteControl.isOnlineMode;
                }

                return "&" + a_strVarName;
            }

            string strColumnName = "";

            string strVarName = a_strVarName;
            int nIndexOfDot = strVarName.IndexOf('.');
            if(nIndexOfDot > 0)
            {
                strVarName = a_strVarName.Substring(0, nIndexOfDot);
                strColumnName = a_strVarName.Substring(nIndexOfDot + 1);
            }

            return getCurrentValueForColumnAsObject(strVarName, strColumnName);
        }


        public event EventHandler applyDataEvent;
        /// <summary>
        /// Example: link row 2 with offset 1 reads m_params[3]. With no column it converts the
        /// item's Value. With a column the item must be an IBaseParameter, and a null result from
        /// getValue counts as an unknown column.
        /// </summary>
        private object getCurrentValueForColumnAsObject(string a_strVarName, string a_strColumn)
        {
            int nIndex = linksTable.getIndexOfVariable(a_strVarName);
            ITreeItem param = m_params[nIndex + m_nOffset];
            if(string.IsNullOrEmpty(a_strColumn))
            {
                return convertStringToObject(param.Value);
            }
            else if(param is IBaseParameter)
            {
                IBaseParameter v = (IBaseParameter)param;
                string val = v.getValue(a_strColumn);
                if(val == null)
                {
                    throw new Exception("Unknown column :" + a_strColumn);
                }
                return convertStringToObject(val);
            }
            else
            {
                throw new ArgumentException("Variable " + a_strVarName + " is not a link to an parameter");
            }
        }


        /// <summary>
        /// Commas become dots before an invariant-culture parse, so "1,5" gives 1.5. "1,234.5"
        /// turns into "1.234.5", fails to parse and is returned as a string. The Float style also
        /// accepts a sign, an exponent and surrounding whitespace. "True" and "FALSE" become
        /// booleans because the comparison is lowercased.
        /// </summary>
        private object convertStringToObject(string a_strValue)
        {
            double dValue;
            if(double.TryParse(a_strValue.Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dValue))
            {
                return dValue;
            }
            else if(a_strValue.ToLowerInvariant() == "true")
            {
                return true;
            }
            else if(a_strValue.ToLowerInvariant() == "false")
            {
                return false;
            }
            else
            {
                return a_strValue;
            }
        }

        /// <summary>
        /// Stores references to the caller's list and database rather than copies. The event is
        /// raised only after all fields are set, so handlers see the new data. The cast throws if
        /// the "ApplicationRemoteControl" value has another type, and only %OnlineMode% reads it.
        /// </summary>
        public void applyData(IList<ITreeItem> a_params, int a_nOffset, IBaseDatabase a_database)
        {
            m_params = a_params;
            m_nOffset = a_nOffset;
            m_database = a_database;
            m_applicationRemoteControl = (IApplicationControlManagerBase)a_database.getAdditionalValue("ApplicationRemoteControl");

            if(applyDataEvent != null)
            {

                applyDataEvent(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Uses the same row-index-plus-offset mapping. Unknown names throw ArgumentException from
        /// the links table.
        /// </summary>
        public ITreeItem getTreeItemByName(string a_strVarName)
        {
            int nIndex = linksTable.getIndexOfVariable(a_strVarName);
            return m_params[nIndex + m_nOffset];
        }

        /// <summary>
        /// Returns the tree node of a parameter or directory item and null for any other item. It
        /// throws when that node is null. An item implementing both interfaces gets its directory
        /// node, since that test runs second.
        /// </summary>
        public IBaseTreeNode getTreeNodeByName(string a_strVarName)
        {
            IBaseTreeNode node = null;
            ITreeItem param = getTreeItemByName(a_strVarName);
            if(param is IBaseParameter)
            {
                IBaseParameter paramCast = (IBaseParameter)param;
                node = paramCast.currentTreeNode;
                if(node == null)
                {
                    throw new ArgumentException("link must be used with a &T link to a parameter or directory and not with a direct parameter link &");
                }
            }

            if(param is IBaseDirectory)
            {
                IBaseDirectory dirCast = (IBaseDirectory)param;
                node = dirCast.currentTreeNode;
                if(node == null)
                {
                    throw new ArgumentException("link must be used with a &T link to a parameter or directory and not with a direct parameter link &");
                }
            }
            return node;
        }
    }



    /// <summary>
    /// Maps each link name to its row index in the _LINKS table, so row order fixes which incoming
    /// parameter a name reads. A duplicate name makes Dictionary.Add throw during construction, and
    /// a null name does too.
    /// </summary>
    public class CMultiGraphicDiagramLinksTable
    {
        private Dictionary<string, int> m_linksDict = new Dictionary<string, int>();



        public CMultiGraphicDiagramLinksTable(CTurboDataTable a_linksTable)
        {
            for(int nIndex = 0; nIndex < a_linksTable.rowCount; nIndex++)
            {
                m_linksDict.Add(a_linksTable.getItem("Name", nIndex), nIndex);
            }
        }


        public int getIndexOfVariable(string a_strVarName)
        {
            if(m_linksDict.ContainsKey(a_strVarName))
            {
                return m_linksDict[a_strVarName];
            }
            throw new ArgumentException("Unable to find a variable named: " + a_strVarName);
        }
    }



    /// <summary>
    /// Most overrides here are empty or return 0 or NO_ERROR. Dispose and onUpdateToSIF are the two
    /// that do work.
    /// </summary>
    public class CMultiGraphicDiagramSif : CBaseSIFDataCore
    {
        public CMultiGraphicDiagramDataModel dataModel { get; private set; }
        public CMultiGraphicDiagramLinkResolver linkResolver { get; } = new CMultiGraphicDiagramLinkResolver();
        public event EventHandler<CMultiGraphicDiagramDataChangedEventArgs> DataChanged;
        /// <summary>
        /// Owned by this instance. It is disposed in Dispose and whenever a new file gets its own
        /// watcher.
        /// </summary>
        private CAdvancedFileSystemWatcher m_advancedFileSystemWatcher;

        /// <summary>
        /// The file name from params[0] that was last loaded successfully. It starts null, so the
        /// first update with a file name loads it.
        /// </summary>
        private string m_fileNameFromArguments;



        public override void Dispose()
        {
            m_advancedFileSystemWatcher?.Dispose();
        }

        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {

        }

        public override int getReadItemCount()
        {
            return 0;
        }

        public override int getWriteItemCount()
        {
            return 0;
        }

        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {

        }

        protected override void onLanguageChanged(string a_language)
        {

        }

        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            return TParameterErrorInfo.NO_ERROR;
        }

        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {

        }

        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // All of the update work runs inside this delegate through invokeObject.invoke.
            MethodInvoker methodInvoker = new MethodInvoker(
                delegate
                {
                    // Offset 1 because params[0] holds the file name, so link row 0 maps to
                    // params[1].
                    linkResolver.applyData(a_params, 1, a_applicationInfo.getDatabase());
                    if(m_fileNameFromArguments != a_params[0].Value)
                    {
                        string strModuleDir = applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
                        // Resolves the name against the module directory. Path.Combine returns the
                        // second part unchanged when it is an absolute path.
                        string strFullFileName = Path.Combine(strModuleDir, a_params[0].Value);

                        // The model is loaded before the name is recorded. If loading throws, the
                        // old name stays and the next update tries again.
                        loadDataModel(strFullFileName);
                        m_fileNameFromArguments = a_params[0].Value;

                        // A watcher is created only for an existing file and not on UWP. The
                        // previous watcher is disposed first, so only the current file is watched.
                        if(File.Exists(strFullFileName) && !CPlatformDetection.IsUwp)
                        {
                            m_advancedFileSystemWatcher?.Dispose();
                            m_advancedFileSystemWatcher = new CAdvancedFileSystemWatcher(strFullFileName)
                            {
                                suppressionTimeInMs = 500
                            };
                            // Each change reloads the same captured path through loadDataModel,
                            // which raises DataModelChanged.
                            m_advancedFileSystemWatcher.FileChanged += delegate
                            {
                                loadDataModel(strFullFileName);
                            };
                        }
                    }
                    else
                    {
                        // Same file as before, so only the language is checked. Subscribers get
                        // LanguageChanged or LanguageNotChanged on every such update.
                        if(dataModel.rm.currentLanguage != a_applicationInfo.language)
                        {
                            dataModel.rm.setLanguage(a_applicationInfo.language);
                            DataChanged?.Invoke(this, new CMultiGraphicDiagramDataChangedEventArgs(EMultiGraphicDiagramDataChangedReason.LanguageChanged));
                        }
                        else
                        {
                            DataChanged?.Invoke(this, new CMultiGraphicDiagramDataChangedEventArgs(EMultiGraphicDiagramDataChangedReason.LanguageNotChanged));
                        }
                    }

                });
            invokeObject.invoke(methodInvoker);
        }

        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            return TParameterErrorInfo.NO_ERROR;
        }

        public override void readFromFile(CTroFile a_file)
        {

        }

        public override void reinitialize()
        {

        }

        public override void writeToFile(CTroFile a_file)
        {

        }

        public override void verifyOnlineMode()
        {

        }


        /// <summary>
        /// The new model is fully built before it replaces dataModel. If reading the XML or loading
        /// the tables throws, the previous model and resolver links stay in place. After the swap
        /// it applies the current language, rewires the resolver and notifies listeners.
        /// </summary>
        private void loadDataModel(string a_fileName)
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            dataSet.readXml(a_fileName);

            CMultiGraphicDiagramDataModel newDataModel = new CMultiGraphicDiagramDataModel();
            newDataModel.loadFromDataset(dataSet);
            dataModel = newDataModel;
            dataModel.rm.setLanguage(applicationInfo.language);
            linkResolver.linksTable = dataModel.linksTable;

            DataChanged?.Invoke(this, new CMultiGraphicDiagramDataChangedEventArgs(EMultiGraphicDiagramDataChangedReason.DataModelChanged));
        }
    }
}
