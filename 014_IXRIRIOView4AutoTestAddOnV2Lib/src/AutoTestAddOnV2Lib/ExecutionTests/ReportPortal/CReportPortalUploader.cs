/*
 * Reports test runs to a ReportPortal server through the client held by CReportPortalService. It
 * mirrors a tree of execution containers and parameters as launches, test items, optional per-step
 * group items, parameter items and log items. The upload methods check the connection flags,
 * mostly build their request right away from current data, then hand a lambda to m_ExecutionQueue.
 * That lambda reads the server UUIDs, calls the client and writes the returned UUID back onto the
 * container or parameter. Later calls depend on UUIDs stored by earlier ones: StartLaunch comes
 * before StartTestItem, which comes before StartTestStep or StartExecutionParameter, and each
 * Finish follows its Start. Outcomes of queued calls add entries to Logs.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using ReportPortal.Client.Abstractions.Requests;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal.Mappings;
using System.Collections.ObjectModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Markup;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal;

using ReportPortal = global::ReportPortal;

/// <summary>
/// One instance holds one connection state: the two connection flags, the service that
/// SwitchProject may replace, and one execution queue that every upload of this object goes
/// through.
/// </summary>
public class CReportPortalUploader
{
    /// <summary>
    /// Not readonly because SwitchProject replaces it with a service for another project. Queued
    /// lambdas read the field when they run, so they use whichever service is current at that
    /// moment.
    /// </summary>
    private CReportPortalService m_Service;
    /// <summary>
    /// Every upload method passes its server calls to this queue instead of awaiting them. The
    /// public methods return nothing about the outcome, which shows up in Logs and in the UUID and
    /// running fields of the container or parameter.
    /// </summary>
    private CAsyncExecutionQueue m_ExecutionQueue = new CAsyncExecutionQueue();

    public ObservableCollection<RReportPortalLogEntry> Logs
    {
        get { return m_Logs; }
    }
    
    /// <summary>
    /// Set only by TestUserConnection and TestProjectConnection. Each stays false until its test
    /// succeeds, and a failed test sets it back to false.
    /// </summary>
    public bool UserConnected { get; private set; } = false;
    public bool ProjectConnceted { get; private set; } = false;
    /// <summary>
    /// Gate checked at the start of every upload method. While either test has not succeeded, the
    /// methods return without queuing anything, and only StartLaunch and RerunLaunch log that they
    /// skipped.
    /// </summary>
    public bool IsConnected => UserConnected && ProjectConnceted;
    /// <summary>
    /// Receives the entries for connection checks and for the success or failure of queued calls.
    /// As an ObservableCollection, each addition raises a change notification for anything bound to
    /// Logs.
    /// </summary>
    private ObservableCollection<RReportPortalLogEntry> m_Logs =
        new ObservableCollection<RReportPortalLogEntry>();
    
    public CReportPortalService Service
    {
        get { return m_Service; }
    }

    /// <summary>
    /// Set once by the constructor. When true, StartTestStep and FinishTestStep create a group item
    /// per test step and parameter items are nested under it. When false, those two methods do
    /// nothing and StartExecutionParameter nests parameters directly under the container's item.
    /// </summary>
    private readonly bool m_CombineSteps;
    
    /// <summary>
    /// Only stores the service and the step mode. No server contact happens until
    /// TestUserConnection and TestProjectConnection are awaited, and every upload is skipped until
    /// both have succeeded.
    /// </summary>
    public CReportPortalUploader(CReportPortalService a_Service, bool a_CombineSteps = false)
    {
        m_Service = a_Service;
        m_CombineSteps = a_CombineSteps;
    }

    /// <summary>
    /// Checks the credentials by fetching the current user from the server. A user with a non-empty
    /// full name and email counts as success.
    /// </summary>
    public async Task<bool> TestUserConnection()
    {
        // Returns false when the user is already connected, so true means this call made the
        // connection. A second call returns false even though UserConnected stays true.
        if (UserConnected) return false;
        try
        {
            var user = await m_Service.ClientService.User.GetAsync();
            // Both fields must differ from the empty string. A user missing either one is handled
            // as a failure through the throw below, which lands in the catch together with network
            // and authentication errors.
            if (user.Fullname != "" && user.Email != "")
            {
                UserConnected = true;
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"User authentication seems to be okay, logged in as {user.Fullname}, {user.Email}",
                    this, m_Service.MyProfileUrl()));
                return true;
            }
            throw new ArgumentException("Failed to authenticate, no Fullname or Email is set for user.");
        }
        catch (Exception e)
        {
            // Any failure, including the missing-name case, clears the flag and logs at INFO level
            // with the server URI and the exception text. The method then returns false instead of
            // rethrowing.
            UserConnected = false;
            Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                $"User authentication or URI is invalid. URI: {m_Service.Uri}, " +
                $"Exception: {e.Message}",
                this, m_Service.MyProfileUrl()));
        }
        return false;
    }
    
    /// <summary>
    /// Checks access to a project by fetching it by name. The returned project's Name must equal
    /// projectName exactly, since the == comparison is ordinal and case-sensitive.
    /// </summary>
    public async Task<bool> TestProjectConnection(string projectName)
    {
        // As in TestUserConnection, false here only means no new check was made because the
        // project is already marked as connected.
        if (ProjectConnceted) return false;
        try
        {
            var project = await m_Service.ClientService.Project.GetAsync(projectName);
            if (project.Name == projectName)
            {
                ProjectConnceted = true;
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Project {projectName} can be accessed",
                    this, Service.MakeProjectUrl(project.Name)));
                return true;
            }
            // A returned project with a different name is routed into the catch. It therefore gets
            // the same flag reset and the same log message as a failed request.
            throw new ArgumentException("Project names do not match");
        }
        catch (Exception e)
        {
            ProjectConnceted = false;
            Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                $"Failed to access project {projectName} (Exception: {e.Message})." +
                $"Do you have permissions to read / write to that project?",
                this, Service.MakeProjectUrl(projectName)));
        }
        return false;
    }
    
    /// <summary>
    /// The service swap and the project check both run inside the queue. Uploads whose queued work
    /// runs before this one still use the old service, and IsConnected keeps its old value until
    /// then. The new service reuses the Uri and UserUuid of the current one.
    /// </summary>
    public void SwitchProject(string projectName)
    {
        m_ExecutionQueue.Run(async () =>
        {
            m_Service = new CReportPortalService(m_Service.Uri, projectName, m_Service.UserUuid);
            // The project flag is cleared first so that the new project is checked against the
            // server.
            ProjectConnceted = false;
            await TestProjectConnection(projectName);
        });
    }

    /// <summary>
    /// Turns a variable dictionary into name/value string pairs for a request's Parameters list, in
    /// enumeration order. With a_includeParent the pairs come from EnumerateWithParents, otherwise
    /// only from this dictionary. Each value becomes text through ToString, so a null value throws
    /// a NullReferenceException.
    /// </summary>
    private List<KeyValuePair<string, string>> makeParametersFromVariables(
        CVariableDict<object> a_Variables, bool a_includeParent = false)
    {
        List<KeyValuePair<string, string>> parameters
            = new List<KeyValuePair<string, string>>();
        if (a_includeParent)
        {
            foreach (var kvp in a_Variables.EnumerateWithParents())
            {
                parameters.Add(new KeyValuePair<string, string>(kvp.Key, kvp.Value.ToString()));
            }
        }
        else
        {
            foreach (var kvp in a_Variables)
            {
                parameters.Add(new KeyValuePair<string, string>(kvp.Key, kvp.Value.ToString()));
            }   
        }
        return parameters;
    }
    
    
    
    /// <summary>
    /// Builds the attributes shared by launches and test items from the test header. Email and
    /// Author are added only when they are not empty strings. Control containers also add their
    /// key/value data and one attribute keyed Tag per tag, so the same key can appear several
    /// times; two tags, for example, give two Tag entries.
    /// </summary>
    private List<ReportPortal.Client.Abstractions.Models.ItemAttribute> 
        makeItemAttributes(IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest.CExecutionContainerBase a_ExecutionContainer)
    {
        IXRIRIO.View4.AutoTestAddOnV2Lib.TestData.CTestBase.HeaderData headerData = a_ExecutionContainer.TestData.Header;
        var attributes = new List<ReportPortal.Client.Abstractions.Models.ItemAttribute>()
        {
            new ReportPortal.Client.Abstractions.Models.ItemAttribute()
                { Key = "ModulFamily", Value = headerData.ModulFamily },
            new ReportPortal.Client.Abstractions.Models.ItemAttribute()
                { Key = "ModulKey", Value = headerData.ModulKey },
            new ReportPortal.Client.Abstractions.Models.ItemAttribute()
                { Key = "ModulVersion", Value = headerData.ModulVersion },
            new ReportPortal.Client.Abstractions.Models.ItemAttribute { Key = "Revision", Value = headerData.Revision.ToString() },
        };
        if (headerData.EMail != "")
        {
            attributes.Add(new ReportPortal.Client.Abstractions.Models.ItemAttribute { Key = "Email", Value = headerData.EMail });
        }

        if (headerData.Author != "")
        {
            // Backslashes in the author become forward slashes, so a\b is sent as a/b.
            attributes.Add(new ReportPortal.Client.Abstractions.Models.ItemAttribute
                { Key = "Author", Value = headerData.Author.Replace("\\", "/") });
        }
        
        // Only CExecutionContainerControl adds these extra entries; other containers get just the
        // header attributes.
        if (a_ExecutionContainer is CExecutionContainerControl executionControl)
        {
            foreach (var keyValuePair in executionControl.Test.KeyValueData)
            {
                attributes.Add(new ReportPortal.Client.Abstractions.Models.ItemAttribute()
                    { Key = keyValuePair.Key, Value = keyValuePair.Value });
            }

            foreach (var tag in executionControl.Test.TestControlTags)
            {
                attributes.Add(new ReportPortal.Client.Abstractions.Models.ItemAttribute()
                    { Key = $"Tag", Value = tag.Name });
            }
        }
        
        return attributes;
    }
    
    /// <summary>
    /// Request for a top-level launch, made of the header attributes, the container's name and
    /// description, and its TestStartDateTime as start time. IsRerun starts false, and RerunLaunch
    /// sets it to true afterwards.
    /// </summary>
    private ReportPortal.Client.Abstractions.Requests.StartLaunchRequest makeStartLaunchRequest(Funktionstest.CExecutionContainerBase a_ExecutionContainer)
    {
        var attributes = makeItemAttributes(a_ExecutionContainer);
        
        var launchStartRequest = new ReportPortal.Client.Abstractions.Requests.StartLaunchRequest()
        {
            Attributes = attributes,
            Name = a_ExecutionContainer.Name,
            Description = a_ExecutionContainer.Description, 
            IsRerun = false,
            StartTime = a_ExecutionContainer.TestStartDateTime
        };
        return launchStartRequest;
    }

    /// <summary>
    /// Starts a launch for the container. The guard and the request are evaluated now; the server
    /// call and the writes to the container happen in the queued lambda.
    /// </summary>
    public void StartLaunch(Funktionstest.CExecutionContainerBase a_ExecutionContainer)
    {
        if (!IsConnected)
        {
            Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR,
                "Not connected. Skipped starting Launch and all other steps", this));
            return;
        }
        // Throws right away, before queuing, when the container already holds a UUID and is marked
        // running. A finished launch keeps its UUID but has IsReportPortalRunning cleared, so the
        // container can start a new launch, which replaces that UUID.
        if (a_ExecutionContainer.CurrentReportportalUuid != "" && a_ExecutionContainer.IsReportPortalRunning)
        {
            throw new Exception($"Container {a_ExecutionContainer.Name} " +
                                $"already has a launch id assigned and is already running");
        }
        ReportPortal.Client.Abstractions.Requests.StartLaunchRequest launchStartRequest;
        // Both branches call the same makeStartLaunchRequest. The casts only require the container
        // to be a CExecutionContainerControl or a CExecutionContainerTest; any other subtype fails
        // with an InvalidCastException in the else branch.
        if (a_ExecutionContainer is CExecutionContainerControl)
        {
            launchStartRequest = makeStartLaunchRequest(
                (CExecutionContainerControl)a_ExecutionContainer);
        }
        else
        {
            launchStartRequest = makeStartLaunchRequest(
                (CExecutionContainerTest)a_ExecutionContainer);
        }

        m_ExecutionQueue.Run(async () =>
        {
            try
            {
                var response = await m_Service.ClientService.Launch.StartAsync(launchStartRequest);
                // A null or empty UUID counts as failure. It is logged, then thrown into the catch
                // below, which logs a second entry wrapping this message and rethrows a plain
                // Exception.
                if (response.Uuid == null || response.Uuid == "")
                {
                    string errorMessage = $"Failed to start launch for test {a_ExecutionContainer.Name}" +
                                          $", got empty uuid";
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                    throw new ArgumentException(errorMessage);
                }
                // Later calls rely on these writes. StartTestItem, the attach methods and
                // FinishLaunch read CurrentReportportalUuid. ReportportalUuidIsLaunch is set here
                // and cleared again by FinishLaunch.
                a_ExecutionContainer.CurrentReportportalUuid = response.Uuid;
                a_ExecutionContainer.IsReportPortalRunning = true;
                a_ExecutionContainer.ReportportalUuidIsLaunch = true;
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Started a new launch for test {a_ExecutionContainer.Name} with UUID {response.Uuid}",
                    a_ExecutionContainer,
                    m_Service.MakeLaunchUrl(response.Uuid)));

            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to start launch for test {a_ExecutionContainer.Name}, " +
                                      $"Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new Exception(errorMessage);
            }
        });
    }
    
    /// <summary>
    /// Starts a rerun of the launch the container already holds. Unlike StartLaunch it does not
    /// look at IsReportPortalRunning. Its only requirement, a non-empty CurrentReportportalUuid, is
    /// checked inside the queue and outside the try, so a missing UUID throws without adding to
    /// Logs.
    /// </summary>
    public void RerunLaunch(Funktionstest.CExecutionContainerBase a_ExecutionContainer)
    {
        if (!IsConnected)
        {
            Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR,
                    "Not connected. Skipped rerunning Launch and all other steps", this));
            return;
        }
        ReportPortal.Client.Abstractions.Requests.StartLaunchRequest launchStartRequest;
        if (a_ExecutionContainer is CExecutionContainerControl)
        {
            launchStartRequest = makeStartLaunchRequest(
                (CExecutionContainerControl)a_ExecutionContainer);
        }
        else
        {
            launchStartRequest = makeStartLaunchRequest(
                (CExecutionContainerTest)a_ExecutionContainer);
        }
        launchStartRequest.IsRerun = true;
        m_ExecutionQueue.Run(async () =>
        {
            if (a_ExecutionContainer.CurrentReportportalUuid == "")
            {
                throw new ArgumentException(
                    $"No launch id for container {a_ExecutionContainer.Name}. " +
                    "A launch needs to be started before it can be rerunned");
            }
            // The rerun target is read when the lambda runs, so it is the UUID stored by the
            // launch work that ran before it.
            launchStartRequest.RerunOfLaunchUuid = a_ExecutionContainer.CurrentReportportalUuid;

            try
            {
                var response = await m_Service.ClientService.Launch.StartAsync(launchStartRequest);
                // The server is expected to answer a rerun with the same launch UUID. This
                // comparison runs before the empty check, so a null or empty response against a
                // stored UUID is reported as a different UUID. The container's UUID is never
                // changed here.
                if (a_ExecutionContainer.CurrentReportportalUuid != response.Uuid)
                {
                    string errorMessage = $"Got a different launch uuid response while trying to rerun the " +
                                          $"launch with guid {a_ExecutionContainer.CurrentReportportalUuid} " +
                                          $"for test {a_ExecutionContainer.Name}";
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                    throw new ArgumentException(errorMessage);
                }
                if (response.Uuid == null || response.Uuid == "")
                {
                    string errorMessage =
                        $"Failed to rerun launch for test {a_ExecutionContainer.Name}, got empty uuid";
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                    throw new ArgumentException(errorMessage);
                }
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                        $"Rerun a new launch for test {a_ExecutionContainer.Name} with UUID {response.Uuid}",
                a_ExecutionContainer, m_Service.MakeLaunchUrl(response.Uuid)));
                // Success marks the container as running again under the same UUID, so
                // FinishLaunch can close the rerun.
                a_ExecutionContainer.IsReportPortalRunning = true;
                a_ExecutionContainer.ReportportalUuidIsLaunch = true;
            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to rerun launch for test {a_ExecutionContainer.Name}, " +
                                      $"Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new Exception(errorMessage);
            }
        });
    }
    
    /// <summary>
    /// Finishes the container's launch, using TestEndDateTime as end time. The end time is captured
    /// when the request is built here, not when the queued call runs.
    /// </summary>
    public void FinishLaunch(Funktionstest.CExecutionContainerBase a_ExecutionContainer)
    {
        if (!IsConnected) return;
        ReportPortal.Client.Abstractions.Requests.FinishLaunchRequest finishTestItemRequest 
            = new ReportPortal.Client.Abstractions.Requests.FinishLaunchRequest()
        {
            EndTime = a_ExecutionContainer.TestEndDateTime
        };
        m_ExecutionQueue.Run(async () =>
        {
            // A missing UUID throws before the try, so no Logs entry is written for it.
            if (a_ExecutionContainer.CurrentReportportalUuid == "")
            {
                throw new ArgumentException(
                    $"No launch id for container {a_ExecutionContainer.Name}. " +
                    "A launch needs to be started before it can be finished.");
            }
            try
            {
                var response = await m_Service.ClientService.Launch.FinishAsync(
                    a_ExecutionContainer.CurrentReportportalUuid, finishTestItemRequest);
                if (response.Uuid == null || response.Uuid == "")
                {
                    string errorMessage = $"Failed to finish launch for test {a_ExecutionContainer.Name}" +
                                          $", got empty uuid";
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage,
                        a_ExecutionContainer));
                    throw new ArgumentException(errorMessage);
                }
                // Clears both flags but keeps CurrentReportportalUuid, which RerunLaunch later
                // uses as the launch to rerun. The log entry links to response.Link.
                a_ExecutionContainer.IsReportPortalRunning = false;
                a_ExecutionContainer.ReportportalUuidIsLaunch = false;
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Finished launch with UUID {a_ExecutionContainer.CurrentReportportalUuid}",
                    a_ExecutionContainer, response.Link));
            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to finish launch for test {a_ExecutionContainer.Name}, " +
                                      $"Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new Exception(errorMessage);
            }
        });
    }

    /// <summary>
    /// Attaches a file to the launch itself rather than to a test item, by setting LaunchUuid on
    /// the log request. The file is read inside the queued lambda, so it must exist and be readable
    /// when that work runs, not only when this method is called.
    /// </summary>
    public void LaunchAttachLogFile(Funktionstest.CExecutionContainerBase a_ExecutionContainer, 
        string a_FilePath, string a_FileNameDescription, string a_Text, string a_MimeType) 
    {
        if (!IsConnected) return;
        m_ExecutionQueue.Run(async () =>
        {
            if (a_ExecutionContainer.CurrentReportportalUuid == "")
            {
                throw new ArgumentException(
                    $"No launch id for container {a_ExecutionContainer.Name}. ");
            }

            // The read happens before the try, so a missing or unreadable file throws without the
            // error entry written by the catch.
            byte[] fileData = await File.ReadAllBytesAsync(a_FilePath);

            // Time is taken when the lambda runs and the level is always Info.
            // a_FileNameDescription becomes the attachment name, while a_FilePath is used only to
            // read the data and in the log messages.
            var logItemRequest = new ReportPortal.Client.Abstractions.Requests.CreateLogItemRequest()
            {
                LaunchUuid = a_ExecutionContainer.CurrentReportportalUuid,
                Level = ReportPortal.Client.Abstractions.Models.LogLevel.Info,
                Time = DateTime.Now,
                Text = a_Text,
                Attach = new ReportPortal.Client.Abstractions.Requests.LogItemAttach
                {
                    MimeType = a_MimeType,
                    Data = fileData,
                    Name = a_FileNameDescription
                }
            };

            try
            {
                await m_Service.ClientService.LogItem.CreateAsync(logItemRequest);
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Finished uploading log file {a_FilePath} for {a_ExecutionContainer.Name} with launch uuid " +
                    $"UUID {logItemRequest.LaunchUuid}", a_ExecutionContainer));
            }
            catch (Exception e)
            {
                string errorMessage =
                    $"Failed to upload log file {a_FilePath} for test {a_ExecutionContainer.Name}, Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new Exception(errorMessage);
            }

        });
    }
    
    /// <summary>
    /// Request for a test item under a launch or another item. CodeReference is the container path
    /// cut after the first AutoTest. The type comes from CTestTypeMapping with the MonitoringPre
    /// step, and Parameters come from the test's own variables without parent dictionaries.
    /// StartTestItem fills in LaunchUuid, IsRetry and RetryOf.
    /// </summary>
    private ReportPortal.Client.Abstractions.Requests.StartTestItemRequest makeStartTestItemRequest(
        Funktionstest.CExecutionContainerBase a_ExecutionContainer)
    {
        var attributes = makeItemAttributes(a_ExecutionContainer);
        string shortenedCodeReferenceStr = TrimUntilSubstring(a_ExecutionContainer.FilePath, "AutoTest");
        
        var startItemRequest = new ReportPortal.Client.Abstractions.Requests.StartTestItemRequest()
        {
            Attributes = attributes,
            Name = a_ExecutionContainer.Name,
            Description = a_ExecutionContainer.Description,
            CodeReference = shortenedCodeReferenceStr,
            StartTime = a_ExecutionContainer.TestStartDateTime,
            Type = CTestTypeMapping.GetTestType(a_ExecutionContainer, ETestStep.MonitoringPre),
            Parameters = makeParametersFromVariables(a_ExecutionContainer.TestData.VariableDict),
        };
        return startItemRequest;
    }

    /// <summary>
    /// Status and end time are copied from the container when this is built. FinishTestItem must
    /// therefore be called after ExecutionStatus and TestEndDateTime hold their final values.
    /// </summary>
    private ReportPortal.Client.Abstractions.Requests.FinishTestItemRequest makeFinishTestItemRequest(
        Funktionstest.CExecutionContainerBase a_ExecutionContainer)
    {
        var finishItemRequest = new ReportPortal.Client.Abstractions.Requests.FinishTestItemRequest()
        {
            EndTime = a_ExecutionContainer.TestEndDateTime,
            Status = CExecutionStatusMapping.ToReportPortalStatus(a_ExecutionContainer.ExecutionStatus)
        };
        return finishItemRequest;
    }

    /// <summary>
    /// Starts a test item for a container that has a parent container. The parent's UUID is read
    /// when the lambda runs, so the parent's own StartLaunch or StartTestItem work must be queued
    /// earlier.
    /// </summary>
    public void StartTestItem(Funktionstest.CExecutionContainerBase a_ExecutionContainer, bool a_AllowRerun)
    {
        if (!IsConnected) return;
        var startItemRequest = makeStartTestItemRequest(a_ExecutionContainer);
        m_ExecutionQueue.Run(async () =>
        {
            string? parentUuid = null;
            // A container with no parent, or whose parent has an empty UUID, is logged and then
            // rejected by a throw. This happens before the try, so it produces only that one
            // entry.
            if (a_ExecutionContainer.Parent != null)
            {
                if (a_ExecutionContainer.Parent.CurrentReportportalUuid == "")
                {
                    string errorMessage = "Tried to start an test item, but the parent uuid is empty. Test: " +
                                          a_ExecutionContainer.Name;
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                    throw new Exception(errorMessage);
                }

                parentUuid = a_ExecutionContainer.Parent.CurrentReportportalUuid;
            }
            else
            {
                string errorMessage = "Tried to start an test item, but the parent is empty. Test: " +
                                      a_ExecutionContainer.Name;
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new Exception(errorMessage);
            }

            // On a retry, a_AllowRerun is set, there is at least one retry and a UUID is left from
            // the previous attempt, so the new item is marked as a retry of that old item. For
            // example, Retries 1 with a stored UUID makes RetryOf that UUID, while Retries 0
            // starts a plain item.
            if (a_AllowRerun && a_ExecutionContainer.Retries > 0 && a_ExecutionContainer.CurrentReportportalUuid != "")
            {
                startItemRequest.IsRetry = true;
                startItemRequest.RetryOf = a_ExecutionContainer.CurrentReportportalUuid;
            }

            // Evaluated at run time, after the earlier queued work has stored its UUIDs on the
            // container tree.
            startItemRequest.LaunchUuid = a_ExecutionContainer.GetReportportalLaunchUuid();
            try
            {
                ReportPortal.Client.Abstractions.Responses.TestItemCreatedResponse response; 
                // If the parent's UUID equals the launch UUID, the parent is the launch itself and
                // the item starts as a root item of that launch. Otherwise it starts as a child of
                // the parent item. For example, a test directly under a launch container uses the
                // root call, while a test under a container that is itself a test item uses the
                // child call.
                if (parentUuid != null && parentUuid != startItemRequest.LaunchUuid)
                {
                    response = await m_Service.ClientService.TestItem.StartAsync(parentUuid, startItemRequest);
                }
                else
                {
                    response = await m_Service.ClientService.TestItem.StartAsync(startItemRequest);
                }
                if (response.Uuid == null || response.Uuid == "")
                {
                    var errorMessage =
                        $"Failed to start test item for test {a_ExecutionContainer.Name}, got empty uuid";
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage,
                        a_ExecutionContainer));
                    throw new ArgumentException(errorMessage);
                }
                // The container's UUID is overwritten with the new item's UUID. The old value was
                // already used as RetryOf above, and children started later use this new one as
                // their parent.
                a_ExecutionContainer.CurrentReportportalUuid = response.Uuid;
                a_ExecutionContainer.IsReportPortalRunning = true;
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Started a new test item for test {a_ExecutionContainer.Name} " +
                    $"with UUID {response.Uuid}",
                    a_ExecutionContainer));
            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to start test item for test for test {a_ExecutionContainer.Name}, " +
                                      $"Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new Exception(errorMessage);
            }
        });
    }

    /// <summary>
    /// Finishes the container's test item with the status and end time captured in the request now.
    /// The item UUID is read when the lambda runs.
    /// </summary>
    public void FinishTestItem(Funktionstest.CExecutionContainerBase a_ExecutionContainer)
    {
        if (!IsConnected) return; 
        var finishTestItemRequest = makeFinishTestItemRequest(a_ExecutionContainer);
        m_ExecutionQueue.Run(async () =>
        {
            if (a_ExecutionContainer.CurrentReportportalUuid == "")
            {
                throw new ArgumentException(
                    $"No launch id for container {a_ExecutionContainer.Name}. " +
                    "A launch needs to be started before it can be finished.");
            }

            try
            {
                await m_Service.ClientService.TestItem.FinishAsync(
                    a_ExecutionContainer.CurrentReportportalUuid, finishTestItemRequest);
                // Only the running flag is cleared. The UUID stays so that a later StartTestItem
                // with a_AllowRerun can point RetryOf at this item.
                a_ExecutionContainer.IsReportPortalRunning = false;
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Finished item {a_ExecutionContainer.Name} with " +
                    $"UUID {a_ExecutionContainer.CurrentReportportalUuid}",
                    a_ExecutionContainer));
            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to finish item for test {a_ExecutionContainer.Name}, " +
                                      $"Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new Exception(errorMessage);
            }
        });
    }

    /// <summary>
    /// Uploads the container's execution log file to its test item. The file name comes from the
    /// container's ExecutionLogSaveManager and is combined with a_LogFolder. Both are resolved
    /// inside the lambda, so the file must exist when that work runs.
    /// </summary>
    public void TestItemAttachLog(Funktionstest.CExecutionContainerBase a_ExecutionContainer, string a_LogFolder)
    {
        if (!IsConnected) return;
        m_ExecutionQueue.Run(async () =>
        {
            // Both the item UUID and the value of GetReportportalLaunchUuid must be non-empty. If
            // either is missing, the method throws before the try, without a Logs entry.
            if (a_ExecutionContainer.CurrentReportportalUuid == "" || 
                a_ExecutionContainer.GetReportportalLaunchUuid() == "")
            {
                throw new ArgumentException($"No launch id for container {a_ExecutionContainer.Name}. ");
            }
            
            string filePath = a_ExecutionContainer.ExecutionLogSaveManager.GetFilename(a_ExecutionContainer);
            byte[] fileData = await File.ReadAllBytesAsync(Path.Combine(a_LogFolder, filePath));
            
            // Set as TestItemUuid rather than LaunchUuid, so the file is attached to the item. It
            // is sent as application/xml and named after the file part of the path only.
            var logItemRequest = new ReportPortal.Client.Abstractions.Requests.CreateLogItemRequest()
            {
                TestItemUuid = a_ExecutionContainer.CurrentReportportalUuid,
                Level = ReportPortal.Client.Abstractions.Models.LogLevel.Info,
                Time = DateTime.Now,
                Text = $"Log File of {a_ExecutionContainer.Name}",
                Attach = new ReportPortal.Client.Abstractions.Requests.LogItemAttach
                {
                    MimeType = "application/xml",
                    Data = fileData,
                    Name = Path.GetFileName(filePath)
                }
            };
            try
            {
                await m_Service.ClientService.LogItem.CreateAsync(logItemRequest);
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Finished uploading log file {filePath} for {a_ExecutionContainer.Name} with launch uuid " +
                    $"UUID {logItemRequest.LaunchUuid}",
                    a_ExecutionContainer));

            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to upload log file {filePath} for test {a_ExecutionContainer.Name}, " +
                                      $"Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new Exception(errorMessage);
            }
        });
    }

    /// <summary>
    /// Request for the group item that StartTestStep creates per test step. a_StepParameterCount
    /// only goes into the description text. A step outside the five handled cases leaves Name and
    /// Description empty. StartTime is DateTime.Now when the request is built, which is the
    /// StartTestStep call rather than the later server call.
    /// </summary>
    private ReportPortal.Client.Abstractions.Requests.StartTestItemRequest makeStartStepItemRequest(
        CExecutionParameterBase a_Parameter, ETestStep a_TestStep, int a_StepParameterCount)
    {
        string itemName = "";
        string itemDescription = "";
        switch (a_TestStep)
        {
            case ETestStep.Config:
                itemName = "Config";
                itemDescription = $"Config (or Configuration) Test Step, writes parameter values." +
                                  $" \nContains {a_StepParameterCount} " +
                                  $"parameter{(a_StepParameterCount > 0 ? 's' : "")}";
                break;
            case ETestStep.Start:
                itemName = "Start";
                itemDescription = $"Start Test Step, writes one parameter." +
                                  $" \nContains {a_StepParameterCount} " +
                                  $"parameter{(a_StepParameterCount > 0 ? 's' : "")}";
                break;
            case ETestStep.MonitoringPre:
                itemName = "Monitoring Pre-Values";
                itemDescription = $"Monitoring Pre Test Step, checks the values after config step." +
                                  $" \nContains {a_StepParameterCount} " +
                                  $"parameter{(a_StepParameterCount > 0 ? 's' : "")}";
                break;
            case ETestStep.MonitoringActive:
                itemName = "Monitoring Active-Values";
                itemDescription =$"Monitoring Active Test Step, checks the values after start step. " +
                                  "If one of the expression evaluates to false, the expected test step is executed." +
                                  $" \nContains {a_StepParameterCount} " +
                                  $"parameter{(a_StepParameterCount > 0 ? 's' : "")}";
                break;
            case ETestStep.MonitoringExpected:
                itemName = "Monitoring Expected-Values";
                itemDescription = $"Monitoring Expected Test Step, checks the values after active step." +
                                  $" \nContains {a_StepParameterCount} " +
                                  $"parameter{(a_StepParameterCount > 0 ? 's' : "")}";
                break;
        }

        // Each group carries one Step attribute with the enum name, for example
        // Step=MonitoringActive, and its type is always Test.
        var attributes = new List<ReportPortal.Client.Abstractions.Models.ItemAttribute>()
        {
            new ReportPortal.Client.Abstractions.Models.ItemAttribute()
                { Key = "Step", Value = a_TestStep.ToString() },
        };
        var stepItemRequest = new ReportPortal.Client.Abstractions.Requests.StartTestItemRequest()
        {
            Name = itemName,
            Description = itemDescription,
            Attributes = attributes,
            Type = ReportPortal.Client.Abstractions.Models.TestItemType.Test,
            StartTime = DateTime.Now,
        };
        return stepItemRequest;
    }
    
    /// <summary>
    /// Group end request. FinishTestStep passes the step's last parameter, so the group ends at
    /// that parameter's end time. No status is set here.
    /// </summary>
    private ReportPortal.Client.Abstractions.Requests.FinishTestItemRequest makeFinishStepItemRequest(
        CExecutionParameterBase a_Parameter)
    {
        var finishRequest = new ReportPortal.Client.Abstractions.Requests.FinishTestItemRequest()
        {
            EndTime = a_Parameter.ParameterEndDateTime
        };
        return finishRequest;
    }

    /// <summary>
    /// Builds the name/value pairs describing one parameter: four common entries, one IgnoreErrors
    /// entry per ignored error, then fields that depend on the step. The step decides the cast, so
    /// the parameter must be the configure, start or watch subtype for that step, otherwise an
    /// InvalidCastException is thrown.
    /// </summary>
    private List<KeyValuePair<string, string>> makeParametersForExecutionParameter(
        CExecutionParameterBase a_Parameter, ETestStep a_TestStep)
    {
        List<KeyValuePair<string, string>> parameters_ = new List<KeyValuePair<string, string>>();
        parameters_.Add(new KeyValuePair<string, string>("Type", a_TestStep.ToString()));
        parameters_.Add(new KeyValuePair<string, string>("Name", a_Parameter.ParameterItem.name));
        // Item id as lowercase hexadecimal with a 0x prefix: itemId 255 formats as 0xFF and is
        // lowered to 0xff.
        parameters_.Add(new KeyValuePair<string, string>("ItemId", $"0x{a_Parameter.ParameterItem.itemId:X}".ToLower()));
        parameters_.Add(new KeyValuePair<string, string>("TreeId", a_Parameter.ParameterItem.treeId.ToString()));

        foreach (var ignoreError in a_Parameter.ParameterItem.IgnoreErrors)
        {
            parameters_.Add(new KeyValuePair<string, string>("IgnoreErrors", ignoreError.SaveName));
        }
        // The three monitoring steps share CExecutionWatchParameter but read different value
        // strings and info objects; only MonitoringActive adds Timeout and PostActiveDelay. Info
        // properties are added only when the matching Has...Infos flag is true, after a
        // Check...Infos=True marker.
        switch (a_TestStep)
        {
            case ETestStep.Config:
                // Config and Start both record the raw value, a delay, a verification flag and the
                // message box checks of their item.
                CExecutionConfigureParameter configParam = (CExecutionConfigureParameter)a_Parameter;
                parameters_.Add(new KeyValuePair<string, string>("Value", configParam.ConfigurationParameterItem.rawValue));
                parameters_.Add(new KeyValuePair<string, string>("Delay", 
                    configParam.ConfigurationParameterItem.PostWriteDelay.ToString()));
                parameters_.Add(new KeyValuePair<string, string>("VerifyRead", 
                    configParam.ConfigurationParameterItem.verifyRead.ToString()));
                appendMessageBoxParameters(ref parameters_, configParam.ConfigurationParameterItem.MessageBoxLanguageData);
                break;
            case ETestStep.Start:
                CExecutionStartParameter startParam = (CExecutionStartParameter)a_Parameter;
                parameters_.Add(new KeyValuePair<string, string>("Value", startParam.StartParameterItem.rawValue));
                parameters_.Add(new KeyValuePair<string, string>("Delay", 
                    startParam.StartParameterItem.PostActionDelay.ToString()));
                parameters_.Add(new KeyValuePair<string, string>("WriteSuccess", 
                    startParam.StartParameterItem.checkWriteSuccess.ToString()));
                appendMessageBoxParameters(ref parameters_, startParam.StartParameterItem.MessageBoxLanguageData);
                break;
            case ETestStep.MonitoringPre:
                CExecutionWatchParameter watchParam = (CExecutionWatchParameter) a_Parameter;
                parameters_.Add(new KeyValuePair<string, string>("Values", watchParam.WatchParameterItem.PreValuesStr));
                parameters_.Add(new KeyValuePair<string, string>("RowDelay", 
                    watchParam.WatchParameterItem.RowDelay.ToString()));
                if (watchParam.WatchParameterItem.HasPreInfos)
                {
                    parameters_.Add(new KeyValuePair<string, string>("CheckPreInfos", "True"));
                    addWatchInfoAttributes(ref parameters_, watchParam.WatchParameterItem.ParameterInfoPre);   
                }
                
                break;
            case ETestStep.MonitoringActive:
                CExecutionWatchParameter watchParam2 = (CExecutionWatchParameter) a_Parameter;
                parameters_.Add(new KeyValuePair<string, string>("Values", watchParam2.WatchParameterItem.ActiveValuesStr));
                parameters_.Add(new KeyValuePair<string, string>("Timeout", 
                    watchParam2.WatchParameterItem.timeOut.ToString()));
                parameters_.Add(new KeyValuePair<string, string>("PostActiveDelay", 
                    watchParam2.WatchParameterItem.PostActiveDelay.ToString()));
                parameters_.Add(new KeyValuePair<string, string>("RowDelay", 
                    watchParam2.WatchParameterItem.RowDelay.ToString()));
                if (watchParam2.WatchParameterItem.HasActiveInfos)
                {
                    parameters_.Add(new KeyValuePair<string, string>("CheckActiveInfos", "True"));
                    addWatchInfoAttributes(ref parameters_, watchParam2.WatchParameterItem.ParameterInfoActive);
                }
                break;
            case ETestStep.MonitoringExpected:
                CExecutionWatchParameter watchParam3 = (CExecutionWatchParameter) a_Parameter;
                parameters_.Add(new KeyValuePair<string, string>("Values", watchParam3.WatchParameterItem.ExpectedValuesStr));
                parameters_.Add(new KeyValuePair<string, string>("RowDelay", 
                    watchParam3.WatchParameterItem.RowDelay.ToString()));
                if (watchParam3.WatchParameterItem.HasExpectedInfos)
                {
                    parameters_.Add(new KeyValuePair<string, string>("CheckExpectedInfos", "True"));
                    addWatchInfoAttributes(ref parameters_, watchParam3.WatchParameterItem.ParameterInfoExpected);
                }
                break;
        }
        return parameters_;
    }

    /// <summary>
    /// Adds the message box expectations for each language entry, with the language code in every
    /// key; language code de, for example, gives MessageBox_de_Title. Each enabled check adds a
    /// Check... marker set to True, followed by its expected text. Null texts are written as empty
    /// strings.
    /// </summary>
    internal static void appendMessageBoxParameters(ref List<KeyValuePair<string, string>> parameters_,
        IEnumerable<CMessageBoxModelData> a_MessageBoxLanguageData)
    {
        foreach (CMessageBoxModelData messageBoxData in a_MessageBoxLanguageData)
        {
            if (messageBoxData.DoCheckTitle)
            {
                parameters_.Add(new KeyValuePair<string, string>($"MessageBox_{messageBoxData.LanguageCode}_CheckTitle", "True"));
                parameters_.Add(new KeyValuePair<string, string>($"MessageBox_{messageBoxData.LanguageCode}_Title", messageBoxData.Title ?? ""));
            }
            if (messageBoxData.DoCheckMainQuestionText)
            {
                parameters_.Add(new KeyValuePair<string, string>($"MessageBox_{messageBoxData.LanguageCode}_CheckMainQuestionText", "True"));
                parameters_.Add(new KeyValuePair<string, string>($"MessageBox_{messageBoxData.LanguageCode}_MainQuestionText", messageBoxData.MainQuestionText ?? ""));
            }
            if (messageBoxData.DoCheckDescription)
            {
                parameters_.Add(new KeyValuePair<string, string>($"MessageBox_{messageBoxData.LanguageCode}_CheckDescription", "True"));
                parameters_.Add(new KeyValuePair<string, string>($"MessageBox_{messageBoxData.LanguageCode}_Description", messageBoxData.Description ?? ""));
            }
            if (messageBoxData.DoCheckComboBoxButtons)
            {
                parameters_.Add(new KeyValuePair<string, string>($"MessageBox_{messageBoxData.LanguageCode}_CheckComboBoxButtons", "True"));
                parameters_.Add(new KeyValuePair<string, string>($"MessageBox_{messageBoxData.LanguageCode}_ComboBoxButtons",
                    messageBoxData.SelectedAvailableButton?.ToString() ?? ""));
            }
            // PressedButton is written for every language entry, whether or not any check is
            // enabled.
            parameters_.Add(new KeyValuePair<string, string>($"MessageBox_{messageBoxData.LanguageCode}_PressedButton", 
                messageBoxData.PressedButton.ToString() ?? ""));
        }
        

    }

    /// <summary>
    /// Copies every public property of the info object whose value is neither null nor empty by
    /// CWatchParameterInfo.IsPropertyEmpty. The property name becomes the key and ToString gives
    /// the value. A null info object adds nothing.
    /// </summary>
    private void addWatchInfoAttributes(ref List<KeyValuePair<string, string>> parameters_, CWatchParameterInfo a_WatchParameterInfo)
    {
        if (a_WatchParameterInfo == null) return;
        PropertyInfo[] properties = a_WatchParameterInfo.GetType().GetProperties();
        foreach (PropertyInfo property in properties)
        {
            object value = property.GetValue(a_WatchParameterInfo);
            if (!CWatchParameterInfo.IsPropertyEmpty(value) && value != null)
            {
                parameters_.Add(new KeyValuePair<string, string>(
                    property.Name, value.ToString()));
            }
        }
    }

    /// <summary>
    /// Request for one parameter item. The test case id is the stored UUID of this step's group,
    /// read when the request is built, so it is whatever that property held at the
    /// StartExecutionParameter call. The pairs from makeParametersForExecutionParameter are sent
    /// both as Parameters and as attributes after the lowercase type attribute.
    /// </summary>
    private ReportPortal.Client.Abstractions.Requests.StartTestItemRequest makeStartParameterItemRequest(
        CExecutionParameterBase a_Parameter, ETestStep a_TestStep)
    {
        var attributes = new List<ReportPortal.Client.Abstractions.Models.ItemAttribute>()
        {
            new ReportPortal.Client.Abstractions.Models.ItemAttribute()
                { Key = "type", Value = a_TestStep.ToString() },
        };

        string testCaseId = "";
        switch (a_TestStep)
        {
            case ETestStep.Config:
                testCaseId = a_Parameter.ExecutionContainerTest.ConfigStepReportportalUuid;
                break;
            case ETestStep.Start:
                testCaseId = a_Parameter.ExecutionContainerTest.StartStepReportportalUuid;
                break;
            case ETestStep.MonitoringPre:
                testCaseId = a_Parameter.ExecutionContainerTest.MonitoringPreStepReportportalUuid;
                break;
            case ETestStep.MonitoringActive:
                testCaseId = a_Parameter.ExecutionContainerTest.MonitoringActiveStepReportportalUuid;
                break;
            case ETestStep.MonitoringExpected:
                testCaseId = a_Parameter.ExecutionContainerTest.MonitoringExpectedStepReportportalUuid;
                break;
            // Here an unhandled step throws NotImplementedException, whereas the step lookups
            // further down throw a plain Exception.
            default:
                throw new NotImplementedException($"Step {a_TestStep} not implemented");
        }
        var parameters = makeParametersForExecutionParameter(a_Parameter, a_TestStep);
        parameters.ForEach(p => 
            attributes.Add(new ReportPortal.Client.Abstractions.Models.ItemAttribute()
                { Key = p.Key, Value = p.Value })) ;

        var itemRequest = new ReportPortal.Client.Abstractions.Requests.StartTestItemRequest()
        {
            Name = a_Parameter.ParameterItem.name,
            Description = a_Parameter.ParameterItem.comment,
            Parameters = parameters,
            Attributes = attributes,
            Type = CTestTypeMapping.GetTestType(a_Parameter, a_TestStep),
            StartTime = a_Parameter.ParameterStartDateTime,
            TestCaseId = testCaseId,
        };
        return itemRequest;
    }
    
    /// <summary>
    /// The casts are discarded. They only check that the parameter matches its step type for
    /// Config, Start and MonitoringPre, throwing InvalidCastException otherwise; other steps are
    /// not checked. The result carries the parameter's end time and mapped status, both captured
    /// now.
    /// </summary>
    private ReportPortal.Client.Abstractions.Requests.FinishTestItemRequest makeFinishParameterItemRequest(
        CExecutionParameterBase a_Parameter, ETestStep a_TestStep)
    {
        switch (a_TestStep)
        {
            case ETestStep.Config:
                _ = (CExecutionConfigureParameter) a_Parameter;
                break;
            case ETestStep.Start:
                _ = (CExecutionStartParameter) a_Parameter;
                break;
            case ETestStep.MonitoringPre:
                _ = (CExecutionWatchParameter) a_Parameter;
                break;
        }
        var finishRequest = new ReportPortal.Client.Abstractions.Requests.FinishTestItemRequest()
        {
            EndTime = a_Parameter.ParameterEndDateTime,
            Status = CExecutionStatusMapping.ToReportPortalStatus(a_Parameter.ExecutionStatus),
        };
        return finishRequest;
    }

    /// <summary>
    /// Builds one log item from one entry. With Expected 5, Actual 4, Title Check and Message too
    /// low, the text is "Expected: 5, Actual: 4, Check: too low". The time is the entry's own
    /// timestamp, and the caller's queued work fills in the item UUID later.
    /// </summary>
    private ReportPortal.Client.Abstractions.Requests.CreateLogItemRequest makeCreateLogItemRequest(
        CLogEntryParameter a_LogEntryParameter)
    {
        string eaLogMessage = $"Expected: {a_LogEntryParameter.Expected}, Actual: {a_LogEntryParameter.Actual}, " +
                              $"{a_LogEntryParameter.Title}: {a_LogEntryParameter.Message}";
        return new ReportPortal.Client.Abstractions.Requests.CreateLogItemRequest()
        {
            Level = CLogLevelMapping.ToReportPortalLevel(a_LogEntryParameter.Level),
            Text = eaLogMessage,
            Time = a_LogEntryParameter.Timestamp
        };
    }

    /// <summary>
    /// Maps a step to the container property that holds that step's group UUID. Each step has its
    /// own property, so different steps of one test get separate groups. Steps outside the five
    /// throw.
    /// </summary>
    private string getUuidPropertyForStep(CExecutionContainerTest a_ExecutionContainer, ETestStep a_TestStep)
    {
        string uuidStepProperty;
        switch (a_TestStep)
        {
            case ETestStep.Config:
                uuidStepProperty = a_ExecutionContainer.ConfigStepReportportalUuid;
                break;
            case ETestStep.Start:
                uuidStepProperty = a_ExecutionContainer.StartStepReportportalUuid;
                break;
            case ETestStep.MonitoringPre:
                uuidStepProperty = a_ExecutionContainer.MonitoringPreStepReportportalUuid;
                break;
            case ETestStep.MonitoringActive:
                uuidStepProperty = a_ExecutionContainer.MonitoringActiveStepReportportalUuid;
                break;
            case ETestStep.MonitoringExpected:
                uuidStepProperty = a_ExecutionContainer.MonitoringExpectedStepReportportalUuid;
                break;
            default:
                throw new Exception($"Unknown Test step {a_TestStep}");
        }
        return uuidStepProperty;
    }
    
    /// <summary>
    /// Write counterpart of getUuidPropertyForStep with the same step-to-property mapping. The two
    /// must stay consistent, or a stored group UUID would be read from the wrong step.
    /// </summary>
    private void setUuidPropertyForStep(CExecutionContainerTest a_ExecutionContainer, ETestStep a_TestStep, 
        string a_Uuid)
    {
        switch (a_TestStep)
        {
            case ETestStep.Config:
                 a_ExecutionContainer.ConfigStepReportportalUuid = a_Uuid;
                break;
            case ETestStep.Start:
                a_ExecutionContainer.StartStepReportportalUuid = a_Uuid;
                break;
            case ETestStep.MonitoringPre:
                a_ExecutionContainer.MonitoringPreStepReportportalUuid = a_Uuid;
                break;
            case ETestStep.MonitoringActive:
                a_ExecutionContainer.MonitoringActiveStepReportportalUuid = a_Uuid;
                break;
            case ETestStep.MonitoringExpected:
                a_ExecutionContainer.MonitoringExpectedStepReportportalUuid = a_Uuid;
                break;
            default:
                throw new Exception($"Unknown Test step {a_TestStep}");
        }
    }
    
    /// <summary>
    /// Selects the container's parameter list for a step. The three monitoring steps each have
    /// their own list.
    /// </summary>
    private IEnumerable<CExecutionParameterBase> getExecutionParametersForStep(CExecutionContainerTest a_ExecutionContainer, ETestStep a_TestStep)
    {
        IEnumerable<CExecutionParameterBase> executionParameterList;
        switch (a_TestStep)
        {
            case ETestStep.Config:
                executionParameterList = a_ExecutionContainer.ExecutionConfigParameters;
                break;
            case ETestStep.Start:
                executionParameterList = a_ExecutionContainer.ExecutionStartParameters;
                break;
            case ETestStep.MonitoringPre:
                executionParameterList = a_ExecutionContainer.PreValuesExecutionParameters;
                break;
            case ETestStep.MonitoringActive:
                executionParameterList = a_ExecutionContainer.ActiveValuesExecutionParameters;
                break;
            case ETestStep.MonitoringExpected:
                executionParameterList = a_ExecutionContainer.ExpectedValuesExecutionParameters;
                break;
            default:
                throw new Exception($"Unknown Test step {a_TestStep}");
        }
        return executionParameterList;
    }

    /// <summary>
    /// Creates the group item for one test step when steps are combined. Nothing happens when steps
    /// are not combined or the step has no parameters, and FinishTestStep skips the same cases.
    /// </summary>
    public void StartTestStep(Funktionstest.CExecutionContainerTest a_ExecutionContainer, ETestStep a_TestStep, 
        bool a_AllowRerun)
    {
        if (!IsConnected) return;
        if (!m_CombineSteps) return;
        IEnumerable<CExecutionParameterBase> executionParameterList = 
            getExecutionParametersForStep(a_ExecutionContainer, a_TestStep);
        
        if (executionParameterList.Count() == 0) return;
        CExecutionParameterBase firstParam = executionParameterList.First();
        string uuidStepProperty = getUuidPropertyForStep(a_ExecutionContainer, a_TestStep);
        // On a rerun with retries and an existing group UUID, no new group is created. The
        // parameters of the new attempt are then nested under the group from the earlier attempt,
        // whose UUID StartExecutionParameter reads from the same property.
        if (a_AllowRerun && firstParam.Retries > 0 && uuidStepProperty != "")
        {
            return;
        }

        var stepItemRequest = makeStartStepItemRequest(firstParam, a_TestStep,
            executionParameterList.Count());

        m_ExecutionQueue.Run(async () =>
        {
            if (a_ExecutionContainer.CurrentReportportalUuid == "")
            {
                string errorMessage =
                    $"Failed to create step for test step '{a_TestStep}', " +
                    $"got empty uuid for parent execution container {a_ExecutionContainer.Name}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new ArgumentException(errorMessage);
            }
            // Read again at run time. Because of the early return above, the retry fields are set
            // only when the group UUID was empty at the call but has been stored by the time the
            // lambda runs.
            string uuidForStepProperty = getUuidPropertyForStep(a_ExecutionContainer, a_TestStep);
            if (a_AllowRerun && firstParam.Retries > 0 && uuidForStepProperty != "")
            {
                stepItemRequest.IsRetry = true;
                stepItemRequest.RetryOf = uuidForStepProperty;
            }
            stepItemRequest.LaunchUuid = a_ExecutionContainer.GetReportportalLaunchUuid();
            string containerUuid = a_ExecutionContainer.CurrentReportportalUuid;
            try
            {
                ReportPortal.Client.Abstractions.Responses.TestItemCreatedResponse response;
                // As in StartTestItem, a container whose UUID equals the launch UUID gets the
                // group as a root item of the launch. Otherwise the group is a child of the
                // container's item.
                if (stepItemRequest.LaunchUuid != containerUuid)
                {
                    response = await m_Service.ClientService.TestItem.StartAsync(
                        containerUuid, stepItemRequest);
                } 
                else 
                {
                    response = await m_Service.ClientService.TestItem.StartAsync(stepItemRequest);
                }
                if (response.Uuid == null ||response.Uuid=="")
                {
                    string errorMessage = $"Failed to create step for test step '{a_TestStep}'" +
                                          $" of test {a_ExecutionContainer.Name}, got empty uuid";
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                    throw new ArgumentException(errorMessage);
                }
                // The new group UUID is stored in the step's own property, where
                // StartExecutionParameter and FinishTestStep read it.
                setUuidPropertyForStep(a_ExecutionContainer, a_TestStep, response.Uuid);
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO, $"Created a step '{a_TestStep}' for test" +
                    $" #{a_ExecutionContainer.Name} with UUID {response.Uuid}", a_ExecutionContainer));
            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to create step for test step '{a_TestStep}'" +
                                      $" of test {a_ExecutionContainer.Name}, Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new Exception(errorMessage);
            }
        });
    }

    /// <summary>
    /// Closes the group item of a step and is skipped under the same conditions as StartTestStep.
    /// There is no check for an empty group UUID, so a missing group reaches the server call and
    /// ends in the catch.
    /// </summary>
    public void FinishTestStep(CExecutionContainerTest a_ExecutionContainer, ETestStep a_TestStep)
    {
        if (!IsConnected) return;
        if (!m_CombineSteps) return;
        IEnumerable<CExecutionParameterBase> executionParameterList = 
            getExecutionParametersForStep(a_ExecutionContainer, a_TestStep);
        if (executionParameterList.Count() == 0) return;
        // The step UUID is read again inside the queued work, so it reflects the step group
        // created by earlier queued work.
        string uuidStepProperty = getUuidPropertyForStep(a_ExecutionContainer, a_TestStep);

        // The end time of the last parameter in the list becomes the group's end time, captured
        // when this method is called.
        var stepItemRequest = makeFinishStepItemRequest(executionParameterList.Last());

        m_ExecutionQueue.Run(async () =>
        {
            uuidStepProperty = getUuidPropertyForStep(a_ExecutionContainer, a_TestStep);
            try
            {
                await m_Service.ClientService.TestItem.FinishAsync(uuidStepProperty, stepItemRequest);
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Finished step '{a_TestStep}' for test" +
                    $" #{a_ExecutionContainer.Name} with UUID {uuidStepProperty}", a_ExecutionContainer));
                
            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to finish step for test step '{a_TestStep}'" +
                                      $" of test {a_ExecutionContainer.Name}, Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionContainer));
                throw new ArgumentException(errorMessage);
            }
        });
    }

    /// <summary>
    /// Starts the item for one parameter, always as a child of a parent item. The parent is the
    /// step group when steps are combined, otherwise the container's own item. The parent UUID is
    /// read at run time, so the group or container work must be queued first.
    /// </summary>
    public void StartExecutionParameter(CExecutionContainerTest a_ExecutionContainer,
        CExecutionParameterBase a_ExecutionParameter, ETestStep a_TestStep, bool a_AllowRerun)
    {
        if (!IsConnected) return;
        var parameterItemRequest = makeStartParameterItemRequest(a_ExecutionParameter, a_TestStep);

        m_ExecutionQueue.Run(async () =>
        {
            string parentUuid = m_CombineSteps
                ? getUuidPropertyForStep(a_ExecutionContainer, a_TestStep)
                : a_ExecutionContainer.CurrentReportportalUuid;
            // An empty parent UUID means the group or container work has not stored one. This is
            // logged and thrown before the try, so it produces a single entry.
            if (parentUuid == "")
            {
                string errorMessage = $"Failed to create sub-step for test step {a_TestStep} " +
                                      $"#{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}, " +
                    "got empty step uuid";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionParameter));
                throw new ArgumentException(errorMessage);
            }
            parameterItemRequest.LaunchUuid = a_ExecutionContainer.GetReportportalLaunchUuid();
            // Retry marking uses the container's Retries together with the parameter's UUID from
            // the previous attempt, so RetryOf points at that earlier parameter item.
            if (a_AllowRerun && a_ExecutionContainer.Retries > 0 && 
                a_ExecutionParameter.CurrentReportportalUuid != "")
            {
                parameterItemRequest.IsRetry = true;
                parameterItemRequest.RetryOf = a_ExecutionParameter.CurrentReportportalUuid;
            }
            try
            {
                var response = await m_Service.ClientService.TestItem.StartAsync(
                    parentUuid, parameterItemRequest);
                if (response.Uuid == null ||response.Uuid=="")
                {
                    string errorMessage = $"Failed to create sub-step for test step {a_TestStep} " +
                                          $"#{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}, " 
                                          + "got empty uuid";
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionParameter));
                    throw new ArgumentException(errorMessage);
                }
                // Stored on the parameter so that FinishExecutionParameter and the log-entry
                // methods can address this item.
                a_ExecutionParameter.CurrentReportportalUuid = response.Uuid;
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Created a sub-step {a_TestStep} for parameter" +
                    $" #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}" +
                    $" with UUID {response.Uuid}", a_ExecutionParameter));
            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to create sub-step for test step {a_TestStep} " +
                                      $"#{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}, " +
                    $"Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionParameter));
                throw new Exception(errorMessage);
            }

        });

    }

    /// <summary>
    /// Finishes the parameter's item with the status and end time captured now. A parameter without
    /// a UUID, for example because its start was skipped or failed, is logged and rejected.
    /// </summary>
    public void FinishExecutionParameter(CExecutionParameterBase a_ExecutionParameter, ETestStep a_TestStep)
    {
        if (!IsConnected) return;
        var parameterItemRequest = makeFinishParameterItemRequest(a_ExecutionParameter, a_TestStep);
        m_ExecutionQueue.Run(async () =>
        {
            if (a_ExecutionParameter.CurrentReportportalUuid == "")
            {
                string errorMessage = $"Failed to finish parameter" +
                                      $" #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}, " +
                                      $"got empty uuid";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionParameter));
                throw new ArgumentException(errorMessage);
            }
            
            try
            {
                await m_Service.ClientService.TestItem.FinishAsync(
                    a_ExecutionParameter.CurrentReportportalUuid, parameterItemRequest);
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Finished parameter #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name} " +
                    $"with UUID {a_ExecutionParameter.CurrentReportportalUuid}",
                    a_ExecutionParameter));
            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to finish parameter #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}, " +
                                      $"Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionParameter));
                throw new ArgumentException(errorMessage);
            }
        });
    }
    
    /// <summary>
    /// Sends one log entry for the parameter's item. The text is built now, while the item UUID is
    /// read when the lambda runs. An empty UUID is not checked here and is left to the server call.
    /// </summary>
    public void CreateLogEntry(CExecutionParameterBase a_ExecutionParameter, CLogEntryParameter logEntry)
    {
        if (!IsConnected) return;
        var logItemRequest = makeCreateLogItemRequest(logEntry);
        m_ExecutionQueue.Run(async () =>
        {
            logItemRequest.TestItemUuid = a_ExecutionParameter.CurrentReportportalUuid;
            try
            {
                var response = await m_Service.ClientService.LogItem.CreateAsync(logItemRequest);
                if (response.Uuid == null || response.Uuid == "")
                {
                    string errorMessage = $"Failed to create a log item {logEntry} for parameter" +
                                          $" #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}, " +
                                          $"got empty uuid";
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionParameter));
                    throw new ArgumentException(errorMessage);
                }
                Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                    $"Created a new log item for parameter " +
                    $" #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name} " +
                    $"with UUID {response.Uuid}",
                    a_ExecutionParameter));

            }
            catch (Exception e)
            {
                string errorMessage = $"Failed to create a log item {logEntry} for parameter" +
                                      $" #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}, " +
                                      $"Exception: {e.Message}";
                Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionParameter));
                throw new ArgumentException(errorMessage);
            }
        });
    }
    
    /// <summary>
    /// Sends every log entry of the parameter in one queued job, with one server call per entry in
    /// list order. The first failure throws out of the loop, so the entries after it are not sent.
    /// </summary>
    public void CreateLogEntries(CExecutionParameterBase a_ExecutionParameter)
    {
        if (!IsConnected) return; 
        Dictionary<CLogEntryParameter, ReportPortal.Client.Abstractions.Requests.CreateLogItemRequest>
            logItemRequests =
                new Dictionary<CLogEntryParameter, ReportPortal.Client.Abstractions.Requests.CreateLogItemRequest>();
        // Requests are built now and keyed by the entry object. Adding the same entry object twice
        // makes Dictionary.Add throw ArgumentException at this point.
        foreach (var logEntry in a_ExecutionParameter.LogEntries)
        {
            var logItemRequest = makeCreateLogItemRequest(logEntry);
            logItemRequests.Add(logEntry, logItemRequest);
        }
        
        m_ExecutionQueue.Run(async () =>
        {
            // LogEntries is enumerated again at run time and each entry is looked up in the
            // dictionary. An entry added after this method was called has no request, so the
            // lookup throws KeyNotFoundException.
            foreach (var logEntry in a_ExecutionParameter.LogEntries)
            {
                var logItemRequest = logItemRequests[logEntry]; 
                logItemRequest.TestItemUuid = a_ExecutionParameter.CurrentReportportalUuid;
                try
                {
                    var response = await m_Service.ClientService.LogItem.CreateAsync(logItemRequest);
                    if (response.Uuid == null || response.Uuid == "")
                    {
                        string errorMessage = $"Failed to create a log item {logEntry} for parameter" +
                                              $" #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}, got empty uuid";
                        Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionParameter));
                        throw new ArgumentException(errorMessage);
                    }
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.INFO,
                        $"Created a new log item for parameter " +
                        $" #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name} " +
                        $"with UUID {response.Uuid}",
                        a_ExecutionParameter));

                }
                catch (Exception e)
                {
                    string errorMessage = $"Failed to create a log item {logEntry} for parameter" +
                                          $" #{a_ExecutionParameter.ParameterItem.id} {a_ExecutionParameter.ParameterItem.name}, " +
                                          $"Exception: {e.Message}";
                    Logs.Add(new RReportPortalLogEntry(ELogLevel.ERROR, errorMessage, a_ExecutionParameter));
                    throw new ArgumentException(errorMessage);
                }
            }
            
        });
    }



    // ##### Utility ##########
    
    private static string TrimUntilSubstring(string original, string substring="AutoTest")
    {
        // Keeps the start of the string up to and including the first occurrence of substring. For
        // example, C:/src/AutoTest/cases/t1.xml becomes C:/src/AutoTest, and a string without the
        // substring is returned whole.
        int index = original.IndexOf(substring);
        if (index >= 0)
        {
            return original.Substring(0, index + substring.Length);
        }
        return original; // Return original string if substring not found
    }
}
