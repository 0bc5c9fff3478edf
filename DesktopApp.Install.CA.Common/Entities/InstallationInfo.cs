/*
 * Holds the values gathered about an installation in one mutable object: cloud endpoints, target
 * directory, installation type and process, component versions, server address, shared folder
 * settings, executable lists, service details and collected error text.
 */
using DesktopApp.Install.CA.Common.Enums;
using System.Collections.Generic;
using System.Text;

namespace DesktopApp.Install.CA.Common.Entities
{
    public class InstallationInfo
    {
        public string CloudApiClientUrl { get; set; }
        public string CloudApiClientPageSizeCloudApi { get; set; }		
        public string CloudNotificationClientCloudApiUrl { get; set; }
        public string CloudNotificationClientEventHubUrl { get; set; }
        public string AppDir { get; set; }
        public TypeOfInstallationEnum TypeOfInstallation { get; set; }
        public InstallationProcessEnum InstallationProcess { get; set; }
        public string DatariosVersion { get; set; }
        public string ClientVersion { get; set; }
        public string NotificationVersion { get; set; }
        public string ServiceVersion { get; set; }
        public string User { get; set; }
        /// <summary>
        /// The port is a string, like the Port properties of the JSON entity classes.
        /// </summary>
        public string PortServer { get; set; }
        public string IpServer { get; set; }
        public string SharedFolderPath { get; set; }
        public string SharedFolderIsShared { get; set; }
        public string UncDatariosAppDataPath { get; set; }
        /// <summary>
        /// The four lists start empty rather than null, so callers can add to them or enumerate
        /// them straight away.
        /// </summary>
        public IList<string> DatariosExeFiles { get; set; } = new List<string>();
        public IList<string> ClientExeFiles { get; set; } = new List<string>();
        public IList<string> NotificationExeFiles { get; set; } = new List<string>();
        public IList<string> ServiceExeFiles { get; set; } = new List<string>();
        public string ServiceName { get; set; }
        public string ServiceLoggedOnAsUser { get; set; }
        /// <summary>
        /// Unlike the lists, ErrorText has no initializer and stays null until assigned.
        /// </summary>
        public StringBuilder ErrorText { get; set; }
    }
}
