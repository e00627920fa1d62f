/*
 * Adds two layout entry types, LinkButton and LinkContainer. Each override looks up the instance
 * in a static dictionary keyed by entry type and falls back to the base implementation when it is
 * not there, so the dictionaries hold only these two types. Both support properties and share one
 * property list: common layout properties plus the link property. Both map to a dummy value type
 * and are condition-independent.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;
using System;
using System.Collections.Generic;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowLayoutEntryType : CLayoutEntryType
    {
        /// <summary>
        /// The constructor is private, so these two fields are the only instances of this class.
        /// Entries are compared against them by reference.
        /// </summary>
        public static readonly CInfoWindowLayoutEntryType LinkButton = new CInfoWindowLayoutEntryType();
        public static readonly CInfoWindowLayoutEntryType LinkContainer = new CInfoWindowLayoutEntryType();


        // Constructor
        private CInfoWindowLayoutEntryType()
        {
        }

        // overrides
        protected override bool supportsPropertiesInternal()
        {
            // Only LinkButton and LinkContainer are keys here. Any other instance uses the base
            // answer.
            if (SUPPORTS_PROPERTIES.ContainsKey(this))
                return SUPPORTS_PROPERTIES[this];
            return base.supportsPropertiesInternal();
        }


        protected override IList<CPropertyType> getSupportedPropertiesInternal()
        {
            if (SUPPORTED_PROPERTIES.ContainsKey(this))
                return SUPPORTED_PROPERTIES[this];
            return base.getSupportedPropertiesInternal();
        }

        protected override Type getValueTypeInternal()
        {
            if (ENTRY_VALUE_TYPE_DICT.ContainsKey(this))
                return ENTRY_VALUE_TYPE_DICT[this];
            return base.getValueTypeInternal();
        }

        protected override ConditionType getConditionTypeInternal()
        {
            if (CONDITION_TYPE_DICT.ContainsKey(this))
                return CONDITION_TYPE_DICT[this];
            return base.getConditionTypeInternal();
        }

        /// <summary>
        /// Static field initialisers run in textual order, so LinkButton and LinkContainer already
        /// exist when they are used as keys here. Moving these dictionaries above those fields
        /// would insert null keys and throw during type initialisation.
        /// </summary>
        private static readonly Dictionary<CLayoutEntryType, bool> SUPPORTS_PROPERTIES = new Dictionary<CLayoutEntryType, bool>
        {
            { LinkButton, true },
            { LinkContainer, true }
            ,
        };

        /// <summary>
        /// The two arrays have identical contents but are separate. Giving a new property to both
        /// types means editing both arrays.
        /// </summary>
        private static readonly Dictionary<CLayoutEntryType, CPropertyType[]> SUPPORTED_PROPERTIES = new Dictionary<CLayoutEntryType, CPropertyType[]>
        {
            { LinkButton, new CPropertyType[] 
            { CPropertyType.Width, CPropertyType.Height, CPropertyType.MinWidth, CPropertyType.MinHeight, CPropertyType.MaxWidth, CPropertyType.MaxHeight, 
            CPropertyType.LeftMargin, CPropertyType.TopMargin, CPropertyType.RightMargin, CPropertyType.BottomMargin,
             CPropertyType.HorizontalAlignment, CPropertyType.VerticalAlignment, CPropertyType.IsEnabled,  CPropertyType.Opacity, CPropertyType.ToolTip, CPropertyType.Background, 
            CPropertyType.DockPanel_Dock, CPropertyType.TablePanel_row, CPropertyType.TablePanel_column, CPropertyType.highlight,
            CInfoWindowPropertyType.link
            } },
            { LinkContainer, new CPropertyType[] 
            { CPropertyType.Width, CPropertyType.Height, CPropertyType.MinWidth, CPropertyType.MinHeight, CPropertyType.MaxWidth, CPropertyType.MaxHeight, 
            CPropertyType.LeftMargin, CPropertyType.TopMargin, CPropertyType.RightMargin, CPropertyType.BottomMargin,
             CPropertyType.HorizontalAlignment, CPropertyType.VerticalAlignment, CPropertyType.IsEnabled,  CPropertyType.Opacity, CPropertyType.ToolTip, CPropertyType.Background, 
            CPropertyType.DockPanel_Dock, CPropertyType.TablePanel_row, CPropertyType.TablePanel_column, CPropertyType.highlight,
            CInfoWindowPropertyType.link
            } }
        };

        /// <summary>
        /// Both entry types map to CLayoutTableEntryDummyValue as their value type.
        /// </summary>
        private static readonly Dictionary<CLayoutEntryType, Type> ENTRY_VALUE_TYPE_DICT = new Dictionary<CLayoutEntryType, Type>
        {
            { LinkButton, typeof(CLayoutTableEntryDummyValue) },
            { LinkContainer, typeof(CLayoutTableEntryDummyValue) },
        };



        /// <summary>
        /// Both entry types are marked ConditionType.Independent.
        /// </summary>
        private static readonly Dictionary<CLayoutEntryType, ConditionType> CONDITION_TYPE_DICT = new Dictionary<CLayoutEntryType, ConditionType>
        {
            { LinkButton, ConditionType.Independent },
            { LinkContainer, ConditionType.Independent },
        };
    }
}
