using System.IO;
using DesktopApp.Install.CA.Common.Structs;
using Newtonsoft.Json;

namespace DesktopApp.Install.CA.Tests
{
    /// <summary>
    /// An installed product in a folder: the three component folders with their appsettings files
    /// and Aktualizovat.ini. The cloud values are the ones the installation check program expects.
    /// </summary>
    internal static class TestInstallation
    {
        public const string CloudApiClientUrl = "https://#ENVIRONMENT#.cloud.example/api/v1";
        public const string CloudApiClientPageSize = "1000";
        public const string CloudNotificationApiUrl = "https://#ENVIRONMENT#.cloud.example/";
        public const string CloudNotificationEventHubUrl = "https://notifications.#ENVIRONMENT#.cloud.example/eventhub";

        /// <summary>
        /// The install json files are written as the installer writes them, with the empty values
        /// that the registry gives on Linux.
        /// </summary>
        public static void Create(string appDir, string version, string clientCloudApiClientUrl = CloudApiClientUrl)
        {
            foreach (var component in new[] { "DatariosClient", "DatariosNotification", "DatariosService" })
            {
                Directory.CreateDirectory(appDir + component);
                var url = component == "DatariosClient" ? clientCloudApiClientUrl : CloudApiClientUrl;
                File.WriteAllText(appDir + component + "/appsettings.json",
                    "{\"CloudApiClient\":{\"Url\":\"" + url + "\",\"PageSizeCloudApi\":\"" + CloudApiClientPageSize + "\"}," +
                    "\"CloudNotificationClient\":{\"CloudApiUrl\":\"" + CloudNotificationApiUrl + "\",\"EventHubUrl\":\"" + CloudNotificationEventHubUrl + "\"}}");
                File.WriteAllText(appDir + component + "/appsettings.install.json", JsonConvert.SerializeObject(new AppsettingsInstallJsonStruct(
                    new ServerAppSettingStruct("", "", ""), new ServerClientAppSettingStruct("", "", "", ""), new TrayCenterAppAppSettingStruct("", ""))));
            }
            File.WriteAllText(appDir + "Aktualizovat.ini", "[General]\nApplicationVersion=" + version + "\nAppDir=" + appDir + "\n");
        }
    }
}
