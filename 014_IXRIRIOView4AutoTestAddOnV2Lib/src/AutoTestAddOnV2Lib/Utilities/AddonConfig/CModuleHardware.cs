using System.ComponentModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.AddonConfig
{
    /// <summary>
    /// The display of one module (a row of the table "ModuleHardware" in AutoTestAddOnV2Config.xml):
    /// its size in pixels, the scale it is shown with, the tree nodes that hold the display buffer,
    /// the converter of those bytes to pixels and the user level needed to read them.
    /// </summary>
    public class CModuleHardware
    {
        [Description("NotEmpty")]
        public string ModuleName { get; set; }
        public int DisplayWidth { get; set; }
        public int DisplayHeight { get; set; }
        public int DisplayScale { get; set; }
        public int DisplayStride { get; set; }
        public int DisplayDpiX { get; set; }
        public int DisplayDpiY { get; set; }
        public int DisplayUserLevel { get; set; }
        public string DisplayType { get; set; }

        /// <summary>
        /// The ids of the display buffer's tree nodes in buffer order, decimal or 0x hex, separated by ';'.
        /// </summary>
        [Description("Col=TreeNodeIds")]
        public string[] TreeNodeIdList { get; set; }

        [Description("IdentIgnore")]
        public IEnumerable<int> TreeNodeIds => TreeNodeIdList.Select(IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities.CDragDropFolderManager.ItemParameter.ConvertToInt).ToList();
    }
}
