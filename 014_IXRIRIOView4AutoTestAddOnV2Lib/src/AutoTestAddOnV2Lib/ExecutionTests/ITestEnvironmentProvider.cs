/*
 * Gives test code access to the application remote control, the database and the display checker.
 * It also exposes the list of active communication helpers, which implementers add to and remove
 * from through the register and remove calls.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.TestSteps;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests;

public interface ITestEnvironmentProvider
{
    IApplicationRemoteControl AppRemoteControl { get; }
    IBaseDatabase             Database         { get; }

    List<CCommunicationHelper> ActiveCommunications { get; }
    CCheckDisplay              CheckDisplay         { get; }
    
    void RegisterNewCommunication(CCommunicationHelper a_CommunicationHelper);

    void RemoveCommunication(CCommunicationHelper a_CommunicationHelper);
}
