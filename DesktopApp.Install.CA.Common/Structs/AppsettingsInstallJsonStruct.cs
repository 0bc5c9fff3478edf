/*
 * Groups the server, server-client and tray-center settings objects into one container, with the
 * constructor filling the three properties in argument order and keeping the given references.
 */
namespace DesktopApp.Install.CA.Common.Structs
{
    public class AppsettingsInstallJsonStruct
    {
        public AppsettingsInstallJsonStruct(ServerAppSettingStruct server, ServerClientAppSettingStruct client, TrayCenterAppAppSettingStruct traycenter)
        {
            Server = server;
            ServerClient = client;
            TrayCenterApp = traycenter;
        }

        public ServerAppSettingStruct Server { get; set; }
        public ServerClientAppSettingStruct ServerClient { get; set; }
        public TrayCenterAppAppSettingStruct TrayCenterApp { get; set; }
    }
}
