using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisLogic.Services;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
    /// <summary>
    /// Evaluation of the measuring range of a tank. The parameters are the tank type, the
    /// parameter of the differential pressure the device measures, then the tank (see
    /// <see cref="CTankModel"/>). The device's value is read in online mode.
    /// </summary>
    public abstract class CMeasuringRangeViewModelBase : CNotifyPropertyChangedObject
    {
        private readonly ITrovisCommunicationService m_service;
        private readonly ITreeItem m_differentialPressureParameter;
        private double? m_deviceDifferentialPressure;
        private string m_errorText = string.Empty;

        protected CMeasuringRangeViewModelBase(ITrovisCommunicationService a_service, IList<ITreeItem> a_parameters)
        {
            m_service = a_service;
            m_differentialPressureParameter = a_parameters[1];
            tank = new CTankModel(a_parameters, 2);
            ReadDeviceCommand = new CRelayCommand(async () => await readDeviceAsync(), () => m_service.IsOnlineModeActive);
        }

        public CTankModel tank { get; }

        public ICommand ReadDeviceCommand { get; }

        /// <summary>
        /// The differential pressure (mbar) the device measured; null until it was read.
        /// </summary>
        public double? DeviceDifferentialPressure
        {
            get { return m_deviceDifferentialPressure; }
            private set
            {
                if (setProperty(ref m_deviceDifferentialPressure, value))
                {
                    onDeviceDifferentialPressureChanged();
                }
            }
        }

        public string ErrorText
        {
            get { return m_errorText; }
            private set { setProperty(ref m_errorText, value); }
        }

        public double MinDifferentialPressure
        {
            get { return tank.medium.minDifferentialPressure; }
        }

        public double MaxDifferentialPressure
        {
            get { return tank.medium.maxDifferentialPressure; }
        }

        protected virtual void onDeviceDifferentialPressureChanged()
        {
        }

        public async Task readDeviceAsync()
        {
            try
            {
                string strValue = await m_service.ReadParameterAsync(m_differentialPressureParameter.communicationItem);
                DeviceDifferentialPressure = double.Parse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture);
                ErrorText = string.Empty;
            }
            catch (Exception ex) when (ex is FormatException || ex.GetType() == typeof(Exception))
            {
                ErrorText = ex.Message;
            }
        }
    }
}
