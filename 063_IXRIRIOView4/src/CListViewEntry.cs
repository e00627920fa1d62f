/*
 * Wraps one tree node as a row of a WPF list view and exposes its name, value, images, lock state
 * and tool tips as bindable properties, raising PropertyChanged when they change. Most getters
 * compute their result fresh from treeNode and the application control manager, then record it
 * with updateCache under the property's own name. fireEventsOfCachedProperties later re-reads each
 * property that has been read at least once and compares the new result with the recorded one
 * through the typed checkCache overloads. It raises PropertyChanged only for the properties whose
 * values differ. treeNode must be set before the bindings read any property, and listView before
 * the image and add-on column lookups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;

using Divelements.SandDock;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Bindable row model for one tree node (directory, parameter or function). A side dictionary
    /// records the last value each cached getter handed out, so a bulk refresh can raise change
    /// events only for the properties that actually changed.
    /// </summary>
    public class CListViewEntry : INotifyPropertyChanged
    {
        /// <summary>
        /// Used only for its online-mode flag, which decides whether readable but non-writeable
        /// parameters count as display-only: not editable, and shown with a lock.
        /// </summary>
        private readonly CTV4ApplicationControlManager m_applicationControlManager;

        /// <summary>
        /// Tool tip durations are computed as characters × this value + TOOL_TIP_MIN_DELAY; for
        /// example, a 20 character text gives 20 × 150 + 2000 = 5000.
        /// </summary>
        private const int TOOL_TIP_DURATION_PER_CHAR = 150;
        private const int TOOL_TIP_MIN_DELAY = 2000;

        /// <summary>
        /// Shown in the value column instead of the processed value for locked, read-only
        /// parameters whose data comes from the device (see getProcessedValue).
        /// </summary>
        private const string LOCKED_AND_UNCHANGED_PARAMETER_VALUE = "---";

        /// <summary>
        /// Busy state of the data source icon. It is written through the out parameter of
        /// getDataSourceImage whenever dataSourceImage is read, and toggled by
        /// checkUpdateDeviceIcon when the last device access passes the 750 ms window.
        /// </summary>
        private bool m_bDeviceBusyIcon = false;
        private Brush m_flashBrush = null;
        private string m_strFlashToolTip = "";
        private bool m_bIsInEditMode = false;

        /// <summary>
        /// The last value each cached getter returned, keyed by the property name in
        /// CACHED_PROPERTY_NAMES. A key exists only after its getter has run once, and
        /// fireEventsOfCachedProperties compares against these entries.
        /// </summary>
        private Dictionary<string, object> m_propertyValueCacheDict = new Dictionary<string, object>();

        /// <summary>
        /// Order and set of properties checked by fireEventsOfCachedProperties. Each name must have
        /// a matching case in its switch, or that method throws. Each name must also be the key its
        /// getter passes to updateCache, or the comparison reads a stale or missing entry.
        /// </summary>
        private static readonly string[] CACHED_PROPERTY_NAMES =
            {
                "hasErrorMessage", "errorMessage", "name", "shortName", "toolTip", "parameterHelp", "Value", "unit",
                "comment", "parameterImage", "directoryImage", "generalStateToolTipText", "overlayParameterImage", "overlayDirectoryImage",
                "dataSourceImage", "overlayDataSourceImage", "dataSourceToolTipText", "dataSourceToolTipDuration", "hasDataSourceToolTip",
                "toolTipDuration", "showDataSourceToolTipSeparator", "hasParameterValueImage", "parameterValueImage", "valueColumnToolTipDuration",
                "comboboxToolTipElements", "enableDisableBorderBrush", "enableDisableBackgroundBrush", "valueColumnToolTipText", "isInfoParameter",
                "showItemLocked", "shouldItemBeInvisible", "isSelectable", "isEditableParameter"
            };

        /// <summary>
        /// One-shot flag that makes the next updateCache call leave the cache untouched. It is set
        /// just before fireEventsOfCachedProperties calls a getter, so the old value survives for
        /// checkCache to compare with.
        /// </summary>
        private bool m_bCacheCheck = false;

        public event PropertyChangedEventHandler PropertyChanged;
        
        
        public CListViewEntry(CTV4ApplicationControlManager a_applicationControlManager)
        {
            // The add-on column indexer keeps a back reference to this entry and reads listView
            // and treeNode from it only when indexed, so creating it before those are set is fine.
            addOnColumns = new CAddOnColumns(this);
            m_applicationControlManager = a_applicationControlManager;
        }




        /// <summary>
        /// Only this class reads it, for FindResource and for the add-on column dictionary. Those
        /// reads fail until the owning list view assigns it.
        /// </summary>
        internal CTrovisViewListView listView
        {
            private get;
            set;
        }

        internal IBaseTreeNode treeNode
        {
            get;
            set;
        }

        public IList<bool> drawDeepArray
        {
            get;
            set;
        }

        public bool isLastInDeep
        {
            get;
            set;
        }

        public bool isComboboxClass
        {
            // The three is…Class checks test the runtime type of the node's parameter object.
            // getValueColumnToolTipText relies on them to pick the matching tool tip text.
            get { return (treeNode.treeItemParameter as CComboParameter) != null; }
        }

        public bool isStringClass
        {
            get { return (treeNode.treeItemParameter as CStringParameter) != null; }
        }

        public bool isValueClass
        {
            get { return (treeNode.treeItemParameter as CValueParameter) != null; }
        }

        public CListViewGroupDesc group
        {
            get;
            set;
        }

        //for flashing
        public bool isFlashed
        {
            get { return m_flashBrush != null; }
        }

        /// <summary>
        /// The brush used while the row is flashing; null means the row is not flashing.
        /// </summary>
        public Brush flashBrush
        {
            get
            {
                return m_flashBrush;
            }
            internal set
            {
                // Two notifications are raised because isFlashed is derived from this field and
                // has no setter of its own to notify bindings.
                if (m_flashBrush != value)
                {
                    m_flashBrush = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("flashBrush"));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isFlashed"));
                }
            }
        }

        public string flashToolTip
        {
            get { return m_strFlashToolTip; }
            internal set
            {
                // flashToolTip is part of the text that toolTipDuration measures. Bindings to the
                // duration are not notified here; they update on the next
                // fireEventsOfCachedProperties call, if the duration has been cached.
                if (m_strFlashToolTip != value)
                {
                    m_strFlashToolTip = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("flashToolTip"));
                }
            }
        }
        //for flashing

        public bool isSelectable
        {
            get
            {
                bool selectable = true;
                // Functions are never selectable. Parameters are not selectable when
                // isParameterInfoParameter reports them as info parameters. All other nodes are
                // selectable.
                if (treeNode.treeItemType == TTreeItemTypes.cFunction)
                {
                    selectable = false;
                }
                if ((treeNode.treeItemType == TTreeItemTypes.cParameter) && isParameterInfoParameter())
                {
                    selectable = false;
                }
                updateCache("isSelectable", selectable);
                return selectable;
            }
        }

        public bool isEditableParameter
        {
            get
            {
                bool editable = false;
                // A locked item is never editable. For a parameter, an action flag also prevents
                // editing; actionFlag is read only for parameters because of the short-circuit on
                // the item type.
                if (!treeNode.isItemLocked)
                {
                    if ((treeNode.treeItemType != TTreeItemTypes.cParameter) || (!treeNode.treeItemParameter.actionFlag))
                    {
                        editable = true;
                        // In online mode, an item that can be read but not written counts as
                        // display-only. The same condition makes showItemLocked draw a lock for
                        // parameters.
                        if (m_applicationControlManager.isOnlineMode && !treeNode.isItemWriteable && treeNode.isItemReadable)
                        {
                            //don't allow to edit display-only-parameters
                            editable = false;
                        }
                    }
                }
                updateCache("isEditableParameter", editable);
                return editable;
            }
        }

        public bool shouldItemBeInvisible
        {
            get
            {
                bool invisible = !treeNode.isItemVisible;
                updateCache("shouldItemBeInvisible", invisible);
                return invisible;
            }
        }

        //error message
        public bool hasErrorMessage
        {
            get
            {
                bool hasErrorMessage = treeNode.hasErrorMessage;
                updateCache("hasErrorMessage", hasErrorMessage);
                return hasErrorMessage;
            }
        }

        public string errorMessage
        {
            get
            {
                // The parameter-based getters (errorMessage, shortName, parameterHelp, unit,
                // comment) cast treeItemParameter to ITreeItem and read the value directly,
                // without caching any transformation.
                string errorMessage = ((ITreeItem)treeNode.treeItemParameter).errorMessage;
                updateCache("errorMessage", errorMessage);
                return errorMessage;
            }
        }

        public string shortName
        {
            get
            {
                string shortName = ((ITreeItem)treeNode.treeItemParameter).shortName;
                // Non-empty short names are wrapped in brackets, so "P1" becomes "[P1]". A null or
                // empty short name is cached and returned unchanged.
                if (!String.IsNullOrEmpty(shortName))
                {
                    shortName = "[" + shortName + "]";
                }
                updateCache("shortName", shortName);
                return shortName;
            }
        }

        public string name
        {
            get
            {
                string strName;
                // Directories take the name from the directory item and every other item type
                // takes it from the parameter item, so both kinds of row bind to the same
                // property.
                if (treeNode.treeItemType == TTreeItemTypes.cDirectory)
                {
                    strName = ((ITreeItem)treeNode.treeItemDirectory).name; //don't use the processed name here, since CTV4NodeLanguageManager is called by BindingListViewEntryNameConverter
                }
                else
                {
                    strName = ((ITreeItem)treeNode.treeItemParameter).name;
                }
                updateCache("name", strName);
                return strName;
            }
            set
            {
                // Renaming is supported only for directories and writes the directory's
                // current-language name. Any other item type throws InvalidOperationException, so
                // callers should check isNameEditable first.
                if (treeNode.treeItemType == TTreeItemTypes.cDirectory)
                {
                    // Set the name of the dummy entry.
                    ((CTV4Directory)treeNode.treeItemDirectory).currentLanguageName = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("name"));
                    // The cache is updated with the new name right away, so a later
                    // fireEventsOfCachedProperties does not report this rename a second time.
                    updateCache("name", value);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public bool isNameEditable
        {
            get
            {
                // The cast to CTV4Directory is reached only when the item type is cDirectory,
                // thanks to the short-circuit &&.
                return (treeNode.treeItemType == TTreeItemTypes.cDirectory && ((CTV4Directory)treeNode.treeItemDirectory).isNameEditable);
            }
        }

        /// <summary>
        /// Plain view state for renaming, not derived from the tree node and not part of the cache
        /// comparison.
        /// </summary>
        public bool isInEditMode
        {
            get { return m_bIsInEditMode; }
            set
            {
                if (m_bIsInEditMode != value)
                {
                    m_bIsInEditMode = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isInEditMode"));
                }
            }
        }

        public string toolTip
        {
            get
            {
                string toolTip = getToolTip();
                updateCache("toolTip", toolTip);
                return toolTip;
            }
        }

        public string parameterHelp
        {
            get
            {
                string help = ((ITreeItem)treeNode.treeItemParameter).help;
                updateCache("parameterHelp", help);
                return help;
            }
        }

        public int toolTipDuration
        {
            get
            {
                int length = 0;
                // The three texts shown in the row tool tip are measured together.
                // getGeneralStateToolTipText may return null, which string concatenation treats as
                // empty.
                string text = getToolTip() + getGeneralStateToolTipText() + flashToolTip;
                // An all-empty text gives 0. Otherwise the result is at least TOOL_TIP_MIN_DELAY;
                // for example, 10 characters give 10 × 150 + 2000 = 3500.
                if (!string.IsNullOrEmpty(text))
                {
                    length = text.Length * TOOL_TIP_DURATION_PER_CHAR + TOOL_TIP_MIN_DELAY;
                }
                updateCache("toolTipDuration", length);
                return length;
            }
        }

        public string Value //don't remove this!!!
        {
            get
            {
                // Returns "---", an empty string or the parameter's processed value, as decided in
                // getProcessedValue.
                string processedValue = getProcessedValue();
                updateCache("Value", processedValue);
                return processedValue;
            }
        }

        public string unit
        {
            get
            {
                string unit = ((ITreeItem)treeNode.treeItemParameter).unit;
                updateCache("unit", unit);
                return unit;
            }
        }

        public string comment
        {
            get
            {
                string comment = ((ITreeItem)treeNode.treeItemParameter).comment;
                updateCache("comment", comment);
                return comment;
            }
        }

        //icon
        public ImageSource parameterImage
        {
            get
            {
                // The image provider returns an object; the 'as' cast yields null when that object
                // is not an ImageSource. The other provider-based image getters do the same.
                ImageSource imageSource = CTV4ParameterImageProvider.imgProvider.getParameterImage(treeNode) as ImageSource;
                updateCache("parameterImage", imageSource);
                return imageSource;
            }
        }

        //directory icon
        public ImageSource directoryImage
        {
            get
            {
                // Non-directory nodes return null here without touching the cache. This is the
                // only getter that can return before reaching its updateCache call.
                if (!(treeNode is ITV4DirectoryTreeNode))
                {
                    return null;
                }

                ImageSource imageSource;

                // A node without a parent is the tree root and gets the application image from the
                // list view's resources. Any other directory uses the closed-folder image of its
                // directory type.
                if (treeNode.parentTreeNode == null)
                {
                    imageSource = (ImageSource)listView.FindResource("ixririoImage");
                }
                else
                {
                    imageSource = (ImageSource)((ITV4DirectoryTreeNode)treeNode).directoryType.closedFolderImage;
                }
                updateCache("directoryImage", imageSource);
                return imageSource;
            }
        }

        public string generalStateToolTipText
        {
            get
            {
                string generalStateToolTipText = getGeneralStateToolTipText();
                updateCache("generalStateToolTipText", generalStateToolTipText);
                return generalStateToolTipText;
            }
        }

        public ImageSource overlayParameterImage
        {
            get
            {
                ImageSource imageSource = CTV4ParameterImageProvider.imgProvider.getParameterOverlayImage(treeNode) as ImageSource;
                updateCache("overlayParameterImage", imageSource);
                return imageSource;
            }
        }

        public ImageSource overlayDirectoryImage
        {
            get
            {
                ImageSource imageSource = null;
                bool mustBeInvalidIconBeShown = false;
                CBaseDatabase database = (CBaseDatabase)CProgramm.database;

                //aktualisiere die Fehler- und Invalid-Overlays
                mustBeInvalidIconBeShown |= database.currentMainTable.alarmSystem && treeNode.isInvalid;

                // The error overlay takes precedence over the invalid overlay. With neither an
                // error nor an invalid node, the result is null and no overlay is drawn.
                if (database.currentMainTable.alarmSystem && treeNode.hasErrorMessage)
                {
                    imageSource = listView.FindResource("errorImage") as ImageSource;
                }
                else if (mustBeInvalidIconBeShown)
                {
                    imageSource = listView.FindResource("overlayXImage") as ImageSource;
                }
                updateCache("overlayDirectoryImage", imageSource);
                return imageSource;
            }
        }

        public ImageSource dataSourceImage
        {
            get
            {
                //initially m_isBusy must be true
                ImageSource imageSource = CTV4ParameterImageProvider.imgProvider.getDataSourceImage(treeNode, true, out m_bDeviceBusyIcon) as ImageSource;
                updateCache("dataSourceImage", imageSource);
                return imageSource;
            }
        }

        public ImageSource overlayDataSourceImage
        {
            get
            {
                ImageSource imageSource = CTV4ParameterImageProvider.imgProvider.getDataSourceOverlayImage(treeNode) as ImageSource;
                updateCache("overlayDataSourceImage", imageSource);
                return imageSource;
            }
        }

        public string dataSourceToolTipText
        {
            get
            {
                string dataSourceToolTipText = getDataSourceToolTipText();
                updateCache("dataSourceToolTipText", dataSourceToolTipText);
                return dataSourceToolTipText;
            }
        }

        public int dataSourceToolTipDuration
        {
            get
            {
                // Unlike toolTipDuration, this never returns 0. An empty data source text with no
                // error still gives 0 × 150 + 2000 = 2000.
                int length = getDataSourceToolTipText().Length;
                if (treeNode.hasErrorMessage)
                {
                    // The error message shares this tool tip, so its length is added. For example,
                    // 12 + 18 characters give 30 × 150 + 2000 = 6500.
                    length += ((ITreeItem)treeNode.treeItemParameter).errorMessage.Length;
                }
                length = length * TOOL_TIP_DURATION_PER_CHAR + TOOL_TIP_MIN_DELAY;
                updateCache("dataSourceToolTipDuration", length);
                return length;
            }
        }

        public bool hasDataSourceToolTip
        {
            get
            {
                bool hasDataSourceToolTip = getDataSourceToolTipText().Length > 0;
                updateCache("hasDataSourceToolTip", hasDataSourceToolTip);
                return hasDataSourceToolTip;
            }
        }

        public Visibility showDataSourceToolTipSeparator
        {
            get
            {
                Visibility visibility = Visibility.Visible;
                // The separator divides the data source text from the error message, so it is
                // visible only when both are present. Either check alone can hide it.
                if (string.IsNullOrEmpty(getDataSourceToolTipText()))
                {
                    visibility = Visibility.Hidden;
                }
                if (!treeNode.hasErrorMessage)
                {
                    visibility = Visibility.Hidden;
                }
                updateCache("showDataSourceToolTipSeparator", visibility);
                return visibility;
            }
        }

        //for alarm images
        public bool hasParameterValueImage
        {
            get
            {
                bool hasParameterValueImage = false;
                // A value image is shown if the upper limit flag or the lower limit flag is set,
                // or if the parameter has an icon index of zero or more. Any one of the three is
                // enough.
                if (treeNode.treeItemParameter.upperLimitFlag)
                {
                    hasParameterValueImage = true;
                }
                if (treeNode.treeItemParameter.lowerLimitFlag)
                {
                    hasParameterValueImage = true;
                }
                if (((ITreeItem)treeNode.treeItemParameter).iconIndex >= 0)
                {
                    hasParameterValueImage = true;
                }
                updateCache("hasParameterValueImage", hasParameterValueImage);
                return hasParameterValueImage;
            }
        }

        public ImageSource parameterValueImage
        {
            get
            {
                ImageSource imageSource = CTV4ParameterImageProvider.imgProvider.getParameterValueImage(treeNode) as ImageSource;
                updateCache("parameterValueImage", imageSource);
                return imageSource;
            }
        }

        public int valueColumnToolTipDuration
        {
            get
            {
                int length = 0;
                // For combo parameters the duration follows the listed entry names, including the
                // "● " prefix and the trailing "..." entry. For example, "● On" and "● Off" give 9
                // × 150 + 2000 = 3350. isComboboxClass ensures getComboboxToolTipElements does not
                // return null here.
                if (isComboboxClass)
                {
                    int count = 0;

                    foreach (CComboxBoxToolTipEntry entry in getComboboxToolTipElements())
                    {
                        count += entry.name.Length;
                    }
                    length = count * TOOL_TIP_DURATION_PER_CHAR + TOOL_TIP_MIN_DELAY;
                }
                else
                {
                    // Empty tool tip texts still give the minimum of 2000 here.
                    length = getValueColumnToolTipText().Length * TOOL_TIP_DURATION_PER_CHAR + TOOL_TIP_MIN_DELAY;
                }
                updateCache("valueColumnToolTipDuration", length);
                return length;
            }
        }

        public IList<CComboxBoxToolTipEntry> comboboxToolTipElements
        {
            get
            {
                // Null for parameters that are not combo parameters. Otherwise a list of at most
                // 15 entries plus a "..." marker (see getComboboxToolTipElements).
                IList<CComboxBoxToolTipEntry> entryList = getComboboxToolTipElements();
                updateCache("comboboxToolTipElements", entryList);
                return entryList;
            }
        }

        public string valueColumnToolTipText
        {
            get
            {
                string valueColumnToolTipText = getValueColumnToolTipText();
                updateCache("valueColumnToolTipText", valueColumnToolTipText);
                return valueColumnToolTipText;
            }
        }

        public bool isInfoParameter
        {
            get
            {
                bool isInfoParameter = isParameterInfoParameter();
                updateCache("isInfoParameter", isInfoParameter);
                return isInfoParameter;
            }
        }

        public bool showItemLocked
        {
            get
            {
                // Starts from the node's own lock state and applies the parameter and directory
                // rules below. Directories never show a lock.
                bool isLocked = treeNode.isItemLocked;
                if (treeNode.treeItemType == TTreeItemTypes.cParameter)
                {
                    // An info parameter is never readable (see isParameterInfoParameter), so the
                    // display-only rule below cannot lock it again.
                    if (isParameterInfoParameter())
                    {
                        //zeige nie Schlosssymbol bei info-Parameter!
                        isLocked = false;
                    }
                    if (!isLocked && m_applicationControlManager.isOnlineMode && treeNode.isItemReadable && !treeNode.isItemWriteable)
                    {
                        //In Online-Mode: zeige Schlosssymbol für Display-Only-Parameter an
                        isLocked = true;
                    }
                }
                if (treeNode.treeItemType == TTreeItemTypes.cDirectory)
                {
                    isLocked = false;
                }
                updateCache("showItemLocked", isLocked);
                return isLocked;
            }
        }

        public CAddOnColumns addOnColumns
        {
            get;
            set;
        }

        public void fireAddOnColumnsChangedEvent()
        {
            // Bindings to the addOnColumns indexer re-read their column values only after this
            // event. There is no cache comparison for add-on columns, so callers must raise it
            // themselves when those values change.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("addOnColumns"));
        }

        //////////////////private helper/////////////////////

        ///<summary>
        ///Gibt zurück, ob der Parameter ein Infoparameter ist.
        ///</summary>
        ///<returns>true, wenn der Parameter ein Info-Parameter ist, ansonsten false</returns>
        private bool isParameterInfoParameter()
        {
            // All six conditions must hold: a locked parameter with no execute flag, neither
            // readable nor writeable, and with the info flag set. Any single one missing makes it
            // an ordinary parameter.
            bool isInfoParameter = false;
            if ((treeNode.treeItemType == TTreeItemTypes.cParameter) && treeNode.isItemLocked &&
                !treeNode.treeItemParameter.executeFlag && !treeNode.isItemReadable && !treeNode.isItemWriteable && treeNode.treeItemParameter.infoFlag)
            {
                isInfoParameter = true;
            }
            return isInfoParameter;
        }

        private string getToolTip()
        {
            // Normalises a null help text to string.Empty, so callers can concatenate it or read
            // its Length without a null check.
            string strToolTip = treeNode.help;
            if (string.IsNullOrEmpty(strToolTip))
            {
                return string.Empty;
            }
            else
            {
                return strToolTip;
            }
        }

        private string getValueColumnToolTipText()
        {
            // The checks run in priority order: action parameters get their own text, while info
            // parameters, executable but unreadable parameters and locked items get an empty text
            // before any type-specific text is built. Any exception along the way also yields an
            // empty text.
            try
            {
                if (treeNode.treeItemParameter.actionFlag)
                {
                    return CGUIResourceManager.resourceManager.getString("strSecondLineActionFlag");
                }
                if (isParameterInfoParameter())
                {
                    return "";
                }
                if (treeNode.treeItemParameter.executeFlag && !treeNode.isItemReadable)
                {
                    return "";
                }
                if (treeNode.isItemLocked)
                {
                    return "";
                }

                if (isValueClass)
                {
                    CValueParameter valueParameter = (CValueParameter)treeNode.treeItemParameter;
                    // Range texts come from resource strings whose placeholders are replaced,
                    // "$Range$" here and "$COUNT$" for strings and combos.
                    string rangeString = valueParameter.getProcessedRangeString(false);
                    if (string.IsNullOrEmpty(rangeString))
                    {
                        return CGUIResourceManager.resourceManager.getString("strSecondLineValueClassEmpty");
                    }
                    else
                    {
                        return CGUIResourceManager.resourceManager.getString("strSecondLineValueClass").Replace("$Range$", rangeString);
                    }
                }
                else if (isStringClass)
                {
                    CStringParameter stringParameter = (CStringParameter)treeNode.treeItemParameter;
                    int maxCount = stringParameter.maxStringByteLength;
                    // int.MaxValue as the maximum byte length selects the "unlimited" text instead
                    // of a count.
                    if (maxCount == int.MaxValue)
                    {
                        return CGUIResourceManager.resourceManager.getString("strSecondLineUnlimitedStringClass");
                    }
                    else
                    {
                        return CGUIResourceManager.resourceManager.getString("strSecondLineStringClass").Replace("$COUNT$", maxCount.ToString());
                    }
                }
                else if (isComboboxClass)
                {
                    CComboParameter comboParameter = (CComboParameter)treeNode.treeItemParameter;
                    if (comboParameter.isToggle)
                    {
                        return CGUIResourceManager.resourceManager.getString("strSecondLineToggleClass");
                    }

                    //Wenn eine Combobox verwendet wird, dann müssen alle Namen im eingestellen Bereich herausgesucht werden
                    IBaseUserTable table = comboParameter.getLinkedTable();
                    // The names come from the combo's linked table, filtered by the parameter's
                    // range string.
                    string[] currentNames = table.getCurrentNameColumn(comboParameter.id, comboParameter.getValueColumn(), comboParameter.getNameColumn(), comboParameter.rangeString);

                    // Counts distinct non-empty names; for example, {"On", "Off", "On", ""} gives
                    // 2.
                    int count = 0;
                    HashSet<string> set = new HashSet<string>();
                    foreach(string name in currentNames)
                    {
                        if(!string.IsNullOrEmpty(name) && !set.Contains(name))
                        {
                            set.Add(name);
                            count++;
                        }
                    }

                    return CGUIResourceManager.resourceManager.getString("strSecondLineComboboxClass").Replace("$COUNT$", count.ToString());
                }
            }
            catch (Exception)
            {
                return "";
            }
            // Reached for parameter types other than value, string and combo, which have no value
            // column tool tip.
            return "";
        }

        //ToolTips für Comboboxen
        private IList<CComboxBoxToolTipEntry> getComboboxToolTipElements()
        {
            CComboParameter comboParameter = treeNode.treeItemParameter as CComboParameter;
            if (comboParameter == null)
            {
                return null;
            }
            IBaseUserTable table = comboParameter.getLinkedTable();
            // The icon array is read with the same index as the name array, so the two are assumed
            // to line up entry by entry.
            string[] currentEntries = table.getCurrentNameColumn(comboParameter.id, comboParameter.getValueColumn(), comboParameter.getNameColumn(), comboParameter.rangeString);
            int[] currentIcons = table.getAllIcons(comboParameter.id);

            List<CComboxBoxToolTipEntry> entries = new List<CComboxBoxToolTipEntry>();
            HashSet<CComboxBoxToolTipEntry> checkDoubleEntries = new HashSet<CComboxBoxToolTipEntry>();

            for (int i = 0; i < currentEntries.Length; i++)
            {
                if (!string.IsNullOrEmpty(currentEntries[i]))
                {
                    // Once 15 entries are collected, the next non-empty name adds a single "..."
                    // entry and stops the loop. For example, 20 distinct names give 15 entries
                    // plus "...", 16 items in all. Skipped duplicates do not count toward the
                    // limit.
                    if (entries.Count >= 15)
                    {
                        entries.Add(new CComboxBoxToolTipEntry() { name = "..." });
                        break;

                    }
                    else
                    {
                        CComboxBoxToolTipEntry entry = new CComboxBoxToolTipEntry();
                        entry.name = currentEntries[i];
                        // A negative icon number means no icon. A name that ends up without an
                        // image gets a "● " bullet instead, so every line starts with a marker.
                        if (currentIcons != null && currentIcons[i] >= 0)
                        {
                            string strIconFilename = ((CBaseDatabase)CProgramm.database).currentMainTable.getIconFilename(currentIcons[i]);
                            entry.image = CTV4IconManager.getImage(strIconFilename, true);
                        }
                        if (entry.image == null)
                        {
                            entry.name = "● " + entry.name;
                        }
                        // Duplicates are detected through the entry type's own equality, with the
                        // image and the "● " prefix already applied to the entry.
                        if (!checkDoubleEntries.Contains(entry))
                        {
                            entries.Add(entry);
                            checkDoubleEntries.Add(entry);
                        }
                    }
                }
            }
            return entries;
        }

        private string getDataSourceToolTipText()
        {
            return CParameterDataSourceToolTipTextProvider.getParameterDataSourceToolTipText(treeNode);
        }

        private string getGeneralStateToolTipText()
        {
            // For directories the descriptions are chosen by priority: error, then invalid, then
            // read-write, write-only and read-only. A directory that is neither readable nor
            // writeable gets null.
            if (treeNode.treeItemType == TTreeItemTypes.cDirectory)
            {
                if (treeNode.hasErrorMessage)
                {
                    return CGUIResourceManager.resourceManager.getString("strErrorMessageDirectroyIconDesc");
                }
                if (treeNode.isInvalid)
                {
                    return CGUIResourceManager.resourceManager.getString("strInvalidDirectroyIconDesc");
                }

                if (treeNode.isItemWriteable)
                {
                    if (treeNode.isItemReadable)
                    {
                        return CGUIResourceManager.resourceManager.getString("strRWDirectroyIconDesc");
                    }
                    return CGUIResourceManager.resourceManager.getString("strWriteableDirectroyIconDesc");
                }
                else if (treeNode.isItemReadable)
                {
                    return CGUIResourceManager.resourceManager.getString("strReadableDirectroyIconDesc");
                }
                return null;
            }
            else
            {
                // An invalid parameter gets a fixed description. Otherwise the resource key is
                // built from the provider's image name, so a name "X" looks up
                // "strXParameterIconDesc", and a null image name gives a null text.
                if (treeNode.treeItemParameter.invalidFlag)
                {
                    return CGUIResourceManager.resourceManager.getString("strInvalidParameterIconDesc");
                }
                string strParameterImageName = CTV4ParameterImageProvider.imgProvider.getParameterImageName(treeNode);
                if (strParameterImageName == null)
                {
                    return null;
                }
                return CGUIResourceManager.resourceManager.getString("str" + strParameterImageName + "ParameterIconDesc");
            }
        }

        /// <summary>
        /// Gibt den aufbereiteten Wert des Parameters zurück
        /// </summary>
        /// <returns>der aufbereitete Wert des Parameters</returns>
        private string getProcessedValue()
        {
            IBaseParameter param = treeNode.treeItemParameter;
            ITV4Parameter param2 = (ITV4Parameter)param;

            // The processed value is computed up front, even when one of the rules below replaces
            // it.
            string processedValue = treeNode.treeItemParameter.getProcessed();

            //handle locked and unchanged things
            if (treeNode.isItemLocked && !treeNode.isItemWriteable && treeNode.isItemReadable && !param.executeFlag && !param.actionFlag)
            {
                if ((param2.parameterSource == TParameterDataSource.device) || (param2.parameterSource == TParameterDataSource.combiFileAndDevice))
                {
                    return LOCKED_AND_UNCHANGED_PARAMETER_VALUE;
                }
            }

            // Action parameters never show a value, and neither do locked executable parameters.
            if (param.actionFlag)
            {
                return "";
            }
            if (param.executeFlag && treeNode.isItemLocked)
            {
                return "";
            }

            return processedValue;
        }

        internal void checkUpdateDeviceIcon()
        {
            // Only parameters have a device timestamp. For example, a last device access 200 ms
            // ago with the flag clear sets the flag and notifies dataSourceImage and Value; once
            // the access is more than 750 ms old, the flag is cleared and only dataSourceImage is
            // notified.
            if (treeNode.treeItemType == TTreeItemTypes.cParameter)
            {
                if (m_bDeviceBusyIcon)
                {
                    if ((DateTime.Now - ((ITV4Parameter)treeNode.treeItemParameter).lastDeviceTime).TotalMilliseconds > 750)
                    {
                        m_bDeviceBusyIcon = false;
                        // When the binding re-reads dataSourceImage, the image provider overwrites
                        // m_bDeviceBusyIcon again through its out parameter. So this flag only
                        // decides when to notify; the provider decides the final state.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("dataSourceImage"));
                    }
                }
                else
                {
                    if ((DateTime.Now - ((ITV4Parameter)treeNode.treeItemParameter).lastDeviceTime).TotalMilliseconds <= 750)
                    {
                        m_bDeviceBusyIcon = true;
                        if (PropertyChanged != null)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs("dataSourceImage"));
                            PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                        }
                    }
                }
            }
        }

        private void updateCache(string a_strPropertyName, object a_Value)
        {
            // During a cache check, the getter's own updateCache call consumes the flag and is
            // skipped, so the cached value stays the old one for checkCache. The binding's next
            // normal read, after the event, stores the new value.
            if (m_bCacheCheck)
            {
                m_bCacheCheck = false;
                return;
            }

            m_propertyValueCacheDict[a_strPropertyName] = a_Value;
        }

        /// <summary>
        /// Only properties that have been read at least once, and so have a cache entry, are
        /// checked, in the order of CACHED_PROPERTY_NAMES. With no subscribers the method returns
        /// at once and nothing is recomputed.
        /// </summary>
        public void fireEventsOfCachedProperties()
        {
            if (PropertyChanged == null)
            {
                return;
            }

            foreach (string propertyName in CACHED_PROPERTY_NAMES)
            {
                if (m_propertyValueCacheDict.ContainsKey(propertyName))
                {
                    // Set immediately before the getter in the matching case runs, so only that
                    // getter's updateCache call is skipped.
                    m_bCacheCheck = true;

                    switch (propertyName)
                    {
                        case "hasErrorMessage":
                            checkCache(propertyName, hasErrorMessage);
                            break;

                        case "errorMessage":
                            checkCache(propertyName, errorMessage);
                            break;

                        case "name":
                            checkCache(propertyName, name);
                            break;

                        case "shortName":
                            checkCache(propertyName, shortName);
                            break;

                        case "toolTip":
                            checkCache(propertyName, toolTip);
                            break;

                        case "parameterHelp":
                            checkCache(propertyName, parameterHelp);
                            break;

                        case "Value":
                            checkCache(propertyName, Value);
                            break;

                        case "unit":
                            checkCache(propertyName, unit);
                            break;

                        case "comment":
                            checkCache(propertyName, comment);
                            break;

                        case "parameterImage":
                            checkCache(propertyName, parameterImage);
                            break;

                        case "directoryImage":
                            checkCache(propertyName, directoryImage);
                            break;

                        case "generalStateToolTipText":
                            checkCache(propertyName, generalStateToolTipText);
                            break;

                        case "overlayParameterImage":
                            checkCache(propertyName, overlayParameterImage);
                            break;

                        case "overlayDirectoryImage":
                            checkCache(propertyName, overlayDirectoryImage);
                            break;

                        case "dataSourceImage":
                            checkCache(propertyName, dataSourceImage);
                            break;

                        case "overlayDataSourceImage":
                            checkCache(propertyName, overlayDataSourceImage);
                            break;

                        case "dataSourceToolTipText":
                            checkCache(propertyName, dataSourceToolTipText);
                            break;

                        case "dataSourceToolTipDuration":
                            checkCache(propertyName, dataSourceToolTipDuration);
                            break;

                        case "hasDataSourceToolTip":
                            checkCache(propertyName, hasDataSourceToolTip);
                            break;

                        case "toolTipDuration":
                            checkCache(propertyName, toolTipDuration);
                            break;

                        case "showDataSourceToolTipSeparator":
                            checkCache(propertyName, showDataSourceToolTipSeparator);
                            break;

                        case "hasParameterValueImage":
                            checkCache(propertyName, hasParameterValueImage);
                            break;

                        case "parameterValueImage":
                            checkCache(propertyName, parameterValueImage);
                            break;

                        case "valueColumnToolTipDuration":
                            checkCache(propertyName, valueColumnToolTipDuration);
                            break;

                        case "comboboxToolTipElements":
                            checkCache(propertyName, comboboxToolTipElements);
                            break;

                        case "valueColumnToolTipText":
                            checkCache(propertyName, valueColumnToolTipText);
                            break;

                        case "isInfoParameter":
                            checkCache(propertyName, isInfoParameter);
                            break;

                        case "showItemLocked":
                            checkCache(propertyName, showItemLocked);
                            break;

                        case "shouldItemBeInvisible":
                            checkCache(propertyName, shouldItemBeInvisible);
                            break;

                        case "isSelectable":
                            checkCache(propertyName, isSelectable);
                            break;

                        case "isEditableParameter":
                            checkCache(propertyName, isEditableParameter);
                            break;

                        default:
                            // Reached only if CACHED_PROPERTY_NAMES contains a name without a case
                            // here.
                            throw new Exception("Error in fireEventsOfCachedProperties()! Unknown propertiy!");
                    }
                }
            }
        }

        /// <summary>
        /// Each overload is chosen at compile time by the getter's return type and unboxes or casts
        /// the cached object to that type. Each raises PropertyChanged only when the old and new
        /// values differ under !=.
        /// </summary>
        private void checkCache(string a_strKey, bool a_bValue)
        {
            if ((bool)m_propertyValueCacheDict[a_strKey] != a_bValue)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
            }
        }

        private void checkCache(string a_strKey, string a_strValue)
        {
            // For strings, != compares content, so a recomputed but equal text raises no event.
            if ((string)m_propertyValueCacheDict[a_strKey] != a_strValue)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
            }
        }

        private void checkCache(string a_strKey, ImageSource a_Value)
        {
            if ((ImageSource)m_propertyValueCacheDict[a_strKey] != a_Value)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
            }
        }

        private void checkCache(string a_strKey, int a_nValue)
        {
            if ((int)m_propertyValueCacheDict[a_strKey] != a_nValue)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
            }
        }

        private void checkCache(string a_strKey, Visibility a_Value)
        {
            if ((Visibility)m_propertyValueCacheDict[a_strKey] != a_Value)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
            }
        }

        private void checkCache(string a_strKey, IList<CComboxBoxToolTipEntry> a_Value)
        {
            IList<CComboxBoxToolTipEntry> oldValue = (IList<CComboxBoxToolTipEntry>)m_propertyValueCacheDict[a_strKey];
            // A null list and a non-null list always differ, two nulls never do, a different count
            // is a change, and otherwise the lists are compared position by position with !=.
            if (oldValue == null && a_Value == null)
            {
                //nothing changed
                return;
            }
            if (oldValue == null && a_Value != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
                return;
            }
            if (oldValue != null && a_Value == null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
                return;
            }
            if (a_Value.Count != oldValue.Count)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
                return;
            }
            for (int i = 0; i < oldValue.Count; i++)
            {
                if (oldValue[i] != a_Value[i])
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
                    return;
                }
            }
        }

        /// <summary>
        /// Lets bindings use the indexer syntax addOnColumns[name] for columns that the list view
        /// defines at run time.
        /// </summary>
        public class CAddOnColumns
        {
            private CListViewEntry m_owningEntry;

            internal CAddOnColumns(CListViewEntry a_entry)
            {
                m_owningEntry = a_entry;
            }

            public object this[string a_strColumnName]
            {
                get
                {
                    // A column name unknown to the list view gives null. A known column computes
                    // its value from the owning entry's tree node when the binding reads it.
                    if (m_owningEntry.listView.addOnColumnsDict.ContainsKey(a_strColumnName))
                    {
                        return m_owningEntry.listView.addOnColumnsDict[a_strColumnName].getColumnValue((ITV4TreeNode)m_owningEntry.treeNode);
                    }
                    return null;
                }
            }
        }
    }
}
