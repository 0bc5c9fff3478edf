/*
 * Runs the installer's custom actions against a throwaway folder tree in the temp directory and
 * checks what they leave behind. xUnit builds a new instance for each test, so each test gets a
 * fresh folder holding the three component subfolders, and Dispose removes it afterwards. A test
 * fills a Session with the properties the action reads, mostly through InstallSession, calls one
 * static action, and then checks the returned ActionResult together with the files, folders or
 * session properties that remain. The installation-check test also builds a complete product
 * through TestInstallation and passes the cloud values it expects.
 */
using System;
using System.IO;
using DesktopApp.Install.CA.Common.Resources;
using DesktopApp.Install.CA.CustomActionProvider;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace DesktopApp.Install.CA.Tests
{
    public class CustomActionsTests : IDisposable
    {
        /// <summary>
        /// Component folder names: the constructor creates each one empty, and the remove test
        /// writes an install json into each.
        /// </summary>
        private static readonly string[] Components = { "DatariosClient", "DatariosNotification", "DatariosService" };

        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test gets a folder of its
        /// own; the trailing "/" lets the tests build paths by plain concatenation, e.g. appDir +
        /// "DatariosClient".
        /// </summary>
        private readonly string appDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";

        public CustomActionsTests()
        {
            foreach (var folder in Components)
            {
                Directory.CreateDirectory(appDir + folder);
            }
        }

        public void Dispose()
        {
            // The recursive delete also removes everything the actions wrote, including the
            // ServiceData folder, which lies under appDir.
            Directory.Delete(appDir, true);
        }

        /// <summary>
        /// advancedProp defaults to empty because the typical-install tests never read it; only an
        /// RB_ADVANCED install selects a type through it.
        /// </summary>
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
            // The service data folder is kept inside appDir so Dispose cleans it up; the server
            // test expects the service json's UncDatariosAppDataPath to come from this value
            // rather than from APP_DATA_PATH.
            session["DATARIOS_SERVICE_DATA_FOLDER"] = appDir + "ServiceData/";
            return session;
        }

        [Fact]
        public void CreateAppsettingsInstallJsons_Typical_WritesTheSameFileIntoEveryComponent()
        {
            // A typical install writes one identical json into every component, so the client file
            // serves as the reference for the other two.
            Assert.Equal(ActionResult.Success, CustomActions.CreateAppsettingsInstallJsons(InstallSession("RB_TYPICAL")));

            var client = File.ReadAllText(appDir + "DatariosClient/appsettings.install.json");
            Assert.Contains("\"Port\":\"5000\"", client);
            Assert.Contains("\"ServerIp\":\"10.0.0.5\"", client);
            Assert.Equal(client, File.ReadAllText(appDir + "DatariosNotification/appsettings.install.json"));
            Assert.Equal(client, File.ReadAllText(appDir + "DatariosService/appsettings.install.json"));
        }

        [Fact]
        public void CreateAppsettingsInstallJsons_Server_WritesOnlyTheServiceFileAndRemovesTheClientFolders()
        {
            // A file placed in the client folder shows that the server install removes the folder
            // even when it is not empty.
            File.WriteAllText(appDir + "DatariosClient/appsettings.json", "{}");

            Assert.Equal(ActionResult.Success, CustomActions.CreateAppsettingsInstallJsons(InstallSession("RB_ADVANCED", "RB_SERVER")));

            Assert.Contains("\"UncDatariosAppDataPath\":\"" + appDir + "ServiceData/\"", File.ReadAllText(appDir + "DatariosService/appsettings.install.json"));
            Assert.False(Directory.Exists(appDir + "DatariosClient"));
            Assert.False(Directory.Exists(appDir + "DatariosNotification"));
        }

        [Fact]
        public void CreateAppsettingsInstallJsons_UnknownAdvancedType_FailsWithoutWritingAFile()
        {
            // Any advanced type other than RB_SERVER is expected to return Failure.
            Assert.Equal(ActionResult.Failure, CustomActions.CreateAppsettingsInstallJsons(InstallSession("RB_ADVANCED", "RB_OTHER")));

            // The constructor creates only empty folders, so searching every subfolder for files
            // shows that nothing was written before the failure.
            Assert.Empty(Directory.GetFiles(appDir, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void RemoveAppsettingsInstallJsons_DeletesTheFilesOfEveryComponent()
        {
            foreach (var folder in Components)
            {
                File.WriteAllText(appDir + folder + "/appsettings.install.json", "{}");
            }

            Assert.Equal(ActionResult.Success, CustomActions.RemoveAppsettingsInstallJsons(InstallSession("RB_TYPICAL")));

            // Only files are counted, so the component folders may remain; the check is that every
            // install json is gone.
            Assert.Empty(Directory.GetFiles(appDir, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void CleanOldUpdateFiles_KeepsTheProductVersionAndRemovesAnOldUpdate()
        {
            // Two update versions; ProductVersion 2.1.0 picks the one that is kept, and the
            // Updates folder is resolved under DATARIOS_SERVICE_DATA_FOLDER, here appDir itself.
            Directory.CreateDirectory(appDir + "Updates/2.0.0");
            Directory.CreateDirectory(appDir + "Updates/2.1.0");
            File.WriteAllText(appDir + "Updates/2.0.0/Datarios.exe", "MZ");
            File.WriteAllText(appDir + "Updates/2.1.0/Datarios.exe", "MZ");
            var session = new Session();
            session["DATARIOS_SERVICE_DATA_FOLDER"] = appDir;
            session["ProductVersion"] = "2.1.0";

            Assert.Equal(ActionResult.Success, CustomActions.CleanOldUpdateFiles(session));

            Assert.False(Directory.Exists(appDir + "Updates/2.0.0"));
            Assert.True(File.Exists(appDir + "Updates/2.1.0/Datarios.exe"));
        }

        [Fact]
        public void CheckInstallationCustomAction_AppendsTheBoxedReportToTheServiceLog()
        {
            // Only the client appsettings.json gets a different cloud URL, so exactly one check in
            // the report should be an error.
            TestInstallation.Create(appDir, "2.1.0", "https://wrong.example/api");
            var session = InstallSession("RB_TYPICAL");
            session["INSTALL_PROCESS"] = "Installation";
            session["ProductVersion"] = "2.1.0";
            // The session carries the same cloud values that TestInstallation wrote for the other
            // components, so their checks come out OK.
            session["CLOUD_API_CLIENT_URL"] = TestInstallation.CloudApiClientUrl;
            session["CLOUD_API_CLIENT_PAGESIZE"] = TestInstallation.CloudApiClientPageSize;
            session["CLOUD_NOTIFICATION_API_URL"] = TestInstallation.CloudNotificationApiUrl;
            session["CLOUD_NOTIFICATION_EVENT_HUB_URL"] = TestInstallation.CloudNotificationEventHubUrl;

            Assert.Equal(ActionResult.Success, CustomActions.CheckInstallationCustomAction(session));

            // The report is appended under ServiceData/Log, that is, below the
            // DATARIOS_SERVICE_DATA_FOLDER set by InstallSession.
            var log = File.ReadAllText(appDir + "ServiceData/Log/InstallationLog.txt");
            // Each report line starts with the box border and two spaces; the result lines join
            // the check text and its result with a colon.
            Assert.Contains("║  " + InstallationCheckResourcesForLogging.TypeOfInstallationText + " Typická instalace", log);
            Assert.Contains("║  " + InstallationCheckResourcesForLogging.AppDir + " " + appDir, log);
            Assert.Contains("║  " + InstallationCheckResourcesForLogging.LandarioClientAppsettingInstallJson + ":" + InstallationCheckResourcesForLogging.ResultOK, log);
            Assert.Contains("║  " + InstallationCheckResourcesForLogging.UpdateIniIsCorrectText + ":" + InstallationCheckResourcesForLogging.ResultOK, log);
            // The error line must be followed immediately by the reason line, so the newline is
            // part of the expected text.
            Assert.Contains("║  " + InstallationCheckResourcesForLogging.LandarioClientAppsettingJson + ":" + InstallationCheckResourcesForLogging.ResultError
                + Environment.NewLine + "║  " + InstallationCheckResources.CloudApiClientUrlIsWrong, log);
        }

        [Fact]
        public void FoldersDifferenceCustomAction_DifferentFolders_AreMarkedDifferent()
        {
            var session = new Session();
            session["APPDIR"] = appDir;
            session["DATARIOS_SERVICE_DATA_FOLDER"] = appDir + "ServiceData/";

            // APPDIR and the service data folder differ, since ServiceData is a subfolder, so the
            // action is expected to set the flag to "Yes".
            Assert.Equal(ActionResult.Success, CustomActions.FoldersDifferenceCustomAction(session));

            Assert.Equal("Yes", session["FOLDERS_ARE_DIFFERENT"]);
        }

        [Fact]
        public void ClientFolderCorrectnessCustomAction_EmptyPath_IsCorrect()
        {
            var session = new Session();

            // The session sets no APP_DATA_PATH, and the action is expected to treat that as a
            // correct folder and leave the property empty.
            Assert.Equal(ActionResult.Success, CustomActions.ClientFolderCorrectnessCustomAction(session));

            Assert.Equal("Yes", session["CLIENT_APP_DATA_FOLDER_CORRECTION"]);
            Assert.Equal(string.Empty, session["APP_DATA_PATH"]);
        }
    }
}
