using System.Windows;
using DesktopApp.Install.CA.Gui.DatabaseMigration.ViewModels;
using DesktopApp.Install.CA.Gui.DatabaseMigration.Views;

namespace DesktopApp.Install.CA.Gui.DatabaseMigration
{
    public partial class App : Application
    {
        /// <summary>
        /// Takes the old and the new folder from the command line, as MigrateDatabases takes them
        /// from the session, and ends with the view model's exit code.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length != 2)
            {
                MessageBox.Show("DesktopApp.Install.CA.Gui.DatabaseMigration.exe <old folder> <new folder>");
                Shutdown(1);
                return;
            }

            DatabaseMigrationView view = new DatabaseMigrationView();
            DatabaseMigrationViewModel vm = (DatabaseMigrationViewModel)view.DataContext;

            vm.OldPath = e.Args[0];
            vm.NewPath = e.Args[1];

            _ = view.ShowDialog();

            Shutdown(vm.ExitCode);
        }
    }
}
