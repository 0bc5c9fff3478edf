/*
 * Gathers string constants for working with an existing installation: the service name, registry
 * keys and value names, PowerShell script names, relative appsettings file paths, executable
 * names, the update INI file, and display strings for installation type and process. The registry
 * keys use PowerShell drive syntax. Each full script name is ScriptPathsConst followed by a file
 * name.
 */
namespace DesktopApp.Install.CA.Common.Constants
{
    public class InstalationCheckConstants
    {
        public const string ServiceNameConst = "DatariosMaster";
        public const string ScriptPathsConst = "DesktopApp.Install.CA.Common.PSScripts.";
        public const string SetExecutionPolicy = "Set-ExecutionPolicy";
        /// <summary>
        /// Mixed-case AppDir, whereas CustomActionsConstants.SessionAppDirString is APPDIR; the two
        /// are distinct strings.
        /// </summary>
        public const string AppDirString = "AppDir";
        public const string UnrestrictedMode = "Unrestricted";
        public const string ServiceParam = "Service";
        public const string ComputerParam = "Computer";
        public const int IniFileSize = 255;

        public const string CertificateSerialNumber = "0E66A364D0F58CC57EF9A2CA191B6630";

        public const string PathParam = "Path";
        public const string RegistryValueNameParam = "ValueName";

        /// <summary>
        /// HKLM:\ and HKCU:\ are PowerShell registry drive paths, not paths the .NET Registry API
        /// accepts. The HKLM keys sit under WOW6432Node, the 32-bit registry view on 64-bit
        /// Windows, while the HKCU keys do not.
        /// </summary>
        public const string RegistryHKLM = @"HKLM:\SOFTWARE\WOW6432Node\RensaRex\Datarios";
        public const string RegistryHKLMService = @"HKLM:\SOFTWARE\WOW6432Node\RensaRex\DatariosService";
        public const string RegistryHKCUClient = @"HKCU:\SOFTWARE\RensaRex\DatariosClient";
        public const string RegistryHKCUNotification = @"HKCU:\SOFTWARE\RensaRex\DatariosNotification";

        /// <summary>
        /// Registry value names; UncDatariosAppDataPath, UncDatariosClientAppDataPath and
        /// UncDatariosClientAppDataPathIsShared are also property names in the
        /// AppsettingsInstallJson classes.
        /// </summary>
        public const string IpServerRegistryValue = "IpServer";
        public const string PortRegistryValue = "PortServer";
        public const string VersionRegistryValue = "Version";
        public const string SharedFolderRegistryValue = "UncDatariosClientAppDataPath";
        public const string SharedFolderIsSharedRegistryValue = "UncDatariosClientAppDataPathIsShared";
        public const string UncDatariosAppDataPath = "UncDatariosAppDataPath";

        public const string AplicationVersionString = "ApplicationVersion";

        /// <summary>
        /// Full script names, each equal to ScriptPathsConst plus the file name; for example
        /// ScriptPathsConst + GetIP.ps1 equals GetIpScriptPathConst.
        /// </summary>
        public const string GetVersionClientScriptPath = "DesktopApp.Install.CA.Common.PSScripts.GetVersionClient.ps1";
        public const string GetPropertyFromRegistry = "DesktopApp.Install.CA.Common.PSScripts.GetValueFromRegistry.ps1";
        public const string GetVersionNotificationScriptPath = "DesktopApp.Install.CA.Common.PSScripts.GetVersionNotification.ps1";
        public const string GetVersionServiceScriptPath = "DesktopApp.Install.CA.Common.PSScripts.GetVersionService.ps1";

        public const string GetPortScriptPathConst = "DesktopApp.Install.CA.Common.PSScripts.GetPort.ps1";
        public const string GetIpScriptPathConst = "DesktopApp.Install.CA.Common.PSScripts.GetIP.ps1";
        public const string GetSharedFolderPathScriptPath = "DesktopApp.Install.CA.Common.PSScripts.GetSharedFolderPath.ps1";

        public const string GetExeFilesScriptPath = "DesktopApp.Install.CA.Common.PSScripts.GetExeFilesInDirectory.ps1";

        public const string GetServiceLogOnAsScriptPath = "DesktopApp.Install.CA.Common.PSScripts.GetServiceLogOnAs.ps1";

        /// <summary>
        /// Relative paths with a backslash separator; in each pair, the folder part matches one of
        /// the executable name constants below.
        /// </summary>
        public const string DatariosClientAppsettingInstallJsonPath = @"DatariosClient\appsettings.install.json";
        public const string DatariosClientAppsettingJsonPath = @"DatariosClient\appsettings.json";

        public const string DatariosNotificationAppsettingInstallJsonPath = @"DatariosNotification\appsettings.install.json";
        public const string DatariosNotificationAppsettingJsonPath = @"DatariosNotification\appsettings.json";

        public const string DatariosServiceAppsettingInstallJsonPath = @"DatariosService\appsettings.install.json";
        public const string DatariosServiceAppsettingJsonPath = @"DatariosService\appsettings.json";

        /// <summary>
        /// Names without the .exe extension.
        /// </summary>
        public const string DatariosClientExe = "DatariosClient";
        public const string DatariosNotificationExe = "DatariosNotification";
        public const string DatariosServiceExe = "DatariosService";

        public const string UpdateIniPath = "Aktualizovat.ini";
        
        /// <summary>
        /// Same text as the Display names on TypeOfInstallationEnum, in the same order.
        /// </summary>
        public const string InstallTypeTypical = "Typická instalace";
        public const string InstallTypeClient = "Pokročilá instalace Klient";
        public const string InstallTypeServer = "Pokročilá instalace Server";
        public const string InstallTypeHybrid = "Pokročilá instalace Klient i Server";

        /// <summary>
        /// Same text as the Display names on InstallationProcessEnum, in the same order.
        /// </summary>
        public const string InstallationProcessInstall = "Instalace";
        public const string InstallationProcessUpdate = "Aktualizace";
        public const string InstallationProcessRepair = "Oprava";

        public const string UpdateIniMainKeyName = "General";
    }
}
