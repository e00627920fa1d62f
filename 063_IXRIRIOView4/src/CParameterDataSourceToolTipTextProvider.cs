using System;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
    /// <summary>
    /// The tool tip of the data source column: where the parameter's value came from, and for
    /// values read from the device or the IO, when they were read last.
    /// </summary>
    internal static class CParameterDataSourceToolTipTextProvider
    {
        /// <summary>
        /// Empty for nodes that are no parameters and for constant values, so no tool tip shows.
        /// </summary>
        public static string getParameterDataSourceToolTipText(IBaseTreeNode a_treeNode)
        {
            ITV4Parameter parameter = a_treeNode.treeItemParameter as ITV4Parameter;
            if (parameter == null)
            {
                return "";
            }
            string strSourceId;
            bool bWithDeviceTime = false;
            switch (parameter.parameterSource)
            {
                case TParameterDataSource.device:
                    strSourceId = "strDataSourceDevice";
                    bWithDeviceTime = true;
                    break;
                case TParameterDataSource.io:
                    strSourceId = "strDataSourceIO";
                    bWithDeviceTime = true;
                    break;
                case TParameterDataSource.file:
                case TParameterDataSource.combiFile:
                    strSourceId = "strDataSourceFile";
                    break;
                case TParameterDataSource.userAction:
                    strSourceId = "strDataSourceHand";
                    break;
                case TParameterDataSource.mempen:
                    strSourceId = "strDataSourceMempen";
                    break;
                case TParameterDataSource.combiFileAndDevice:
                    strSourceId = "strDataSourceFromFileAndDevice";
                    bWithDeviceTime = true;
                    break;
                case TParameterDataSource.combiFileAndMempen:
                    strSourceId = "strDataSourceFromFileAndMempen";
                    break;
                case TParameterDataSource.combiFileAndIO:
                    strSourceId = "strDataSourceFromFileAndIO";
                    bWithDeviceTime = true;
                    break;
                case TParameterDataSource.combiFileAndHand:
                    strSourceId = "strDataSourceFromFileAndHand";
                    break;
                default:
                    return "";
            }
            string text = CGUIResourceManager.resourceManager.getString(strSourceId);
            // a value never read has no read time to show
            if (bWithDeviceTime && parameter.lastDeviceTime != DateTime.MinValue)
            {
                text += " (" + parameter.lastDeviceTime.ToLongTimeString() + ")";
            }
            return text;
        }
    }
}
