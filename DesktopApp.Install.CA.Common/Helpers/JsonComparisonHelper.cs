/*
 * Compares a deserialized settings object against the values the installer expects. Each method
 * appends a message for every mismatch, passes out the trimmed text, and returns true exactly when
 * that text is empty. Any exception, such as a missing settings section, is caught and turned into
 * false, with the exception text as the error. Checks that use Equals call it on the settings
 * value, so a null there throws. Checks that use == report a null as an ordinary mismatch.
 */
using System;
using System.IO;
using System.Text;
using DesktopApp.Install.CA.Common.Entities.AppsettingsInstallJsonEntities;
using DesktopApp.Install.CA.Common.Extensions;
using DesktopApp.Install.CA.Common.Resources;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public  class JsonComparisonHelper
    {
        /// <summary>
        /// Checks the server port and data path. The folder's existence is tested only when the
        /// path matches, so a wrong path gives one message rather than two.
        /// </summary>
        public static bool ServerAppJsonCompare(AppsettingsInstallJson appsettings, string portServer,
            string uncLandarioAppDataPath, out string error)
        {
            var stringBuilder = new StringBuilder();
            try
            {
                if (!appsettings.Server.Port.Equals(portServer))
                {
                    // Heading and detail are joined with \n inside one AppendLine, so this entry
                    // spans two lines.
                    stringBuilder.AppendLine(InstallationCheckResources.PortIsWrong + "\n" +
                                             InstallationCheckResources.Expected + " " + InstallationCheckResources.Port + ": " + portServer + " " +
                                             InstallationCheckResources.Set + " " +InstallationCheckResources.Port+": "+ appsettings.Server.Port);
                }

                // The path comparison is exact, so a trailing backslash or different letter case
                // counts as wrong.
                if (!appsettings.Server.UncDatariosAppDataPath.Equals(uncLandarioAppDataPath))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.UncLandarioAppDataIsWrong + "\n" +
                                             InstallationCheckResources.ExpectedThirdPersonItGramar + " " + InstallationCheckResources.Placement + ": " + uncLandarioAppDataPath + "\n" +
                                             InstallationCheckResources.SetThirdPersonItGramar + " " + InstallationCheckResources.Placement+": "+ appsettings.Server.UncDatariosAppDataPath);
                }
                else if (!new DirectoryInfo(appsettings.Server.UncDatariosAppDataPath).Exists)
                {
                    // Reached when the path matches but DirectoryInfo.Exists is false, which it
                    // also reports for an unreachable share or denied access.
                    stringBuilder.AppendLine(InstallationCheckResources.UncLandarioAppDataDoesNotExist ?? "");
                }

                // Trimming drops the final line break, so no mismatches leave an empty string and
                // a true result.
                error = stringBuilder?.TrimEndOfLine();
                return string.IsNullOrEmpty(error);
            }
            catch (Exception e)
            {
                // ToString gives the type, message and stack trace, so this error is far longer
                // than a mismatch message and carries no resource heading.
                error = e.ToString();
                return false;
            }

        }
        /// <summary>
        /// Checks four client-side values: port, server address, shared folder and its shared
        /// state. Each mismatch writes a heading line, and every check except the shared-state one
        /// also adds an expected-versus-set line.
        /// </summary>
        public static bool ServerClientJsonCompare(AppsettingsInstallJson appsettings, string portServer,
            string serverIp, string sharedFolder, string sharedFolderIsShared, out string clientError)
        {
            var stringBuilder = new StringBuilder();
            try
            {
                if (!appsettings.ServerClient.Port.Equals(portServer))
                {
                    // Here heading and detail are separate AppendLine calls, which give the same
                    // two-line layout as the joined form above.
                    stringBuilder.AppendLine(InstallationCheckResources.PortIsWrong??"");
                    stringBuilder.AppendLine(InstallationCheckResources.Expected + " " + InstallationCheckResources.Port + ": " + portServer + " " +
                                             InstallationCheckResources.Set + " " + InstallationCheckResources.Port+ ": " + appsettings.ServerClient.Port);
                }
                // An address and a host name for the same machine count as different.
                if (!appsettings.ServerClient.ServerIp.Equals(serverIp))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.IPIsWrong??"");
                    stringBuilder.AppendLine(InstallationCheckResources.ExpectedThirdPersonGramar + " " + InstallationCheckResources.IP + ": " + serverIp + " " +
                                             InstallationCheckResources.SetThirdPersonGramar + " " + InstallationCheckResources.IP+": "+ appsettings.ServerClient.ServerIp);
                }
                // The client folder must equal sharedFolder as given; no path normalization is
                // done.
                if (!appsettings.ServerClient.UncDatariosClientAppDataPath.Equals(sharedFolder))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.ServerClientUncLandarioClientAppDataPathIsWrong??"");
                    stringBuilder.AppendLine(InstallationCheckResources.ExpectedThirdPersonGramar + " " + InstallationCheckResources.Folder + ": " +sharedFolder + " " +
                                             InstallationCheckResources.SetThirdPersonGramar + " " + InstallationCheckResources.Folder+": "+ appsettings.ServerClient.UncDatariosClientAppDataPath);
                }
                if (!appsettings.ServerClient.UncDatariosClientAppDataPathIsShared.Equals(sharedFolderIsShared))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.SharedFolderIsNotShared??"");
                }

                clientError = stringBuilder?.TrimEndOfLine();
                return string.IsNullOrEmpty(clientError);
            }
            catch (Exception e)
            {
                clientError = e.ToString();
                return false;
            }



        }

        /// <summary>
        /// Checks the tray app's port and server address. With ==, a null setting counts as a
        /// mismatch instead of throwing, while a missing TrayCenterApp section still throws and is
        /// caught.
        /// </summary>
        public static bool TrayCenterAppJsonCompare(AppsettingsInstallJson appsettings, string portServer,
            string serverIp, out string trayCenterAppError)
            {
            var stringBuilder = new StringBuilder();
            try
            {
                if (!(appsettings.TrayCenterApp.Port == portServer))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.PortIsWrong??"");
                    stringBuilder.AppendLine(InstallationCheckResources.Expected + " " + InstallationCheckResources.Port + ": " + portServer + " " +
                                             InstallationCheckResources.Set + " " + InstallationCheckResources.Port + ": " + appsettings.TrayCenterApp.Port);
                }
                if (!(appsettings.TrayCenterApp.ServerIp == serverIp))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.IPIsWrong??"");
                    stringBuilder.AppendLine(InstallationCheckResources.ExpectedThirdPersonGramar + " " + InstallationCheckResources.IP + ": " + serverIp + " " +
                                             InstallationCheckResources.SetThirdPersonGramar + " " + InstallationCheckResources.IP+": "+ appsettings.TrayCenterApp.ServerIp);
                }

                trayCenterAppError = stringBuilder?.TrimEndOfLine();
                return string.IsNullOrEmpty(trayCenterAppError);
            }
            catch (Exception e)
            {
                trayCenterAppError = e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Takes a different settings type and checks the cloud API address and page size, plus the
        /// notification client's API and event hub addresses. If only the event hub address
        /// differs, err holds two lines: its heading, then the expected and set values.
        /// </summary>
        public static bool AppsettingsCompare(Entities.AppsettingsJsonEntities.AppsettingsJson appsettings, string cloudApiClientUrl, 
            string cloudApiClientPageSizeCloudApi, string cloudNotificationClientCloudApiUrl, string cloudNotificationClientEventHubUrl, out string err)
        {
            err = string.Empty;
            var stringBuilder = new StringBuilder();
            try
            {
                if (!(appsettings.CloudApiClient.Url == cloudApiClientUrl))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.CloudApiClientUrlIsWrong ?? "");
                    stringBuilder.AppendLine(InstallationCheckResources.ExpectedThirdPersonGramar + " " + InstallationCheckResources.CloudApiClientUrl + ": " + cloudApiClientUrl + " " +
                                             InstallationCheckResources.SetThirdPersonGramar + " " + InstallationCheckResources.CloudApiClientUrl+": "+ appsettings.CloudApiClient.Url);
                }
                // The page size is compared as text, so 50 and 050 differ.
                if (!(appsettings.CloudApiClient.PageSizeCloudApi == cloudApiClientPageSizeCloudApi))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.CloudApiClientPageSizeCloudApiIsWrong??"");
                    stringBuilder.AppendLine(InstallationCheckResources.ExpectedThirdPersonGramar + " " + InstallationCheckResources.CloudApiClientPageSizeCloudApi + ": " + cloudApiClientPageSizeCloudApi + " " +
                                             InstallationCheckResources.SetThirdPersonGramar + " " + InstallationCheckResources.CloudApiClientPageSizeCloudApi+": "+ appsettings.CloudApiClient.PageSizeCloudApi);
                }
                // These two addresses belong to CloudNotificationClient, so a missing section
                // there throws and is caught.
                if (!(appsettings.CloudNotificationClient.CloudApiUrl == cloudNotificationClientCloudApiUrl))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.cloudNotificationClientCloudApiUrlIsWrong??"");
                    stringBuilder.AppendLine(InstallationCheckResources.ExpectedThirdPersonGramar + " " + InstallationCheckResources.cloudNotificationClientCloudApiUrl + ": "+cloudNotificationClientCloudApiUrl+" " +
                                             InstallationCheckResources.SetThirdPersonGramar + " " + InstallationCheckResources.cloudNotificationClientCloudApiUrl+": "+ appsettings.CloudNotificationClient.CloudApiUrl);
                }
                if (!(appsettings.CloudNotificationClient.EventHubUrl == cloudNotificationClientEventHubUrl))
                {
                    stringBuilder.AppendLine(InstallationCheckResources.cloudNotificationClientEventHubUrlIsWrong??"");
                    stringBuilder.AppendLine(InstallationCheckResources.ExpectedThirdPersonGramar + " " + InstallationCheckResources.cloudNotificationClientEventHubUrl + ": " + cloudNotificationClientEventHubUrl + " " +
                                             InstallationCheckResources.SetThirdPersonGramar + " " + InstallationCheckResources.cloudNotificationClientEventHubUrl+": "+ appsettings.CloudNotificationClient.EventHubUrl);
                }
                err = stringBuilder?.TrimEndOfLine();
                return string.IsNullOrEmpty(err);
            }
            catch (Exception e)
            {
                err = e.ToString();
                return false;
            }
        }
    }
}
