using ReportPortal.Client;
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal
{
    /// <summary>
    /// Class which provides functionalities to establish a connection with
    /// reportportal and to send reportportal logs.
    /// </summary>
    public class CReportPortalService
    {
        private Service m_Service;

        /// <summary>
        /// Frontend url to get links
        /// </summary>
        private string m_FrontendUri;

        /// <summary>
        /// Api url
        /// </summary>
        private string m_ApiUri;

        /// <summary>
        /// Project name
        /// </summary>
        private string m_Project;

        /// <summary>
        /// User uuid for authentification
        /// </summary>
        private string m_UserUuid;

        /// <summary>
        /// Get reference the the reportportal connection service
        /// </summary>
        public Service ClientService => m_Service;

        /// <summary>
        /// Url for the report portal service
        /// </summary>
        public string Uri => m_ApiUri;

        /// <summary>
        /// Name of the project
        /// </summary>
        public string Project => m_Project;

        /// <summary>
        /// Uuid of the user
        /// </summary>
        public string UserUuid => m_UserUuid;

        public CReportPortalService(string a_ApiUri, string a_Project, string a_UserUuid)
        {
            m_FrontendUri = a_ApiUri.TrimEnd('/').TrimEnd(new []{'a','p', 'i'}) + "ui";
            m_ApiUri = a_ApiUri;
            m_Project = a_Project;
            m_UserUuid = a_UserUuid;
            // System.Uri throws UriFormatException here if the API address is not a valid absolute
            // URI.
            m_Service = new global::ReportPortal.Client.Service(new System.Uri(a_ApiUri), a_Project, a_UserUuid);
        }

        /// <summary>
        /// Make a url for the user profile
        /// </summary>
        public string MyProfileUrl()
        {
            return m_FrontendUri + "/#user-profile";
        }

        /// <summary>
        /// Make a url for a project dashboard
        /// </summary>
        public string MakeProjectUrl(string a_ProjectName)
        {
            return m_FrontendUri + "/#" + a_ProjectName + "/dashboard";
        }

        /// <summary>
        /// Without a project name, the link uses the project this service was created for.
        /// </summary>
        public string MakeLaunchUrl(string a_LaunchUuid, string a_ProjectName = null)
        {
            a_ProjectName = a_ProjectName ?? m_Project;
            return m_FrontendUri + "/#" + a_ProjectName + "/launches/all/" + a_LaunchUuid;
        }
    }
}
