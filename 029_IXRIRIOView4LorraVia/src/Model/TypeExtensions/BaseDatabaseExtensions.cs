using IXRIRIO.CoreObjects;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.TypeExtensions
{
    /// <summary>
    /// Provides RENVIREX export data record extensions for <see cref="IBaseDatabase"/>.
    /// </summary>
    internal static class BaseDatabaseExtensions
    {
        /// <summary>
        /// Gets a <see cref="IBaseTreeNode"/> that can be written and is visible. If no such <see cref="IBaseTreeNode"/> 
        /// exists, a visible <see cref="IBaseTreeNode"/> is returned instead. If no visible <see cref="IBaseTreeNode"/> 
        /// exists, null is returned instead.
        /// </summary>
        /// <param name="a_database">The corresponding database</param>
        /// <param name="a_trovisViewParameter">The <see cref="IBaseParameter"/> for which a suitable tree node shall be searched.</param>
        /// <returns>
        /// A <see cref="IBaseTreeNode"/> that can be written and is visible, a visible <see cref="IBaseTreeNode"/> or null
        /// if none of them exists.
        /// </returns>
        public static IBaseTreeNode getSapExportSuitableTreeNode(this IBaseDatabase a_database, IBaseParameter a_trovisViewParameter)
        {
            // Search inside the current tree table first
            IBaseTreeNode suitableTreeNode = a_database.currentTreeTable.getParameterTreeNodes(a_trovisViewParameter)
                .Where((a_treeNode) => a_treeNode.isItemWriteable && a_treeNode.isItemVisible).FirstOrDefault();

            // If none exists, use one that is not writeable
            if (suitableTreeNode == null)
                suitableTreeNode = a_database.currentTreeTable.getParameterTreeNodes(a_trovisViewParameter)
                    .Where((a_treeNode) => a_treeNode.isItemVisible).FirstOrDefault();


            // Writeable and visible nodes are preferred over merely visible ones; invisible nodes
            // are never returned, so callers must handle null.
            return suitableTreeNode;
        }

        /// <summary>
        /// Gets a <see cref="IBaseTreeNode"/> that can be written and is visible. If no such <see cref="IBaseTreeNode"/> 
        /// exists, a visible <see cref="IBaseTreeNode"/> is returned instead. If no visible <see cref="IBaseTreeNode"/> 
        /// exists, null is returned instead.
        /// </summary>
        /// <param name="a_database">The corresponding database</param>
        /// <param name="a_trovisViewParameterId">The id of the <see cref="IBaseParameter"/> for which a suitable tree node shall be searched.</param>
        /// <returns>
        /// A <see cref="IBaseTreeNode"/> that can be written and is visible, a visible <see cref="IBaseTreeNode"/> or null
        /// if none of them exists.
        /// </returns>
        public static IBaseTreeNode getSapExportSuitableTreeNode(this IBaseDatabase a_database, int a_trovisViewParameterId)
        {
            // The id is used as an index into the parameter table, so an unknown id fails there
            // instead of yielding null.
            IBaseParameter trovisViewParameter = a_database.currentParameterTable.parameters[a_trovisViewParameterId];
            return getSapExportSuitableTreeNode(a_database, trovisViewParameter);
        }
    }
}
