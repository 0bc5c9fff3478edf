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
    /// <summary>
    /// Builds one settings object from session properties and writes the same JSON to each
    /// component folder that the chosen installation type keeps.
    /// </summary>
    public class AppsettingsInstallJsonCreator
    {
        public static ActionResult Create(Session session)
        {
            var appdir = session["APPDIR"];

            // The component paths below are built by plain concatenation, so APPDIR must end with
            // a backslash.
            if (!appdir.EndsWith("\\"))
            {
                appdir += "\\";
            }

            var clientInstallJson = appdir + "DatariosClient\\appsettings.install.json";
            var serviceInstallJson = appdir + "DatariosService\\appsettings.install.json";
            var notificationInstallJson = appdir + "DatariosNotification\\appsettings.install.json";

            try
            {
                var installProp = session["RBGROUP_INSTAL_PROP"];
                var advancedProp = session["RBGROUP_ADVANCED_PROP"];
                var properInstallProp = InstallPropertiesProcessingHelper.GetInstallProp(installProp, advancedProp);

                // An installation type that does not parse fails the action before any file is
                // touched.
                if (!Enum.TryParse(properInstallProp, out TypeOfInstallationEnum typeOfInstallation))
                {
                    return ActionResult.Failure;
                }

                var serverPort = session["PORT_SERVER"];
                var serverIp = session["IP_SERVER"];
                var appDataPath = session["APP_DATA_PATH"];
                var appDataOnUncFolder = session["APP_DATA_PATH_IS_SHARED_B"];
                var datariosServiceDataFolder = session["DATARIOS_SERVICE_DATA_FOLDER"];

                var serverAppSettings = new ServerAppSettingStruct(serverPort, serverIp, datariosServiceDataFolder);
                var serverClientAppSettings = new ServerClientAppSettingStruct(serverPort, serverIp, appDataPath, appDataOnUncFolder);
                var trayCenterAppAppSettings = new TrayCenterAppAppSettingStruct(serverPort, serverIp);

                AppsettingsInstallJsonStruct structForFileCreation = new AppsettingsInstallJsonStruct(serverAppSettings, serverClientAppSettings, trayCenterAppAppSettings);

                // Existing files are removed first, so that a folder not written below is left
                // with no install json.
                AppsettingsInstallJsonRemover.TryDeleteFile(clientInstallJson);
                AppsettingsInstallJsonRemover.TryDeleteFile(serviceInstallJson);
                AppsettingsInstallJsonRemover.TryDeleteFile(notificationInstallJson);

                // Every type except Client gets the service file, so Typical writes all
                // three files.
                if (typeOfInstallation.ToString() != TypeOfInstallationEnum.Client.ToString())
                {
                    File.WriteAllText(appdir + "DatariosService\\appsettings.install.json", JsonConvert.SerializeObject(structForFileCreation), Encoding.UTF8);
                }

                if (typeOfInstallation.ToString() != TypeOfInstallationEnum.Server.ToString())
                {
                    File.WriteAllText(appdir + "DatariosClient\\appsettings.install.json", JsonConvert.SerializeObject(structForFileCreation), Encoding.UTF8);
                    File.WriteAllText(appdir + "DatariosNotification\\appsettings.install.json", JsonConvert.SerializeObject(structForFileCreation), Encoding.UTF8);
                }

                // The folders of the components that the type leaves out are removed with whatever
                // files they still hold.
                if (typeOfInstallation.ToString() == TypeOfInstallationEnum.Server.ToString())
                {
                    if (Directory.Exists(appdir + "DatariosClient"))
                        Directory.Delete(appdir + "DatariosClient", true);

                    if (Directory.Exists(appdir + "DatariosNotification"))
                        Directory.Delete(appdir + "DatariosNotification", true);
                }

                if (typeOfInstallation.ToString() == TypeOfInstallationEnum.Client.ToString() && Directory.Exists(appdir + "DatariosService"))
                {
                    Directory.Delete(appdir + "DatariosService", true);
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
