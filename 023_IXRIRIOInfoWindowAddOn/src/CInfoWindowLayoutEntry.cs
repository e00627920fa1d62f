/*
 * Layout entry for info window panels. It tells the base entry to look up entry types in
 * CInfoWindowLayoutEntryType and property types in CInfoWindowPropertyType, so the info window's
 * own types are part of those lookups.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;
using System;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowLayoutEntry : CLayoutTableEntry
    {
        public CInfoWindowLayoutEntry(CInfoWindowLayoutEntryType a_layoutEntryType, CLayoutTable a_layoutTable)
            : base(a_layoutEntryType, a_layoutTable)
        {

        }

        public CInfoWindowLayoutEntry(int a_nID, string a_strType, string a_strValue, CLayoutTable a_layoutTable)
            : base(a_nID, a_strType, a_strValue, a_layoutTable)
        {

        }

        protected override Type typeOfLayoutEntryType
        {
            get
            {
                return typeof(CInfoWindowLayoutEntryType);
            }
        }

        protected override Type typeOfPropertyType
        {
            get
            {
                return typeof(CInfoWindowPropertyType);
            }
        }
    }
}
