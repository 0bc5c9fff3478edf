/*
 * Deletes the three install settings JSON files from the application directory. It does this both
 * as a custom action of its own and through TryDeleteFile, which the creator calls before writing
 * and after a failure.
 */
using DesktopApp.Install.CA.Common.Constants;
using Microsoft.Deployment.WindowsInstaller;

using System;
using System.IO;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    public class AppsettingsInstallJsonRemover
    {
        public static ActionResult Remove(Session session)
        {
            try
            {
                var basicAppdir = session[CustomActionsConstants.SessionAppDirString];
                // The paths are plain concatenation, so the directory property must already end
                // with a separator for the files to be found inside it.
                var clientInstallJson = basicAppdir + InstalationCheckConstants.DatariosClientAppsettingInstallJsonPath;
                var serviceInstallJson = basicAppdir + InstalationCheckConstants.DatariosServiceAppsettingInstallJsonPath;
                var notificationInstallJson = basicAppdir + InstalationCheckConstants.DatariosNotificationAppsettingInstallJsonPath;


                TryDeleteFile(clientInstallJson);
                TryDeleteFile(serviceInstallJson);
                TryDeleteFile(notificationInstallJson);

                return ActionResult.Success;
            }
            catch (Exception)
            {
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// A missing file is skipped without error, but a deletion that fails still throws to the
        /// caller.
        /// </summary>
        public static void TryDeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
