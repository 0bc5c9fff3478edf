/*
 * Checks that each installed part reports the same version as the main version in
 * InstallationInfo, choosing the parts to check from the installation type. Each compare method
 * appends one message per differing part and passes out the trimmed messages. It returns true when
 * those messages are empty.
 */
using System;
using System.Text;
using DesktopApp.Install.CA.Common.Entities;
using DesktopApp.Install.CA.Common.Enums;
using DesktopApp.Install.CA.Common.Extensions;
using DesktopApp.Install.CA.Common.Resources;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public class VersionsCheckHelper
    {
        /// <summary>
        /// The client and complete installations are checked against the Landario version. Any
        /// unlisted type is treated as complete.
        /// </summary>
        public static bool CompareVersionsDecision(InstallationInfo installation, out string error)
        {
            // A server installation checks only the service version.
            switch (installation.TypeOfInstallation)
            {
                case TypeOfInstallationEnum.Client:
                    return ClientVersionCompare(installation.DatariosVersion,
                        installation.ClientVersion, installation.NotificationVersion, out error);
                case TypeOfInstallationEnum.Server:
                    return ServerVersionCompare(installation.DatariosVersion, installation.ServiceVersion, out error);
                default:
                    // This branch passes every version, so all three must match to pass; a null
                    // part counts as a mismatch, not an error.
                    return CompleteVersionCompare(installation.DatariosVersion, installation.ClientVersion,
                        installation.NotificationVersion, installation.ServiceVersion, out error);
            }
        }

        /// <summary>
        /// The service version is not looked at for a client installation.
        /// </summary>
        private static bool ClientVersionCompare(string landarioVersion, string clientVersion,
            string notificationVersion, out string error)
        {
            var stringBuilder = new StringBuilder();
            // Comparisons are exact ordinal string matches, so "1.0" and "1.0.0" differ. A null
            // landarioVersion throws.
            if (!landarioVersion.Equals(clientVersion))
            {
                stringBuilder.AppendLine(InstallationCheckResources.LandarioClientVersionIsWrong);
            }

            if (!landarioVersion.Equals(notificationVersion))
            {
                stringBuilder.AppendLine(InstallationCheckResources.LandarioNotificationVersionIsWrong);
            }

            // Trimming removes the last line break, so a single mismatch yields just that message.
            error = stringBuilder.TrimEndOfLine();
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Nothing here catches exceptions, so a null main version propagates out of
        /// CompareVersionsDecision.
        /// </summary>
        private static bool ServerVersionCompare(string landarioVersion, string serviceVersion, out string error)
        {
            var stringBuilder = new StringBuilder();
            if (!landarioVersion.Equals(serviceVersion))
            {
                stringBuilder.AppendLine(InstallationCheckResources.LandarioServiceVersionIsWrong);
            }

            error = stringBuilder.TrimEndOfLine();
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Checks all three parts in the order client, notification, service. With main 2.1,
        /// notification 2.0 and service null, the error holds the notification and service
        /// messages.
        /// </summary>
        private static bool CompleteVersionCompare(string landarioVersion, string clientVersion,
            string notificationVersion, string serviceVersion, out string error)
        {
            var stringBuilder = new StringBuilder();
            if (!landarioVersion.Equals(clientVersion))
            {
                stringBuilder.AppendLine(InstallationCheckResources.LandarioClientVersionIsWrong);
            }

            if (!landarioVersion.Equals(notificationVersion))
            {
                stringBuilder.AppendLine(InstallationCheckResources.LandarioNotificationVersionIsWrong);
            }

            if (!landarioVersion.Equals(serviceVersion))
            {
                stringBuilder.AppendLine(InstallationCheckResources.LandarioServiceVersionIsWrong);
            }

            error = stringBuilder.TrimEndOfLine();
            return string.IsNullOrEmpty(error);
        }
    }
}
