/*
 * Lets the user pick a different client data folder and stores it back into the session. Ask
 * copies the current and original paths into static fields and hands a new thread, running either
 * a warning question or the folder picker, to DialogOpenerHelper.StartDialogAsync. After that call
 * it writes the field path back only if the change flag is set. The static fields are the only
 * channel between Ask and the parameterless thread methods, which set path and change from the
 * dialogs. Ask returns Success on every path that completes.
 */
using DevExpress.Mvvm;

using DevExpress.Xpf.Core;

using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Helpers;
using DesktopApp.Install.CA.Common.Resources;

using Microsoft.Deployment.WindowsInstaller;
using Microsoft.WindowsAPICodePack.Dialogs;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    public class ChangeClientFolder
    {
        private static string path = string.Empty;
        private static string originalPath = string.Empty;
        private static bool change = false;

        internal static ActionResult Ask(Session session)
        {
            path = session[CustomActionsConstants.SessionAppDataPath];
            originalPath = session[CustomActionsConstants.SessionOriginalClientAppDataPath];

            // An unchanged path gets the warning question first, whose Yes button opens the picker
            // and whose No button clears the flag. A path that already differs from the original
            // goes straight to the picker.
            if (path == originalPath)
            {
                DialogOpenerHelper.StartDialogAsync(new Thread(OpenQuestionDialog));
            }
            else
            {
                DialogOpenerHelper.StartDialogAsync(new Thread(SelectFolder));
            }

            if (change)
            {
                session[CustomActionsConstants.SessionAppDataPath] = path;
            }

            return ActionResult.Success;
        }

        private static void OpenQuestionDialog()
        {
            try
            {
                var caption = DatabaseMigrationResources.ChangingFolder;

                ThemedMessageBox.Show(DatabaseMigrationResources.ChangeClientFolderWarning + "\n" + DatabaseMigrationResources.ChangeFolderQuestion,
                    new List<UICommand>
                    {
                        new UICommand
                        {
                            Id = MessageResult.Yes, Caption = DatabaseMigrationResources.Yes, 
                            IsCancel = false, IsDefault = false, 
                            Command = new DelegateCommand<CancelEventArgs>(c =>
                            {
                                SelectFolder();
                            })
                        },
                        new UICommand
                        {
                            Id = MessageResult.No, Caption = DatabaseMigrationResources.No, 
                            IsCancel = true, IsDefault = true,
                            Command = new DelegateCommand<CancelEventArgs>(c =>
                            {
                                change = false;
                            })
                        }
                    }, null, caption, MessageBoxImage.Warning, false);
            }
            catch (Exception e)
            {
                // Errors from the message box are appended to the error file rather than rethrown,
                // so the action still returns Success.
                Directory.CreateDirectory("C:\\temp");
                using (var sw = File.AppendText(CustomActionsConstants.DatariosErrorFilePath))
                {
                    sw.WriteLine(e);
                }
            }
        }

        private static async void SelectFolder()
        {
            // An empty path becomes null, so the picker falls back to its own starting folder.
            var directory = string.IsNullOrEmpty(path) ? null : path;

            using (CommonOpenFileDialog dialog = new CommonOpenFileDialog
            {
                InitialDirectory = directory,
                IsFolderPicker = true
            })
            {
                // Cancel leaves path and change as they were.
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    path = dialog.FileName;
                    change = true;
                }
            }
        }
    }
}
