using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Helpers;
using DesktopApp.Install.CA.Common.Resources;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    /// <summary>
    /// Třída pro výběr a kontrolu složky.
    /// </summary>
    public class ChangeFolder
    {
        /// <summary>
        /// Vybraná cesta.
        /// </summary>
        private static string path = string.Empty;

        /// <summary>
        /// Původní cesta.
        /// </summary>
        private static string originalPath = string.Empty;

        /// <summary>
        /// Příznak, zda budu změnu k původní složce.
        /// </summary>
        private static bool change = false;

        /// <summary>
        /// Metoda informující uživatele o změně a poté otevírá dialog
        /// pro výběr nové složky.
        /// </summary>
        /// <param name="session">Session aktuální instalace</param>
        /// <returns>Úspěšnost operace</returns>
        internal static ActionResult Ask(Session session)
        {
            // The selected path and the original path are passed to the dialog threads through
            // static fields.
            path = session[CustomActionsConstants.SessionUncDatariosAppDataPath];
            originalPath = session[CustomActionsConstants.SessionOriginalUncDatariosAppDataPath];

            // If the folder still equals the original, the user is first asked whether to change
            // it. Otherwise the folder picker opens directly.
            if (path == originalPath)
            {
                DialogOpenerHelper.StartDialogAsync(new Thread(OpenQuestionDialog));
            }
            else
            {
                DialogOpenerHelper.StartDialogAsync(new Thread(SelectFolder));
            }

            // change and path are updated only by the dialog threads; StartDialogAsync waits for
            // them to finish before they are read here.
            if (change)
            {
                session[CustomActionsConstants.SessionUncDatariosAppDataPath] = path;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Otevře dialog, který informují o změně složky, 
        /// kvůli pozměnění doporučené složky.
        /// </summary>
        private static void OpenQuestionDialog()
        {
            try
            {
                string title = DatabaseMigrationResources.ChangingFolder;
                _ = DevExpress.Xpf.Core.ThemedMessageBox.Show(
                    $"{DatabaseMigrationResources.ChangeFolderWarning}" +
                    $"\n{DatabaseMigrationResources.ChangeFolderQuestion}",
                    buttons: new System.Collections.Generic.List<DevExpress.Mvvm.UICommand>() {
                        new DevExpress.Mvvm.UICommand
                        {
                            Id = DevExpress.Mvvm.MessageResult.Yes,
                            Caption = DatabaseMigrationResources.Yes,
                            IsCancel = false,
                            IsDefault = false,
                            Command = new DevExpress.Mvvm.DelegateCommand<CancelEventArgs>((c) =>
                            {
                                // Choosing Yes opens the folder picker from inside the message box
                                // command, on the same thread.
                                SelectFolder();
                            })
                        },
                        new DevExpress.Mvvm.UICommand
                        {
                            Id = DevExpress.Mvvm.MessageResult.No,
                            Caption = DatabaseMigrationResources.No,
                            IsCancel = true,
                            IsDefault = true,
                            Command = new DevExpress.Mvvm.DelegateCommand<CancelEventArgs>((c) =>
                            {
                                // No keeps the current folder by clearing the change flag.
                                change = false;
                            })
                        }
                    },
                    caption: title,
                    image: MessageBoxImage.Exclamation);
            }
            catch(System.Exception e)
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
        /// Metoda, která otevře "průzkumník dat" sloužící
        /// k výběru složky.
        /// </summary>
        private static async void SelectFolder()
        {
            // The picker starts in the current path. The selected folder is returned without a
            // trailing backslash, unlike the normalised session value.
            using (CommonOpenFileDialog dlg = new CommonOpenFileDialog
            {
                InitialDirectory = path,
                IsFolderPicker = true
            })
            {
                // Cancelling the picker leaves both path and change unchanged.
                if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    path = dlg.FileName;
                    change = true;
                }
            }
        }
    }
}
