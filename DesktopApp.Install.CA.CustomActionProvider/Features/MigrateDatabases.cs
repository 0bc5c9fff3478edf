using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Helpers;
using DesktopApp.Install.CA.Gui.DatabaseMigration.Views;
using Microsoft.Deployment.WindowsInstaller;
using System.IO;
using System.Threading;
using System.Windows;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    /// <summary>
    /// Třída pro migraci databází.
    /// </summary>
    public class MigrateDatabases
    {
        /// <summary>
        /// Původní cesta.
        /// </summary>
        private static string oldPath = string.Empty;

        /// <summary>
        /// Nová cesta.
        /// </summary>
        private static string newPath = string.Empty;

        /// <summary>
        /// Metoda migruje databáze ze staré složky do nové.
        /// </summary>
        /// <param name="session">Session aktuální instalace</param>
        /// <returns>Úspěšnost operace</returns>
        internal static ActionResult Migrate(Session session)
        {
            try
            {
                // Both paths are kept in static fields because the thread entry point passed to
                // Thread takes no parameters. They must be set before the thread starts.
                oldPath = session[CustomActionsConstants.SessionOriginalUncDatariosAppDataPath];
                newPath = session[CustomActionsConstants.SessionUncDatariosAppDataPath];
                // The action returns Success once the dialog has been closed.
                DialogOpenerHelper.StartDialogAsync(new Thread(OpenMigrationDialog));

                return ActionResult.Success;
            }
            catch
            {
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Otevře dialog s migrací. Jsou předány nezbytné cesty pro migraci.
        /// </summary>
        private static void OpenMigrationDialog()
        {
            try
            {
                DatabaseMigrationView view = new DatabaseMigrationView();
                // The view is expected to create its own DataContext of this view-model type; the
                // cast throws if it does not.
                Gui.DatabaseMigration.ViewModels.DatabaseMigrationViewModel vm
                    = (Gui.DatabaseMigration.ViewModels.DatabaseMigrationViewModel)
                        view.DataContext;

                vm.OldPath = oldPath;
                vm.NewPath = newPath;

                _ = view.ShowDialog();
            }
            catch (System.Exception e)
            {
                // Exceptions on the dialog thread are appended to a file instead of being
                // rethrown, because an unhandled exception there would end the installer process.
                Directory.CreateDirectory(@"C:\temp");
                using (StreamWriter writer =
                        File.AppendText(CustomActionsConstants.DatariosErrorFilePath))
                {
                    writer.WriteLine(e);
                }
            }
        }
    }
}
