/*
 * Code-behind for the verification window: it creates a default view model when none is supplied,
 * keeps a reference to it once the window loads, forwards typed account text to it, and clears the
 * password box when the selected user, the mode checkbox, the search button or the account text in
 * search mode changes, so a password typed for one account does not carry over to another.
 */
using System.Windows;
using System.Windows.Controls;
using DesktopApp.Install.CA.Gui.AccountVerification.ViewModels;

namespace DesktopApp.Install.CA.Gui.AccountVerification.Views {
    public partial class UserInterfaceView : Window {
        public UserInterfaceView() {
            // Creating the view model before the markup loads lets a caller use DataContext right
            // after construction, as TestPage does.
            if(this.DataContext == null)
                this.DataContext = new UserInterfaceViewModel();

            InitializeComponent();
        }

        public UserInterfaceViewModel Model { get; set; }

        void Window_Loaded(object sender, RoutedEventArgs e) {
            // Model stays null until this runs.
            UserInterfaceViewModel viewModel = UserInterfaceViewName.DataContext as UserInterfaceViewModel;
            if(viewModel != null) {
                Model = viewModel;
            }
        }

        private void UserSelectionComboBoxEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e) {
            SecuredPasswordField.Clear();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {
            // Text events raised before the window has loaded find no Model and are ignored.
            if(Model == null) return;

            Model.AccountChanged(AccountName.Text);

            if(!Model.CustomValidation) {
                SecuredPasswordField.Clear();
            }
        }

        private void CheckEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e) {
            SecuredPasswordField.Clear();
        }

        private void Search_Click(object sender, RoutedEventArgs e) {
            SecuredPasswordField.Clear();
        }
    }
}
