// Stand-in for the ReportPortal client library (not served here): the answers of the server.
namespace ReportPortal.Client.Abstractions.Responses
{
    public class UserResponse
    {
        public string Fullname { get; set; }
        public string Email { get; set; }
        /// <summary>The user's projects by name.</summary>
        public System.Collections.Generic.Dictionary<string, AssignedProjectResponse> AssignedProjects { get; set; } = new System.Collections.Generic.Dictionary<string, AssignedProjectResponse>();
    }

    public class AssignedProjectResponse
    {
        public string ProjectRole { get; set; }
    }

    public class ProjectResponse
    {
        public string Name { get; set; }
    }

    public class LaunchCreatedResponse
    {
        public string Uuid { get; set; }
        public string Link { get; set; }
    }

    public class LaunchFinishedResponse
    {
        public string Uuid { get; set; }
        public string Link { get; set; }
    }

    public class TestItemCreatedResponse
    {
        public string Uuid { get; set; }
    }

    public class MessageResponse
    {
        public string Info { get; set; }
    }

    public class LogItemCreatedResponse
    {
        public string Uuid { get; set; }
    }
}
