using DesktopApp.Install.CA.Common.Constants;
using Microsoft.Deployment.WindowsInstaller;
using System.IO;

namespace DesktopApp.Install.CA.CustomActionProvider.Features
{
    /// <summary>
    /// Třída pro úklid starých verzí aktualizací aplikace.
    /// </summary>
    internal class UpdatesCleaner
    {
        /// <summary>
        /// Metoda, která zajistí úklid staré verze aplikace.
        /// </summary>
        /// <param name="session">Session aktuální instalace</param>
        /// <returns>Úspěšnost operace</returns>
        public static ActionResult CleanOldUpdates(Session session)
        {
            // This relies on the property already ending with a backslash. For example, "D:\Svc\"
            // becomes "D:\Svc\Updates".
            string path = session[CustomActionsConstants.SessionUncDatariosAppDataPath] + "Updates";
            string actualVersion = session[CustomActionsConstants.SessionProductVersion];

            try
            {
                // If the Updates folder is missing, this throws, and the action is logged and
                // fails.
                string[] folders = Directory.GetDirectories(path);

                foreach (string folder in folders)
                {
                    // Only the folder named exactly as the product version is kept.
                    if (!Path.GetFileName(folder).Equals(actualVersion))
                    {
                        // Only Datarios.exe is removed. A folder is deleted only if it then
                        // contains no files, neither in it nor in its subfolders.
                        if (File.Exists(folder + @"\Datarios.exe"))
                        {
                            File.Delete(folder + @"\Datarios.exe");
                        }

                        if (Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Length == 0)
                        {
                            Directory.Delete(folder, true);
                        }
                    }
                }
                return ActionResult.Success;
            }
            catch (System.Exception e)
            {
                using (StreamWriter writer =
                        File.AppendText(CustomActionsConstants.DatariosErrorFilePath))
                {
                    writer.WriteLine(e);
                }
                return ActionResult.Failure;
            }
        }
    }
}
