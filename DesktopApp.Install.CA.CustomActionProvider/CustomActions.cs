/*
 * Exposes the installer's custom actions. Each public static method marked CustomAction is an
 * entry point the Windows Installer host calls with the current Session, and each hands that
 * session to one feature class and returns that class's ActionResult unchanged. The methods keep
 * no state of their own and run in whatever order the installer sequences them.
 */
using Microsoft.Deployment.WindowsInstaller;

using DesktopApp.Install.CA.CustomActionProvider.Features;

namespace DesktopApp.Install.CA.CustomActionProvider
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult UserVerificationCustomAction(Session session)
        {
            return UserVerification.UserVerificationProcess(session);
        }

        [CustomAction]
        public static ActionResult CheckInstallationCustomAction(Session session)
        {
            return CheckInstallation.CheckInstallationLog(session);
        }

        [CustomAction]
        public static ActionResult MigrateDatabasesCustomAction(Session session)
        {
            return MigrateDatabases.Migrate(session);
        }

        [CustomAction]
        public static ActionResult ChangeFolderQuestionCustomAction(Session session)
        {
            return ChangeFolder.Ask(session);
        }

        [CustomAction]
        public static ActionResult ChangeClientFolderQuestionCustomAction(Session session)
        {
            return ChangeClientFolder.Ask(session);
        }

        [CustomAction]
        public static ActionResult FolderCorrectnessCustomAction(Session session)
        {
            return FolderCorrectness.Ask(session);
        }

        [CustomAction]
        public static ActionResult ClientFolderCorrectnessCustomAction(Session session)
        {
            return ClientFolderCorrectness.Ask(session);
        }

        [CustomAction]
        public static ActionResult FoldersDifferenceCustomAction(Session session)
        {
            return FoldersDifference.Check(session);
        }

        /// <summary>
        /// These two entry points lack the CustomAction suffix the others carry. The method name is
        /// the entry point the installer refers to, so renaming any method here breaks that link.
        /// </summary>
        [CustomAction]
        public static ActionResult CreateAppsettingsInstallJsons(Session session)
        {
            return AppsettingsInstallJsonCreator.Create(session);
        }

        [CustomAction]
        public static ActionResult RemoveAppsettingsInstallJsons(Session session)
        {
            return AppsettingsInstallJsonRemover.Remove(session);
        }

        [CustomAction]
        public static ActionResult CleanOldUpdateFiles(Session session)
        {
            return UpdatesCleaner.CleanOldUpdates(session);
        }
    }
}
