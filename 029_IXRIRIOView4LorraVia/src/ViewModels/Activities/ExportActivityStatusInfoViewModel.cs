using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    /// <summary>
    /// A status info as the view shows it; one of a data record item leads to the item's parameter.
    /// </summary>
    public class ExportActivityStatusInfoViewModel : CNotifyPropertyChangedObject
    {
        public ExportActivityStatusInfoViewModel(StatusInfo a_statusInfo, ITrovisViewModuleService a_trovisViewModuleService)
        {
            StatusInfo = a_statusInfo;
            GoToTreeNodeCommand = new CRelayCommand(() =>
            {
                if (StatusInfo.Source is RenvirexExportDataRecordItem dataRecordItem && dataRecordItem.TrovisViewParameterTreeNode != null)
                {
                    a_trovisViewModuleService.GoToTreeNode(dataRecordItem.TrovisViewParameterTreeNode);
                }
            });
        }

        public StatusInfo StatusInfo { get; }

        public ICommand GoToTreeNodeCommand { get; }

        /// <summary>
        /// The text, led by the parameter (or Oracle value) of a data record item.
        /// </summary>
        public string DetailedStatusInfoText
        {
            get
            {
                if (StatusInfo.Source is RenvirexExportDataRecordItem dataRecordItem)
                {
                    return string.IsNullOrWhiteSpace(dataRecordItem.TrovisViewParameterName)
                        ? $"Oracle-ID \"{dataRecordItem.OracleParameterId}\": {StatusInfo.Text}"
                        : $"Parameter \"{dataRecordItem.TrovisViewParameterName}\": {StatusInfo.Text}";
                }
                return StatusInfo.Text;
            }
        }
    }
}
