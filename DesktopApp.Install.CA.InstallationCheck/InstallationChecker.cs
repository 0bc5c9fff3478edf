/*
 * Collects the installed state of a desktop application and runs a set of consistency checks on
 * it. Init fills the shared Installation object from the arguments, from registry values and a
 * service log-on lookup read through PowerShell scripts, and from executable lists. It also loads
 * the JSON settings files for the components that the installation type includes. Each check
 * method passes parts of that state, plus the expected cloud settings given to the constructor, to
 * a helper and wraps the outcome in an OperationResult. The checks read what Init stored, so Init
 * has to run first.
 */
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Enums;
using DesktopApp.Install.CA.Common.Extensions;
using DesktopApp.Install.CA.Common.Helpers;
using DesktopApp.Install.CA.Common.Structs;
using DesktopApp.Install.CA.Common.Entities;
using DesktopApp.Install.CA.Common.Entities.AppsettingsInstallJsonEntities;
using DesktopApp.Install.CA.Common.Entities.AppsettingsJsonEntities;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace DesktopApp.Install.CA.InstallationCheck
{
    public class InstallationChecker
    {
        /// <summary>
        /// Only the four expected cloud settings are set here; every other InstallationInfo field
        /// keeps its default until Init assigns it.
        /// </summary>
        public InstallationChecker(string cloudApiClientUrl, string cloudApiClientPageSizeCloudApi, string cloudNotificationClientCloudApiUrl, string cloudNotificationClientEventHubUrl)
        {
            Installation = new InstallationInfo
            {
                CloudApiClientUrl = cloudApiClientUrl,
                CloudApiClientPageSizeCloudApi = cloudApiClientPageSizeCloudApi,
                CloudNotificationClientCloudApiUrl = cloudNotificationClientCloudApiUrl,
                CloudNotificationClientEventHubUrl = cloudNotificationClientEventHubUrl
            };
        }

        /// <summary>
        /// Shared state written by the constructor and Init and read by every check method.
        /// </summary>
        public InstallationInfo Installation { get; set; }

        /// <summary>
        /// Install-time JSON models. Init sets each one only when the installation type includes
        /// that component; otherwise it stays null and the matching check passes null to its
        /// helper.
        /// </summary>
        public AppsettingsInstallJson ClientAppSettingsInstall { get; set; }
        public AppsettingsInstallJson TrayCenterAppAppSettingsInstall { get; set; }
        public AppsettingsInstallJson ServerAppSettingsInstall { get; set; }

        /// <summary>
        /// Runtime appsettings models, loaded the same way as the install-time ones above and
        /// compared against the constructor's cloud settings.
        /// </summary>
        public AppsettingsJson ClientAppSettings { get; set; }
        public AppsettingsJson NotificationAppSettings { get; set; }
        public AppsettingsJson ServerAppSettings { get; set; }

        /// <summary>
        /// Assigning the arguments first matters because AppDir is reused below to build every file
        /// and script path.
        /// </summary>
        public void Init(TypeOfInstallationEnum typeOfInstallation, InstallationProcessEnum installationProcess, string datariosVersion, string user, string path)
        {
            Installation.TypeOfInstallation = typeOfInstallation;
            Installation.InstallationProcess = installationProcess;
            Installation.DatariosVersion = datariosVersion;
            Installation.User = user;
            Installation.AppDir = path;
            // Each script call gets an array of alternating parameter names and values: the key
            // constant after PathParam and the value-name constant after RegistryValueNameParam.
            Installation.ClientVersion = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetPropertyFromRegistry, new string[] { InstalationCheckConstants.PathParam, InstalationCheckConstants.RegistryHKCUClient, InstalationCheckConstants.RegistryValueNameParam, InstalationCheckConstants.VersionRegistryValue });
            Installation.NotificationVersion = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetPropertyFromRegistry, new string[] { InstalationCheckConstants.PathParam, InstalationCheckConstants.RegistryHKCUNotification, InstalationCheckConstants.RegistryValueNameParam, InstalationCheckConstants.VersionRegistryValue });
            Installation.ServiceVersion = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetPropertyFromRegistry, new string[] { InstalationCheckConstants.PathParam, InstalationCheckConstants.RegistryHKLMService, InstalationCheckConstants.RegistryValueNameParam, InstalationCheckConstants.VersionRegistryValue });
            Installation.PortServer = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetPropertyFromRegistry, new string[] { InstalationCheckConstants.PathParam, InstalationCheckConstants.RegistryHKLM, InstalationCheckConstants.RegistryValueNameParam, InstalationCheckConstants.PortRegistryValue });
            Installation.IpServer = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetPropertyFromRegistry, new string[] { InstalationCheckConstants.PathParam, InstalationCheckConstants.RegistryHKLM, InstalationCheckConstants.RegistryValueNameParam, InstalationCheckConstants.IpServerRegistryValue });
            Installation.SharedFolderPath = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetPropertyFromRegistry, new string[] { InstalationCheckConstants.PathParam, InstalationCheckConstants.RegistryHKLM, InstalationCheckConstants.RegistryValueNameParam, InstalationCheckConstants.SharedFolderRegistryValue });
            Installation.SharedFolderIsShared = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetPropertyFromRegistry, new string[] { InstalationCheckConstants.PathParam, InstalationCheckConstants.RegistryHKLM, InstalationCheckConstants.RegistryValueNameParam, InstalationCheckConstants.SharedFolderIsSharedRegistryValue });
            Installation.UncDatariosAppDataPath = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetPropertyFromRegistry, new string[] { InstalationCheckConstants.PathParam, InstalationCheckConstants.RegistryHKLM, InstalationCheckConstants.RegistryValueNameParam, InstalationCheckConstants.UncDatariosAppDataPath });
            // ServiceName comes from a constant rather than the registry. The same constant,
            // together with this machine's name, is passed to the log-on script, and ServiceCheck
            // uses it later.
            Installation.ServiceName = InstalationCheckConstants.ServiceNameConst;
            Installation.ServiceLoggedOnAsUser = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetServiceLogOnAsScriptPath, new string[] { InstalationCheckConstants.ServiceParam, InstalationCheckConstants.ServiceNameConst, InstalationCheckConstants.ComputerParam, Environment.MachineName });
            // Each Init call starts with a new, empty error builder.
            Installation.ErrorText = new StringBuilder();
            // If AppDir is null, the script receives an empty string instead of null. The
            // converter gets both the script output and the directory, and its result replaces
            // DatariosExeFiles.
            Installation.DatariosExeFiles = Installation.DatariosExeFiles.ConvertExeFilesToList(GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetExeFilesScriptPath, new string[] { InstalationCheckConstants.PathParam, Installation.AppDir ?? string.Empty }), Installation.AppDir);

            // Client loads the client and notification files, Server loads only the service files,
            // and Typical and Hybrid load all three. Any other value throws ArgumentException
            // after the registry values above are already stored.
            switch (Installation.TypeOfInstallation)
            {
                // The client appsettings.json is read twice in this case. The second read replaces
                // the first. ServerAppSettings and ServerAppSettingsInstall stay null here.
                case TypeOfInstallationEnum.Client:
                    // Paths are built by plain concatenation with no separator inserted, so AppDir
                    // must end the way the constants expect. The default path in Program ends with
                    // a backslash.
                    ClientAppSettingsInstall = ReadJsonComponent<AppsettingsInstallJson>(Installation.AppDir + InstalationCheckConstants.DatariosClientAppsettingInstallJsonPath);
                    TrayCenterAppAppSettingsInstall = ReadJsonComponent<AppsettingsInstallJson>(Installation.AppDir + InstalationCheckConstants.DatariosNotificationAppsettingInstallJsonPath);
                    ClientAppSettings = ReadJsonComponent<AppsettingsJson>(Installation.AppDir + InstalationCheckConstants.DatariosClientAppsettingJsonPath);
                    // The same full executable path goes to the script and to the converter.
                    Installation.ClientExeFiles = Installation.ClientExeFiles.ConvertExeFilesToList(GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetExeFilesScriptPath, new string[] { InstalationCheckConstants.PathParam, Installation.AppDir + InstalationCheckConstants.DatariosClientExe }), Installation.AppDir + InstalationCheckConstants.DatariosClientExe);
                    Installation.NotificationExeFiles = Installation.NotificationExeFiles.ConvertExeFilesToList(GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetExeFilesScriptPath, new string[] { InstalationCheckConstants.PathParam, Installation.AppDir + InstalationCheckConstants.DatariosNotificationExe }), Installation.AppDir + InstalationCheckConstants.DatariosNotificationExe);
                    ClientAppSettings = ReadJsonComponent<AppsettingsJson>(Installation.AppDir + InstalationCheckConstants.DatariosClientAppsettingJsonPath);
                    NotificationAppSettings = ReadJsonComponent<AppsettingsJson>(Installation.AppDir + InstalationCheckConstants.DatariosNotificationAppsettingJsonPath);
                    break;
                case TypeOfInstallationEnum.Server:
                    // In this branch the client and notification properties stay null.
                    ServerAppSettingsInstall = ReadJsonComponent<AppsettingsInstallJson>(Installation.AppDir + InstalationCheckConstants.DatariosServiceAppsettingInstallJsonPath);
                    Installation.ServiceExeFiles = Installation.ServiceExeFiles.ConvertExeFilesToList(GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetExeFilesScriptPath, new string[] { InstalationCheckConstants.PathParam, Installation.AppDir + InstalationCheckConstants.DatariosServiceExe }), Installation.AppDir + InstalationCheckConstants.DatariosServiceExe);
                    ServerAppSettings = ReadJsonComponent<AppsettingsJson>(Installation.AppDir + InstalationCheckConstants.DatariosServiceAppsettingJsonPath);

                    break;
                case TypeOfInstallationEnum.Typical:
                case TypeOfInstallationEnum.Hybrid:

                    // Typical and Hybrid fall through to the same branch, so both load every
                    // settings file and every executable list.
                    ClientAppSettingsInstall = ReadJsonComponent<AppsettingsInstallJson>(Installation.AppDir + InstalationCheckConstants.DatariosClientAppsettingInstallJsonPath);
                    TrayCenterAppAppSettingsInstall = ReadJsonComponent<AppsettingsInstallJson>(Installation.AppDir + InstalationCheckConstants.DatariosNotificationAppsettingInstallJsonPath);
                    ServerAppSettingsInstall = ReadJsonComponent<AppsettingsInstallJson>(Installation.AppDir + InstalationCheckConstants.DatariosServiceAppsettingInstallJsonPath);
                    ClientAppSettings = ReadJsonComponent<AppsettingsJson>(Installation.AppDir + InstalationCheckConstants.DatariosClientAppsettingJsonPath);
                    NotificationAppSettings = ReadJsonComponent<AppsettingsJson>(Installation.AppDir + InstalationCheckConstants.DatariosNotificationAppsettingJsonPath);
                    ServerAppSettings = ReadJsonComponent<AppsettingsJson>(Installation.AppDir + InstalationCheckConstants.DatariosServiceAppsettingJsonPath);
                    Installation.ClientExeFiles = Installation.ClientExeFiles.ConvertExeFilesToList(GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetExeFilesScriptPath, new string[] { InstalationCheckConstants.PathParam, Installation.AppDir + InstalationCheckConstants.DatariosClientExe }), Installation.AppDir + InstalationCheckConstants.DatariosClientExe);
                    Installation.NotificationExeFiles = Installation.NotificationExeFiles.ConvertExeFilesToList(GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetExeFilesScriptPath, new string[] { InstalationCheckConstants.PathParam, Installation.AppDir + InstalationCheckConstants.DatariosNotificationExe }), Installation.AppDir + InstalationCheckConstants.DatariosNotificationExe);
                    Installation.ServiceExeFiles = Installation.ServiceExeFiles.ConvertExeFilesToList(GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetExeFilesScriptPath, new string[] { InstalationCheckConstants.PathParam, Installation.AppDir + InstalationCheckConstants.DatariosServiceExe }), Installation.AppDir + InstalationCheckConstants.DatariosServiceExe);
                    break;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// No try/catch here, so an exception from the version helper reaches the caller, unlike
        /// the other checks.
        /// </summary>
        public OperationResult CompareVersions()
        {
            return new OperationResult(VersionsCheckHelper.CompareVersionsDecision(Installation, out string errorText), errorText);
        }

        /// <summary>
        /// Every check below follows one pattern. The helper returns a bool and writes its message
        /// to an out parameter, and any exception becomes a failed result whose text is the full
        /// exception string.
        /// </summary>
        public OperationResult ServiceCheck()
        {
            try
            {
                return new OperationResult(ServiceHelper.ServiceIsCorrect(Installation.ServiceName, Installation.User, out string errorText), errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        /// <summary>
        /// Compares the client install JSON with the port, IP, shared folder path and shared flag
        /// that Init read from the registry.
        /// </summary>
        public OperationResult ClientAppSettingsInstallJsonCheck()
        {
            try
            {
                return new OperationResult(JsonComparisonHelper.ServerClientJsonCompare(ClientAppSettingsInstall, Installation.PortServer, Installation.IpServer, Installation.SharedFolderPath, Installation.SharedFolderIsShared, out string errorText),errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        /// <summary>
        /// Compares the service install JSON with the registry port and UNC path. The UNC path is
        /// the only check input taken from the UncDatariosAppDataPath value.
        /// </summary>
        public OperationResult ServiceAppSettingsInstallJsonCheck()
        {
            try
            {
                return new OperationResult(JsonComparisonHelper.ServerAppJsonCompare(ServerAppSettingsInstall, Installation.PortServer, Installation.UncDatariosAppDataPath, out string errorText), errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        /// <summary>
        /// Same registry port and IP as the client check, applied to the TrayCenterApp install
        /// JSON.
        /// </summary>
        public OperationResult TrayCenterAppAppSettingsInstallJsonCheck()
        {
            try
            {
                return new OperationResult(JsonComparisonHelper.TrayCenterAppJsonCompare(TrayCenterAppAppSettingsInstall, Installation.PortServer, Installation.IpServer, out string errorText), errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        /// <summary>
        /// All three appsettings checks call one comparer with the same four constructor values and
        /// differ only in which loaded JSON object they pass.
        /// </summary>
        public OperationResult ClientAppsetingsJsonCheck()
        {
            try
            {
                return new OperationResult(JsonComparisonHelper.AppsettingsCompare(ClientAppSettings, Installation.CloudApiClientUrl, Installation.CloudApiClientPageSizeCloudApi, Installation.CloudNotificationClientCloudApiUrl, Installation.CloudNotificationClientEventHubUrl, out string errorText), errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        public OperationResult NotificationAppsettingsJsonCheck()
        {
            try
            {
                return new OperationResult(JsonComparisonHelper.AppsettingsCompare(NotificationAppSettings, Installation.CloudApiClientUrl, Installation.CloudApiClientPageSizeCloudApi, Installation.CloudNotificationClientCloudApiUrl, Installation.CloudNotificationClientEventHubUrl, out string errorText), errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        public OperationResult ServiceAppsettingsJsonCheck()
        {
            try
            {
                return new OperationResult(JsonComparisonHelper.AppsettingsCompare(ServerAppSettings, Installation.CloudApiClientUrl, Installation.CloudApiClientPageSizeCloudApi, Installation.CloudNotificationClientCloudApiUrl, Installation.CloudNotificationClientEventHubUrl, out string errorText), errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        /// <summary>
        /// Validation uses the directory and expected version passed to Init.
        /// </summary>
        public OperationResult UpdateIniFileCheck()
        {
            try
            {
                return new OperationResult(UpdateIniFileHelper.ValidateIni(Installation.AppDir, Installation.DatariosVersion, out string errorText),errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        /// <summary>
        /// On success the helper's out text is dropped and the result carries an empty string. On
        /// failure its text is returned.
        /// </summary>
        public OperationResult MainDirExeSignedFilesCheck()
        {
            try
            {
                if (ExeFilesSignatureHelper.SignatureOfExesInDirectoryCheck(Installation.DatariosExeFiles, out string errorText))
                    return new OperationResult(true, string.Empty);

                return new OperationResult(false, errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        /// <summary>
        /// Uses the list built from the client executable path, which Init sets only for Client,
        /// Typical and Hybrid.
        /// </summary>
        public OperationResult ClientExeSignedFilesCheck()
        {
            try
            {
                if (ExeFilesSignatureHelper.SignatureOfExesInDirectoryCheck(Installation.ClientExeFiles, out string errorText))
                    return new OperationResult(true, string.Empty);

                return new OperationResult(false, errorText);
            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        public OperationResult NotificationExeSignedFilesCheck()
        {
            try
            {
                if (ExeFilesSignatureHelper.SignatureOfExesInDirectoryCheck(Installation.NotificationExeFiles, out string errorText))
                    return new OperationResult(true, string.Empty);

                return new OperationResult(false, errorText);

            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        /// <summary>
        /// Uses the list Init sets only for Server, Typical and Hybrid.
        /// </summary>
        public OperationResult ServiceExeSignedFilesCheck()
        {
            try
            {
                if (ExeFilesSignatureHelper.SignatureOfExesInDirectoryCheck(Installation.ServiceExeFiles, out string errorText))
                    return new OperationResult(true, string.Empty);

                return new OperationResult(false, errorText);

            }
            catch (Exception ex)
            {
                return new OperationResult(false, ex.ToString());
            }
        }

        /// <summary>
        /// Reads the whole file and deserializes it with Newtonsoft.Json into the requested model.
        /// </summary>
        private T ReadJsonComponent<T>(string path)
        {
            // A failure, such as a missing file or malformed JSON, goes to the caller. Init has no
            // handler, so it stops at the first unreadable file and later properties in that
            // branch are not assigned.
            try
            {
                // Registration is process-wide and repeats on every read. It makes the code-page
                // encodings available through Encoding.GetEncoding.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                string json = string.Empty;
                // This StreamReader constructor also honours a byte-order mark, so a UTF-16 file
                // with a BOM is still decoded correctly.
                using (StreamReader sr = new StreamReader(path, Encoding.UTF8))
                {
                    json = sr.ReadToEnd();
                }

                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
