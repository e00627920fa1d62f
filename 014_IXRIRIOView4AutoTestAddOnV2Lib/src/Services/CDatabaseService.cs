/*
 * Holds the database given at construction and looks up tree nodes in its current tree table by
 * id, yielding null when the id is absent.
 */
using IXRIRIO.CoreObjects;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Services
{
    public class CDatabaseService
    {
        public IBaseDatabase Database { get; private set; }
        public CDatabaseService(IBaseDatabase a_Database)
        {
            Database = a_Database;
        }


        public IBaseTreeNode GetTreeNodeByTreeId(int a_TreeId)
        {
            return Database.currentTreeTable.nodeDictionary.GetValueOrDefault(a_TreeId);
        }
    }
}
