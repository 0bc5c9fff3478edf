/*
 * Checks the update INI file under an install folder: it must exist, and its main section must
 * record the expected version and that same folder. Each failed check adds a message, and the
 * result is true when the trimmed messages are empty.
 */
using System;
using System.IO;
using System.Text;
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Extensions;
using DesktopApp.Install.CA.Common.Resources;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public class UpdateIniFileHelper
    {
        public static bool UpdateIniExist(string path)
        {
            // This is plain concatenation, so path must end the way the constant expects; no
            // separator is inserted.
            var updateIni = path + InstalationCheckConstants.UpdateIniPath;

            return File.Exists(updateIni);
        }

        public static bool ValidateIni(string path, string version,out string error)
        {
            var stringBuilder = new StringBuilder();
            error = string.Empty;
            // A missing file adds its message, but the values are still read afterwards.
            if (!UpdateIniExist(path))
            {
                stringBuilder.AppendLine(InstallationCheckResources.UpdateIniDoesntExist);
            }

            var iniFile = new IniFile(path+InstalationCheckConstants.UpdateIniPath);
            var versionFromIni = iniFile.Read(InstalationCheckConstants.UpdateIniMainKeyName, InstalationCheckConstants.AplicationVersionString);
            if (!version.Equals(versionFromIni))
            {
                stringBuilder.AppendLine(InstallationCheckResources.UpdateIniVersionIsWrong);
            }

            var pathFromIni = iniFile.Read(InstalationCheckConstants.UpdateIniMainKeyName, InstalationCheckConstants.AppDirString);
            // The comparison is exact, so C:\App and C:\App\ differ.
            if (!path.Equals(pathFromIni))
            {
                stringBuilder.AppendLine(InstallationCheckResources.UpdateIniPathIsWrong);
            }

            error = stringBuilder.TrimEndOfLine();
            return string.IsNullOrEmpty(error);
        }

    }
}
