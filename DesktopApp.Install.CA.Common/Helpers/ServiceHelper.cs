/*
 * Inspects one Windows service: whether it is installed, whether it is running, and which account
 * it runs under. The account is read by an embedded PowerShell script through GetPropertyHelper.
 * ServiceIsCorrect runs all three checks, collects a message for each failure, and returns true
 * when the trimmed messages are empty.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Extensions;
using DesktopApp.Install.CA.Common.Resources;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public class ServiceHelper
    {
        /// <summary>
        /// The script is asked about the service on the local machine.
        /// </summary>
        public static string GetUserWhoRunsService(string serviceName)
        {
            // Names and values alternate because GetPropertyFromPSScript reads the array in pairs.
            var parametres = new object[] { InstalationCheckConstants.ServiceParam, serviceName, InstalationCheckConstants.ComputerParam, Environment.MachineName };
            var user = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetServiceLogOnAsScriptPath, parametres);
            return user;
        }

        public static bool ServiceExists(string serviceName)
        {
            // Matches the service key name, not the display name, with a case-sensitive
            // comparison.
            return ServiceController.GetServices().Any(serviceController => serviceController.ServiceName.Equals(serviceName));
        }

        public static bool ServiceIsRunningMethod(string serviceName)
        {
            using (var sc = new ServiceController
            {
                ServiceName = serviceName
            })
            {
                // ServiceExists runs first, so Status, which throws for an unknown service, is
                // read only for an installed one.
                return ServiceExists(serviceName) && sc.Status == ServiceControllerStatus.Running;
            }
        }

        public static bool ServiceIsCorrect(string serviceName, string user, out string error)
        {
            var stringBuilder = new StringBuilder();
            if (!ServiceExists(serviceName))
            {
                stringBuilder.AppendLine(InstallationCheckResources.ServiceDoesntExist);
            }
            // A missing service also fails this check, so it produces both messages.
            if (!ServiceIsRunningMethod(serviceName))
            {
                stringBuilder.AppendLine(InstallationCheckResources.ServiceIsNotRunning);
            }

            // A script that fails gives an empty string, which then mismatches any expected user.
            var actualUser = GetUserWhoRunsService(serviceName);
            if (actualUser.StartsWith(".\\"))
            {
                // Local accounts written as .\name become MACHINE\name; for example, .\svc on PC1
                // gives PC1\svc, to match the expected form.
                actualUser = Environment.MachineName + "\\" + actualUser.Substring(2);
            }
            // A null or empty user skips the account check, and letter case is ignored.
            if (!string.IsNullOrEmpty(user) && !String.Equals(user, actualUser, StringComparison.InvariantCultureIgnoreCase) )
            {
                stringBuilder.AppendLine(InstallationCheckResources.ServiceWrongUser + "\n" +
                                         InstallationCheckResources.Expected + " " + InstallationCheckResources.User + ": " + user + " " +
                                         InstallationCheckResources.Set + " " + InstallationCheckResources.User+": "+ actualUser);
            }

            error = stringBuilder.TrimEndOfLine();
            return string.IsNullOrEmpty(error);
        }
    }
}
