/*
 * Resolves link strings such as "&42", "&T0x1A.min" or special "&%Name%" tokens to values from the
 * current database, mapping alias names to raw links through a links table. The constructor takes
 * the application remote control from the database's additional values and subscribes to user
 * level, language, version, online mode and rebuild notifications, passing each on as
 * applyDataEvent. When built with online reading enabled, it creates a virtual directory under the
 * tree root with one node per links-table entry, and adds or removes that directory from online
 * mode as the mode toggles. getCurrentValueAsObject parses links through getIBaseParameterFromLink
 * and resolveLink, then converts numeric text to double. The class is also the directory type of
 * that virtual directory, which is hidden, unsearchable and cannot be edited.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TermResolver;
using System;
using System.Globalization;
using System.Linq;

namespace IXRIRIO.CommonAddOn.LinksTable
{
    public class CLinkResolver : ILinkResolver, IDirectoryType
    {
        private IBaseDatabase m_database;
        [NonSerialized]
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// Maps alias names to link entries; when null, resolveLink returns names unchanged.
        /// </summary>
        private CLinksTable m_linksTable;
        /// <summary>
        /// When true, the constructor builds the virtual parameters directory and the online mode
        /// handler keeps its registration in step.
        /// </summary>
        private bool m_bOnlineReadParameters;
        private ITV4DirectoryTreeNode m_createdDirectory;
        /// <summary>
        /// Tracks whether m_createdDirectory is currently registered with online mode, so it is
        /// never added or removed twice.
        /// </summary>
        private bool m_bDirectoryOnlineAdded = false;
        /// <summary>
        /// Raised with empty arguments whenever a value read through this resolver may have
        /// changed, so listeners can read their links again.
        /// </summary>
        public event EventHandler applyDataEvent;
        public CLinkResolver(IBaseDatabase a_database, CLinksTable a_linksTable, bool a_bOnlineReadParamerters)
        {
            m_database = a_database;
            // The database must supply an IApplicationRemoteControl under this key; otherwise the
            // cast yields null and the subscriptions below throw.
            m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            m_linksTable = a_linksTable;
            m_bOnlineReadParameters = a_bOnlineReadParamerters;
            m_applicationRemoteControl.allChangedEvent += delegate (object s, CRebuildAllEventArgs e)
            {
                applyDataEvent?.Invoke(this, EventArgs.Empty);
            };
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += delegate (object s, EventArgs e)
            {
                applyDataEvent?.Invoke(this, EventArgs.Empty);
            };
            m_database.languageChangedEvent += delegate (object s, EventArgs e)
            {
                applyDataEvent?.Invoke(this, EventArgs.Empty);
            };
            // This one handler is named rather than inline because it also adds or removes the
            // virtual directory from online mode.
            m_applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_isOnlineModeChangedEvent;
            m_database.userLevelChangedEvent += delegate (object s, EventArgs e)
            {
                applyDataEvent?.Invoke(this, EventArgs.Empty);
            };
            m_applicationRemoteControl.versionChangedEvent += delegate (object s, EventArgs e)
            {
                applyDataEvent?.Invoke(this, EventArgs.Empty);
            };
            if (m_bOnlineReadParameters)
            {
                updateParametersDirectory();
            }
        }
        public CLinkResolver(IBaseDatabase a_database, CLinksTable a_linksTable) : this(a_database, a_linksTable, false)
        {
            
        }


        /// <summary>
        /// Rebuilds the virtual directory, unregistering the old one from online mode before
        /// deleting it, and registering the new one only while online mode is active.
        /// </summary>
        private void updateParametersDirectory()
        {
            if (m_applicationRemoteControl.isOnlineMode && m_bDirectoryOnlineAdded)
            {
                m_applicationRemoteControl.removeDirectoryFromOnlineMode(m_createdDirectory);
                m_bDirectoryOnlineAdded = false;
            }
            deleteParametersDirectory();
            createParametersDirectory();

            if(m_applicationRemoteControl.isOnlineMode)
            {
                m_applicationRemoteControl.addDirectoryToOnlineMode(m_createdDirectory);
                m_bDirectoryOnlineAdded = true;
            }
        }
        private void deleteParametersDirectory()
        {
            if (m_createdDirectory != null)
            {
                m_applicationRemoteControl.deleteVirtualTreeNode(m_createdDirectory);
                m_createdDirectory = null;
            }
        }
        private void createParametersDirectory()
        {
            // The new directory hangs under the current tree's root, with this resolver as its
            // directory type.
            m_createdDirectory = m_applicationRemoteControl.createVirtualDirectory(m_database.currentTreeTable.rootNode, this);
            foreach (CLinksTableEntry x in m_linksTable.links)
            {
                // Each entry's raw link minus its leading '&' is turned into a tree node; the last
                // argument is true only for the entry equal to the list's final one.
                m_applicationRemoteControl.addVirtualTreeNode(m_createdDirectory, getTreeNodeByName(x.link.rawLink.Substring(1)), this, x == m_linksTable.links.Last());
            }
        }
        
        /// <summary>
        /// Acts on registration only when the directory was built; applyDataEvent fires on every
        /// mode change regardless.
        /// </summary>
        private void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            if(m_bOnlineReadParameters)
            {
                if(m_applicationRemoteControl.isOnlineMode)
                {
                    if(!m_bDirectoryOnlineAdded)
                    {
                        m_applicationRemoteControl.addDirectoryToOnlineMode(m_createdDirectory);
                        m_bDirectoryOnlineAdded = true;
                    }
                }
                else
                {
                    if(m_bDirectoryOnlineAdded)
                    {
                        m_applicationRemoteControl.removeDirectoryFromOnlineMode(m_createdDirectory);
                        m_bDirectoryOnlineAdded = false;
                    }
                }
            }
            applyDataEvent?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Only names starting with '&amp;' are accepted; others throw ArgumentException. A special
        /// name like "&amp;%Foo%" that matches no case is returned as the text itself.
        /// </summary>
        public virtual object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            if (a_strVarName.StartsWith("&", StringComparison.Ordinal))
            {
                //SpecialLink
                if(a_strVarName.StartsWith("&%", StringComparison.Ordinal) && a_strVarName.EndsWith("%", StringComparison.Ordinal))
                {
                    switch(a_strVarName)
                    {
                        case "&%UserLevel%":
                            return m_database.userLevel;
                        case "&%UserLevelName%":
                            // ids and names are parallel arrays: the name at the index whose id
                            // equals the current user level is returned.
                            for (int i = 0; i < m_database.currentLevelTable.ids.Length; i++)
                            {
                                if (m_database.currentLevelTable.ids[i] == m_database.userLevel)
                                {
                                    return m_database.currentLevelTable.names[i];
                                }
                            }
                            throw new Exception("Unknown UserLevel!");
                        case "&%Version%":
                            return m_database.versionTable.currentVersionNr;
                        case "&%VersionName%":
                            return m_database.versionTable.currentVersionName;
                        case "&%LastPropertyValue%":
                            return a_lastPropertyValue;
                        case "&%OnlineMode%":
                            return m_applicationRemoteControl.isOnlineMode;
                        default:
                            return a_strVarName;
                    }
                }
                string l_strColumn;
                IBaseTreeNode l_TreeNode;
                // For "&T0x1A.help" the column is "help" and the text comes from tree node 26
                // itself; a_TreeNode is set only for tree links, so "help" needs a "T" link.
                IBaseParameter l_Parameter = getIBaseParameterFromLink(a_strVarName, out l_strColumn, out l_TreeNode);
                if(l_strColumn == "help")
                {
                    return l_TreeNode.help;
                }
                else
                {
                    // Any other column, or the empty column when the link has no dot, is read from
                    // the parameter and converted by convertStringToObject.
                    return convertStringToObject(l_Parameter.getValue(l_strColumn));
                }
            }
            else
            {
                throw new ArgumentException("Unknown Link:" + a_strVarName);
            }
        }
        

        /// <summary>
        /// Trace for "&amp;T0x1A.min": strip '&amp;' to "T0x1A.min", split at the dot into link
        /// "T0x1A" and column "min", resolve aliases, strip "T", parse hex "1A" as 26, then return
        /// tree node 26's treeItemParameter. Without "T" the number is looked up in the parameter
        /// table instead.
        /// </summary>
        public IBaseParameter getIBaseParameterFromLink(string a_strLink, out string a_strColumn, out IBaseTreeNode a_TreeNode)
        {
            a_TreeNode = null;
            string l_strRawLink = a_strLink;
            // A link needs at least one character after the '&'.
            if(l_strRawLink.Length < 2)
            {
                throw new ArgumentException("Invalid Link: " + a_strLink);
            }
            l_strRawLink = l_strRawLink.Substring(1);
            string l_strLink = "";
            a_strColumn = "";
            int l_nIndex = l_strRawLink.IndexOf('.');
            // A dot at position 0 is not treated as a separator, so the whole string becomes the
            // link part.
            if(l_nIndex > 0)
            {
                l_strLink = l_strRawLink.Substring(0, l_nIndex);
                a_strColumn = l_strRawLink.Substring(l_nIndex + 1);
            }
            else
            {
                l_strLink = l_strRawLink;
            }
            // Only the part before the dot is looked up as an alias, and before the "T" and hex
            // checks, so an alias may point to a tree node or a parameter.
            l_strLink = resolveLink(l_strLink);
            bool l_bTreeNode = false;
            if (l_strLink.StartsWith("T", StringComparison.Ordinal))
            {
                l_bTreeNode = true;
                l_strLink = l_strLink.Substring(1);
            }
            int l_nNumber;
            if (l_strLink.StartsWith("0x", StringComparison.Ordinal))
            {
                l_nNumber = Convert.ToInt32(l_strLink.Substring(2),16);
            }
            else
            {
                // Decimal text goes through int.Parse, which throws FormatException on anything
                // non-numeric.
                l_nNumber = int.Parse(l_strLink);
            }
            IBaseParameter l_Parameter;
            if(l_bTreeNode)
            {
                if(!m_database.currentTreeTable.nodeDictionary.ContainsKey(l_nNumber))
                {
                    throw new ArgumentException("Can not find TreeNode ID=" + l_nNumber.ToString() + " in current _TREE Table.");
                }
                a_TreeNode = m_database.currentTreeTable.nodeDictionary[l_nNumber];
                l_Parameter = a_TreeNode.treeItemParameter;
            }
            else
            {
                if(!m_database.currentParameterTable.parameters.ContainsKey(l_nNumber))
                {
                    throw new ArgumentException("Can not find Parameter ID=" + l_nNumber.ToString() + " in current _PARAMETER Table.");
                }
                l_Parameter = m_database.currentParameterTable.parameters[l_nNumber];
            }
            return l_Parameter;
        }
        /// <summary>
        /// Resolves one level only: a matching entry's raw link has its leading '&amp;' removed to
        /// match the already stripped input, and the result is not looked up again.
        /// </summary>
        private string resolveLink(string a_strLinkName)
        {
            if (m_linksTable == null)
            {
                    return a_strLinkName;
            }
            else
            {
                if(m_linksTable.linksDict.ContainsKey(a_strLinkName))
                {
                    return m_linksTable.linksDict[a_strLinkName].link.rawLink.Substring(1);
                }
                return a_strLinkName;
            }
        }

        /// <summary>
        /// Expects a name without the leading '&amp;'. A tree link is read straight from the node
        /// dictionary, which throws KeyNotFoundException for a missing id. A parameter id can
        /// appear on several tree nodes, so the highest-scoring one is chosen.
        /// </summary>
        public IBaseTreeNode getTreeNodeByName(string a_strVarName)
        {
            int nID;
            IBaseTreeNode result = null;
            string value = resolveLink(a_strVarName);
            bool isNodeLink = value.StartsWith("T", StringComparison.Ordinal);

            if (isNodeLink) value = value.Substring(1);

            // Parse Hex or Decimal
            if (value.StartsWith("0x", StringComparison.Ordinal))
                nID = Convert.ToInt32(value.Substring(2), 16);
            else
                nID = int.Parse(value);

            if (isNodeLink)
            {
                result = m_database.currentTreeTable.nodeDictionary[nID];
            }
            else
            {
                var possiblePropertyNodes = m_database.currentTreeTable.nodeList.Where
                    (n => n.treeItemType == TTreeItemTypes.cParameter && n.treeItemParameter.id == nID);

                foreach (var pf in possiblePropertyNodes)
                {
                    // result starts null with score -1, so the first candidate, scoring at least
                    // 0, always replaces it; the strict comparison keeps the earlier node on ties,
                    // and null is returned when no node matches.
                    int possibility = getPossiblityValue(pf);
                    int actualValue = getPossiblityValue(result);

                    if (possibility > actualValue)
                        result = pf;
                }
            }
            return result;

        }


        /// <summary>
        /// Bewertet einen Knoten, wie gut er in unserem LinkResolver diese Part-Nummer abdeckt.
        /// Je besser er diese deckt, desto höher ist die Bewertung.
        /// Beim Verlinken mehrerer Nodes mit derselben Parameter ID wird der relevanteste herangezogen.
        /// Unsichtbare Knoten erhalten 0, sichtbare 1 plus je 1 für lesbar, schreibbar und nicht gesperrt.
        /// </summary>
        /// <param name="a_possibleNode">Der zu bewertende Knoten</param>
        /// <returns>Bewertung als Int. -1 für null.</returns>
        private int getPossiblityValue(IBaseTreeNode a_possibleNode)
        {
            if (a_possibleNode == null) return -1;
            if (!a_possibleNode.isItemVisible) return 0;

            int result = 1;

            if (a_possibleNode.isItemReadable) result++;
            if (a_possibleNode.isItemWriteable) result++;
            if (!a_possibleNode.isItemLocked) result++;
            return result;
         }




        /// <summary>
        /// Null becomes an empty string. Commas are turned into dots and parsed with the invariant
        /// culture, so "3,5" gives 3.5, while "1,000.5" becomes "1.000.5", fails and is returned as
        /// text.
        /// </summary>
        private object convertStringToObject(string a_strValue)
        {
            if(a_strValue == null)
            {
                return string.Empty;
            }
            if(Double.TryParse(a_strValue.Replace(",","."),System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out double lv_d))
            {
                return lv_d;
            }
            return a_strValue;
        }

        /// <summary>
        /// This and the following members describe the virtual directory: not printable, hidden
        /// from the normal tree, not searchable, outside navigation, with no folder images and no
        /// move, cut, paste or delete.
        /// </summary>
        public bool isPrintable
        {
            get
            {
                return false;
            }
        }
        public bool isVisibleInNormalTree
        {
            get
            {
                return false;
            }
        }
        public bool isSearchable
        {
            get
            {
                return false;
            }
        }
        public bool isInNavigation
        {
            get
            {
                return false;
            }
        }
        public bool isDragAndDropMoveAllowed
        {
            get
            {
                return false;
            }
        }
        public object closedFolderImage
        {
            get
            {
                return null;
            }
        }
        public object openFolderImage
        {
            get
            {
                return null;
            }
        }
        public bool isCutable
        {
            get
            {
                return false;
            }
        }
        public bool isPasteable
        {
            get
            {
                return false;
            }
        }
        public bool isDeleteable
        {
            get
            {
                return false;
            }
        }
    }
}
