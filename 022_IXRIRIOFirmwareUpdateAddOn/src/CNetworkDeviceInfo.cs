/*
 * Holds the status of one network device during a firmware update and exposes it to WPF bindings
 * through INotifyPropertyChanged. Setting state is the central step: it stamps the update start or
 * end time and raises change events for state and for the three properties computed from it:
 * isUpdatePossible, isSquawkable and stateInfoText. The progress properties raise their event only
 * when the assigned value differs from the stored one. The language resource manager given to the
 * constructor is used only to turn the current state into display text.
 */
using IXRIRIO.CommonWPFControls;
using System;
using System.ComponentModel;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    public class CNetworkDeviceInfo
        :  INotifyPropertyChanged
    {
        /// <summary>
        /// Used only by stateInfoText; if it is null, reading that property throws
        /// NullReferenceException.
        /// </summary>
        private CWPFLanguageResourceManager m_rm;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stays DateTime.MinValue until state first changes to updateInProgress. It takes local
        /// time from DateTime.Now and is restamped each time the state enters updateInProgress
        /// again.
        /// </summary>
        public DateTime updateStartTime { get; private set; } = DateTime.MinValue;
        /// <summary>
        /// Stamped whenever state changes to updateFailed or updateCompletedSuccessfully. It is not
        /// cleared when a new update starts, so it can be earlier than updateStartTime during a
        /// later attempt.
        /// </summary>
        public DateTime updateEndTime { get; private set; } = DateTime.MinValue;

        private DeviceState m_state;
        private int m_nUpdateNr;
        private int m_nProgressInPercent;
        private bool m_bIsProgressIndeterminate;
        /// <summary>
        /// Placeholder shown until progressText is first assigned.
        /// </summary>
        private string m_strProgressText = "Updating XY...";

        public CNetworkDeviceInfo(CWPFLanguageResourceManager a_rm)
        {
            this.m_rm = a_rm;
        }

        public DeviceState state
        {
            get
            {
                return m_state;
            }
            set
            {
                // Assigning the current state again does nothing: no timestamp moves and no event
                // fires.
                if (m_state != value )
                {
                    this.m_state = value;
                    if (this.m_state == DeviceState.updateInProgress)
                    {
                        this.updateStartTime = DateTime.Now;
                    }
                    if (m_state == DeviceState.updateFailed || m_state == DeviceState.updateCompletedSuccessfully)
                    {
                        updateEndTime = DateTime.Now;
                    }

                    // The dependent properties are announced along with state because they have no
                    // setters of their own. Without these events, bound views would keep showing
                    // stale values for them.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(state)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.isUpdatePossible)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.isSquawkable)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.stateInfoText)));
                }
            }
        }
        /// <summary>
        /// Init-only values, fixed when the object is created and never announced through
        /// PropertyChanged.
        /// </summary>
        public string connection { get; init; }
        public string currentRawVersion { get; init; }
        public string currentBootloaderRawVersion { get; init; }
        public object[] batchUpdateColumnsValues { get; init; }

        public int updateNr
        {
            get
            {
                return m_nUpdateNr;
            }
            set
            {
                // The equality check keeps repeated assignments of the same number from raising
                // events.
                if (value != m_nUpdateNr)
                {
                    m_nUpdateNr = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(updateNr)));
                }
            }
        }

        public int progressInPercent
        {
            get
            {
                return m_nProgressInPercent;
            }
            set
            {
                // Repeated progress reports with an unchanged percentage raise no event.
                if ( value != m_nProgressInPercent )
                {
                    m_nProgressInPercent = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(progressInPercent)));
                }
            }
        }

        public string progressText
        {
            get
            {
                return m_strProgressText;
            }
            set
            {
                // Uses string value equality, so an equal text from a new string instance raises
                // no event.
                if (value != m_strProgressText)
                {
                    m_strProgressText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(progressText)));
                }
            }
        }

        public bool isProgressIndeterminate
        {
            get
            {
                return m_bIsProgressIndeterminate;
            }
            set
            {
                // Only a real toggle, false to true or true to false, raises the event.
                if (value != m_bIsProgressIndeterminate)
                {
                    m_bIsProgressIndeterminate = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(isProgressIndeterminate)));
                }
            }
        }

        public bool isUpdatePossible
        {
            get
            {
                // Returns true only for the three updatePossible states; every other listed state
                // returns false. An enum value missing from this switch throws
                // NotImplementedException. The state setter announces this property on every
                // change, so a bound view reading it would meet that exception.
                switch (state)
                {
                    case DeviceState.detected:
                    case DeviceState.failedReadInfos:
                        return false;
                    case DeviceState.updatePossible:
                    case DeviceState.updatePossibleIsDowngrade:
                    case DeviceState.updatePossibleIsNotToLatest:
                        return true;
                    case DeviceState.updateNotRequiredBecauseVersionIsCurrent:
                        return false;
                    case DeviceState.updateNotPossibleBootloaderVersion:
                        return false;
                    case DeviceState.updateNotPossibleFirmwareVersion:
                        return false;
                    case DeviceState.updateInProgress:
                    case DeviceState.updateFailed:
                    case DeviceState.updateCompletedSuccessfully:
                        return false;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Plain auto-property that raises no PropertyChanged.
        /// </summary>
        public bool isSquawkingEnabled
        {
            get; set;
        }

        public bool isSquawkable
        {
            get
            {
                // Example: with state updatePossibleIsDowngrade and isSquawkingEnabled true, the
                // result is true; with updateInProgress it is false whatever the flag is.
                return this.isUpdatePossible && isSquawkingEnabled;
            }
        }

        public string stateInfoText
        {
            get
            {
                // Each key is "strNetworkDeviceState_" followed by the state's name, looked up in
                // m_rm for the current language. A state missing from this switch throws
                // NotImplementedException.
                switch (state)
                {
                    case DeviceState.detected:
                        return m_rm.getString("strNetworkDeviceState_detected");
                    case DeviceState.failedReadInfos:
                        return m_rm.getString("strNetworkDeviceState_failedReadInfos");
                    case DeviceState.updatePossible:
                        return m_rm.getString("strNetworkDeviceState_updatePossible");
                    case DeviceState.updatePossibleIsDowngrade:
                        return m_rm.getString("strNetworkDeviceState_updatePossibleIsDowngrade");
                    case DeviceState.updatePossibleIsNotToLatest:
                        return m_rm.getString("strNetworkDeviceState_updatePossibleIsNotToLatest");
                    case DeviceState.updateNotRequiredBecauseVersionIsCurrent:
                        return m_rm.getString("strNetworkDeviceState_updateNotRequiredBecauseVersionIsCurrent");
                    case DeviceState.updateNotPossibleBootloaderVersion:
                        return m_rm.getString("strNetworkDeviceState_updateNotPossibleBootloaderVersion");
                    case DeviceState.updateNotPossibleFirmwareVersion:
                        return m_rm.getString("strNetworkDeviceState_updateNotPossibleFirmwareVersion");
                    case DeviceState.updateInProgress:
                        return m_rm.getString("strNetworkDeviceState_updateInProgress");
                    case DeviceState.updateFailed:
                        return m_rm.getString("strNetworkDeviceState_updateFailed");
                    case DeviceState.updateCompletedSuccessfully:
                        return m_rm.getString("strNetworkDeviceState_updateCompletedSuccessfully");
                    default:
                        throw new NotImplementedException();

                }
            }
        }


        /// <summary>
        /// Plain auto-property, like updateVariant below; assigning either one raises no
        /// PropertyChanged.
        /// </summary>
        public int updateLine { get; set; }

        public int updateVariant { get; set; }
    }
}
