/*
 * Drives an account-verification dialog in two modes: checking the password of a fully typed
 * domain account, or searching users by name and checking the password of the one picked. Commands
 * from the view switch mode, search, validate and close, and most of them end in Refresh, which
 * recomputes button enablement and raises change notifications for every bound property by hand.
 * IsValid is three-state: true or false after a check, and null while pending, after edits, or
 * when a typed account lacks a domain format. Found allows validation in typed mode and records a
 * successful search in search mode.
 */
using System;
using System.Collections.ObjectModel;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Providers;
using DesktopApp.Install.CA.Common.Resources;
using DesktopApp.Install.CA.Common.Structs;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace DesktopApp.Install.CA.Gui.AccountVerification.ViewModels {
    /// <summary>
    /// These properties are not virtual, so POCO generation gives them no automatic notifications;
    /// Refresh raises them explicitly instead.
    /// </summary>
    [POCOViewModel]
    public class UserInterfaceViewModel {
        public bool? IsValid { get; set; }
        public bool Found { get; set; }
        public bool Loading { get; set; }
        public bool OkBtnClosed { get; private set; }
        public SecureString SecurePassword { get; set; }
        public string Account { get; set; }
        public bool ValidateBtnIsEnabled { get; set; }
        public bool SearchBtnIsEnabled { get; set; }
        /// <summary>
        /// Starts true so that the first toggle in Init switches the dialog into search mode.
        /// </summary>
        public bool CustomValidation { get; set; } = true;
        public string SelectedUser { get; set; }
        public int SelectedIndexOfUser { get; set; }
        public ObservableCollection<UserInfoStruct> Users { get; set; } = new ObservableCollection<UserInfoStruct>();
        public virtual ICurrentWindowService WindowService { get { return null; } }

        [Command]
        public void Init() {
            // Toggling from the default true lands in search mode, strips any domain part from a
            // preset Account and clears earlier results.
            CustomValidationSelectionToggleClick();
            Refresh();
        }

        [Command]
        public void CustomValidationSelectionToggleClick() {
            CustomValidation = !CustomValidation;
            // Entering typed mode sets Found so validation needs no search; entering search mode
            // clears it until a search succeeds.
            Found = CustomValidation;
            if(!CustomValidation) Account = AccountDeletingDomainFormat(Account);
            AccountChanged(Account);

            Refresh();
        }

        [AsyncCommand]
        public async Task SearchOrValidateClick() {

            // Typed mode validates only when Found allows it; search mode always runs a search.
            if(CustomValidation) {
                if(!Found) return;

                await ValidateClick();
            }
            else {
                await SearchClick();
            }
        }

        [AsyncCommand]
        public async Task ValidateClick() {
            try {
                // && binds tighter than ||, so this fails on an empty password, or on having
                // neither search results nor a typed account.
                if(SecurePassword == null || SecurePassword.Length == 0 || (Users == null || Users.Count == 0) && string.IsNullOrEmpty(Account)) {
                    IsValid = false;
                    Refresh();
                    return;
                }

                Loading = true;

                // Null marks the check as pending, so the view drops the earlier result before the
                // background work starts.
                IsValid = null;
                Refresh();

                // LongRunning gives the check its own thread, keeping the one-second pause and the
                // provider call off the UI thread.
                IsValid = await Task.Factory.StartNew(() => {

                    Thread.Sleep(TimeSpan.FromSeconds(1));

                    string account = CustomValidation ? Account : Users[SelectedIndexOfUser].Username;

                    // A typed account without a backslash or an at sign is not in a domain format;
                    // null tells the caller to show the format message. A search result is checked
                    // in its own context, even when its name is the one typed.
                    if(CustomValidation && !account.Contains(AccountProviderConstants.BackSlashString) && !account.Contains(AccountProviderConstants.AtSign)) {
                        IsValid = null;
                        return IsValid;
                    }

                    // A search result carries its own context; a typed account is always checked
                    // against the fixed domain constant.
                    string domain = CustomValidation ? AccountProviderConstants.DomainString : Users[SelectedIndexOfUser].Context;

                    IsValid = AccountProvider.IsValid(account, SecurePassword, domain);

                    return IsValid;

                }, TaskCreationOptions.LongRunning);



                // In search mode the account came from the results, so a failure is reported as a
                // wrong password; in typed mode the account itself is blamed.
                if(IsValid == false) {
                    if(CustomValidation)
                        MessageBox.Show(AccountVerificationGuiResources.InValidUser);
                    else
                        MessageBox.Show(AccountVerificationGuiResources.InValidPassword);
                }


                if(IsValid == null)
                    MessageBox.Show(AccountVerificationGuiResources.InValidUserFormat + " " + AccountVerificationGuiResources.DomainAccountNameFormat);

                // Records the account name that was actually checked.
                SelectedUser = !CustomValidation ? Users[SelectedIndexOfUser].Username : Account;

            }
            catch(Exception e) {
                throw e;
            }
            finally {
                // Runs even when the check throws, so the busy state never sticks.
                Loading = false;
            }

            Refresh();
        }

        [AsyncCommand]
        public async Task SearchClick() {
            try {
                IsValid = null;
                Loading = true;
                AccountChanged(Account);

                // StartNew with an async lambda returns a task of a task; Unwrap makes the await
                // wait for FindUsers to finish, not just for the lambda to reach its first await.
                await Task.Factory.StartNew(async () => {

                    Thread.Sleep(TimeSpan.FromSeconds(1));

                    Users = await AccountProvider.FindUsers(Account);
                    // Found is only raised here; the AccountChanged call above already cleared it
                    // in search mode, so an empty result leaves it false.
                    if(Users.Count > 0) Found = true;
                }, TaskCreationOptions.LongRunning).Unwrap();
            }
            catch(Exception e) {
                throw e;
            }
            finally {
                // Points the selection at the first result of the new search.
                SelectedIndexOfUser = 0;
                Loading = false;
            }

            if(!Found) {
                MessageBoxResult result = MessageBox.Show(AccountVerificationGuiResources.InValidUser + " " + AccountVerificationGuiResources.ManualSearchQuestion, AccountVerificationGuiResources.SearchResult, MessageBoxButton.YesNo);

                // Yes switches to typed mode with Found set, so the next click validates the text
                // as typed; No stays in search mode with validation locked.
                switch(result) {
                    case MessageBoxResult.Yes:
                        CustomValidation = true;
                        Found = true;
                        break;
                    case MessageBoxResult.No:
                        CustomValidation = false;
                        Found = false;
                        break;
                }
            }

            Refresh();
        }

        [Command]
        public void PasswordChanged(RoutedEventArgs routedEvent) {
            // If the event did not come from a PasswordBox, the stored password is kept.
            var item = routedEvent.Source as PasswordBox;

            if(item != null) {
                SecurePassword = item.SecurePassword;
            }

            // Any password edit discards the earlier result.
            IsValid = null;

            Refresh();
        }

        public void AccountChanged(string account) {
            Account = account;
            IsValid = null;
            // Dropping the results keeps them tied to the text they were searched with.
            Users = null;
            // In typed mode Found is left as is, so editing the text does not lock validation
            // again.
            if(!CustomValidation) Found = false;

            Refresh();
        }

        [Command]
        public void OkClick() {
            // Set before closing so a caller can tell an OK close from a cancel after the dialog
            // returns.
            OkBtnClosed = true;
            WindowService.Close();

        }

        [Command]
        public void CancelClick() {
            WindowService.Close();
        }

        void Refresh() {
            // Lifted comparison: a null password or account gives null > 0, which is false, so a
            // missing value disables the button just like an empty one.
            ValidateBtnIsEnabled = SecurePassword?.Length > 0 && Account?.Length > 0;
            SearchBtnIsEnabled = Account?.Length > 0;
            this.RaisePropertyChanged(p => p.ValidateBtnIsEnabled);
            this.RaisePropertyChanged(p => p.SearchBtnIsEnabled);
            this.RaisePropertyChanged(p => p.Loading);
            this.RaisePropertyChanged(p => p.Account);
            this.RaisePropertyChanged(p => p.SecurePassword);
            this.RaisePropertyChanged(p => p.Users);
            this.RaisePropertyChanged(p => p.SelectedUser);
            this.RaisePropertyChanged(p => p.SelectedIndexOfUser);
            this.RaisePropertyChanged(p => p.IsValid);
            this.RaisePropertyChanged(p => p.Found);
            this.RaisePropertyChanged(p => p.CustomValidation);
        }

        string AccountDeletingDomainFormat(string account) {
            if(string.IsNullOrEmpty(account) || account.Length < 1) {
                return account;
            }

            string result = account;

            if(result.Contains(AccountProviderConstants.BackSlashString))
                result = result.Split(new[] { AccountProviderConstants.BackSlashChar })[1];

            if(result.Contains(AccountProviderConstants.AtSign))
                result = result.Split(new[] { AccountProviderConstants.AtSignChar })[0];

            return result;
        }
    }
}
