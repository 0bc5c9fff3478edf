/*
 * Writes the per-component install settings JSON files into the application directory and removes
 * component folders that the chosen installation type leaves out. It reads the directory, install
 * type, server address, port and data-folder properties from the session and packs them into one
 * combined struct. It deletes any earlier files, then writes that same serialized struct to each
 * file the type needs. Any exception triggers another attempt to delete all three files and yields
 * Failure.
 */
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Enums;
using DesktopApp.Install.CA.Common.Helpers;
using DesktopApp.Install.CA.Common.Structs;

using Microsoft.Deployment.WindowsInstaller;

using Newtonsoft.Json;

using System;
using System.IO;
using System.Text;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    public class AppsettingsInstallJsonCreator
    {
        public static ActionResult Create(Session session)
        {
            // The directory is read and given a trailing backslash before the try, so the catch
            // can reuse the three derived paths. For example, C:\App becomes C:\App\ before the
            // relative paths are appended.
            var appdir = session[CustomActionsConstants.SessionAppDirString];

            if (!appdir.EndsWith("\\"))
            {
                appdir += "\\";
            }

            var clientInstallJson = appdir + InstalationCheckConstants.DatariosClientAppsettingInstallJsonPath;
            var serviceInstallJson = appdir + InstalationCheckConstants.DatariosServiceAppsettingInstallJsonPath;
            var notificationInstallJson = appdir + InstalationCheckConstants.DatariosNotificationAppsettingInstallJsonPath;

            try
            {
                var installProp = session[CustomActionsConstants.SessionInstallProp];
                var advancedProp = session[CustomActionsConstants.SessionAdvancedInstallProp];
                // The effective type comes from combining the basic and advanced install
                // properties. A value that does not name a TypeOfInstallationEnum member returns
                // Failure before any file is touched.
                var properInstallProp = InstallPropertiesProcessingHelper.GetInstallProp(installProp, advancedProp);

                if (!Enum.TryParse(properInstallProp, out TypeOfInstallationEnum typeOfInstallation))
                {
                    return ActionResult.Failure;
                }

                var serverPort = session[CustomActionsConstants.SessionPort];
                var serverIp = session[CustomActionsConstants.SessionIP];
                var appDataPath = session[CustomActionsConstants.SessionAppDataPath];
                var appDataOnUncFolder = session[CustomActionsConstants.SessionAppDataPathIsShared];
                var datariosServiceDataFolder = session[CustomActionsConstants.SessionUncDatariosAppDataPath];

                var serverAppSettings = new ServerAppSettingStruct(serverPort, serverIp, datariosServiceDataFolder);
                var serverClientAppSettings = new ServerClientAppSettingStruct(serverPort, serverIp, appDataPath, appDataOnUncFolder);
                var trayCenterAppAppSettings = new TrayCenterAppAppSettingStruct(serverPort, serverIp);

                // All three files receive this same object, so each contains the server, client
                // and tray sections regardless of which component reads it.
                AppsettingsInstallJsonStruct structForFileCreation = new AppsettingsInstallJsonStruct(serverAppSettings, serverClientAppSettings, trayCenterAppAppSettings);

                // Clearing first means a file the current type does not write cannot survive from
                // an earlier run, such as a service file left over when switching to Client.
                AppsettingsInstallJsonRemover.TryDeleteFile(clientInstallJson);
                AppsettingsInstallJsonRemover.TryDeleteFile(serviceInstallJson);
                AppsettingsInstallJsonRemover.TryDeleteFile(notificationInstallJson);

                // Every type except Client gets the service file, so Typical writes all
                // three files.
                if (typeOfInstallation != TypeOfInstallationEnum.Client)
                {
                    File.WriteAllText(appdir + InstalationCheckConstants.DatariosServiceAppsettingInstallJsonPath, JsonConvert.SerializeObject(structForFileCreation), Encoding.UTF8);
                }

                // Every type except Server writes the client and notification files. Together with
                // the service file above, Server ends with one file and Client with two.
                if (typeOfInstallation != TypeOfInstallationEnum.Server)
                {
                    File.WriteAllText(appdir + InstalationCheckConstants.DatariosClientAppsettingInstallJsonPath, JsonConvert.SerializeObject(structForFileCreation), Encoding.UTF8);
                    File.WriteAllText(appdir + InstalationCheckConstants.DatariosNotificationAppsettingInstallJsonPath, JsonConvert.SerializeObject(structForFileCreation), Encoding.UTF8);
                }

                // The folders of the components that the type leaves out are removed with whatever
                // files they still hold.
                if (typeOfInstallation == TypeOfInstallationEnum.Server)
                {
                    if (Directory.Exists(appdir + InstalationCheckConstants.DatariosClientExe))
                        Directory.Delete(appdir + InstalationCheckConstants.DatariosClientExe, true);

                    if (Directory.Exists(appdir + InstalationCheckConstants.DatariosNotificationExe))
                        Directory.Delete(appdir + InstalationCheckConstants.DatariosNotificationExe, true);
                }

                // Directory.Delete with true removes the folder and its contents. Types other than
                // Server and Client keep every component folder.
                if (typeOfInstallation == TypeOfInstallationEnum.Client && Directory.Exists(appdir + InstalationCheckConstants.DatariosServiceExe))
                {
                    Directory.Delete(appdir + InstalationCheckConstants.DatariosServiceExe, true);
                }


                return ActionResult.Success;
            }
            catch (Exception)
            {
                AppsettingsInstallJsonRemover.TryDeleteFile(clientInstallJson);
                AppsettingsInstallJsonRemover.TryDeleteFile(serviceInstallJson);
                AppsettingsInstallJsonRemover.TryDeleteFile(notificationInstallJson);

                return ActionResult.Failure;
            }
        }
    }
}
