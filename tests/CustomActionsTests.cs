using System;
using System.IO;
using DesktopApp.Install.CA.CustomActionProvider;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace DesktopApp.Install.CA.Tests
{
    public class CustomActionsTests : IDisposable
    {
        private readonly string appDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";

        public CustomActionsTests()
        {
            foreach (var folder in new[] { "DatariosClient", "DatariosNotification", "DatariosService" })
            {
                Directory.CreateDirectory(appDir + folder);
            }
        }

        public void Dispose()
        {
            Directory.Delete(appDir, true);
        }

        private Session InstallSession(string installProp, string advancedProp = "")
        {
            var session = new Session();
            session["APPDIR"] = appDir;
            session["RBGROUP_INSTAL_PROP"] = installProp;
            session["RBGROUP_ADVANCED_PROP"] = advancedProp;
            session["PORT_SERVER"] = "5000";
            session["IP_SERVER"] = "10.0.0.5";
            session["APP_DATA_PATH"] = "\\\\server\\data\\";
            session["APP_DATA_PATH_IS_SHARED_B"] = "1";
            session["DATARIOS_SERVICE_DATA_FOLDER"] = appDir + "ServiceData/";
            return session;
        }

        [Fact]
        public void CreateAppsettingsInstallJsons_Typical_WritesTheSameFileIntoEveryComponent()
        {
            Assert.Equal(ActionResult.Success, CustomActions.CreateAppsettingsInstallJsons(InstallSession("RB_TYPICAL")));

            var client = File.ReadAllText(appDir + "DatariosClient/appsettings.install.json");
            Assert.Contains("\"Port\":\"5000\"", client);
            Assert.Contains("\"ServerIp\":\"10.0.0.5\"", client);
            Assert.Equal(client, File.ReadAllText(appDir + "DatariosNotification/appsettings.install.json"));
            Assert.Equal(client, File.ReadAllText(appDir + "DatariosService/appsettings.install.json"));
        }
    }
}
