/*
 * Each instance gets its own CSuperPaginator over one FlowDocument and paginator definition that
 * all instances share.
 */
using System.Windows.Documents;

namespace IXRIRIO.TV4DatabasePrinter
{
    public class PrTest
    {
        static FlowDocument fldoc = new FlowDocument();
        static IXRIRIO.CommonWPFControls.CSuperPaginatorDefinition pdef = new CommonWPFControls.CSuperPaginatorDefinition();
        /// <summary>
        /// Static initializers run before any instance exists, so both arguments are already set
        /// here.
        /// </summary>
        public IXRIRIO.CommonWPFControls.CSuperPaginator pag = new IXRIRIO.CommonWPFControls.CSuperPaginator( fldoc, pdef );
    }
}
