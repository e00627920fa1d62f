/*
 * Extends the base layout engine's data model with three extra entry kinds and with the two tables
 * that may hold them. CMultiGraphLayoutEntryType answers the base class's per-kind questions from
 * static lookup tables keyed by its own instances: whether properties are supported, which ones,
 * what value class an entry carries, and which condition type applies. For any other instance it
 * falls back to the base class. CMultiGraphLayoutEntry reports these type classes to the base
 * entry. CMultiGraphMainTable and CMultiGraphPanelTable both allow the standard kinds plus the
 * three new ones, and both create CMultiGraphLayoutEntry rows.
 * CMultiGraphicDiagramDataModel.loadTable constructs both tables while a dataset is loaded.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// The new kinds are told apart by instance: the three static fields below are the only objects
    /// created here, and each lookup table uses them as its keys.
    /// </summary>
    public class CMultiGraphLayoutEntryType : BaseLayoutEngine.DataModel.CLayoutEntryType
    {
        /// <summary>
        /// These fields must stay above the dictionaries. C# runs static initializers in textual
        /// order, and a dictionary initialized first would see null keys, so its Add would throw
        /// and break type initialization.
        /// </summary>
        public static readonly CMultiGraphLayoutEntryType ParameterLink = new CMultiGraphLayoutEntryType();
        public static readonly CMultiGraphLayoutEntryType LinkButton = new CMultiGraphLayoutEntryType();
        public static readonly CMultiGraphLayoutEntryType LinkContainer = new CMultiGraphLayoutEntryType();

        /// <summary>
        /// Protected, so only this class and its subclasses can create further kinds.
        /// </summary>
        protected CMultiGraphLayoutEntryType() : base()
        {
        }

        /// <summary>
        /// All three kinds map to true. Any kind missing from this table falls through to the base
        /// answer in supportsPropertiesInternal.
        /// </summary>
        private static readonly Dictionary<BaseLayoutEngine.DataModel.CLayoutEntryType, bool> SUPPORTS_PROPERTIES = new Dictionary<BaseLayoutEngine.DataModel.CLayoutEntryType, bool>
        {
            {ParameterLink, true},
            {LinkButton, true},
            {LinkContainer, true}
        };

        /// <summary>
        /// ParameterLink also gets the text properties (FontSize through TextWrapping) and
        /// Foreground, which LinkButton and LinkContainer lack. All three lists end with
        /// CMultiGraphPropertyType.link. The arrays are handed out directly by
        /// getSupportedPropertiesInternal, so every caller shares the same instance.
        /// </summary>
        private static readonly Dictionary<BaseLayoutEngine.DataModel.CLayoutEntryType, BaseLayoutEngine.DataModel.CPropertyType[]> SUPPORTED_PROPERTIES = new Dictionary<BaseLayoutEngine.DataModel.CLayoutEntryType, BaseLayoutEngine.DataModel.CPropertyType[]>
        {
            {
                ParameterLink,
                new BaseLayoutEngine.DataModel.CPropertyType[]
                {
                    BaseLayoutEngine.DataModel.CPropertyType.Width,
                    BaseLayoutEngine.DataModel.CPropertyType.Height,
                    BaseLayoutEngine.DataModel.CPropertyType.MinWidth,
                    BaseLayoutEngine.DataModel.CPropertyType.MinHeight,
                    BaseLayoutEngine.DataModel.CPropertyType.MaxWidth,
                    BaseLayoutEngine.DataModel.CPropertyType.MaxHeight,
                    BaseLayoutEngine.DataModel.CPropertyType.LeftMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.TopMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.RightMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.BottomMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.HorizontalAlignment,
                    BaseLayoutEngine.DataModel.CPropertyType.VerticalAlignment,
                    BaseLayoutEngine.DataModel.CPropertyType.IsEnabled,
                    BaseLayoutEngine.DataModel.CPropertyType.Opacity,
                    BaseLayoutEngine.DataModel.CPropertyType.ToolTip,
                    BaseLayoutEngine.DataModel.CPropertyType.FontSize,
                    BaseLayoutEngine.DataModel.CPropertyType.FontStyle,
                    BaseLayoutEngine.DataModel.CPropertyType.FontWeight,
                    BaseLayoutEngine.DataModel.CPropertyType.Foreground,
                    BaseLayoutEngine.DataModel.CPropertyType.Background,
                    BaseLayoutEngine.DataModel.CPropertyType.TextAlignment,
                    BaseLayoutEngine.DataModel.CPropertyType.TextDecorations,
                    BaseLayoutEngine.DataModel.CPropertyType.TextTrimming,
                    BaseLayoutEngine.DataModel.CPropertyType.TextWrapping,
                    BaseLayoutEngine.DataModel.CPropertyType.DockPanel_Dock,
                    BaseLayoutEngine.DataModel.CPropertyType.TablePanel_row,
                    BaseLayoutEngine.DataModel.CPropertyType.TablePanel_column,
                    BaseLayoutEngine.DataModel.CPropertyType.highlight,
                    CMultiGraphPropertyType.link
                }
            },
            {
                LinkButton,
                new BaseLayoutEngine.DataModel.CPropertyType[]
                {
                    BaseLayoutEngine.DataModel.CPropertyType.Width,
                    BaseLayoutEngine.DataModel.CPropertyType.Height,
                    BaseLayoutEngine.DataModel.CPropertyType.MinWidth,
                    BaseLayoutEngine.DataModel.CPropertyType.MinHeight,
                    BaseLayoutEngine.DataModel.CPropertyType.MaxWidth,
                    BaseLayoutEngine.DataModel.CPropertyType.MaxHeight,
                    BaseLayoutEngine.DataModel.CPropertyType.LeftMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.TopMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.RightMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.BottomMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.HorizontalAlignment,
                    BaseLayoutEngine.DataModel.CPropertyType.VerticalAlignment,
                    BaseLayoutEngine.DataModel.CPropertyType.IsEnabled,
                    BaseLayoutEngine.DataModel.CPropertyType.Opacity,
                    BaseLayoutEngine.DataModel.CPropertyType.ToolTip,
                    BaseLayoutEngine.DataModel.CPropertyType.Background,
                    BaseLayoutEngine.DataModel.CPropertyType.DockPanel_Dock,
                    BaseLayoutEngine.DataModel.CPropertyType.TablePanel_row,
                    BaseLayoutEngine.DataModel.CPropertyType.TablePanel_column,
                    BaseLayoutEngine.DataModel.CPropertyType.highlight,
                    CMultiGraphPropertyType.link
                }
            },
            {
                LinkContainer,
                new BaseLayoutEngine.DataModel.CPropertyType[]
                {
                    BaseLayoutEngine.DataModel.CPropertyType.Width,
                    BaseLayoutEngine.DataModel.CPropertyType.Height,
                    BaseLayoutEngine.DataModel.CPropertyType.MinWidth,
                    BaseLayoutEngine.DataModel.CPropertyType.MinHeight,
                    BaseLayoutEngine.DataModel.CPropertyType.MaxWidth,
                    BaseLayoutEngine.DataModel.CPropertyType.MaxHeight,
                    BaseLayoutEngine.DataModel.CPropertyType.LeftMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.TopMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.RightMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.BottomMargin,
                    BaseLayoutEngine.DataModel.CPropertyType.HorizontalAlignment,
                    BaseLayoutEngine.DataModel.CPropertyType.VerticalAlignment,
                    BaseLayoutEngine.DataModel.CPropertyType.IsEnabled,
                    BaseLayoutEngine.DataModel.CPropertyType.Opacity,
                    BaseLayoutEngine.DataModel.CPropertyType.ToolTip,
                    BaseLayoutEngine.DataModel.CPropertyType.Background,
                    BaseLayoutEngine.DataModel.CPropertyType.DockPanel_Dock,
                    BaseLayoutEngine.DataModel.CPropertyType.TablePanel_row,
                    BaseLayoutEngine.DataModel.CPropertyType.TablePanel_column,
                    BaseLayoutEngine.DataModel.CPropertyType.highlight,
                    CMultiGraphPropertyType.link
                }
            }
        };

        /// <summary>
        /// Decides which value class an entry of each kind holds. ParameterLink carries a
        /// CLayoutTableEntryLStringValue, while the button and the container carry
        /// CLayoutTableEntryDummyValue.
        /// </summary>
        private static readonly Dictionary<BaseLayoutEngine.DataModel.CLayoutEntryType, Type> ENTRY_VALUE_TYPE_DICT = new Dictionary<BaseLayoutEngine.DataModel.CLayoutEntryType, Type>
        {
            { ParameterLink, typeof(BaseLayoutEngine.DataModel.CLayoutTableEntryLStringValue) },
            { LinkButton,    typeof(BaseLayoutEngine.DataModel.CLayoutTableEntryDummyValue)   },
            { LinkContainer, typeof(BaseLayoutEngine.DataModel.CLayoutTableEntryDummyValue)   }
        };

        /// <summary>
        /// All three kinds use ConditionType.UNDEFINED.
        /// </summary>
        private static readonly Dictionary<BaseLayoutEngine.DataModel.CLayoutEntryType, BaseLayoutEngine.DataModel.ConditionType> CONDITION_TYPE_DICT = new Dictionary<BaseLayoutEngine.DataModel.CLayoutEntryType, BaseLayoutEngine.DataModel.ConditionType>
        {
            { ParameterLink, BaseLayoutEngine.DataModel.ConditionType.UNDEFINED },
            { LinkButton,    BaseLayoutEngine.DataModel.ConditionType.UNDEFINED },
            { LinkContainer, BaseLayoutEngine.DataModel.ConditionType.UNDEFINED }
        };



        /// <summary>
        /// Each of these four overrides tests ContainsKey before indexing, so a missing key never
        /// throws. Because every static instance is a key in every table, the base fallback is
        /// reached only by instances of a subclass.
        /// </summary>
        protected override bool supportsPropertiesInternal()
        {
            if(SUPPORTS_PROPERTIES.ContainsKey(this))
            {
                return SUPPORTS_PROPERTIES[this];
            }
            return base.supportsPropertiesInternal();
        }

        /// <summary>
        /// Returns the shared static array for one of the three kinds. Otherwise it returns the
        /// base list.
        /// </summary>
        protected override IList<BaseLayoutEngine.DataModel.CPropertyType> getSupportedPropertiesInternal()
        {
            if(SUPPORTED_PROPERTIES.ContainsKey(this))
            {
                return SUPPORTED_PROPERTIES[this];
            }
            return base.getSupportedPropertiesInternal();
        }

        /// <summary>
        /// Gives the base entry the value class to use for this kind, for example
        /// CLayoutTableEntryLStringValue for ParameterLink.
        /// </summary>
        protected override Type getValueTypeInternal()
        {
            if(ENTRY_VALUE_TYPE_DICT.ContainsKey(this))
            {
                return ENTRY_VALUE_TYPE_DICT[this];
            }
            return base.getValueTypeInternal();
        }

        /// <summary>
        /// Returns UNDEFINED for each of the three kinds. Any other instance gets the base answer.
        /// </summary>
        protected override BaseLayoutEngine.DataModel.ConditionType getConditionTypeInternal()
        {
            if(CONDITION_TYPE_DICT.ContainsKey(this))
            {
                return CONDITION_TYPE_DICT[this];
            }
            return base.getConditionTypeInternal();
        }
    }



    /// <summary>
    /// A layout table row whose type and property classes are overridden to the multi-graph ones,
    /// so that the kinds and the link property above can be used in its rows.
    /// </summary>
    public class CMultiGraphLayoutEntry : BaseLayoutEngine.DataModel.CLayoutTableEntry
    {
        /// <summary>
        /// Builds an entry from an already known kind for the given table.
        /// </summary>
        public CMultiGraphLayoutEntry(CMultiGraphLayoutEntryType a_layoutEntryType, BaseLayoutEngine.DataModel.CLayoutTable a_layoutTable) : base(a_layoutEntryType, a_layoutTable)
        {
        }

        /// <summary>
        /// Builds an entry from a raw ID, type string and value string. How the type string is
        /// resolved is left to the base class.
        /// </summary>
        public CMultiGraphLayoutEntry(int a_nID, string a_strType, string a_strValue, BaseLayoutEngine.DataModel.CLayoutTable a_layoutTable) : base(a_nID, a_strType, a_strValue, a_layoutTable)
        {
        }



        /// <summary>
        /// Reports CMultiGraphLayoutEntryType as the class of this entry's kind.
        /// </summary>
        protected override Type typeOfLayoutEntryType
        {
            get
            {
                return typeof(CMultiGraphLayoutEntryType);
            }
        }

        /// <summary>
        /// Reports CMultiGraphPropertyType as the property class, the class that also declares the
        /// link property listed above.
        /// </summary>
        protected override Type typeOfPropertyType
        {
            get
            {
                return typeof(CMultiGraphPropertyType);
            }
        }
    }



    /// <summary>
    /// The main layout table. Its base constructor is given the column names "Type" and "Value",
    /// the same columns isMainTable requires before a table is built as this class.
    /// </summary>
    public class CMultiGraphMainTable : BaseLayoutEngine.DataModel.CLayoutTable
    {
        /// <summary>
        /// Fifteen standard kinds plus the three multi-graph kinds. CMultiGraphPanelTable keeps an
        /// identical separate list, so a change made here must also be made there if both tables
        /// are to accept the same kinds.
        /// </summary>
        private static readonly BaseLayoutEngine.DataModel.CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES =
            new BaseLayoutEngine.DataModel.CLayoutEntryType[]
            {
                BaseLayoutEngine.DataModel.CLayoutEntryType.Text,
                BaseLayoutEngine.DataModel.CLayoutEntryType.MarkdownText,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Image,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Border,
                BaseLayoutEngine.DataModel.CLayoutEntryType.ScrollViewer,
                BaseLayoutEngine.DataModel.CLayoutEntryType.StackPanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.DockPanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.WrapPanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.OverlapPanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.TablePanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Rectangle,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Ellipse,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Needle,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Line,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Viewbox,
                CMultiGraphLayoutEntryType.ParameterLink,
                CMultiGraphLayoutEntryType.LinkButton,
                CMultiGraphLayoutEntryType.LinkContainer
            };


        /// <summary>
        /// Passes the owning data model to the base table. That model is the one whose loadTable
        /// creates this table.
        /// </summary>
        public CMultiGraphMainTable(CTurboDataTable a_table, CMultiGraphicDiagramDataModel a_dataModel) : base(a_table, "Type", "Value", a_dataModel)
        {
        }



        /// <summary>
        /// Returns the shared static array itself rather than a copy.
        /// </summary>
        public override IList<BaseLayoutEngine.DataModel.CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        /// <summary>
        /// Tells the base table to create CMultiGraphLayoutEntry objects for its rows.
        /// </summary>
        protected override Type entryType
        {
            get
            {
                return typeof(CMultiGraphLayoutEntry);
            }
        }
    }



    /// <summary>
    /// The panel table variant. loadTable builds it from any table that has ID, ElementType and
    /// ElementValue columns.
    /// </summary>
    public class CMultiGraphPanelTable : BaseLayoutEngine.DataModel.CPanelTable
    {
        /// <summary>
        /// Takes a table name, not an existing data table. loadTable only uses the other
        /// constructor.
        /// </summary>
        public CMultiGraphPanelTable(string a_strTableName, BaseLayoutEngine.DataModel.CBaseLayoutEngineDataModel a_dataModel) : base(a_strTableName, a_dataModel)
        {
        }

        /// <summary>
        /// Wraps an existing data table. This is the constructor loadTable calls.
        /// </summary>
        public CMultiGraphPanelTable(CTurboDataTable a_table, BaseLayoutEngine.DataModel.CBaseLayoutEngineDataModel a_dataModel) : base(a_table, a_dataModel)
        {
        }



        /// <summary>
        /// Same eighteen kinds as the main table's list.
        /// </summary>
        private static readonly BaseLayoutEngine.DataModel.CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES =
            new BaseLayoutEngine.DataModel.CLayoutEntryType[]
            {
                BaseLayoutEngine.DataModel.CLayoutEntryType.Text,
                BaseLayoutEngine.DataModel.CLayoutEntryType.MarkdownText,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Image,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Border,
                BaseLayoutEngine.DataModel.CLayoutEntryType.ScrollViewer,
                BaseLayoutEngine.DataModel.CLayoutEntryType.StackPanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.DockPanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.WrapPanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.OverlapPanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.TablePanel,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Rectangle,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Ellipse,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Needle,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Line,
                BaseLayoutEngine.DataModel.CLayoutEntryType.Viewbox,
                CMultiGraphLayoutEntryType.ParameterLink,
                CMultiGraphLayoutEntryType.LinkButton,
                CMultiGraphLayoutEntryType.LinkContainer
            };



        /// <summary>
        /// Returns the shared static array, as the main table does.
        /// </summary>
        public override IList<BaseLayoutEngine.DataModel.CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        /// <summary>
        /// Rows of panel tables are CMultiGraphLayoutEntry objects too.
        /// </summary>
        protected override Type entryType
        {
            get
            {
                return typeof(CMultiGraphLayoutEntry);
            }
        }
    }
}
