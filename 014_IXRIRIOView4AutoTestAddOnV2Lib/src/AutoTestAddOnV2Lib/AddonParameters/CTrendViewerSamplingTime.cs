using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// The sampling time of the trend viewer online, in milliseconds.
    /// </summary>
    internal class CTrendViewerSamplingTime : CAddonParameterBase
    {
        public CTrendViewerSamplingTime(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 14;
            Name = "TrendViewer.SamplingTime";
            ShortName = Name;
            Comment = "The sampling time of the trend viewer online, in milliseconds.";
            Unit = "ms";
            // 3600000 ms is one hour, the longest sampling time allowed.
            MaxValue = 3600000;
            // 1000 ms, so one reading per second until the value is changed.
            DefaultValue = 1000;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            Edit = "%0.0lf";
            SetupValueParameter();
            // Sent as whole milliseconds through ToInt; the same conversion is used for every
            // value parameter.
            OnValueSet(v => ApplicationRemoteControl.executeCommand("TrendViewer.setOnlineSamplingTime", ToInt(v)));
        }
    }
}
