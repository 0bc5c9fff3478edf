using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Helpers;
using Microsoft.Deployment.WindowsInstaller;
using System.Threading;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    /// <summary>
    /// Třída sloužící k ověření a opravě cesty ve složky dat aplikace.
    /// </summary>
    public class ClientFolderCorrectness
    {
        /// <summary>
        /// Metoda sloužící k ověření a opravě cesty ve složky dat aplikace.
        /// </summary>
        /// <param name="session">Session aktuální instalace</param>
        /// <returns>Úspěšnost operace</returns>
        public static ActionResult Ask(Session session)
        {
            // Both the property read here and the normalised path written back at the end use
            // APP_DATA_PATH, so running this action again on its own output gives the same value.
            string path = session[CustomActionsConstants.SessionAppDataPath];

            // A null or empty path is marked as correct without checking or normalising it, and
            // APP_DATA_PATH stays unchanged.
            if (string.IsNullOrEmpty(path))
            {
                session[CustomActionsConstants.SessionClientDataFolderCorrection] = CustomActionsConstants.IsValid;
                return ActionResult.Success;
            }

            if (path.Contains("/"))
            {
                path = path.Replace('/', '\\');
            }

            // TrimEnd already removes every trailing backslash, so the loop runs once. For
            // example, "C:/Data//" becomes "C:\Data\\" and then "C:\Data".
            do
            {
                path = path.TrimEnd('\\');
            } while (path.EndsWith("\\"));

            string correct = CustomActionsConstants.IsInValid;
            // The helper may set correct through the ref argument; it starts as "No", so the flag
            // stays "No" unless the helper sets it.
            if (!FolderCorrectnessHelper.IsCorrect(path, ref correct))
            {
                // The warning runs on its own thread; the session flag below is written once the
                // user has closed the dialog.
                DialogOpenerHelper
                .StartDialogAsync(new Thread(() => WarnUser(path)));
            }

            session[CustomActionsConstants.SessionClientDataFolderCorrection] = correct;

            // Exactly one trailing backslash is kept, so "C:\Data" is stored as "C:\Data\".
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            session[CustomActionsConstants.SessionAppDataPath] = path;

            return ActionResult.Success;
        }

        /// <summary>
        /// Otevře dialog s varováním o invalidní cestě k zadané složce.
        /// </summary>
        /// <param name="path">Cesta ke složce</param>
        private static void WarnUser(string path)
        {
            _ = DevExpress.Xpf.Core.ThemedMessageBox.Show(
                $"Složka \"{path}\" není validní",
                buttons: new System.Collections.Generic.List<DevExpress.Mvvm.UICommand>() {
                     new DevExpress.Mvvm.UICommand
                    {
                        Id = DevExpress.Mvvm.MessageResult.Yes,
                        Caption = "Ok",
                        IsCancel = false,
                        IsDefault = true,
                    }
                },
                image: System.Windows.MessageBoxImage.Hand);
        }
    }
}
