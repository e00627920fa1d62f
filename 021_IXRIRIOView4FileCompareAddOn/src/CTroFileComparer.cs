using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IXRIRIO.View4.FileCompareAddOn
{
    /// <summary>
    /// Holds the values of loaded parameter files for comparison with the current values: for
    /// each parameter tree node (by its full name) the processed values of the files, dated by
    /// the files' time of last change, oldest first.
    /// </summary>
    public class CTroFileComparer : INotifyPropertyChanged
    {
        private IBaseDatabase m_database;
        private Dictionary<string, List<KeyValuePair<DateTime, TConvertInResult>>> m_dict;
        private bool m_bHideEqualNodes;

        public event PropertyChangedEventHandler PropertyChanged;

        public CTroFileComparer(IBaseDatabase a_database)
        {
            m_database = a_database;
        }

        /// <summary>
        /// The loaded values by full name of the tree node; null while no files are loaded.
        /// </summary>
        public Dictionary<string, List<KeyValuePair<DateTime, TConvertInResult>>> dict
        {
            get { return m_dict; }
            private set
            {
                m_dict = value;
                onPropertyChanged(nameof(dict));
            }
        }

        /// <summary>
        /// Nodes whose value equals the loaded values are hidden in the tree.
        /// </summary>
        public bool hideEqualNodes
        {
            get { return m_bHideEqualNodes; }
            set
            {
                m_bHideEqualNodes = value;
                onPropertyChanged(nameof(hideEqualNodes));
            }
        }

        /// <summary>
        /// The key of a tree node in dict.
        /// </summary>
        public string getFullName(ITV4TreeNode a_treeNode)
        {
            return a_treeNode.fullName;
        }

        /// <summary>
        /// Loads the parameter files and replaces the compare values. Each parameter node of the
        /// current tree gets the value of every file holding its parameter; a file of another
        /// module is refused.
        /// </summary>
        public void loadFiles(IEnumerable<string> a_fileNames)
        {
            List<CTroFile> files = new List<CTroFile>();
            CBaseDatabase baseDatabase = m_database as CBaseDatabase;
            foreach (string strFileName in a_fileNames)
            {
                CTroFile file = new CTroFile();
                file.readFromFile(strFileName);
                if (baseDatabase != null && file.headerData.database != baseDatabase.moduleKey)
                {
                    throw new InvalidDataException("The file " + strFileName + " belongs to module " + file.headerData.database + ", not to " + baseDatabase.moduleKey);
                }
                files.Add(file);
            }
            files = files.OrderBy(f => f.projectData.lastModifiedTime).ToList();

            Dictionary<string, List<KeyValuePair<DateTime, TConvertInResult>>> newDict = new Dictionary<string, List<KeyValuePair<DateTime, TConvertInResult>>>();
            foreach (ITV4TreeNode node in m_database.currentTreeTable.nodeList.OfType<ITV4TreeNode>())
            {
                if (node.treeItemType != TTreeItemTypes.cParameter || node.treeItemParameter == null)
                {
                    continue;
                }
                string strItem = node.treeItemParameter.id.ToString(CultureInfo.InvariantCulture);
                List<KeyValuePair<DateTime, TConvertInResult>> values = new List<KeyValuePair<DateTime, TConvertInResult>>();
                foreach (CTroFile file in files)
                {
                    CTroParameter troParameter = file.parameterData.getByTroItem(strItem);
                    if (troParameter != null)
                    {
                        values.Add(new KeyValuePair<DateTime, TConvertInResult>(file.projectData.lastModifiedTime, node.treeItemParameter.getProcessedFromRaw(troParameter.Value)));
                    }
                }
                if (values.Count > 0)
                {
                    newDict[getFullName(node)] = values;
                }
            }
            dict = newDict;
        }

        /// <summary>
        /// Drops the loaded values, which ends the comparison.
        /// </summary>
        public void clear()
        {
            dict = null;
        }

        private void onPropertyChanged(string a_strPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strPropertyName));
        }
    }
}
