/*
 * Verifies the installing user's account during setup and stores the outcome in the installer
 * session. UserVerificationProcess takes the user name from the session and keeps only the part
 * after the domain backslash. It then opens the account verification dialog on its own thread
 * through DialogOpenerHelper. Next it prefixes the current domain to the name and writes the
 * account, password, validation state, button caption and automatic-validation flag back to the
 * session. The action and the dialog thread share these values through static fields: an OK close
 * with complete input fills them, and any other outcome clears them through AccountIsInValid.
 */
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Helpers;
using DesktopApp.Install.CA.Common.Resources;
using DesktopApp.Install.CA.Gui.AccountVerification.ViewModels;
using DesktopApp.Install.CA.Gui.AccountVerification.Views;
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    /// <summary>
    /// Třída pro verifikaci uživatele.
    /// </summary>
    public class UserVerification
    {
        /// <summary>
        /// Účet uživatele.
        /// </summary>
        private static string account = string.Empty;

        /// <summary>
        /// Automatická validace.
        /// </summary>
        private static bool automaticlyValidated = true;

        /// <summary>
        /// Heslo uživatele.
        /// </summary>
        private static string password = string.Empty;

        /// <summary>
        /// Validovaný účet.
        /// </summary>
        private static string validated = CustomActionsConstants.IsInValid;

        /// <summary>
        /// Text zobrazený v tlačítku.
        /// </summary>
        private static string buttonText = AccountVerificationGuiResources.ChooseString;

        /// <summary>
        /// Hlavní metoda spoučstroduvící validaci uživatele.
        /// </summary>
        /// <param name="session">Session aktuální instalace</param>
        /// <returns>Úspěšnost operace</returns>
        public static ActionResult UserVerificationProcess(Session session)
        {
            // The comparison is exact and case-sensitive, so any value other than "true" clears
            // the flag. With "true" the field keeps whatever value it already holds.
            if (!session[CustomActionsConstants.SessionAutomaticlyValidated].Equals("true"))
            {
                automaticlyValidated = false;
            }

            try
            {
                account = session[CustomActionsConstants.SessionUserName];

                if (account.Contains(CustomActionsConstants.BackSlashString))
                {
                    account = account.Split(CustomActionsConstants.BackSlashChar)[1];
                }

                // StartDialogAsync waits for the dialog, so the session writes below carry its
                // result.
                DialogOpenerHelper.StartDialogAsync(new Thread(OpenAccountVerificationDialog));

                string domainName = System.Environment.UserDomainName;

                // Account is null when the dialog ended through AccountIsInValid, and it is stored
                // as an empty string.
                if (account == null)
                {
                    account = string.Empty;
                }
                else if (!account.Contains(CustomActionsConstants.BackSlashString) && 
                        !account.Contains(CustomActionsConstants.AtSign) && 
                        account.Length > 0)
                {
                    account = $"{domainName}\\{account}";
                }

                buttonText = account.Length > 0 ?
                    AccountVerificationGuiResources.VerifyString
                    : AccountVerificationGuiResources.ChooseString;

                session[CustomActionsConstants.SessionUserName] = account;
                session[CustomActionsConstants.SessionPassword] = password;
                session[CustomActionsConstants.SessionUserValidated] = validated;
                session[CustomActionsConstants.SessionButtonText] = buttonText;
                // bool.ToString gives "True", and lowering it gives "true", the exact value the
                // check at the top of this method expects.
                session[CustomActionsConstants.SessionAutomaticlyValidated] = automaticlyValidated.ToString().ToLower();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                // Exceptions are appended to the shared error log, and the action reports Failure.
                using (StreamWriter writer =
                        File.AppendText(CustomActionsConstants.DatariosErrorFilePath))
                {
                    writer.WriteLine(e);
                }
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Otevře dialog pro verifikaci uživatele.
        /// </summary>
        private static void OpenAccountVerificationDialog()
        {
            try
            {
                UserInterfaceView view = new UserInterfaceView
                {
                    Topmost = true
                };

                UserInterfaceViewModel vm
                    = (UserInterfaceViewModel)view.DataContext;

                // The view model starts with the name after the domain was stripped, not the
                // qualified form.
                vm.Account = account;
                // CustomValidation is passed the automatic flag here, and the result is inverted
                // back once the dialog is closed.
                vm.CustomValidation = automaticlyValidated;

                _ = view.ShowDialog();

                // DataContext is read again after the dialog closes, in case it was replaced while
                // the dialog was open.
                vm = (UserInterfaceViewModel)view.DataContext;

                // A null view model, or a dialog closed any way other than with the OK button,
                // counts as a failed verification.
                if (vm?.OkBtnClosed != true)
                {
                    AccountIsInValid();
                    return;
                }

                if (string.IsNullOrEmpty(vm.Account))
                {
                    AccountIsInValid();
                    return;
                }

                // IsValid is nullable, and null is treated the same as false.
                if (!vm.IsValid.GetValueOrDefault())
                {
                    AccountIsInValid();
                    return;
                }

                if (vm.SecurePassword?.Length <= 0)
                {
                    AccountIsInValid();
                    return;
                }

                // NetworkCredential is used to turn the SecureString into a plain string so it can
                // be written to the session.
                password = new NetworkCredential(
                    string.Empty,
                    vm.SecurePassword).Password;

                // The stored account comes from SelectedUser, not from the Account text checked
                // above.
                account = vm.SelectedUser;
                automaticlyValidated = !vm.CustomValidation;

                validated = CustomActionsConstants.IsValid;
            }
            catch (Exception e)
            {
                Directory.CreateDirectory(@"C:\temp");
                using (StreamWriter writer =
                        File.AppendText(CustomActionsConstants.DatariosErrorFilePath))
                {
                    writer.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Příslušné naplnění hodnot v případě chybného účtu.
        /// </summary>
        private static void AccountIsInValid()
        {
            // These values go to the session unchanged, except that the action turns the null
            // account into an empty string.
            account = null;
            password = null;
            validated = CustomActionsConstants.IsInValid;
        }
    }
}
