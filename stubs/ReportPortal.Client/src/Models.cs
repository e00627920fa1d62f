// Stand-in for the ReportPortal client library (not served here): the models the automated test
// add-on sends, as JSON to the server given by its address.
namespace ReportPortal.Client.Abstractions.Models
{
    public class ItemAttribute
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }

    public enum TestItemType
    {
        Suite,
        Test,
        Step,
        BeforeMethod,
        AfterMethod
    }

    public enum Status
    {
        InProgress,
        Passed,
        Failed,
        Skipped,
        Interrupted,
        Cancelled,
        Info,
        Warn
    }
}
