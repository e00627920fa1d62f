using System;
using System.Collections.Generic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// Represents a table of an info window
    /// </summary>
    public class CInfoWindowWindowTable : CLayoutTable
    {
        /// <summary>
        /// Initializes the object
        /// </summary>
        /// <param name="a_table">The CTurboDataTable to encapsulate</param>
        /// <param name="a_dataModel">The data model of the object</param>
        public CInfoWindowWindowTable(CTurboDataTable a_table, CInfoWindowDataModel a_dataModel) : base(a_table, "Type", "Value", a_dataModel)
        {
        }

        /// <summary>
        /// A customizable layout entry type must implement a function with this signature.
        /// It should return an IEnumerable containing the allowed layout entry types
        /// associated with this element type.
        /// </summary>
        /// <returns>IEnumerable containing the allowed AML layout entry types</returns>
        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            // Returns the shared array itself, not a copy, so callers that write through the list
            // would change the allowed types for every table.
            return ALLOWED_PAGE_ENTRY_TYPES;
        }


        /// <summary>
        /// A customizable element type must define the CLayoutEntry that is associated
        /// with the element type.
        /// </summary>
        protected override Type entryType => typeof(CInfoWindowLayoutEntry);

        /// <summary>
        /// Static field initialized before first use by any table, so all tables share this array;
        /// changes to it affect every instance.
        /// </summary>
        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES = new CLayoutEntryType[]{
        // Standard Controls:
        CLayoutEntryType.Text,
        CLayoutEntryType.MarkdownText,
        CLayoutEntryType.Image,

        // Containers:
        CLayoutEntryType.Border,
        CLayoutEntryType.ScrollViewer,
        CLayoutEntryType.StackPanel,
        CLayoutEntryType.DockPanel,
        CLayoutEntryType.WrapPanel,
        CLayoutEntryType.OverlapPanel,
        CLayoutEntryType.TablePanel,

      // SVG Items
        CLayoutEntryType.Rectangle,
        CLayoutEntryType.Ellipse,

      // Other
        CLayoutEntryType.Needle,
        CLayoutEntryType.Line,
        CLayoutEntryType.Viewbox,
        CInfoWindowLayoutEntryType.LinkButton,
        CInfoWindowLayoutEntryType.LinkContainer
      };
    }


}
