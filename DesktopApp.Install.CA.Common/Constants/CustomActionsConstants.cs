/*
 * Collects the property names, fixed file paths, yes/no values and installation-type strings
 * shared by the custom actions. The Session constants are the names under which values are stored
 * and read. The path constants fix where log and error text goes. The two install-type groups pair
 * each raw RB_ value with a TypeOfInstallationEnum member name.
 */
namespace DesktopApp.Install.CA.Common.Constants
{
    public class CustomActionsConstants
    {
        #region Constants
        /// <summary>
        /// Property names; all are uppercase except ProductVersion, which is mixed case.
        /// </summary>
        public const string SessionUserName = "USER_NAME";
        public const string SessionAutomaticlyValidated = "AUTOMATICLY_VALIDATED";
        public const string SessionPort = "PORT_SERVER";
        public const string SessionIP = "IP_SERVER";
        public const string SessionAppDataPath = "APP_DATA_PATH";
        public const string SessionAppDataPathIsShared = "APP_DATA_PATH_IS_SHARED_B";
        public const string SessionCloudApiClientUrl = "CLOUD_API_CLIENT_URL";
        public const string SessionCloudApiClientPageSize = "CLOUD_API_CLIENT_PAGESIZE";
        public const string SessionCloudNotificationApiUrl = "CLOUD_NOTIFICATION_API_URL";
        public const string SessionCloudNotificationEventHubUrl = "CLOUD_NOTIFICATION_EVENT_HUB_URL";
        public const string SessionUncDatariosAppDataPath = "DATARIOS_SERVICE_DATA_FOLDER";
        public const string SessionFoldersDifference = "FOLDERS_ARE_DIFFERENT";
        public const string SessionAcceptedMigration = "ACCEPTED_MIGRATION";
        public const string SessionServiceDataFolderCorrection = "SERVICE_DATA_FOLDER_CORRECTION";
        public const string SessionClientDataFolderCorrection = "CLIENT_APP_DATA_FOLDER_CORRECTION";
        public const string SessionOriginalUncDatariosAppDataPath = "ORIGINAL_DATARIOS_SERVICE_DATA_FOLDER";
        public const string SessionOriginalClientAppDataPath = "ORIGINAL_CLIENT_APP_DATA_PATH";
        public const string SessionPassword = "USER_PASSWORD";
        public const string SessionProductVersion = "ProductVersion";
        public const string SessionInstallProp = "RBGROUP_INSTAL_PROP";
        public const string SessionAdvancedInstallProp = "RBGROUP_ADVANCED_PROP";
        public const string SessionInstallationProcess = "INSTALL_PROCESS";
        public const string SessionUserValidated = "USER_VALIDATED";
        public const string SessionButtonText = "CHOOSE_OR_VALIDATE_BUTTON";
        public const string SessionAppDirString = "APPDIR";

        /// <summary>
        /// Absolute paths; a file at InstallationLogFilePath can only be created once the LogDir
        /// folder exists.
        /// </summary>
        public const string InstallationLogFilePath = @"C:\ProgramData\RensaRex\Datarios\Log\InstallationLog.txt";

        public const string LogDir = @"C:\ProgramData\RensaRex\Datarios\Log";

        public const string DatariosErrorFilePath = @"C:\temp\DatariosError.txt";

        /// <summary>
        /// IsValid has the same text as AccountProviderConstants.YesString.
        /// </summary>
        public const string IsValid = "Yes";
        public const string IsInValid = "No";

        public const char BackSlashChar = '\\';

        public const char AtSignChar = '@';

        public const string BackSlashString = @"\";

        public const string AtSign = "@";

        /// <summary>
        /// A bare file name, unlike the absolute paths above, so it resolves against whatever
        /// directory it is combined with, or else the current directory.
        /// </summary>
        public const string ErrorTxtFilePath = "InstallationError.txt";
        
        /// <summary>
        /// Three characters, a box-drawing vertical bar followed by two spaces, which is why this
        /// is a string rather than a char.
        /// </summary>
        public const string BorderCharacter = "║  ";

        /// <summary>
        /// Each raw value pairs by member name with an enum-name string below: RB_TYPICAL with
        /// Typical, RB_CLIENT with Client, RB_SERVER with Server and RB_COMPLETE with Hybrid.
        /// </summary>
        public const string InstallPropTypicalFromAdvancedInstaller = "RB_TYPICAL";
        public const string InstallPropClientFromAdvancedInstaller = "RB_CLIENT";
        public const string InstallPropServerFromAdvancedInstaller = "RB_SERVER";
        public const string InstallPropHybridFromAdvancedInstaller = "RB_COMPLETE";


        /// <summary>
        /// These match the TypeOfInstallationEnum member names exactly, including case.
        /// </summary>
        public const string InstallPropForEnumTypical = "Typical";
        public const string InstallPropForEnumClient = "Client";
        public const string InstallPropForEnumServer = "Server";
        public const string InstallPropForEnumHybrid = "Hybrid";


        #endregion
    }
}
