using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Helpers;
using Microsoft.Deployment.WindowsInstaller;
using System.Threading;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    /// <summary>
    /// Třída uchovávající metody pro kontrolu rozdílnosti složek
    /// s nainstalovaným Datariosem a folderem se službou Datariosu.
    /// </summary>
    public class FoldersDifference
    {
        /// <summary>
        /// Metoda sloužící k validaci rozdílnosti složky služby a 
        /// složky nainstalování Datariosu.
        /// </summary>
        /// <param name="session">Session aktuální instalace</param>
        /// <returns>Úspěšnost operace</returns>
        public static ActionResult Check(Session session)
        {
            // Windows paths ignore letter case, and a trailing backslash names the same folder.
            string appPath = session[CustomActionsConstants.SessionAppDirString];
            string path = session[CustomActionsConstants.SessionUncDatariosAppDataPath];

            string correct = string.Empty;

            if (!appPath.TrimEnd('\\').Equals(path.TrimEnd('\\'), System.StringComparison.OrdinalIgnoreCase))
            {
                correct = CustomActionsConstants.IsValid;
            }
            else
            {
                // FOLDERS_ARE_DIFFERENT is set to "No" once the warning has been closed.
                DialogOpenerHelper.StartDialogAsync(new Thread(WarnUser));
                correct = CustomActionsConstants.IsInValid;
            }

            // The flag is always "Yes" or "No", because both branches assign it.
            session[CustomActionsConstants.SessionFoldersDifference] = correct;

            return ActionResult.Success;
        }

        /// <summary>
        /// Vyvolání dialogu s varováním o stejnosti nebo rozdílnosti složek
        /// a informací o nutnosti dvě různé.
        /// </summary>
        private static void WarnUser()
        {
            _ = DevExpress.Xpf.Core.ThemedMessageBox.Show(
                $"Složka pro ukládání dat služby Datarios nesmí " +
                $"být stejná, jako složka, do které bude Datarios nainstalován.",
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
