/*
 * Resolves variable names for wizard conditions and texts. A name that starts with "&" is passed
 * to the base link resolver, and any other name is taken as a choice-table name and yields that
 * table's currentValue.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreObjects;
using IXRIRIO.TermResolver;
using IXRIRIO.TWizard.DataModel;
using System.IO;

namespace IXRIRIO.TWizard
{
    public class CTWizardLinkResolver : CLinkResolver
    {
        public CTWizardLinkResolver(IBaseDatabase a_database, CLinksTable a_linksTable) : base(a_database, a_linksTable)
        {
            // Starts empty, so tables must be added under their names before any lookup of a name
            // without "&", or the lookup throws.
            choiseTableDict = new Dictionary<string, CChoiceTable>();
        }

        public override object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            if (!a_strVarName.StartsWith("&", StringComparison.Ordinal))
            {
                return getChoiceTable(a_strVarName).currentValue;
            }
            else
            {
                return base.getCurrentValueAsObject(a_strVarName, a_lastPropertyValue);
            }
        }


        internal Dictionary<string, CChoiceTable> choiseTableDict { get; private set; }
        private CChoiceTable getChoiceTable(string a_strTableName)
        {
            if (!choiseTableDict.ContainsKey(a_strTableName))
            {
                // An unknown table is reported as a FileFormatException, for example an
                // unregistered "Gender" gives "Unable to find the Choice-Table:Gender".
                throw new FileFormatException("Unable to find the Choice-Table:" + a_strTableName);
            }
            return choiseTableDict[a_strTableName];
        }
    }
}
