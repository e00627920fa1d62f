/*
 * Holds the IApplicationRemoteControl passed at construction, exposed read-only to other classes
 * because its setter is private.
 */
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Services;

public class CAppRemoteControlService
{
    public CAppRemoteControlService(IApplicationRemoteControl a_AppRemoteControl)
    {
        AppRemoteControl = a_AppRemoteControl;
    }

    public IApplicationRemoteControl AppRemoteControl { get; private set; }
}
