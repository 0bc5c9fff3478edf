/*
 * Main window code-behind whose constructor only loads the XAML-defined content.
 */
using System.Windows;

namespace DesktopApp.Install.CA.Gui.DatabaseMigration
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
