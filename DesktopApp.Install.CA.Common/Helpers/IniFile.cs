using System;
using System.IO;

namespace DesktopApp.Install.CA.Common.Helpers
{
    /// <summary>
    /// Reads values from a standard INI file: [Section] headers, Key=Value lines, comments starting
    /// with ';' or '#'. Section and key names are matched ignoring case.
    /// </summary>
    public class IniFile
    {
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Returns the trimmed value, or an empty string when the file, section or key is missing.
        /// </summary>
        public string Read(string section, string key)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }

            var inSection = false;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = line.Substring(1, line.Length - 2).Trim().Equals(section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                var separator = line.IndexOf('=');
                if (inSection && separator > 0 && !line.StartsWith(";") && !line.StartsWith("#")
                    && line.Substring(0, separator).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(separator + 1).Trim();
                }
            }

            return string.Empty;
        }
    }
}
