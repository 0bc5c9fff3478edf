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
            string path = session["DATARIOS_SERVICE_DATA_FOLDER"] + "Updates";
            string actualVersion = session["ProductVersion"];

            try
            {
                // If the Updates folder is missing, this throws, and the action is logged and
                // fails.
                string[] folders = Directory.GetDirectories(path);

                foreach (string folder in folders)
                {
                    // Folders are matched by a suffix of their full path, so with version 1.2.3 a
                    // folder named "11.2.3" is kept as well.
                    if (!folder.EndsWith(actualVersion))
                    {
                        // Only Datarios.exe is removed. A folder is deleted only if it then
                        // contains no files, and Directory.Delete also fails if subfolders remain.
                        if (File.Exists(folder + @"\Datarios.exe"))
                        {
                            File.Delete(folder + @"\Datarios.exe");
                        }

                        if (Directory.GetFiles(folder).Length == 0)
                        {
                            Directory.Delete(folder);
                        }
                    }
                }
                return ActionResult.Success;
            }
            catch (System.Exception e)
            {
                using (StreamWriter writer =
                        File.AppendText(@"C:\temp\DatariosError.txt"))
                {
                    writer.WriteLine(e);
                }
                return ActionResult.Failure;
            }
        }
    }
}
