using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Helpers;
using Microsoft.Deployment.WindowsInstaller;
using System.Threading;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    /// <summary>
    /// Třída sloužící k ověření a opravě cesty ve vybrané složce.
    /// </summary>
    public class FolderCorrectness
    {
        /// <summary>
        /// Metoda sloužící k ověření a opravě cesty ve vybrané složce.
        /// </summary>
        /// <param name="session">Session aktuální instalace</param>
        /// <returns>Úspěšnost operace</returns>
        public static ActionResult Ask(Session session)
        {
            // There is no null or empty check here as there is for APP_DATA_PATH, so an unset
            // property fails at Contains.
            string path = session[CustomActionsConstants.SessionUncDatariosAppDataPath];

            if (path.Contains("/"))
            {
                path = path.Replace('/', '\\');
            }

            // TrimEnd strips all trailing backslashes at once, and the loop condition is then
            // false. "D:\Svc\\\" becomes "D:\Svc".
            do
            {
                path = path.TrimEnd('\\');
            } while (path.EndsWith("\\"));

            string correct = CustomActionsConstants.IsInValid;
            // correct starts as "No" and changes only if the helper sets it through ref.
            if (!FolderCorrectnessHelper.IsCorrect(path, ref correct))
            {
                DialogOpenerHelper
                .StartDialogAsync(new Thread(() => WarnUser(path)));
            }
            session[CustomActionsConstants.SessionServiceDataFolderCorrection] = correct;

            // The stored value always ends with a single backslash. UpdatesCleaner relies on this
            // when it appends "Updates" directly.
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            session[CustomActionsConstants.SessionUncDatariosAppDataPath] = path;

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
