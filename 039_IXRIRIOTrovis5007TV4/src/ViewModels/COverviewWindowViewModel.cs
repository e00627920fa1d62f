using System;
using System.Collections.Generic;
using System.Windows.Input;

using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
    /// <summary>
    /// Overview of a tank and its medium before the media parameters are taken over: the
    /// parameters are the mode, then the tank (see <see cref="CTankModel"/>); each row shows one
    /// value the device works with.
    /// </summary>
    public class COverviewWindowViewModel : CNotifyPropertyChangedObject
    {
        public COverviewWindowViewModel(IApplicationInfo a_applicationInfo, IList<ITreeItem> a_parameters)
        {
            tank = new CTankModel(a_parameters, 1);
            Rows = new List<KeyValuePair<string, double>>
            {
                row("strOverviewVolume", tank.container.volume),
                row("strOverviewPermissibleHeight", tank.container.permissibleHeight),
                row("strOverviewPermissibleVolume", tank.container.permissibleVolume),
                row("strOverviewPermissibleFillingLimit", tank.container.permissibleFillingLimit),
                row("strOverviewReferenceEndValue", tank.medium.referenceEndValue),
                row("strOverviewMaxCapacityNominal", tank.medium.maxCapacityNominal),
                row("strOverviewSafeCapacityNominal", tank.medium.safeCapacityNominal),
                row("strOverviewUsableCapacityWork", tank.medium.usableCapacityWork),
                row("strOverviewMinDifferentialPressure", tank.medium.minDifferentialPressure),
                row("strOverviewMaxDifferentialPressure", tank.medium.maxDifferentialPressure)
            };
            CloseCommand = new CRelayCommand(() => OnClosing?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Raised when the overview is to close.
        /// </summary>
        public event EventHandler OnClosing;

        public CTankModel tank { get; }

        public IList<KeyValuePair<string, double>> Rows { get; }

        public ICommand CloseCommand { get; }

        private static KeyValuePair<string, double> row(string a_strTextId, double a_fValue)
        {
            return new KeyValuePair<string, double>(CStaticLanguage.rm.getString(a_strTextId), a_fValue);
        }
    }
}
