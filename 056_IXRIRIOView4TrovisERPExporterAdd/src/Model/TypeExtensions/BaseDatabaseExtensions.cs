using System;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.TypeExtensions;
internal static class BaseDatabaseExtensions
{
	/// <summary>
	/// Tries to find the best suitable tree node using the corresponding treeId
	/// on the given <paramref name="a_database"/> 
	/// for the given TROVIS-VIEW parameter <paramref name="a_trovisViewParameter"/>.
	/// </summary>
	public static IBaseTreeNode getSapExportSuitableTreeNode(this IBaseDatabase a_database, IBaseParameter a_trovisViewParameter)
	{
		// Prefers the first node that is both writeable and visible; if none exists, it falls back
		// to the first visible node. Returns null when no visible node exists.
		IBaseTreeNode suitableTreeNode = a_database.currentTreeTable.getParameterTreeNodes(a_trovisViewParameter)
			                                         .Where(a_treeNode => a_treeNode.isItemWriteable && a_treeNode.isItemVisible)
			                                         .FirstOrDefault();
		if (suitableTreeNode == null)
		{
			suitableTreeNode = a_database.currentTreeTable.getParameterTreeNodes(a_trovisViewParameter)
												 .Where(a_treeNode => a_treeNode.isItemVisible)
												 .FirstOrDefault();
		}

		return suitableTreeNode;
	}

	/// <summary>
	/// Tries to find the best suitable tree node using the corresponding treeId
	/// on the given <paramref name="a_database"/> 
	/// for the TROVIS-VIEW parameter with the given id <paramref name="a_trovisViewParameterId"/>.
	/// </summary>
	public static IBaseTreeNode getSapExportSuitableTreeNode(this IBaseDatabase a_database, Int32 a_trovisViewParameterId)
	{
		// The id is used directly as the key into the parameter table.
		IBaseParameter baseParameter = a_database.currentParameterTable.parameters[a_trovisViewParameterId];

		return getSapExportSuitableTreeNode(a_database, baseParameter);
	}
}
