/*
 * Panel layout table for info windows. It limits the entry types allowed in a panel to a fixed
 * list of base text, image, container and shape types plus LinkButton and LinkContainer. It also
 * makes its rows CInfoWindowLayoutEntry instances.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowPanelTable : CPanelTable
    {
        public CInfoWindowPanelTable(string a_strTableName, CBaseLayoutEngineDataModel a_dataModel)
            : base(a_strTableName, a_dataModel)
        {
        }

        public CInfoWindowPanelTable(CTurboDataTable a_table, CBaseLayoutEngineDataModel a_dataModel)
            : base(a_table, a_dataModel)
        {
        }

        /// <summary>
        /// getPossibleLayoutEntryTypes returns this same static array on every call, so every
        /// caller shares it.
        /// </summary>
        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES = new CLayoutEntryType[]{
            CLayoutEntryType.Text,  CLayoutEntryType.MarkdownText, CLayoutEntryType.Image,
            CLayoutEntryType.Border, CLayoutEntryType.ScrollViewer, CLayoutEntryType.StackPanel, CLayoutEntryType.DockPanel, CLayoutEntryType.WrapPanel, CLayoutEntryType.OverlapPanel, CLayoutEntryType.TablePanel,
            CLayoutEntryType.Rectangle, CLayoutEntryType.Ellipse, CLayoutEntryType.Needle, CLayoutEntryType.Line, CLayoutEntryType.Viewbox,
            CInfoWindowLayoutEntryType.LinkButton, CInfoWindowLayoutEntryType.LinkContainer,
        };

        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        /// <summary>
        /// Tells the base table to create CInfoWindowLayoutEntry rows, which resolve the info
        /// window entry and property types.
        /// </summary>
        protected override Type entryType
        {
            get
            {
                return typeof(CInfoWindowLayoutEntry);
            }
        }
    }
}
