/*
 * Keeps the server's port, IP and UncDatariosAppDataPath as plain strings, stored exactly as
 * passed to the constructor.
 */
namespace DesktopApp.Install.CA.Common.Structs
{
    public class ServerAppSettingStruct
    {
        public ServerAppSettingStruct(string port, string ip, string appdata)
        {
            Port = port;
            Ip = ip;
            UncDatariosAppDataPath = appdata;
        }

        public string Port { get; set; }
        public string Ip { get; set; }
        public string UncDatariosAppDataPath { get; set; }
    }
}
