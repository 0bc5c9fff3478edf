/*
 * Test window whose button opens the verification dialog above other windows, presets its view
 * model's account to a sample value, and blocks until the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using DesktopApp.Install.CA.Gui.AccountVerification.ViewModels;
using DesktopApp.Install.CA.Gui.AccountVerification.Views;

namespace DesktopApp.Install.CA.Gui.AccountVerification {
    public partial class TestPage : Window {
        public TestPage() {
            InitializeComponent();
        }

        void ButtonBase_OnClick(object sender, RoutedEventArgs e) {
            UserInterfaceView w = new UserInterfaceView {
                Topmost = true
            };
            ((UserInterfaceViewModel)w.DataContext).Account = "test";
            w.ShowDialog();
        }
    }
}
