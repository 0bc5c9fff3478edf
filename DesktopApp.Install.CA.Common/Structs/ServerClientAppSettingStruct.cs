/*
 * Holds the client-side port, server IP and UncDatariosClientAppDataPath as strings, stored
 * without checks.
 */
namespace DesktopApp.Install.CA.Common.Structs
{
    public class ServerClientAppSettingStruct
    {
        public ServerClientAppSettingStruct(string port, string serverIp, string clientAppdata, string clientAppdataIsShared)
        {
            Port = port;
            ServerIp = serverIp;
            UncDatariosClientAppDataPath = clientAppdata;
            UncDatariosClientAppDataPathIsShared = clientAppdataIsShared;
        }

        public string Port { get; set; }
        public string ServerIp { get; set; }
        public string UncDatariosClientAppDataPath { get; set; }
        /// <summary>
        /// The shared flag is a string, not a bool, so whatever text the caller passes is stored
        /// unchanged.
        /// </summary>
        public string UncDatariosClientAppDataPathIsShared { get; set; }
    }
}
