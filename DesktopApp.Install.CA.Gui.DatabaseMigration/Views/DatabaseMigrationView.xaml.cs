/*
 * Migration window code-behind whose constructor only loads the XAML-defined layout.
 */
using System.Windows;

namespace DesktopApp.Install.CA.Gui.DatabaseMigration.Views
{
    public partial class DatabaseMigrationView : Window
    {
        public DatabaseMigrationView()
        {
            InitializeComponent();
        }
    }
}
