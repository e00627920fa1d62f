namespace IXRIRIO.FLoad2BaseLib
{
    /// <summary>
    /// How a device function of the firmware loader ended: without error, or the device did not
    /// answer in time (for example a device without bootloader after the restart command).
    /// </summary>
    public enum EDeviceFunctionErrorEnum
    {
        None,
        Timeout
    }
}
