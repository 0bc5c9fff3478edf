/*
 * Holds a port and server IP for TrayCenterApp; the constructor's ip argument is stored in
 * ServerIp.
 */
namespace DesktopApp.Install.CA.Common.Structs
{
    public class TrayCenterAppAppSettingStruct
    {
        public TrayCenterAppAppSettingStruct(string port, string ip)
        {
            Port = port;
            ServerIp = ip;
        }

        public string Port { get; set; }
        public string ServerIp { get; set; }
    }
}
