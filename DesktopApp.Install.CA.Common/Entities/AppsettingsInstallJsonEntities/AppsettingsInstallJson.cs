/*
 * Classes shaped like an appsettings.install.json file: a root with three sections, each a class
 * of string properties, so a JSON deserializer maps keys by property name. Every value is a
 * string, including ports and the IsShared flag, and a section missing from the data stays null.
 */
namespace DesktopApp.Install.CA.Common.Entities.AppsettingsInstallJsonEntities
{
    public class AppsettingsInstallJson
    {
        public ServerAppSetting Server { get; set; }
        public ServerClientAppSetting ServerClient { get; set; }
        public TrayCenterAppAppSetting TrayCenterApp { get; set; }
    }

    public class ServerAppSetting
    {
        public string Port { get; set; }
        public string Ip { get; set; }
        public string UncDatariosAppDataPath { get; set; }
    }

    public class ServerClientAppSetting
    {
        public string Port { get; set; }
        public string ServerIp { get; set; }
        public string UncDatariosClientAppDataPath { get; set; }
        public string UncDatariosClientAppDataPathIsShared { get; set; }
}

    public class TrayCenterAppAppSetting
    {
        public string Port { get; set; }
        public string ServerIp { get; set; }
    }
}
