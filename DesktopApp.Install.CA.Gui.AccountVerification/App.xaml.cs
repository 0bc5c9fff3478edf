using System.Windows;

namespace DesktopApp.Install.CA.Gui.AccountVerification {
	public partial class App : Application {
	}
}
