/*
 * Checks an installation and appends a readable report to a log file. CheckInstallationLog parses
 * the install type and process from session properties, gathers the version, user and cloud
 * endpoint settings into an InstallationChecker, and passes it to CheckInstallationAndWriteToFile.
 * That method builds a header with AddHeaderToLog and adds one AddLog entry per check chosen by
 * the install type. It then prefixes every line with the border string and appends the block to
 * Log\InstallationLog.txt under the service data folder. Any exception instead writes its text to
 * an error file in the log directory and returns Failure.
 */
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Enums;
using DesktopApp.Install.CA.Common.Helpers;
using DesktopApp.Install.CA.Common.Resources;
using DesktopApp.Install.CA.Common.Structs;
using DesktopApp.Install.CA.InstallationCheck;

using Microsoft.Deployment.WindowsInstaller;

using System;
using System.IO;
using System.Text;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    public class CheckInstallation
    {
        const string ProgramDataLogPath = CustomActionsConstants.LogDir;

        internal static ActionResult CheckInstallationLog(Session session)
        {
            try
            {
                var appDir = session[CustomActionsConstants.SessionAppDirString];
                // The UNC data folder read here is where the report log is written; appDir only
                // goes to the checker.
                var datariosServiceDataFolder = session[CustomActionsConstants.SessionUncDatariosAppDataPath];

                var installProp = session[CustomActionsConstants.SessionInstallProp];
                var advancedProp = session[CustomActionsConstants.SessionAdvancedInstallProp];
                var properInstallProp = InstallPropertiesProcessingHelper.GetInstallProp(installProp, advancedProp);
                var installProcessProperty = session[CustomActionsConstants.SessionInstallationProcess];

                // Both the type and the process must name enum members. If either fails to parse,
                // the method returns Failure before the checker is built, so nothing is logged and
                // no error file is written.
                if (!Enum.TryParse(properInstallProp, out TypeOfInstallationEnum typeOfInstallation))
                {
                    return ActionResult.Failure;
                }

                // The process comes from its own property, separate from the type, and its parsed
                // value appears in the report header.
                if (!Enum.TryParse(installProcessProperty, out InstallationProcessEnum installationProcess))
                {
                    return ActionResult.Failure;
                }

                var datariosVersion = session[CustomActionsConstants.SessionProductVersion];
                var user = session[CustomActionsConstants.SessionUserName];

                var cloudClientUrl = session[CustomActionsConstants.SessionCloudApiClientUrl];
                var cloudClientPageSize = session[CustomActionsConstants.SessionCloudApiClientPageSize];
                var cloudNotificationUrl = session[CustomActionsConstants.SessionCloudNotificationApiUrl];
                var cloudEventHubUrl = session[CustomActionsConstants.SessionCloudNotificationEventHubUrl];

                // The cloud settings go to the constructor and the per-run values go to Init. Init
                // runs before the report is built, and the report reads the type, process, version
                // and paths back through installation.Installation.
                var installation = new InstallationChecker(cloudClientUrl, cloudClientPageSize, cloudNotificationUrl, cloudEventHubUrl);

                installation.Init(typeOfInstallation, installationProcess, datariosVersion, user, appDir);

                CheckInstallationAndWriteToFile(datariosServiceDataFolder, installation);

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                // Any failure lands here, including one while writing the report. File.CreateText
                // replaces InstallationError.txt, so only the latest exception survives, unlike
                // the appended report.
                if (!Directory.Exists(ProgramDataLogPath))
                {
                    Directory.CreateDirectory(ProgramDataLogPath);
                }

                using (StreamWriter sw = File.CreateText(ProgramDataLogPath + "\\InstallationError.txt"))
                {
                    sw.Write(e.ToString());
                }

                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Builds the whole report in memory before touching the disk, so a check that throws
        /// leaves the log file unchanged. The order is fixed: header, version check, service check,
        /// type-specific checks, then the update ini check.
        /// </summary>
        private static void CheckInstallationAndWriteToFile(string logDestination, InstallationChecker installation)
        {
            StringBuilder output = new StringBuilder();

            AddHeaderToLog(ref output, installation);

            // The version check here and the update ini check at the end run for every type; the
            // service check below runs for every type except Client.
            AddLog(installation.CompareVersions(), ref output, InstallationCheckResourcesForLogging.VersionsAreCorrectText);

            if (!installation.Installation.TypeOfInstallation.Equals(TypeOfInstallationEnum.Client))
            {
                AddLog(installation.ServiceCheck(), ref output, InstallationCheckResourcesForLogging.ServiceIsCorrectText);
            }


            // Client checks its two install JSON files, two appsettings files and the main, client
            // and notification signatures. Server checks only the service counterparts plus the
            // main directory signature. Typical and Hybrid run the union of both. With no default
            // case, a type not listed here gets only the common checks.
            switch (installation.Installation.TypeOfInstallation)
            {
                case TypeOfInstallationEnum.Client:

                    // Within each case, install JSON checks come first, then appsettings checks,
                    // then signature checks, and the entries appear in the log in that order.
                    AddLog(installation.ClientAppSettingsInstallJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioClientAppsettingInstallJson);
                    AddLog(installation.TrayCenterAppAppSettingsInstallJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioNotificationAppsettingInstallJson);

                    AddLog(installation.ClientAppsetingsJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioClientAppsettingJson);
                    AddLog(installation.NotificationAppsettingsJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioNotificationAppsettingJson);

                    AddLog(installation.MainDirExeSignedFilesCheck(), ref output, InstallationCheckResourcesForLogging.ExeFileSignature + " " + InstallationCheckResourcesForLogging.LandarioMainDir);
                    AddLog(installation.ClientExeSignedFilesCheck(), ref output, InstallationCheckResourcesForLogging.ExeFileSignature + " " + InstallationCheckResourcesForLogging.LandarioClient);
                    AddLog(installation.NotificationExeSignedFilesCheck(), ref output, InstallationCheckResourcesForLogging.ExeFileSignature + " " + InstallationCheckResourcesForLogging.LandarioNotification);
                    break;
                case TypeOfInstallationEnum.Server:
                    AddLog(installation.ServiceAppSettingsInstallJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioServiceAppsettingInstallJson);

                    AddLog(installation.ServiceAppsettingsJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioServiceAppsettingJson);

                    AddLog(installation.MainDirExeSignedFilesCheck(), ref output, InstallationCheckResourcesForLogging.ExeFileSignature + " " + InstallationCheckResourcesForLogging.LandarioMainDir);
                    AddLog(installation.ServiceExeSignedFilesCheck(), ref output, InstallationCheckResourcesForLogging.ExeFileSignature + " " + InstallationCheckResourcesForLogging.LandarioService);
                    break;
                case TypeOfInstallationEnum.Typical:
                // Hybrid gets the same checks as Typical.
                case TypeOfInstallationEnum.Hybrid:
                    AddLog(installation.ClientAppSettingsInstallJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioClientAppsettingInstallJson);
                    AddLog(installation.TrayCenterAppAppSettingsInstallJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioNotificationAppsettingInstallJson);
                    AddLog(installation.ServiceAppSettingsInstallJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioServiceAppsettingInstallJson);

                    AddLog(installation.ClientAppsetingsJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioClientAppsettingJson);
                    AddLog(installation.NotificationAppsettingsJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioNotificationAppsettingJson);
                    AddLog(installation.ServiceAppsettingsJsonCheck(), ref output, InstallationCheckResourcesForLogging.LandarioServiceAppsettingJson);

                    AddLog(installation.MainDirExeSignedFilesCheck(), ref output, InstallationCheckResourcesForLogging.ExeFileSignature + " " + InstallationCheckResourcesForLogging.LandarioMainDir);
                    AddLog(installation.ClientExeSignedFilesCheck(), ref output, InstallationCheckResourcesForLogging.ExeFileSignature + " " + InstallationCheckResourcesForLogging.LandarioClient);
                    AddLog(installation.NotificationExeSignedFilesCheck(), ref output, InstallationCheckResourcesForLogging.ExeFileSignature + " " + InstallationCheckResourcesForLogging.LandarioNotification);
                    AddLog(installation.ServiceExeSignedFilesCheck(), ref output, InstallationCheckResourcesForLogging.ExeFileSignature + " " + InstallationCheckResourcesForLogging.LandarioService);
                    break;
            }

            AddLog(installation.UpdateIniFileCheck(), ref output, InstallationCheckResourcesForLogging.UpdateIniIsCorrectText);

            StringBuilder hedearAndDate = new StringBuilder();

            // Splitting on both \r\n and \n also breaks lines inside resource texts or ErrorText
            // that use a bare \n, so every physical line gets its border. For example, output
            // "A\r\nB\r\n" yields "A", "B" and a trailing "", giving three bordered lines, the
            // last holding only the border.
            foreach (string line in output.ToString().Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.None))
            {
                WriteLineToBorder(ref hedearAndDate, line);
            }

            // Three extra newlines separate this run's block from the next one appended to the
            // same file.
            hedearAndDate.AppendLine("\n\n\n");

            // A missing trailing backslash is added, so \\srv\data leads to
            // \\srv\data\Log\InstallationLog.txt.
            if (!logDestination.EndsWith("\\"))
            {
                logDestination += "\\";
            }

            // The Log subfolder is created on demand, and CreateDirectory also builds any missing
            // parent folders.
            var logDir = logDestination + "Log";

            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            // AppendText creates the file when it is absent and otherwise adds to the end, so
            // reports from successive runs accumulate.
            using (StreamWriter sw = File.AppendText(logDestination + "Log\\InstallationLog.txt"))
            {
                sw.Write(hedearAndDate.ToString());
                sw.Close();
            }
        }

        /// <summary>
        /// Writes one entry: the check label, a colon, and the OK or error text. A failed check
        /// with non-empty ErrorText adds that text on the next line, and each entry ends with a
        /// blank line.
        /// </summary>
        private static void AddLog(OperationResult result, ref StringBuilder sb, string test)
        {
            if (result.Result)
            {
                sb.AppendLine(test + ":" + InstallationCheckResourcesForLogging.ResultOK);
            }
            else
            {
                sb.AppendLine(test + ":" + InstallationCheckResourcesForLogging.ResultError);
                if (!string.IsNullOrEmpty(result.ErrorText))
                {
                    sb.AppendLine(result.ErrorText);
                }
            }
            sb.AppendLine();
        }

        /// <summary>
        /// Header content depends on the type. The shared folder is skipped for Server, and the
        /// service user and UNC data path are skipped for Client. The appsettings blocks read back
        /// from the checker follow the same split: the service block for every type except Client,
        /// and the client and tray blocks for every type except Server. IP and port always appear.
        /// </summary>
        private static void AddHeaderToLog(ref StringBuilder sb, InstallationChecker installation)
        {
            var edgeString = new StringBuilder();

            // The "F" format is the current culture's full date and long time pattern, so the
            // label's text varies with the machine's locale.
            var date = DateTime.Now.ToString("F");
            var dateLabel = InstallationCheckResourcesForLogging.Date + date;

            edgeString.Append(Convert.ToChar(InstallationCheckResourcesForLogging.SeparatorChar), dateLabel.Length - 2);

            sb.AppendLine(dateLabel);
            sb.AppendLine();
            sb.AppendLine(InstallationCheckResourcesForLogging.InstallationParametres);
            sb.AppendLine(InstallationCheckResourcesForLogging.InstallationParametresBottom);
            sb.AppendLine(InstallationCheckResourcesForLogging.InstallationProcess + " " + EnumHelper<InstallationProcessEnum>.GetDisplayValue(installation.Installation.InstallationProcess));
            sb.AppendLine(InstallationCheckResourcesForLogging.TypeOfInstallationText + " " + EnumHelper<TypeOfInstallationEnum>.GetDisplayValue(installation.Installation.TypeOfInstallation));
            sb.AppendLine(InstallationCheckResourcesForLogging.LandarioVersion + " " + installation.Installation.DatariosVersion);
            sb.AppendLine(InstallationCheckResourcesForLogging.AppDir + " " + installation.Installation.AppDir);
            if (!installation.Installation.TypeOfInstallation.Equals(TypeOfInstallationEnum.Server))
            {
                sb.AppendLine(InstallationCheckResourcesForLogging.SharedFolder + " " + installation.Installation.SharedFolderPath);
            }
            if (!installation.Installation.TypeOfInstallation.Equals(TypeOfInstallationEnum.Client))
            {
                sb.AppendLine(InstallationCheckResourcesForLogging.ServiceUser + " " + installation.Installation.User);
                sb.AppendLine(InstallationCheckResourcesForLogging.UncLandarioAppData + " " + installation.Installation.UncDatariosAppDataPath);
            }
            sb.AppendLine(InstallationCheckResourcesForLogging.IPServer + " " + installation.Installation.IpServer);
            sb.AppendLine(InstallationCheckResourcesForLogging.PortServer + " " + installation.Installation.PortServer);
            
            sb.AppendLine();

            if (!installation.Installation.TypeOfInstallation.Equals(TypeOfInstallationEnum.Client))
            {
                sb.AppendLine(InstallationCheckResourcesForLogging.ServiceAppsetting);
                sb.AppendLine(InstallationCheckResourcesForLogging.ServiceAppsettingBottom);
                sb.AppendLine(InstallationCheckResourcesForLogging.IPServer + " " + installation.ServerAppSettingsInstall.Server.Ip);
                sb.AppendLine(InstallationCheckResourcesForLogging.PortServer + " " + installation.ServerAppSettingsInstall.Server.Port);
                sb.AppendLine(InstallationCheckResourcesForLogging.UncLandarioAppDataPath + " " + installation.ServerAppSettingsInstall.Server.UncDatariosAppDataPath);
                sb.AppendLine();
            }
            if (!installation.Installation.TypeOfInstallation.Equals(TypeOfInstallationEnum.Server))
            {
                sb.AppendLine(InstallationCheckResourcesForLogging.ClientAppsetting);
                sb.AppendLine(InstallationCheckResourcesForLogging.ClientApsettingBottom);
                sb.AppendLine(InstallationCheckResourcesForLogging.IPServer + " " + installation.ClientAppSettingsInstall.ServerClient.ServerIp);
                sb.AppendLine(InstallationCheckResourcesForLogging.PortServer + " " + installation.ClientAppSettingsInstall.ServerClient.Port);
                sb.AppendLine(InstallationCheckResourcesForLogging.SharedFolder + " " + installation.ClientAppSettingsInstall.ServerClient.UncDatariosClientAppDataPath);
                sb.AppendLine();
                sb.AppendLine(InstallationCheckResourcesForLogging.TrayCenterAppsetting);
                sb.AppendLine(InstallationCheckResourcesForLogging.TrayCenterAppsettingBottom);
                sb.AppendLine(InstallationCheckResourcesForLogging.IPServer + " " + installation.TrayCenterAppAppSettingsInstall.TrayCenterApp.ServerIp);
                sb.AppendLine(InstallationCheckResourcesForLogging.PortServer + " " + installation.TrayCenterAppAppSettingsInstall.TrayCenterApp.Port);
                sb.AppendLine();
            }

            // The tests heading closes the header, and the AddLog entries follow directly after
            // it.
            sb.AppendLine(InstallationCheckResourcesForLogging.Tests);
            sb.AppendLine(InstallationCheckResourcesForLogging.TestsBottom);
        }

        /// <summary>
        /// Prefixes a line with the border string, by default the BorderCharacter constant. The
        /// caller splits on embedded newlines first, so no line of text is left without the border.
        /// </summary>
        private static void WriteLineToBorder(ref StringBuilder output, string text, string borderChar = CustomActionsConstants.BorderCharacter)
        {
            output.AppendLine(borderChar + text);
        }
    }
}
