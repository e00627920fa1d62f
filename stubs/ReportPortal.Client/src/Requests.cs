// Stand-in for the ReportPortal client library (not served here): the requests of the automated
// test add-on.
using System;
using System.Collections.Generic;
using ReportPortal.Client.Abstractions.Models;

namespace ReportPortal.Client.Abstractions.Requests
{
    public class StartLaunchRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime StartTime { get; set; }
        public bool IsRerun { get; set; }
        public string RerunOfLaunchUuid { get; set; }
        public IList<ItemAttribute> Attributes { get; set; }
    }

    public class FinishLaunchRequest
    {
        public DateTime EndTime { get; set; }
    }

    public class StartTestItemRequest
    {
        public string LaunchUuid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string CodeReference { get; set; }
        public string TestCaseId { get; set; }
        public bool IsRetry { get; set; }
        public string RetryOf { get; set; }
        public DateTime StartTime { get; set; }
        public TestItemType Type { get; set; }
        public IList<ItemAttribute> Attributes { get; set; }
        public IList<KeyValuePair<string, string>> Parameters { get; set; }
    }

    public class FinishTestItemRequest
    {
        public string LaunchUuid { get; set; }
        public DateTime EndTime { get; set; }
        public Status Status { get; set; }
        public string Description { get; set; }
        public IList<ItemAttribute> Attributes { get; set; }
    }

    public class LogItemAttach
    {
        public string Name { get; set; }
        public string MimeType { get; set; }
        public byte[] Data { get; set; }
    }

    public class CreateLogItemRequest
    {
        public string LaunchUuid { get; set; }
        public string TestItemUuid { get; set; }
        public DateTime Time { get; set; }
        public LogLevel Level { get; set; }
        public string Text { get; set; }
        public LogItemAttach Attach { get; set; }
    }
}
