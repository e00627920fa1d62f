/*
 * Lists the parameters of one drag-and-drop folder, taken from tree nodes, as checkable rows
 * grouped by test block, and returns the rows the user checks. The window constructor builds the
 * nested scanner from the module, a directory ID and the directory's sub-nodes. On load the window
 * asks the scanner for test blocks without validity filtering, turns their visible items into view
 * rows tagged with the block's group key, and binds those rows grouped by that key. Inside the
 * scanner, CreateListTestBlocks builds a flat parameter list through CreateListParameterFrom and
 * picks items from it through GetFrom. On the first block it builds, it also appends statistic
 * values computed from node data whose IDs come from fixed tables filled by the constructor. On OK
 * the checked rows are copied back into plain parameter items and exposed through Result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Dialog
{
    /// <summary>
    /// Interaction logic for SelectParameterFromChart.xaml
    /// </summary>
    public partial class SelectParameterFromChart : Window
    {
        /// <summary>
        /// Keeps the module, directory ID and node list given to its constructor and turns them
        /// into test blocks on each CreateListTestBlocks call. The statistic tables are filled once
        /// in the constructor and only read after that, while listBlocks and the statistics flag
        /// change as calls are made.
        /// </summary>
        public class ScanParameterFromNodes
        {
            /// <summary>
            /// One parameter row as the dialog shows and returns it; an array parameter gives one
            /// instance per element, told apart by Index and ID.
            /// </summary>
            public class ItemTestParameter
            {
                /// <summary>
                /// Only Visible gets a value here, so an item is listed unless a caller clears it;
                /// the strings stay null and the numbers 0 until an initializer sets them.
                /// </summary>
                public ItemTestParameter()
                {
                    Visible = true;
                }

                /// <summary>
                ///  Erstellt Kopie von a_val
                /// </summary>
                /// <param name="a_val"></param>
                public ItemTestParameter(ItemTestParameter a_val)
                {
                    // Copies all eight properties one by one; ItemTestParameterView uses this both
                    // to turn a scanned item into a view row and, in BtnClick_OK, to turn a
                    // checked row back into a plain item.
                    Group = a_val.Group;
                    Name = a_val.Name;
                    ID = a_val.ID;
                    TID = a_val.TID;
                    Index = a_val.Index;
                    RawValue = a_val.RawValue;
                    FValue = a_val.FValue;
                    Visible = a_val.Visible;
                }

                /// <summary>
                /// Group key taken from the folder's entry; GetFrom matches it by exact string
                /// equality, and CreateListTestBlocks passes it to Translate to build display
                /// names.
                /// </summary>
                public string Group { get; set; }

                /// <summary>
                ///  Parametername
                /// </summary>
                public string Name { get; set; }
                /// <summary>
                /// Paramter ID
                /// </summary>
                public int ID { get; set; }
                /// <summary>
                /// Parameter Tree ID
                /// </summary>
                public int TID { get; set; }
                /// <summary>
                /// Index 
                /// </summary>
                public int Index { get; set; }

                /// <summary>
                /// Rohwert in Parametereinheit
                /// </summary>
                public string RawValue { get; set; }
                /// <summary>
                /// Roher Processeinheiten 
                /// </summary>
                public string FValue { get; set; }
                /// <summary>
                /// Window_Loaded skips items whose Visible is false, so such items never reach the
                /// list view and can never be part of Result.
                /// </summary>
                public bool Visible { get; set; }

                /// <summary>
                /// Decimal ID followed by its eight-digit hex form; for example, ID 255 gives "255
                /// (0x000000FF)".
                /// </summary>
                public string STR_ID { get { return ID.ToString() + " (0x" + ID.ToString("X8") + ")"; } }

                /// <summary>
                /// Empty for Index -1 and the decimal index otherwise; items built in this file
                /// carry 0 or an array element number.
                /// </summary>
                public string STR_Index
                {
                    get
                    {
                        if (Index != -1)
                            return Index.ToString();
                        else
                            return "";
                    }
                }
                /// <summary>
                /// Name, index and hex ID in one string; for example, Name "P", Index 2 and ID 255
                /// give "P [2] - 0x000000FF".
                /// </summary>
                public override string ToString()
                {
                    return Name + " [" + Index.ToString() + "] - 0x" + ID.ToString("X8");
                }
            }

            /// <summary>
            /// Result of the last CreateListTestBlocks call that found its folder; each such call
            /// replaces it, and it keeps its old value when the folder lookup returns null.
            /// </summary>
            public List<TestBlocks> listBlocks;
            /// <summary>
            /// Directory number handed to the module in the constructor to obtain m_strIdentSource.
            /// </summary>
            private int m_iDirectoryID = 0;
            /// <summary>
            /// Module that maps the directory ID to an ident and the ident to its folder; read in
            /// the constructor, CreateListParameterFrom and CreateListTestBlocks.
            /// </summary>
            private CDragDropFolderManager.CModule m_currentModul = null;
            /// <summary>
            /// Ident of the folder. It is empty when the module lookup threw, which makes
            /// CreateListParameterFrom return null; it is also translated into every block's
            /// TestName.
            /// </summary>
            private string m_strIdentSource;
            /// <summary>
            /// Directory sub-nodes; scanned by CreateListParameterFrom and searched linearly by
            /// FindTreeNodeFromParameter, and never changed here.
            /// </summary>
            private IList<IBaseTreeNode> m_listNodes;
            /// <summary>
            /// Set once the first block has received its statistic items, so later blocks, and
            /// later CreateListTestBlocks calls on this instance, receive none.
            /// </summary>
            private bool m_bisStatisticdone = false;
            /// <summary>
            /// Holloder für eine StatisticDataParameter Struct. Die aufrufende Funktion erstellt die Objekt und die Dioagrame werden nacheinander geprüüft ob eine ID in TreeNode drige
            /// </summary>
            private class StatisticDataParameter
            {
                /// <summary>
                /// Data ID looked up among the tree nodes, number of values read from that node,
                /// and the suffix appended to the four statistic names.
                /// </summary>
                private int m_nID = 0;
                private int m_nSize = 0;
                private string m_nName = "";

                public StatisticDataParameter(int a_nID, string a_nName, int a_nSize)
                {
                    m_nID = a_nID;
                    m_nName = a_nName;
                    m_nSize = a_nSize;
                }

                /// <summary>
                /// Compared with tree node parameter IDs by FindTreeNodeFromParameter, and copied
                /// into both ID and TID of the statistic items.
                /// </summary>
                public int ID
                {
                    get { return m_nID; }
                    set { m_nID = value; }
                }
                /// <summary>
                /// Number of leading node parameters that getStatisticRawValues reads; the node
                /// must carry at least this many for the read to succeed.
                /// </summary>
                public int Size
                {
                    get { return m_nSize; }
                    set { m_nSize = value; }
                }
                /// <summary>
                /// Every name in the tables starts with " - ", so "Average" + Name reads, for
                /// example, "Average - day 1 data".
                /// </summary>
                public string Name
                {
                    get { return m_nName; }
                    set { m_nName = value; }
                }
            }

            /// <summary>
            /// Filters a_list by the runtime type of a_value: an int matches one ID exactly, a
            /// RangeValidity matches IDs from Start inclusive to Stop exclusive, a string matches
            /// Group exactly, and any other type matches nothing. The order of a_list is kept. It
            /// returns null, never an empty array, when nothing matches or either argument is null;
            /// for example, range 100..103 over IDs 99, 100, 102 and 103 yields 100 and 102.
            /// </summary>
            protected ItemTestParameter[] GetFrom(List<ItemTestParameter> a_list, object a_value)
            {
                var l_list = new List<ItemTestParameter>();
                if (a_value != null && a_list != null)
                {
                    foreach (var i in a_list)
                    {
                        //#default: Parameter id
                        if (a_value is int)
                        {
                            if (i.ID == ((int)a_value))
                                l_list.Add(i);
                        }
                        else if (a_value is CDragDropFolderManager.DragAndDropFolder.RangeValidity)
                        {
                            var l_pValidity = (CDragDropFolderManager.DragAndDropFolder.RangeValidity)a_value;
                            // Stop is exclusive, so an ID equal to Stop is left out.
                            if (i.ID >= l_pValidity.Start && i.ID < l_pValidity.Stop)
                                l_list.Add(i);
                        }
                        else if (a_value is string)
                            if (i.Group == (string)a_value)
                                l_list.Add(i);
                    }
                }

                // An empty match becomes null, which CreateListTestBlocks reads as "no validity
                // parameters" and CreateListParameterFrom reads as "return the list unfiltered".
                if (l_list.Count > 0)
                    return l_list.ToArray();
                return null;
            }

            /// <summary>
            /// Builds one item per scalar parameter and one per array element for every parameter
            /// node whose ID the folder knows, in node order. It returns null when the ident is
            /// empty, there are no nodes, or the folder is not found. With a_OnlyValid it then
            /// drops elements whose validity flag is not 1.
            /// </summary>
            protected List<ItemTestParameter> CreateListParameterFrom(bool a_OnlyValid = true)
            {
                // All three conditions must hold; otherwise null comes back without the module
                // being asked for the folder.
                if (!string.IsNullOrEmpty(m_strIdentSource) && m_listNodes != null && m_listNodes.Count > 0)
                {
                    // The folder decides which tree parameters belong to this directory and
                    // supplies their Group, their Visible flag and the validity range.
                    CDragDropFolderManager.DragAndDropFolder l_pValues = m_currentModul.GetFromIdent(m_strIdentSource);
                    if (l_pValues == null)
                        return null;

                    List<ItemTestParameter> l_list = new List<ItemTestParameter>();
                    foreach (var i in m_listNodes)
                    {
                        // A failure on one node is swallowed and that node is skipped; items
                        // already added for it before the failure stay in the list.
                        try
                        {
                            if (i.treeItemType != TTreeItemTypes.cParameter)
                                continue;

                            CBaseParameter l_parameter = i.treeItemParameter as CBaseParameter;
                            if (l_parameter != null)
                            {
                                // Nodes whose parameter ID is not registered in the folder are
                                // ignored.
                                var l_param = l_pValues.GetParameter(l_parameter.id);
                                if (l_param == null)
                                    continue;

                                // A scalar gets Index 0, like the first element of an array; its
                                // FValue is the processed form of its raw value, cast to string.
                                if (l_parameter.dimension == 1)
                                {
                                    l_list.Add(new ItemTestParameter()
                                    {
                                        TID = i.id,
                                        Name = l_parameter.name,
                                        Index = 0,
                                        ID = l_parameter.id,
                                        RawValue = l_parameter.Value,
                                        FValue = (string)l_parameter.getProcessedFromRaw(l_parameter.Value),
                                        Group = l_param.Group,
                                        Visible = l_param.Visible
                                    });
                                }
                                else if (l_parameter.dimension > 1)
                                {
                                    // Element IDs step by dimensionIDInc from the base ID; for
                                    // example, base 1000, step 256 and dimension 3 read IDs 1000,
                                    // 1256 and 1512. Every element inherits the base parameter's
                                    // Group and Visible.
                                    for (int idx = 0; idx < l_parameter.dimension; idx++)
                                    {
                                        // Each element comes from the database's current parameter
                                        // table, so its name and value are the element's own, not
                                        // the base parameter's.
                                        var l_dim = i.treeItemParameter.database.currentParameterTable.parameters[l_parameter.id + (idx * l_parameter.dimensionIDInc)];
                                        l_list.Add(new ItemTestParameter()
                                        {
                                            TID = i.id,
                                            Name = l_dim.name,
                                            Index = idx,
                                            ID = l_dim.id,
                                            RawValue = l_dim.Value,
                                            FValue = (string)l_dim.getProcessedFromRaw(l_dim.Value),
                                            Group = l_param.Group,
                                            Visible = l_param.Visible
                                        });
                                    }
                                    // When this array starts the validity range, Stop is reset to
                                    // Start plus dimension, and GetFrom below uses the updated
                                    // range. For example, Start 5000 with dimension 4 gives Stop
                                    // 5004, which matches IDs 5000 to 5003.
                                    if (l_parameter.id == l_pValues.Validity.Start)
                                        l_pValues.Validity.Stop = l_pValues.Validity.Start + l_parameter.dimension;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // With a_OnlyValid, the items whose IDs fall in the validity range act as one
                    // flag per element index. When none fall in it, the full list is returned
                    // unfiltered.
                    if (a_OnlyValid)
                    {
                        var l_valid = GetFrom(l_list, l_pValues.Validity);
                        if (l_valid != null)
                        {
                            List<ItemTestParameter> l_list_valid = new List<ItemTestParameter>();
                            foreach (var i in l_list)
                            {
                                // A negative index skips the flag check and keeps the item.
                                if (i.Index < 0)
                                    l_list_valid.Add(i);
                                else
                                {
                                    int l_idx = i.Index;
                                    // An index past the last flag drops the item; for example,
                                    // flags "1" and "0" keep index 0 and drop indexes 1 and 2.
                                    if (l_idx < l_valid.Length)
                                    {
                                        // The flag's RawValue must parse as an integer, because
                                        // int.Parse throws otherwise; only exactly 1 keeps the
                                        // item.
                                        if (int.Parse(l_valid[l_idx].RawValue) == 1)
                                            l_list_valid.Add(i);
                                    }
                                }
                            }
                            return l_list_valid;
                        }
                    }
                    // Also reached with a_OnlyValid when no validity items exist.
                    return l_list;
                }
                return null;
            }
            /// <summary>
            /// Wird für jedes das Diagram einmal aufgerufen. Es wird dann überüprtü eiob diesesw im Tree als ItemPAramtere auftaucht. Type "ItemTestParameter[]
            /// </summary>
            private List<List<StatisticDataParameter>> AllStatisticDataParameter = new List<List<StatisticDataParameter>>();
            /// <summary>
            /// Each of these tables is filled once by its add method in the constructor and then
            /// referenced from AllStatisticDataParameter, which CreateListTestBlocks walks table by
            /// table.
            /// </summary>
            private List<StatisticDataParameter> PSTStatisticDataParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> FSTStatisticDataParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> ValveSignatureReferenceStatisticParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> ValveSignatureRepititionStatisticParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> SupplyPressureStatisticParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> DeadZoneStatisticParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> ValvePositionHistogramStatisticParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> ControlDeviationHistogramStatisticParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> CycleCounterHistogramStatisticParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> UpperEndPositionShiftStatisticParameters = new List<StatisticDataParameter>();
            private List<StatisticDataParameter> LowerEndPositionShifttatisticParameterss = new List<StatisticDataParameter>();

            /// <summary>
            /// Stores the inputs, resolves the ident and fills the fixed statistic tables. No tree
            /// data is read here, so statistics are computed only later, in CreateListTestBlocks.
            /// </summary>
            public ScanParameterFromNodes(CDragDropFolderManager.CModule a_currentModul, int a_iDirectoryID, IList<IBaseTreeNode> a_directorySubNodes)
            {
                m_currentModul = a_currentModul;
                m_iDirectoryID = a_iDirectoryID;
                m_listNodes = a_directorySubNodes;
                try
                {
                    // Any exception from this lookup leaves the ident empty instead of escaping
                    // the constructor.
                    m_strIdentSource = m_currentModul.GetDirectoryId(m_iDirectoryID);
                }
                catch
                {
                    m_strIdentSource = "";
                }

                addPSTParameter();
                addFSTParameter();
                addValveSignatureReferenceParameter();
                addValveSignatureRepititionParameter();
                AddSupplyPressureParameters();
                AddDeadzoneParameters();
                addAllHistogramParameters();
                AddEndPositionShiftParameters();
                // Adds list references, so it would work at any point relative to the fill calls
                // above; the order inside it sets the order in which statistic items are appended
                // to a block.
                addAllStatisticParameters();
            }
            private void addAllStatisticParameters()
            {
                AllStatisticDataParameter.Add(PSTStatisticDataParameters);
                AllStatisticDataParameter.Add(FSTStatisticDataParameters);
                AllStatisticDataParameter.Add(ValveSignatureReferenceStatisticParameters);
                AllStatisticDataParameter.Add(ValveSignatureRepititionStatisticParameters);
                AllStatisticDataParameter.Add(SupplyPressureStatisticParameters);
                AllStatisticDataParameter.Add(DeadZoneStatisticParameters);
                AllStatisticDataParameter.Add(ValvePositionHistogramStatisticParameters);
                AllStatisticDataParameter.Add(ControlDeviationHistogramStatisticParameters);
                AllStatisticDataParameter.Add(CycleCounterHistogramStatisticParameters);
                AllStatisticDataParameter.Add(UpperEndPositionShiftStatisticParameters);
                AllStatisticDataParameter.Add(LowerEndPositionShifttatisticParameterss);
            }
            private void AddSupplyPressureParameters()
            {
                // Both supply pressure entries read 30 values from their node.
                int l_nSize = 30;
                SupplyPressureStatisticParameters.Add(new StatisticDataParameter((520098304), " - supply pressure start sorted", l_nSize));
                SupplyPressureStatisticParameters.Add(new StatisticDataParameter((520098560), " - supply pressure timestamp start sorted", l_nSize));
            }
            /// <summary>
            /// Fügt die Deadzone Statisticparameter hinzu 
            /// </summary>
            private void AddDeadzoneParameters()
            {
                // Dead zone entries read 100 values each.
                int l_nSize = 100;
                DeadZoneStatisticParameters.Add(new StatisticDataParameter((520098048), " - deadzone parameter 0 position", l_nSize));
                DeadZoneStatisticParameters.Add(new StatisticDataParameter((520097792), " - deadzone parameter 0 setpoint", l_nSize));
            }


            /// <summary>
            /// Fügt für den Online Endlagenverschiebungstests Statisticparameter hinzu weil hier anders rechnet werden muss
            /// </summary>
            private void AddEndPositionShiftParameters()
            {
                // Every end position entry reads 30 values.
                int l_nSize = 30;
                // Directory number placed in the upper 16 bits of each ID below; for example, 3104
                // << 16 | 0x0100 is 203,424,000.
                int l_nDirectoryID = 3104;
                //UPPER ENDPOSITION
                UpperEndPositionShiftStatisticParameters.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x0100, " - upper zero point shift valve positon converted", l_nSize));
                // Upper entries use offsets 0x0100 to 0x0580, and lower entries use the same
                // offsets plus 0x1000, so the two sets never share an ID.
                UpperEndPositionShiftStatisticParameters.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x0280, " - upper zero point shift temperature sorted", l_nSize));
                UpperEndPositionShiftStatisticParameters.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x0380, " - upper zero point shift operating hour counter sorted", l_nSize));
                UpperEndPositionShiftStatisticParameters.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x0480, " - upper zero point shift reference sorted", l_nSize));
                UpperEndPositionShiftStatisticParameters.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x0580, " - upper zero point shift pressure sorted", l_nSize));
                //LOWER ENDPOSITION
                LowerEndPositionShifttatisticParameterss.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x1100, " - lower zero point shift valve positon converted", l_nSize));
                LowerEndPositionShifttatisticParameterss.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x1280, " - lower zero point shift temperature sorted", l_nSize));
                LowerEndPositionShifttatisticParameterss.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x1380, " - lower zero point shift operating hour counter sorted", l_nSize));
                LowerEndPositionShifttatisticParameterss.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x1480, " - lower zero point shift reference sorted", l_nSize));
                LowerEndPositionShifttatisticParameterss.Add(new StatisticDataParameter((l_nDirectoryID << 16) | 0x1580, " - lower zero point shift pressure sorted", l_nSize));

            }
            /// <summary>
            /// Fills the three histogram tables from one 30-entry pattern; the tables differ only
            /// in directory number and in how many values each entry reads.
            /// </summary>
            private void addAllHistogramParameters()
            {
                //8 -> Number of x-Axis Data in Datasegement
                int valPoiNumberOfxLabel = 12;
                //9 -> Number of x-Axis Data in Datasegement
                int dPNumberOfxLabel = 11;
                //10 -> Number of x-Axis Data in Datasegement
                int cycleNumberOfxLabels = 12;
                // Each directory number is paired below with the table and value count whose
                // variable names start the same way.
                int valPoiDirectoryID = 3074;
                int dPDirectoryID = 3073;
                int cycleDirectoryID = 3072;

                // The list is passed by ref, although the callee only adds to it.
                addHistogramParameter(ref ValvePositionHistogramStatisticParameters, valPoiNumberOfxLabel, valPoiDirectoryID);
                addHistogramParameter(ref ControlDeviationHistogramStatisticParameters, dPNumberOfxLabel, dPDirectoryID);
                addHistogramParameter(ref CycleCounterHistogramStatisticParameters, cycleNumberOfxLabels, cycleDirectoryID);

            }
            /// <summary>
            /// Returns true as soon as one entry's ID matches a parameter node, and false for an
            /// empty list or when none match. A true result does not mean every entry is present.
            /// </summary>
            private bool isDiagramRunDone(List<StatisticDataParameter> a_statisticDataParameterList)
            {
                //Prüft ob alle DataId zum Diagram vorhanden sind  also, das d iagram  weningstenes eine daten id innehällt welche auch im Tree gefunden wird
                foreach (var item in a_statisticDataParameterList)
                {
                    if (FindTreeNodeFromParameter(item.ID) != null)
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// ließt alle Tree IBaseParameter aus dessen Datenid aus der aktuellen Tabelle kommt und laest dise in ein feld ein
            /// raw values sind im tree mit Faktor 100 gespeichert -> ganz wichig
            /// </summary>
            /// <param name="a_StatisticParameter"></param>
            /// <returns></returns>
            private double[] getStatisticRawValues(StatisticDataParameter a_StatisticParameter)
            {
                // A node is only looked up here after isDiagramRunDone found one for this list.
                // Other IDs in the same list may still be missing from the tree; doStatistics
                // skips those, since a null node would throw on the next line.
                var node = FindTreeNodeFromParameter(a_StatisticParameter.ID); //gib den richtigen Tree node zur parameter id 
                // Only the first Size parameters of the node are read, in the node's own order;
                // the node must carry at least that many.
                var nodeParameter = node.treeItemParameters.ToArray();//ItemP prameter die ich dort finde
                double[] l_Values = new double[a_StatisticParameter.Size];


                for (int i = 0; i < a_StatisticParameter.Size; i++)
                {
                    // Stored integers are divided by 100 and rounded to two places; for example,
                    // 1234 gives 12.34 and 5 gives 0.05.
                    l_Values[i] = Math.Round(Convert.ToDouble(nodeParameter[i].intValue) / 100, 2);
                }

                return l_Values;
            }

            /// <summary>
            /// Fügt ein statisitc Datenparameter in die test block liste hinzu. ID ist die Datenid, den name davon steht dann im tree im Translator , diese muss da vorhanden sein
            /// </summary>
            /// <param name="blocks"></param>
            /// <param name="a_nID"></param>
            /// <param name="a_nCalculatedStatisticResult"></param>
            /// <param name="a_strParameterName"></param>
            private void addItemStatisticsValue(ref TestBlocks blocks, int a_nID, double a_nCalculatedStatisticResult, string a_strParameterName)
            {
                // A NaN result, or a result of exactly 327, adds nothing, so one table entry can
                // contribute fewer than four statistic items.
                if (!double.IsNaN(a_nCalculatedStatisticResult) && a_nCalculatedStatisticResult != 327)
                {
                    // ID and TID are both the data ID, so the dialog's FindTreeNodeFromParameter
                    // resolves the item to the node its values came from. RawValue and FValue hold
                    // the same text from double.ToString, which formats with the current culture.
                    var pStatisticParameterValue = new ItemTestParameter()
                    {
                        Group = "0",
                        Index = 0,
                        Name = a_strParameterName,
                        ID = a_nID,
                        TID = a_nID,
                        RawValue = a_nCalculatedStatisticResult.ToString(),
                        FValue = a_nCalculatedStatisticResult.ToString(),
                        Visible = true
                    };
                    // TestBlocks is a class, so the caller sees this add through the shared
                    // instance even without the ref.
                    blocks.Items.Add(pStatisticParameterValue);
                }
            }
            /// <summary>
            /// Hier werden die statistikberechnungen gemachtß
            /// </summary>
            /// <param name="a_StatisticDataParameters"></param>
            /// <param name="blocks"></param>
            private void doStatistics(List<StatisticDataParameter> a_StatisticDataParameters, ref TestBlocks blocks)
            {

                // Each entry is handled on its own: entries without a node are skipped, and every
                // other entry yields average, median, variance and standard deviation over its
                // Size values through CDiagramStatistics.
                foreach (var item in a_StatisticDataParameters)
                {

                    // The node list is scanned linearly twice for each entry, once here and once
                    // inside getStatisticRawValues.
                    if (FindTreeNodeFromParameter(item.ID) == null)
                        continue;
                    double[] l_rawValues = getStatisticRawValues(item);

                    // Each statistic receives the full array and its length, and the four results
                    // are added in the fixed order below, each under its own name.
                    double l_nCalculatedAverageValue = CDiagramStatistics.calulateAverageValue(l_rawValues, item.Size);
                    double l_nCalculatedMedianValue = CDiagramStatistics.calulateMedianValue(l_rawValues, item.Size);
                    double l_nCalculatedVarianceValue = CDiagramStatistics.calculateVariance(l_rawValues, item.Size);
                    double l_nCalculatedStandardDevation = CDiagramStatistics.calculateStandardDeviation(l_rawValues, item.Size);

                    /*
                    * Die Statisticparameter werden irgendwann einmal zur Laufzeit in den tree geladen (Laufzeitparameter)
                    * Für jdeden Diagram geht dann unten der for loop einmal druch, dabei ist FindTreenode iummer gleich da daten id aleich
                    * Die daten ids müssen halt für den richtigen Name einmal bnekannt und im TranslationManager vorhanden sein
                    */
                    addItemStatisticsValue(ref blocks, item.ID, l_nCalculatedAverageValue, "Average" + item.Name);
                    addItemStatisticsValue(ref blocks, item.ID, l_nCalculatedMedianValue, "Median" + item.Name);
                    addItemStatisticsValue(ref blocks, item.ID, l_nCalculatedVarianceValue, "Variance" + item.Name);
                    addItemStatisticsValue(ref blocks, item.ID, l_nCalculatedStandardDevation, "Standard deviation" + item.Name);
                }

            }
            /// <summary>
            /// Es werden alle PSt daten ids nur einmal als Param objekt bereitgelegt. Keien daten von Tree oder so
            /// </summary>
            private void addPSTParameter()
            {
                // All PST entries read 100 values; the names run from 0_0 to 3_6, seven per group
                // across four groups.
                int l_nSize = 100;
                //DRIVER START PST
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202526720, " - PST parameter 0_0", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202526976, " - PST parameter 0_1", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202527232, " - PST parameter 0_2", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202527488, " - PST parameter 0_3", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202527744, " - PST parameter 0_4", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202528000, " - PST parameter 0_5", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202528000, " - PST parameter 0_6", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202530816, " - PST parameter 1_0", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202531072, " - PST parameter 1_1", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202531328, " - PST parameter 1_2", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202531584, " - PST parameter 1_3", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202531840, " - PST parameter 1_4", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202532096, " - PST parameter 1_5", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202532096, " - PST parameter 1_6", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202534912, " - PST parameter 2_0", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202535168, " - PST parameter 2_1", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202531328, " - PST parameter 2_2", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202535680, " - PST parameter 2_3", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202535936, " - PST parameter 2_4", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202536192, " - PST parameter 2_5", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202536192, " - PST parameter 2_6", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202539008, " - PST parameter 3_0", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202539264, " - PST parameter 3_1", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202539520, " - PST parameter 3_2", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202539776, " - PST parameter 3_3", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202540032, " - PST parameter 3_4", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202540288, " - PST parameter 3_5", l_nSize));
                PSTStatisticDataParameters.Add(new StatisticDataParameter(202540288, " - PST parameter 3_6", l_nSize));
            }
            /// <summary>
            /// FST
            /// </summary>
            private void addFSTParameter()
            {
                // All FST entries read 100 values; the names follow the same four groups of seven
                // as the PST table.
                int l_nSize = 100;
                //DRIVER START FST
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202592256, " - FST parameter 0_0", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202592512, " - FST parameter 0_1", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202592768, " - FST parameter 0_2", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202593024, " - FST parameter 0_3", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202593280, " - FST parameter 0_4", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202593536, " - FST parameter 0_5", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202593536, " - FST parameter 0_6", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202596352, " - FST parameter 1_0", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202596608, " - FST parameter 1_1", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202596864, " - FST parameter 1_2", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202597120, " - FST parameter 1_3", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202597376, " - FST parameter 1_4", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202597632, " - FST parameter 1_5", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202597632, " - FST parameter 1_6", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202600448, " - FST parameter 2_0", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202600704, " - FST parameter 2_1", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202596864, " - FST parameter 2_2", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202601216, " - FST parameter 2_3", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202601472, " - FST parameter 2_4", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202601728, " - FST parameter 2_5", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202601728, " - FST parameter 2_6", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202604544, " - FST parameter 3_0", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202604800, " - FST parameter 3_1", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202605056, " - FST parameter 3_2", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202605312, " - FST parameter 3_3", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202605568, " - FST parameter 3_4", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202605824, " - FST parameter 3_5", l_nSize));
                FSTStatisticDataParameters.Add(new StatisticDataParameter(202605824, " - FST parameter 3_6", l_nSize));
            }
            private void addValveSignatureReferenceParameter()
            {
                // Valve signature reference entries read 28 values each.
                int l_nSize = 28;
                ValveSignatureReferenceStatisticParameters.Add(new StatisticDataParameter(202657792, " - valve signature P aerate Ref 0", l_nSize));
                ValveSignatureReferenceStatisticParameters.Add(new StatisticDataParameter(202661888, " - valve signature P deaerate Ref 0", l_nSize));
                ValveSignatureReferenceStatisticParameters.Add(new StatisticDataParameter(202649600, " - valve signature x", l_nSize));
            }
            private void addValveSignatureRepititionParameter()
            {
                // The two repetition entries read different counts: 28 for the valve signature and
                // 12 for the friction value.
                int l_valveSignatureSize = 28;
                int l_frictionValueSize = 12;

                ValveSignatureRepititionStatisticParameters.Add(new StatisticDataParameter(202687370, " - valve signatur x test 0", l_valveSignatureSize));
                ValveSignatureRepititionStatisticParameters.Add(new StatisticDataParameter(202690186, " - friction x test 0", l_frictionValueSize));
            }
            /// <summary>
            /// Fügt ein Histogramm hinzu, Histogramm ist immer gleich, nur dei jeweils die anzahl der x Achse ist variabel 
            /// </summary>
            /// <param name="a_HistogramStatisticParameter"></param>
            /// <param name="a_nNumberOfHistogramData"></param>
            /// <param name="a_nDirectoryID"></param>
            private void addHistogramParameter(ref List<StatisticDataParameter> a_HistogramStatisticParameter, int a_nNumberOfHistogramData, int a_nDirectoryID)
            {
                //Tabelle wird in der 16 Bit Zahl codiert letzte 8 bit sind frei  
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x1000, " - valve position life time", a_nNumberOfHistogramData));
                // Each histogram table gets 30 entries: one lifetime entry at 0x1000, then 7 day,
                // 4 week, 12 month and 6 year entries starting at 0x2000, 0x3000, 0x4000 and
                // 0x5000 and stepping by 0x100. For example, directory 3074 with offset 0x2000
                // gives 201,465,856.
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x2000, " - day 1 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x2100, " - day 2 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x2200, " - day 3 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x2300, " - day 4 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x2400, " - day 5 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x2500, " - day 6 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x2600, " - day 7 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x3000, " - week 1 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x3100, " - week 2 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x3200, " - week 3 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x3300, " - week 4 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4000, " - month 1 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4100, " - month 2 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4200, " - month 3 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4300, " - month 4 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4400, " - month 5 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4500, " - month 6 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4600, " - month 7 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4700, " - month 8 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4800, " - month 9 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4900, " - month 10 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4A00, " - month 11 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x4B00, " - month 12 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x5000, " - year 1 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x5100, " - year 2 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x5200, " - year 3 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x5300, " - year 4 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x5400, " - year 5 data", a_nNumberOfHistogramData));
                a_HistogramStatisticParameter.Add(new StatisticDataParameter((a_nDirectoryID << 16) | 0x5500, " - year 6 data", a_nNumberOfHistogramData));

            }
            /// <summary>
            /// Erstellt die Liste der Testblöcke
            /// </summary>
            /// <param name="a_OnlyValid"></param>
            /// <param name="rm"></param>
            /// <returns></returns>
            public List<TestBlocks> CreateListTestBlocks(bool a_OnlyValid, CWPFLanguageResourceManager rm)
            {

                // With a_OnlyValid false this returns the full list. It can be null, in which case
                // GetFrom finds no match.
                var l_listParams = CreateListParameterFrom(a_OnlyValid);

                // The folder is looked up again by ident; if it is null, the method returns null
                // and listBlocks is left as it was.
                CDragDropFolderManager.DragAndDropFolder l_identSource = (CDragDropFolderManager.DragAndDropFolder)(m_currentModul.GetFromIdent(m_strIdentSource));
                if (l_identSource != null)
                {
                    // One validity item per instance of the test: their count is the most blocks
                    // that can be built, and each item's RawValue says whether its block is valid.
                    var l_validity = GetFrom(l_listParams, l_identSource.Validity);
                    if (l_validity == null)
                    {

                        //ausnahmefall
                        if (l_identSource.Ident.Equals("$VALVEPOSITION") ||
                            l_identSource.Ident.Equals("$SUPPLYPRESSURECOURSE") ||
                            l_identSource.Ident.Equals("$UPPERENDPOSITION") ||
                            l_identSource.Ident.Equals("$LOWERENDPOSITION") ||
                            l_identSource.Ident.Equals("$LOADCYCLE") ||
                            l_identSource.Ident.Equals("$SETPOINTDEVIATION"))
                        {
                            // A single validity entry with RawValue "1" yields exactly one block,
                            // Index 0, which also passes the a_OnlyValid check.
                            l_validity = new[] { new ItemTestParameter() { RawValue = "1" } };
                        }

                        else
                        {
                            // Any other ident without a validity range gets the same one-entry
                            // array.
                            l_validity = new[] { new ItemTestParameter() { RawValue = "1" } };
                        }


                    }
                    // A fresh list on each call, so blocks from an earlier call are not kept.
                    listBlocks = new List<TestBlocks>();
                    for (int idx = 0; idx < l_validity.Length; idx++)
                    {
                        // With a_OnlyValid, the flag must parse as an integer above 0; without it,
                        // every validity entry yields a block. For example, flags "1", "0" and "1"
                        // with a_OnlyValid build blocks with Index 0 and 2.
                        if ((a_OnlyValid ? int.Parse(l_validity[idx].RawValue) : 1) > 0)
                        {
                            // TestName is the same for every block; Index tells the blocks apart
                            // and forms part of NameGroup.
                            TestBlocks blocks = new TestBlocks()
                            {
                                TestName = Translate(m_strIdentSource, rm),
                                Index = idx
                            };

                            //Tabelle wird anhand üdes DragAndDropliste wvon macro editor eindeutit gesortjt und this anhand des acum werden die Items im tree sortiert und angezeigt
                            foreach (var item in l_identSource.List)
                            {
                                ItemTestParameter param;

                                // With several instances, items are matched by group, and the
                                // idx-th parameter of that group belongs to this block; with one
                                // instance, items are matched by their single ID.
                                if (l_validity.Length > 1)
                                {
                                    var l_paritalGroupParams = GetFrom(l_listParams, item.Group);
                                    // A group with too few parameters for this index drops the
                                    // entry from this block only; for example, with three blocks
                                    // and a two-parameter group, that entry is missing from block
                                    // 2.
                                    if (l_paritalGroupParams != null && l_paritalGroupParams.Length > idx)
                                    {
                                        string l_name = l_paritalGroupParams[idx].Name;
                                        // With the empty flag, Translate returns an empty string
                                        // for an unknown key, so no suffix is added; the suffix is
                                        // also skipped when the name already contains the group
                                        // text.
                                        string l_groupName = Translate(item.Group, rm, true);
                                        if (!string.IsNullOrEmpty(l_groupName) && !l_name.Contains(l_groupName))
                                            l_name = l_name + " (" + l_groupName + ")";

                                        param = new ItemTestParameter()
                                        {
                                            Group = item.Group,
                                            Index = idx,
                                            Name = l_name,
                                            ID = l_paritalGroupParams[idx].ID,
                                            TID = l_paritalGroupParams[idx].TID,
                                            RawValue = l_paritalGroupParams[idx].RawValue,
                                            FValue = l_paritalGroupParams[idx].FValue,
                                            Visible = l_paritalGroupParams[idx].Visible
                                        };
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    // ID lookup ignores the group, so the entry's own Group is
                                    // written onto the copy; only the first match is used.
                                    var l_paritalGroupParams = GetFrom(l_listParams, item.ID);
                                    if (l_paritalGroupParams != null)
                                    {
                                        if (l_paritalGroupParams.Length >= 1)
                                        {
                                            // The name is prefixed with the group text, and here
                                            // Translate falls back to the key minus its first
                                            // character; for example, an unknown "$LOAD" shows as
                                            // "LOAD | name".
                                            var l_partialGroupParam = l_paritalGroupParams[0];
                                            param = new ItemTestParameter()
                                            {
                                                Group = item.Group,
                                                Index = 0,
                                                Name = (Translate(item.Group, rm) + " | " + l_partialGroupParam.Name),
                                                ID = l_partialGroupParam.ID,
                                                TID = l_partialGroupParam.TID,
                                                RawValue = l_partialGroupParam.RawValue,
                                                FValue = l_partialGroupParam.FValue,
                                                Visible = l_partialGroupParam.Visible
                                            };
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                // Items follow the order of the folder's List, not the order of
                                // the tree nodes.
                                blocks.Items.Add(param);
                            }

                            // Statistics go only into the first block this instance builds,
                            // because the flag persists across calls.
                            if (!m_bisStatisticdone)
                            {
                                /*
                                * doStatistics wird für jedes Diagramm aufgerufen, zum Start sind die Daten noch nicht in der Tabelle. Es wird also überüprührt ob diemdie Parameter im aktuellen TreenOde sind
                                * Wenn ja wird berechnet.
                                */
                                foreach (var item in AllStatisticDataParameter)
                                {
                                    // A table is computed only when at least one of its IDs is
                                    // found among the nodes.
                                    if (isDiagramRunDone(item))
                                    {
                                        doStatistics(item, ref blocks);
                                    }
                                }
                                m_bisStatisticdone = true;
                            }
                            // Blocks rejected by the validity check are not added, so a block's
                            // position in the list and its Index can differ.
                            listBlocks.Add(blocks);
                        }
                    }
                    return listBlocks;
                }
                // Reached only when the folder lookup returned null.
                return null;
            }



            /// <summary>
            /// Linear search that returns the first parameter node with the ID, or null when none
            /// matches or there are no nodes; an ID present twice resolves to the earlier node.
            /// </summary>
            public IBaseTreeNode FindTreeNodeFromParameter(int a_iID)
            {
                if (m_listNodes != null)
                {
                    foreach (var i in m_listNodes)
                    {
                        if (i.treeItemType == TTreeItemTypes.cParameter && i.treeItemParameter.id == a_iID)
                            return i;
                    }
                }
                return null;
            }

            /// <summary>
            /// One test instance: its translated name, its instance index, and the items picked for
            /// it in the order they were added.
            /// </summary>
            public class TestBlocks
            {
                public TestBlocks()
                {
                    // Items starts empty and is never null, so callers can add to it directly.
                    Items = new List<ItemTestParameter>();
                }
                public string TestName { get; set; }
                public int Index { get; set; }
                public List<ItemTestParameter> Items { get; set; }
                /// <summary>
                /// Group key for the list view; for example, TestName "Valve" and Index 1 give
                /// "Valve [1]".
                /// </summary>
                public string NameGroup { get { return TestName + " [" + Index.ToString() + "]"; } }
                public override string ToString()
                {
                    // Name, index and item count; for example, "Valve [1] - Count: 5".
                    return TestName + " [" + Index.ToString() + "] - Count: " + Items.Count.ToString();
                }
            }

            /// <summary>
            /// Translate from TranslationManager 
            /// </summary>
            /// <param name="strText"></param>
            /// <param name="rm"></param>
            /// <param name="bReturnEmptyStringWhenNotFound"></param>
            /// <returns></returns>
            public static string Translate(string strText, CWPFLanguageResourceManager rm, bool bReturnEmptyStringWhenNotFound = false)
            {
                // Null or empty text comes back unchanged.
                if (string.IsNullOrEmpty(strText))
                    return strText;
                // A key is looked up only when it starts with "$" and rm knows it.
                if (strText.StartsWith("$") && rm.containsString(strText))
                    return rm.getString(strText);
                // Otherwise the first character is dropped; for example, "$VALVEPOSITION" without
                // a translation becomes "VALVEPOSITION". With bReturnEmptyStringWhenNotFound the
                // result is empty instead.
                if (!bReturnEmptyStringWhenNotFound)
                    return strText.Substring(1);
                return "";
            }
        }

        /// <summary>
        /// Row type for the list view: a parameter item plus its check state and the block group
        /// key used for grouping.
        /// </summary>
        public class ItemTestParameterView : ScanParameterFromNodes.ItemTestParameter
        {
            public ItemTestParameterView()
                : base()
            {
            }
            /// <summary>
            /// Copies only the base properties; Selected stays false and NameGroup stays null until
            /// set, as Window_Loaded does through an initializer.
            /// </summary>
            public ItemTestParameterView(ScanParameterFromNodes.ItemTestParameter a_val)
                : base(a_val)
            {
            }
            /// <summary>
            /// Full copy, including the two row properties.
            /// </summary>
            public ItemTestParameterView(ItemTestParameterView a_val)
                : base(a_val)
            {
                Selected = a_val.Selected;
                NameGroup = a_val.NameGroup;
            }

            /// <summary>
            /// Read by BtnClick_OK to decide which rows go into Result.
            /// </summary>
            public bool Selected { get; set; }
            /// <summary>
            /// Set from TestBlocks.NameGroup; the list view groups rows by this property name.
            /// </summary>
            public string NameGroup { get; set; }
        }

        /// <summary>
        /// Built in the constructor and kept for the dialog's lifetime, so its statistics flag
        /// persists across calls.
        /// </summary>
        public ScanParameterFromNodes m_scanner = null;
        /// <summary>
        /// Used to translate the window and passed on to Translate through CreateListTestBlocks.
        /// </summary>
        protected CWPFLanguageResourceManager m_rm;

        /// <summary>
        /// The scanner is created before InitializeComponent, and the window is translated after
        /// it, once the XAML content is loaded; rm must not be null because it is used here.
        /// </summary>
        public SelectParameterFromChart(CDragDropFolderManager.CModule a_currentModul, int a_iDirectoryID, IList<IBaseTreeNode> a_directorySubNodes, CWPFLanguageResourceManager rm)
        {
            m_rm = rm;
            m_scanner = new ScanParameterFromNodes(a_currentModul, a_iDirectoryID, a_directorySubNodes);
            InitializeComponent();

            m_rm.translateControl((FrameworkElement)this);
        }
       
        /// <summary>
        /// Requests blocks without validity filtering, so every instance is listed, and turns each
        /// visible item into an unchecked row tagged with its block's group key.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var l_items = new ObservableCollection<ItemTestParameterView>();
            List<ScanParameterFromNodes.TestBlocks> l_listBlocks = m_scanner.CreateListTestBlocks(false, m_rm);
            // A null result from the scanner leaves the row collection empty.
            if (l_listBlocks != null)
                foreach (var i in l_listBlocks)
                {
                    foreach (var j in i.Items)
                    {
                        if (j.Visible)
                            l_items.Add(new ItemTestParameterView(j)
                            {
                                NameGroup = i.NameGroup,
                                Selected = false
                            });
                    }
                }
            // With no items the list stays unbound, and OK then returns an empty result.
            if (l_items.Count > 0)
            {
                // Rows are grouped through the default collection view of the bound collection,
                // keyed on NameGroup.
                m_ctrlLvTest.ItemsSource = l_items;

                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(m_ctrlLvTest.ItemsSource);
                PropertyGroupDescription GroupDescription = new PropertyGroupDescription("NameGroup");
                view.GroupDescriptions.Add(GroupDescription);
            }
        }

        /// <summary>
        /// Collects checked rows, in list order, into plain parameter items, which drops Selected
        /// and NameGroup; it then sets Result and closes with DialogResult true.
        /// </summary>
        private void BtnClick_OK(object sender, RoutedEventArgs e)
        {
            ObservableCollection<ItemTestParameterView> items = m_ctrlLvTest.ItemsSource as ObservableCollection<ItemTestParameterView>;
            List<ScanParameterFromNodes.ItemTestParameter> result = new List<ScanParameterFromNodes.ItemTestParameter>();
            if (items != null)
            foreach (var i in items)
            {
                if (i.Selected)
                    result.Add(new ScanParameterFromNodes.ItemTestParameter(i));
            }
            Result = result;
            // WPF allows setting DialogResult only on a window opened with ShowDialog and throws
            // InvalidOperationException otherwise.
            DialogResult = true;
            Close();
        }
        /// <summary>
        /// Result is not assigned here, so after Cancel it is still null unless OK ran earlier.
        /// </summary>
        private void BtnClick_Cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Resolves an item back to its tree node by ID through the scanner; statistic items
        /// resolve to the node their values were read from, since their ID is that node's data ID.
        /// </summary>
        public IBaseTreeNode FindTreeNodeFromParameter(ScanParameterFromNodes.ItemTestParameter item)
        {
            return m_scanner.FindTreeNodeFromParameter(item.ID);
        }

        /// <summary>
        /// Assigned only in BtnClick_OK, so it is null until the user confirms.
        /// </summary>
        public List<ScanParameterFromNodes.ItemTestParameter> Result { get; private set; }

        /// <summary>
        /// Ordinal, case-insensitive membership test; for example, "abc" matches "ABC", and an
        /// empty list gives false.
        /// </summary>
        public static bool IsOneOfThis(string a_strCompare, List<string> a_list)
        {
            foreach (var i in a_list)
            {
                if (string.Compare(a_strCompare, i, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }
    }
}
