/*
 * Classes shaped like an appsettings.json file with two sections of string properties,
 * CloudApiClient and CloudNotificationClient; a section absent from the data stays null.
 */
namespace DesktopApp.Install.CA.Common.Entities.AppsettingsJsonEntities
{
    public class AppsettingsJson
    {
        public CloudApiClient CloudApiClient { get; set; }
        public CloudNotificationClient CloudNotificationClient { get; set; }
    }

    public class CloudApiClient
    {
        public string Url { get; set; }
        public string PageSizeCloudApi { get; set; }
    }

    public class CloudNotificationClient
    {
        public string CloudApiUrl { get; set; }
        public string EventHubUrl { get; set; }
    }

}
